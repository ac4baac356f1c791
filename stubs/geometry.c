/*
 * Stand-in for Ixbera.Geometry.dll (built as libIxbera.Geometry.so). The CAD kernel is not
 * rebuilt: a primitive builder's UpdateShape gives a design shape that records the builder's
 * properties (see build_act in runtime.h), so does a pattern builder's UpdateModel for its model
 * (pattern_act), and a design shape holds the bytes written to it.
 */
#include "runtime.h"

#define P(n) Ixbera_Geometry_##n

X H P(Modeling_PrimitiveBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Modeling_Primitives_CubeBuilder_Instantiate)(void) { return top(mk("CubeBuilder")); }
X H P(Modeling_Primitives_CubeBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Design_PatternBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Design_FeederBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Design_FeederConeBuilder_Instantiate)(void) { return top(mk("FeederConeBuilder")); }
X H P(Design_FeederConeBuilder_Upcast)(H h) { return up(h, 5); }
X H P(Cascade_ModelData_Upcast)(H h) { return up(h, 3); }

X H P(Cascade_DesignShape_Instantiate_A)(void) { return top(shape_new()); }
X H P(Cascade_DesignShape_Instantiate_B)(Uid id) { Obj *o = shape_new(); o->id = id; return top(o); }
X H P(Cascade_DesignShape_Upcast)(H h) { return up(h, 3); }
X u64 P(Cascade_DesignShape_GetDataSize)(H h) { return O(h)->ndata; }
X void P(Cascade_DesignShape_Serialize)(H h, unsigned char *bytes, u64 n) { memcpy(bytes, O(h)->data, n < O(h)->ndata ? n : O(h)->ndata); }
X void P(Cascade_DesignShape_Deserialize)(H h, const unsigned char *bytes, u64 n)
{ Obj *o = O(h); o->data = realloc(o->data, n + 1); memcpy(o->data, bytes, n); o->ndata = n; }
X void P(Cascade_DesignShape_CopyFrom)(H h, H src) { if (src) P(Cascade_DesignShape_Deserialize)(h, O(src)->data, O(src)->ndata); }
X void P(Cascade_DesignShape_CopyTo)(H h, H dst) { if (dst) P(Cascade_DesignShape_Deserialize)(dst, O(h)->data, O(h)->ndata); }
