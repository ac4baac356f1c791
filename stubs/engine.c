/*
 * Stand-in for Ixbera.Engine.dll (built as libIxbera.Engine.so). The renderer is not rebuilt:
 * the render system starts and draws nothing.
 */
#include "runtime.h"

X H Ixbera_Engine_RenderSystem_Instantiate(void) { return top(mk("RenderSystem")); }
X H Ixbera_Engine_RenderSystem_Upcast(H h) { return up(h, 1); }
X u64 Ixbera_Engine_RenderSystem_Initialize(H h) { O(h)->v[V_INIT] = 1; return 1; }
