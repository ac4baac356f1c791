/*
 * Stand-in for Ixbera.Engine.dll (built as libIxbera.Engine.so). The renderer is not rebuilt: the
 * render system starts, and its viewports, entities, meshes, textures, shaders and video encoders
 * keep what is set on them and draw nothing; a frame rendered into a texture leaves its pixels as
 * they are, and nothing drawn reads back as an empty fragment (nil id).
 */
struct Obj; static void video_act(struct Obj *o, const char *c);
#define LOCAL_TYPES { "Viewport", 1 }, { "Entity", 1 }, { "CompositeEntity", 1 }, { "SingularMesh", 1 }, \
	{ "EngineCompositeMesh", 1 }, { "Texture2D", 1 }, { "Texture3D", 1 }, { "Shader", 1 }, \
	{ "PropertyNatural2", 7, 0, "PropertyNatural", 2 }, \
	{ "VideoEncoder", 3, "PropertyNatural:Framerate PropertyNatural2:Resolution PropertyNatural:ThreadCount " \
		"PropertyEnumeration:Codec PropertyEnumeration:Quality PropertyString:Arguments PropertyNatural:DataSize " \
		"PropertyLogical:Started PropertyLogical:ErrorFlag PropertyString:LastError Command:Start Command:End", 0, 0, video_act },
#include "runtime.h"

#define E(n) Ixbera_Engine_##n
#define UP(T, d) X H E(T##_Upcast)(H h) { return up(h, d); }
#define D(T) ((T *)O(h)->data)
#define KEEP(T, f, ...) (D(T)->f = (__typeof__(D(T)->f)){ __VA_ARGS__ })
typedef struct { f64 v[2]; } R2; typedef struct { f64 v[3]; } R3; typedef struct { u64 v[3]; } N3; typedef struct { f64 m[16]; } M4;
typedef struct { Col c; R3 p, n; Uid id; } Frag;
U Obj *keep(const char *type, size_t n) { Obj *o = mk(type); o->data = calloc(1, n); o->ndata = n; return o; }

X H E(RenderSystem_Instantiate)(void) { return top(mk("RenderSystem")); }
UP(RenderSystem, 1)
X u64 E(RenderSystem_Initialize)(H h) { O(h)->v[V_INIT] = 1; return 1; }

/* Meshes keep the render meshes of their blocks (a singular mesh has one). */
U Obj *blocks(const char *type, u64 n) { Obj *o = mk(type); o->item = calloc(n + 1, sizeof *o->item); o->nitem = n; return o; }
U void block(Obj *o, u64 i, H mesh) { if (o && i < o->nitem) o->item[i] = mesh; }
X H E(RenderSystem_CreateSingularMesh)(H h) { (void)h; return top(blocks("SingularMesh", 1)); }
X H E(RenderSystem_CreateCompositeMesh)(H h, u64 n) { (void)h; return top(blocks("EngineCompositeMesh", n)); }
X void E(SingularMesh_Update)(H h, H mesh) { block(O(h), 0, mesh); }
X void E(CompositeMesh_Update)(H h, u64 i, H mesh) { block(O(h), i, mesh); }
UP(SingularMesh, 1) UP(CompositeMesh, 1)

/* Textures keep their pixels (2D, RGBA) and voxels (3D, reals), x fastest. */
typedef struct { N3 r; f64 v[]; } Vox;
X H E(RenderSystem_CreateTexture2D)(H h, N2 r) { Obj *o = keep("Texture2D", r.v[0] * r.v[1] * sizeof(Col)); (void)h; o->res = r; return top(o); }
X H E(RenderSystem_CreateTexture3D)(H h, N3 r) { Obj *o = keep("Texture3D", sizeof(Vox) + r.v[0] * r.v[1] * r.v[2] * sizeof(f64)); (void)h; ((Vox *)o->data)->r = r; return top(o); }
X void E(Texture2D_Update)(H h, H t) { memcpy(O(h)->data, O(t)->data, O(h)->ndata < O(t)->ndata ? O(h)->ndata : O(t)->ndata); }
X void E(Texture3D_Update_B)(H h, H f, N3 lo, N3 hi, N3 d)
{
	Vox *t = (Vox *)O(h)->data; Obj *s = O(f); u64 x, y, z;
	for (z = lo.v[2]; z < hi.v[2] && z < grid(s)->r[2] && z - lo.v[2] + d.v[2] < t->r.v[2]; z++)
		for (y = lo.v[1]; y < hi.v[1] && y < grid(s)->r[1] && y - lo.v[1] + d.v[1] < t->r.v[1]; y++)
			for (x = lo.v[0]; x < hi.v[0] && x < grid(s)->r[0] && x - lo.v[0] + d.v[0] < t->r.v[0]; x++)
				memcpy(t->v + x - lo.v[0] + d.v[0] + t->r.v[0] * (y - lo.v[1] + d.v[1] + t->r.v[1] * (z - lo.v[2] + d.v[2])),
					cell(s, x + grid(s)->r[0] * (y + grid(s)->r[1] * z)), sizeof(f64));
}
X void E(Texture3D_Update_A)(H h, H f) { N3 o = { { 0 } }, r = { { grid(O(f))->r[0], grid(O(f))->r[1], grid(O(f))->r[2] } }; E(Texture3D_Update_B)(h, f, o, r, o); }
UP(Texture2D, 1) UP(Texture3D, 1)

/* Entities keep their mesh, model matrix and render configs. */
typedef struct {
	H mesh; u64 wireframe; M4 model;
	struct { Col tint; u64 graticule, pointer, clipped, visible; R3 dir, normal, support; u64 mapping, rescaling, billboard, projection,
		filling, culling, blending, lighting, bounding; Box bounds; u64 layer, outlined, hatched; f64 spacing, thickness; u64 index; } surface;
	struct { Col tint; f64 thickness, dash; u64 clipped, dashed, billboard, visible; R3 dir, normal, support; u64 mapping, blending, bounding;
		Box bounds; u64 layer, outlined, index; } wire;
} En;
#define ENTITY(T) \
	X H E(RenderSystem_Create##T)(H h, H mesh) { Obj *o = keep(#T, sizeof(En)); (void)h; ((En *)o->data)->mesh = mesh; return top(o); } \
	X void E(T##_SetWireframe)(H h, u64 v) { D(En)->wireframe = v; } \
	X void E(T##_SetModelMatrix)(H h, M4 m) { D(En)->model = m; } \
	X void E(T##_SetRenderConfigSurface)(H h, Col tint, u64 g, u64 p, u64 c, u64 v, R3 d, R3 n, R3 s, u64 m, u64 r, u64 b, u64 pp, \
		u64 f, u64 cu, u64 bl, u64 l, u64 bo, Box bx, u64 la, u64 o, u64 ha, f64 hs, f64 ht, u64 i) \
	{ KEEP(En, surface, tint, g, p, c, v, d, n, s, m, r, b, pp, f, cu, bl, l, bo, bx, la, o, ha, hs, ht, i); } \
	UP(T, 1)
ENTITY(Entity) ENTITY(CompositeEntity)
X void E(Entity_Update)(H h, H mesh) { block(O(D(En)->mesh), 0, mesh); }
X void E(CompositeEntity_Update)(H h, u64 i, H mesh) { block(O(D(En)->mesh), i, mesh); }
X void E(Entity_SetRenderConfigWireframe)(H h, Col tint, f64 t, f64 da, u64 c, u64 d, u64 v, R3 dir, R3 n, R3 s, u64 m, u64 b,
	u64 bl, u64 bo, Box bx, u64 la, u64 o, u64 i) { KEEP(En, wire, tint, t, da, c, d, b, v, dir, n, s, m, bl, bo, bx, la, o, i); }
X void E(CompositeEntity_SetRenderConfigWireframe)(H h, Col tint, f64 t, f64 da, u64 c, u64 d, u64 b, u64 v, R3 dir, R3 n, R3 s, u64 m,
	u64 bl, u64 bo, Box bx, u64 la, u64 o, u64 i) { KEEP(En, wire, tint, t, da, c, d, b, v, dir, n, s, m, bl, bo, bx, la, o, i); }

/* A viewport keeps its configs, camera, textures, planes and the entities added under their ids. */
typedef struct { Uid id; H e; u64 kind; } Item;  /* kind: 0 entity, 1 composite entity, 2 clipping entity */
typedef struct {
	u64 enabled, width, height, debug, frames, nplane, nitem; Box bounds; M4 view, proj; H values, colors, matcap, back; R2 offset; N2 res;
	struct { u64 on; R3 normal, position; Col tint; f64 width; } projection;
	struct { u64 on; R3 position; f64 radius; Col tint; } pointer;
	struct { f64 fov, ortho, near, far; R2 scale; u64 mode; } camera;
	struct { u64 projection, background, aa, colorize, fadeout, subdivisions; Col tint; R3 offset, base; f64 line; R3 min, max; } graticule;
	struct { u64 on, data, color, log; f64 min, max; } plotting;
	struct { f64 gamma, brightness, contrast; u64 aa, noise; Col outline; f64 width, margin; } post;
	struct { u64 operation, coloration, volume, shell; Col tint; f64 opacity; } clipping;
	struct { u64 on; Col bl, br, tl, tr; u64 dithering; } background;
	struct { Col ambient, diffuse, specular; f64 hardness; R3 light; f64 matcap; } shading;
	struct { R3 normal, support; f64 thickness; Col tint; } plane[64];
	Item *item;
} Vp;
#define V(n) Ixbera_Engine_Viewport_##n
U void add(H h, Uid id, H e, u64 kind) { Vp *v = D(Vp); v->item = realloc(v->item, (v->nitem + 1) * sizeof *v->item); v->item[v->nitem++] = (Item){ id, e, kind }; }
U void drop(H h, Uid id, u64 kind)
{
	Vp *v = D(Vp);
	for (u64 i = 0; i < v->nitem; i++)
		if (v->item[i].kind == kind && !memcmp(&v->item[i].id, &id, sizeof id)) { memmove(v->item + i, v->item + i + 1, (--v->nitem - i) * sizeof *v->item); break; }
}
X H E(RenderSystem_CreateViewport)(H h) { Obj *o = keep("Viewport", sizeof(Vp)); (void)h; ((Vp *)o->data)->enabled = 1; return top(o); }
UP(Viewport, 1)
X void V(Clear)(H h) { D(Vp)->nitem = D(Vp)->nplane = 0; }
X void V(SetRenderingEnabled)(H h, u64 v) { D(Vp)->enabled = v; }
X H V(GetSurfaceHandle)(H h) { (void)h; return NULL; }  /* nothing is drawn, so there is no surface */
X void V(SetResolution)(H h, u64 w, u64 ht) { D(Vp)->width = w; D(Vp)->height = ht; }
X void V(SetBounds)(H h, Box b) { D(Vp)->bounds = b; }
X void V(SetPlaneProjection)(H h, u64 on, R3 n, R3 p, Col c, f64 w) { KEEP(Vp, projection, on, n, p, c, w); }
X void V(SetPointerConfig)(H h, u64 on, R3 p, f64 r, Col c) { KEEP(Vp, pointer, on, p, r, c); }
X void V(SetCameraConfig)(H h, f64 fov, f64 o, f64 n, f64 f, R2 s, u64 m) { KEEP(Vp, camera, fov, o, n, f, s, m); }
X void V(SetCameraMatrices)(H h, M4 v, M4 p) { D(Vp)->view = v; D(Vp)->proj = p; }
X void V(AddEntity)(H h, Uid id, H e) { add(h, id, e, 0); }
X void V(AddCompositeEntity)(H h, Uid id, H e) { add(h, id, e, 1); }
X void V(AddClippingEntity)(H h, Uid id, H e) { add(h, id, e, 2); }
X void V(RemoveEntity)(H h, Uid id) { drop(h, id, 0); }
X void V(RemoveCompositeEntity)(H h, Uid id) { drop(h, id, 1); }
X void V(RemoveClippingEntity)(H h, Uid id) { drop(h, id, 2); }
X void V(AddPlane)(H h, R3 n, R3 s, f64 t, Col c) { if (D(Vp)->nplane < 64) KEEP(Vp, plane[D(Vp)->nplane++], n, s, t, c); }
X void V(ClearPlanes)(H h) { D(Vp)->nplane = 0; }
X Frag V(ReadOutputFragment)(H h, R2 p) { Frag f = { { 0, 0, 0, 0 }, { { 0 } }, { { 0 } }, { 0, 0 } }; (void)h; (void)p; return f; }
X void V(SetGraticuleConfig)(H h, u64 p, u64 b, u64 a, u64 c, u64 f, u64 s, Col t, R3 o, R3 bs, f64 w, R3 lo, R3 hi)
{ KEEP(Vp, graticule, p, b, a, c, f, s, t, o, bs, w, lo, hi); }
X void V(SetPlottingConfig)(H h, u64 on, u64 d, u64 c, u64 l, f64 lo, f64 hi) { KEEP(Vp, plotting, on, d, c, l, lo, hi); }
X void V(SetPostProcessingConfig)(H h, f64 g, f64 b, f64 c, u64 a, u64 n, Col t, f64 w, f64 m) { KEEP(Vp, post, g, b, c, a, n, t, w, m); }
X void V(SetPlottingValues)(H h, H t) { D(Vp)->values = t; }
X void V(SetPlottingColors)(H h, H t) { D(Vp)->colors = t; }
X void V(SetMatcapTexture)(H h, H t) { D(Vp)->matcap = t; }
X void V(SetBackgroundTexture)(H h, H t) { D(Vp)->back = t; }
X void V(SetBackgroundTextureResolution)(H h, R2 o, N2 r) { D(Vp)->offset = o; D(Vp)->res = r; }
X void V(CaptureDebugFrames)(H h, u64 n) { D(Vp)->debug = n; }
X void V(SetClippingConfig)(H h, u64 o, u64 c, u64 v, u64 s, Col t, f64 op) { KEEP(Vp, clipping, o, c, v, s, t, op); }
X void V(SetBackgroundConfig)(H h, u64 on, Col bl, Col br, Col tl, Col tr, u64 d) { KEEP(Vp, background, on, bl, br, tl, tr, d); }
X void V(SetShadingConfig)(H h, Col a, Col d, Col s, f64 hd, R3 l, f64 m) { KEEP(Vp, shading, a, d, s, hd, l, m); }
X void V(RenderFrame_A)(H h, R2 p) { (void)p; D(Vp)->frames++; }
X void V(RenderFrame_B)(H h, R2 lo, R2 hi) { (void)lo; (void)hi; D(Vp)->frames++; }
X void V(RenderFrame_C)(H h, H t) { (void)t; D(Vp)->frames++; }

/* A shader's compiled data is its source after the macro definitions added before compiling. */
X H E(Shader_Instantiate)(void) { return top(mk("Shader")); }
UP(Shader, 1)
X void E(Shader_AddMacro)(H h, const char *n, const char *d)
{
	Obj *o = O(h); size_t k = strlen(str(o->s[S_A])) + strlen(str(n)) + strlen(str(d)) + 11; char *m = malloc(k);
	snprintf(m, k, "%s#define %s %s\n", str(o->s[S_A]), str(n), str(d)); free(o->s[S_A]); o->s[S_A] = m;
}
X void E(Shader_ClearMacros)(H h) { sset(&O(h)->s[S_A], NULL); }
X u64 E(Shader_CompileFromString)(H h, u64 type, const char *name, const char *entry, const char *src)
{
	Obj *o = O(h); size_t k = strlen(str(o->s[S_A])) + strlen(str(src)) + 1;
	free(o->data); o->data = malloc(k); snprintf((char *)o->data, k, "%s%s", str(o->s[S_A]), str(src)); o->ndata = k - 1;
	sset(&o->s[S_NAME], name); sset(&o->s[S_B], entry); o->v[V_INIT] = 1; memcpy(o->val, &type, sizeof type);
	return 1;
}
X u64 E(Shader_CompileFromResource)(H h, u64 type, const char *name, const char *entry, const char *path)
{
	FILE *f = fopen(str(path), "rb"); char *s; long n; u64 r;
	if (!f) return 0;
	fseek(f, 0, SEEK_END); n = ftell(f); rewind(f); s = calloc(1, n + 1);
	r = fread(s, 1, n, f) == (size_t)n && E(Shader_CompileFromString)(h, type, name, entry, s);
	fclose(f); free(s); return r;
}
X H E(Shader_GetData)(H h) { return O(h)->data; }
X u64 E(Shader_GetDataSize)(H h) { return O(h)->ndata; }
X u64 E(Shader_GetType)(H h) { u64 t; memcpy(&t, O(h)->val, sizeof t); return t; }
X u64 E(Shader_IsCompiled)(H h) { return O(h)->v[V_INIT]; }

/* A video encoder started (Start) appends each frame's pixels, uncompressed, to its data until End. */
static void video_act(Obj *o, const char *c)
{
	if (!strcmp(c, "Start")) free(o->data), o->data = NULL, o->ndata = 0, uset(feat(o, "DataSize"), 0);
	uset(feat(o, "Started"), !strcmp(c, "Start"));
}
X H E(VideoEncoder_Instantiate_A)(void) { return top(mk("VideoEncoder")); }
X H E(VideoEncoder_Instantiate_B)(Uid id) { Obj *o = mk("VideoEncoder"); o->id = id; return top(o); }
UP(VideoEncoder, 3)
X H E(VideoEncoder_AddFrame)(H h, H t)
{
	Obj *o = O(h), *x = O(t);
	if (!*(u64 *)feat(o, "Started")->val) return h;
	o->data = realloc(o->data, o->ndata + x->ndata); memcpy(o->data + o->ndata, x->data, x->ndata); o->ndata += x->ndata;
	uset(feat(o, "DataSize"), o->ndata); return h;
}
X void E(VideoEncoder_RetrieveData)(H h, unsigned char *d) { memcpy(d, O(h)->data, O(h)->ndata); }
