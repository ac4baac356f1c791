/*
 * Stand-in for Ixbera.Common.dll (built as libIxbera.Common.so): shared objects, view models,
 * entities, features, properties, entity lists, commands, splines, textures, render meshes, log
 * pipes, callback registration and licence providers. The licence entry points always refuse: no
 * provider is available, no session opens, nothing is valid and no feature is granted.
 */
#include "runtime.h"

#define P(n) Ixbera_Common_##n
#define C_(a, b) a##b
#define C(a, b) C_(a, b)
#define UP(T, d) X H C(T, _Upcast)(H h) { return up(h, d); }
#define GS_U(T, N, slot) X u64 C(T, _Get##N)(H h) { return O(h)->v[slot]; } X void C(T, _Set##N)(H h, u64 v) { O(h)->v[slot] = v; }
#define GS_S(T, N, slot) X const char *C(T, _Get##N)(H h) { return str(O(h)->s[slot]); } \
	X void C(T, _Set##N)(H h, const char *v) { sset(&O(h)->s[slot], v); }
#define EV(T, N, e) X void C(T, _Subscribe##N)(H h, void *c) { sub(h, e, c); } X void C(T, _Unsubscribe##N)(H h, void *c) { unsub(h, e, c); }
#define MAKE(T, N, d) X H C(T, _Instantiate)(void) { return top(mk(N)); } UP(T, d)
#define PROP(N, Ty) DEFSET(set_##N, Ty) MAKE(P(Binding_##N), #N, ti(#N)->depth) \
	X Ty P(Binding_##N##_GetValue)(H h) { Ty v; memcpy(&v, O(h)->val, sizeof v); return v; } \
	X void P(Binding_##N##_SetValue)(H h, Ty v) { set_##N(O(h), v); } \
	EV(P(Binding_##N), ValueChanged, E_CHANGED) EV(P(Binding_##N), ValueExpired, E_EXPIRED)

/* Shared objects: the instance type is the name under which the wrapper's factory is registered. */
X const char *P(SharedObject_GetInstanceType)(H h) { return O(h)->ti->name; }
X H P(SharedObject_GetInstanceHandle)(H h) { return top(O(h)); }
X int32_t P(SharedObject_AcquireReference)(H h) { int r; pthread_mutex_lock(&G); r = ++O(h)->refs; pthread_mutex_unlock(&G); return r; }
X int32_t P(SharedObject_ReleaseReference)(H h) { int r; pthread_mutex_lock(&G); r = --O(h)->refs; pthread_mutex_unlock(&G); return r; }
X int32_t P(SharedObject_GetReferenceCount)(H h) { return O(h)->refs; }
X void P(SharedObject_LockAccess)(H h) { pthread_mutex_lock(&O(h)->lock); }
X u64 P(SharedObject_TryLockAccess)(H h) { return pthread_mutex_trylock(&O(h)->lock) == 0; }
X void P(SharedObject_UnlockAccess)(H h) { pthread_mutex_unlock(&O(h)->lock); }

/* Log pipes and callbacks that the managed side registers. */
static void (*pipes[4])(const char *);
static void logmsg(int pipe, const char *text) { if (pipes[pipe]) pipes[pipe](text); }
#define PIPE(N, i) X void P(Log_Set##N##Pipe)(void (*c)(const char *)) { pipes[i] = c; } X void P(Log_Unset##N##Pipe)(void) { pipes[i] = NULL; }
PIPE(Debug, 0) PIPE(Report, 1) PIPE(Warning, 2) PIPE(Failure, 3)
static void *readText, *idFns[8], *timeFns[3], *hotkeyFns[2], *lockFns[2];
X void P(AssemblyResources_SetCallbackReadText)(void *c) { readText = c; }
X void P(AssemblyResources_UnsetCallbackReadText)(void) { readText = NULL; }
X void P(UniqueId_InitializeType)(void *a, void *b, void *c, void *d, void *e, void *f, void *g, void *i)
{ void *v[8] = { a, b, c, d, e, f, g, i }; memcpy(idFns, v, sizeof v); }
X void P(Timestamp_InitializeType)(void *a, void *b, void *c) { timeFns[0] = a; timeFns[1] = b; timeFns[2] = c; }
X void P(Input_Hotkey_InitializeType)(void *a, void *b) { hotkeyFns[0] = a; hotkeyFns[1] = b; }
X H P(Threading_SharedLock_InitializeType)(void *a, void *b) { lockFns[0] = a; lockFns[1] = b; return NULL; }

/* View models, features, entities. */
X H P(Binding_ViewModel_SubscribeMemberChanged)(H h, void *c) { sub(h, E_MEMBER, c); return h; }
X H P(Binding_ViewModel_UnsubscribeMemberChanged)(H h, void *c) { unsub(h, E_MEMBER, c); return h; }
X Uid P(Binding_ViewModel_GetId)(H h) { return O(h)->id; }
X const char *P(Binding_ViewModel_GetName)(H h) { return str(O(h)->s[S_NAME]); }
X void P(Binding_ViewModel_SetName)(H h, const char *v)
{
	Obj *o = O(h); void *c[NCB];
	if (!strcmp(str(o->s[S_NAME]), str(v))) return;
	sset(&o->s[S_NAME], v); snap(o, E_MEMBER, c);
	for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H, const char *))c[i])(F(o, 1), "Name");
}
UP(P(Binding_ViewModel), 1)
GS_S(P(Binding_Feature), Caption, S_CAPTION) GS_S(P(Binding_Feature), Description, S_DESC)
GS_U(P(Binding_Feature), Visible, V_VISIBLE) GS_U(P(Binding_Feature), Focused, V_FOCUSED) UP(P(Binding_Feature), 2)
X u64 P(Binding_Entity_GetInitialized)(H h) { return O(h)->v[V_INIT]; }
X u64 P(Binding_Entity_GetDestroyed)(H h) { return O(h)->v[V_DESTROYED]; }
GS_U(P(Binding_Entity), Persistent, V_PERSIST) GS_U(P(Binding_Entity), Restricted, V_RESTRICT)
X void P(Binding_Entity_Initialize)(H h, H deps) { (void)deps; O(h)->v[V_INIT] = 1; }
X void P(Binding_Entity_Destroy)(H h) { O(h)->v[V_DESTROYED] = 1; }
X void P(Binding_Entity_RaiseInspectorOpen)(H h) { (void)h; }
X void P(Binding_Entity_RaiseInspectorClose)(H h) { (void)h; }
X u64 P(Binding_Entity_GetFeatureCount)(H h) { return O(h)->nfeat; }
X H P(Binding_Entity_GetFeature)(H h, u64 i) { return i < O(h)->nfeat ? top(O(h)->feat[i]) : NULL; }
UP(P(Binding_Entity), 2)
X void P(Binding_HierarchicalEntity_LinkParent)(H h, H parent) { relink(O(h), O(parent)); }
X void P(Binding_HierarchicalEntity_UnlinkSubtree)(H h) { relink(O(h), NULL); }
UP(P(Binding_HierarchicalEntity), 3)

/* Properties. */
GS_U(P(Binding_Property), Editable, V_EDIT) GS_U(P(Binding_Property), Mutable, V_MUTABLE)
GS_U(P(Binding_Property), Persistence, V_PERSISTENCE) UP(P(Binding_Property), 3)
GS_S(P(Binding_PropertyNumeric), Unit, S_UNIT) GS_U(P(Binding_PropertyNumeric), Precision, V_PRECISION)
UP(P(Binding_PropertyNumeric), 4) UP(P(Binding_PropertyScalar), 5)
PROP(PropertyReal, f64) PROP(PropertyInteger, i64) PROP(PropertyNatural, u64) PROP(PropertyUniqueId, Uid)
PROP(PropertyLogical, u64) PROP(PropertyEnumeration, u64) PROP(PropertyColor, Col) PROP(PropertyEntity, H)
X H P(Binding_PropertyLogical_GetToggleCommand)(H h) { return part(h, 0); }
X H P(Binding_PropertyEnumeration_GetIncrementCommand)(H h) { return part(h, 0); }
X H P(Binding_PropertyEnumeration_GetDecrementCommand)(H h) { return part(h, 1); }
GS_S(P(Binding_PropertyEnumeration), Legend, S_LEGEND)
typedef struct { f64 v[3]; } R3;
PROP(PropertyReal3, R3) PROP(PropertyAlignedBox, Box)
X H P(Binding_PropertyReal3_GetComponent)(H h, u64 i) { return part(h, i < 3 ? (int)i : 3); }
typedef struct { f64 v[2]; } R2;
PROP(PropertyReal2, R2) X H P(Binding_PropertyReal2_GetComponent)(H h, u64 i) { return part(h, i < 2 ? (int)i : 2); }
typedef struct { f64 v[4]; } R4;
PROP(PropertyQuaternion, R4) X H P(Binding_PropertyQuaternion_GetComponent)(H h, u64 i) { return part(h, i < 4 ? (int)i : 4); }
#define BOX(N, i) X H P(Binding_PropertyAlignedBox_Get##N##ComponentProperty)(H h) { return part(h, i); }
BOX(Min, 0) BOX(Max, 1) BOX(Center, 2) BOX(Size, 3)
UP(P(Binding_PropertyComposite), 5) UP(P(Binding_PropertyVector), 6)
X u64 P(Binding_PropertyComposite_GetComponentCount)(H h) { return O(h)->ti->nsub; }
GS_U(P(Binding_PropertyVector), Alignment, V_ALIGN)
#define COMPONENT(N, i) X H P(Binding_PropertyColor_GetComponent##N)(H h) { return part(h, i); }
COMPONENT(R, 0) COMPONENT(G, 1) COMPONENT(B, 2) COMPONENT(A, 3)
MAKE(P(Binding_PropertyString), "PropertyString", 4) EV(P(Binding_PropertyString), ValueChanged, E_CHANGED)
EV(P(Binding_PropertyString), ValueExpired, E_EXPIRED)
GS_S(P(Binding_PropertyString), Pattern, S_PATTERN) GS_U(P(Binding_PropertyString), Multiline, V_MULTILINE)
X u64 P(Binding_PropertyString_GetLength)(H h) { return strlen(str(O(h)->s[S_TEXT])); }
X const char *P(Binding_PropertyString_GetValue)(H h) { return str(O(h)->s[S_TEXT]); }
X u64 P(Binding_PropertyString_GetMatch)(H h) { (void)h; return 1; }
X void P(Binding_PropertyString_SetMatch)(H h, u64 v) { (void)h; (void)v; }
X void P(Binding_PropertyString_SetValue)(H h, const char *v)
{
	Obj *o = O(h); void *c[NCB]; char *a = strdup(str(o->s[S_TEXT]));
	if (strcmp(a, str(v))) {
		snap(o, E_EXPIRED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(const char *, const char *))c[i])(a, str(v));
		sset(&o->s[S_TEXT], str(v));
		snap(o, E_CHANGED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(const char *, const char *))c[i])(a, o->s[S_TEXT]);
	}
	free(a);
}

/* Entity lists hold the handles they are given and report insertions (0) and removals (1). */
MAKE(P(Binding_EntityList), "EntityList", 3) EV(P(Binding_EntityList), ItemsChanged, E_ITEMS)
X u64 P(Binding_EntityList_Count)(H h) { return O(h)->nitem; }
X u64 P(Binding_EntityList_Find)(H h, H item) { return list_find(O(h), item); }
X H P(Binding_EntityList_Get)(H h, u64 i) { return i < O(h)->nitem ? O(h)->item[i] : NULL; }
X void P(Binding_EntityList_Set)(H h, u64 i, H item) { if (i < O(h)->nitem) list_remove(O(h), i), list_insert(O(h), i, item); }
X void P(Binding_EntityList_Add)(H h, H item) { list_insert(O(h), (u64)-1, item); }
X void P(Binding_EntityList_Insert)(H h, u64 i, H item) { list_insert(O(h), i, item); }
X void P(Binding_EntityList_Remove_A)(H h, u64 i) { list_remove(O(h), i); }
X u64 P(Binding_EntityList_Remove_B)(H h, H item) { u64 i = list_find(O(h), item); list_remove(O(h), i); return i != (u64)-1; }
X void P(Binding_EntityList_Clear)(H h) { while (O(h)->nitem) list_remove(O(h), O(h)->nitem - 1); }

/* Commands run the action of the entity or property that owns them. */
MAKE(P(Binding_Command), "Command", 3)
GS_U(P(Binding_Command), Hotkey, V_HOTKEY) GS_U(P(Binding_Command), Glyph, V_GLYPH) GS_U(P(Binding_Command), Enabled, V_ENABLED)
GS_U(P(Binding_Command), Requirements, V_REQUIRE)
X u64 P(Binding_Command_GetExcluded)(H h) { return !O(h)->v[V_ENABLED]; }
X void P(Binding_Command_Execute)(H h)
{
	Obj *o = O(h);
	if (o->v[V_ENABLED] && o->owner && o->owner->ti->act) o->owner->ti->act(o->owner, str(o->s[S_CAPTION]));
}

/* Curves and splines. */
UP(P(Data_Curve), 3) UP(P(Data_Spline), 4) EV(P(Data_Spline), Modified, E_ITEMS)
UP(P(Data_SplineKnot), 3) EV(P(Data_SplineKnot), Modified, E_ITEMS)
UP(P(Data_SplineReal), 5)
X H P(Data_SplineReal_Instantiate_A)(void) { return top(mk("SplineReal")); }
X H P(Data_SplineReal_Instantiate_B)(Uid id) { Obj *o = mk("SplineReal"); o->id = id; return top(o); }
X void P(Data_SplineReal_Append)(H h, f64 t, f64 v) { spline_append(O(h), t, v); }
X f64 P(Data_SplineReal_Evaluate)(H h, f64 t) { return spline_eval(O(h), t, 0); }
X f64 P(Data_SplineReal_Derive)(H h, f64 t) { return spline_eval(O(h), t, 1); }
X f64 P(Data_SplineReal_Integrate)(H h, f64 t0, f64 t1)
{
	f64 s = 0, d = (t1 - t0) / 256;
	for (int i = 0; i < 256; i++) s += d * spline_eval(O(h), t0 + (i + 0.5) * d, 0);
	return s;
}
X void P(Data_SplineReal_CopyFrom)(H h, H src) { spline_copy(O(h), O(src)); }
X void P(Data_SplineReal_CopyTo)(H h, H dst) { spline_copy(O(dst), O(h)); }
X H P(Data_SplineKnotReal_Instantiate_A)(void) { return top(mk("SplineKnotReal")); }
X H P(Data_SplineKnotReal_Instantiate_B)(Uid id) { Obj *o = mk("SplineKnotReal"); o->id = id; return top(o); }
X void P(Data_SplineKnotReal_CopyFrom)(H h, H src) { copy_entity(O(h), O(src)); }
X void P(Data_SplineKnotReal_CopyTo)(H h, H dst) { copy_entity(O(dst), O(h)); }
UP(P(Data_SplineKnotReal), 4)

/* Render meshes hold the vertices, edges and triangles written to them; nothing is drawn. */
X H P(Data_RenderMesh_Instantiate_A)(void) { return top(mk("RenderMesh")); }
X H P(Data_RenderMesh_Instantiate_B)(Uid id) { Obj *o = mk("RenderMesh"); o->id = id; return top(o); }
UP(P(Data_RenderMesh), 3)
X void P(Data_RenderMesh_OnDataChangedSubscribe)(H h, void *c) { sub(h, E_ITEMS, c); }
X void P(Data_RenderMesh_OnDataChangedUnsubscribe)(H h, void *c) { unsub(h, E_ITEMS, c); }
typedef struct { u64 v[3]; } N3;
static u64 cnt(H h, const char *n) { u64 v = 0; memcpy(&v, feat(O(h), n)->val, sizeof v); return v; }
/* The data holds positions, normals, edges and triangles in turn; k picks one of them. */
static unsigned char *mesh(H h, int k)
{ u64 nv = cnt(h, "VertexCount"), ne = cnt(h, "WireframeEdgeCount"); size_t at[] = { 0, nv * 24, nv * 48, nv * 48 + ne * 16 }; return O(h)->data + at[k]; }
X H P(Data_RenderMesh_SetData)(H h, u64 nv, u64 ne, u64 nt, const R3 *p, const R3 *n, const N2 *e, const N3 *t)
{
	Obj *o = O(h); size_t sz = (nv * 6 + ne * 2 + nt * 3) * 8; unsigned char *d = calloc(1, sz + 1); void *c[NCB];
	if (p) memcpy(d, p, nv * 24);
	if (n) memcpy(d + nv * 24, n, nv * 24);
	if (e) memcpy(d + nv * 48, e, ne * 16);
	if (t) memcpy(d + nv * 48 + ne * 16, t, nt * 24);
	free(o->data); o->data = d; o->ndata = sz;
	uset(feat(o, "VertexCount"), nv); uset(feat(o, "WireframeEdgeCount"), ne); uset(feat(o, "SurfaceTriangleCount"), nt); uset(feat(o, "Empty"), !nv);
	{ Box b = { { __DBL_MAX__, __DBL_MAX__, __DBL_MAX__, -__DBL_MAX__, -__DBL_MAX__, -__DBL_MAX__ } };  /* the bounds of the positions, empty without any */
	  for (u64 i = 0; p && i < nv; i++) for (int k = 0; k < 6; k++) if (k < 3 ? p[i].v[k] < b.v[k] : p[i].v[k - 3] > b.v[k]) b.v[k] = p[i].v[k % 3];
	  bset(feat(o, "Bounds"), b); }
	snap(o, E_ITEMS, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H))c[i])(h);
	return h;
}
X H P(Data_RenderMesh_SetWireframeData)(H h, u64 nv, u64 ne, const R3 *p, const R3 *n, const N2 *e) { return P(Data_RenderMesh_SetData)(h, nv, ne, 0, p, n, e, NULL); }
X H P(Data_RenderMesh_SetSurfaceData)(H h, u64 nv, u64 nt, const R3 *p, const R3 *n, const N3 *t) { return P(Data_RenderMesh_SetData)(h, nv, 0, nt, p, n, NULL, t); }
X void P(Data_RenderMesh_Clear)(H h) { P(Data_RenderMesh_SetData)(h, 0, 0, 0, NULL, NULL, NULL, NULL); }
/* A transform scales, rotates (unit quaternion x, y, z, w) and translates the positions, and rotates the normals. */
X void P(Data_RenderMesh_ApplyTransform)(H h, R3 s, R4 q, R3 t)
{
	for (u64 i = 0, nv = cnt(h, "VertexCount"); i < 2 * nv; i++) {
		f64 *v = (f64 *)(O(h)->data + i * 24), c[3], d[3];
		for (int k = 0; k < 3; k++) v[k] *= i < nv ? s.v[k] : 1;
		for (int k = 0; k < 3; k++) c[k] = q.v[(k + 1) % 3] * v[(k + 2) % 3] - q.v[(k + 2) % 3] * v[(k + 1) % 3];
		for (int k = 0; k < 3; k++) d[k] = q.v[(k + 1) % 3] * c[(k + 2) % 3] - q.v[(k + 2) % 3] * c[(k + 1) % 3];
		for (int k = 0; k < 3; k++) v[k] += 2 * (q.v[3] * c[k] + d[k]) + (i < nv ? t.v[k] : 0);
	}
}
X void P(Data_RenderMesh_CopyFrom)(H h, H s)
{ P(Data_RenderMesh_SetData)(h, cnt(s, "VertexCount"), cnt(s, "WireframeEdgeCount"), cnt(s, "SurfaceTriangleCount"), (R3 *)mesh(s, 0), (R3 *)mesh(s, 1), (N2 *)mesh(s, 2), (N3 *)mesh(s, 3)); }
X void P(Data_RenderMesh_CopyTo)(H h, H d) { P(Data_RenderMesh_CopyFrom)(d, h); }
X u64 P(Data_RenderMesh_HasWireframe)(H h) { return cnt(h, "WireframeEdgeCount") > 0; }
X u64 P(Data_RenderMesh_HasSurface)(H h) { return cnt(h, "SurfaceTriangleCount") > 0; }
X R3 P(Data_RenderMesh_GetVertexPosition)(H h, u64 i) { R3 r; memcpy(&r, mesh(h, 0) + i * 24, sizeof r); return r; }
X R3 P(Data_RenderMesh_GetVertexNormal)(H h, u64 i) { R3 r; memcpy(&r, mesh(h, 1) + i * 24, sizeof r); return r; }
X N2 P(Data_RenderMesh_GetWireframeEdge)(H h, u64 i) { N2 r; memcpy(&r, mesh(h, 2) + i * 16, sizeof r); return r; }
X N3 P(Data_RenderMesh_GetSurfaceTriangle)(H h, u64 i) { N3 r; memcpy(&r, mesh(h, 3) + i * 24, sizeof r); return r; }

/* Textures hold their pixels. */
static Obj *texture(N2 r, Col c)
{
	Obj *o = mk("Texture2d"); o->res = r; o->def = c; o->ndata = r.v[0] * r.v[1] * sizeof c; o->data = malloc(o->ndata + 1);
	for (size_t i = 0; i < o->ndata; i += sizeof c) memcpy(o->data + i, &c, sizeof c);
	return o;
}
static void texture_changed(Obj *o) { void *c[NCB]; snap(o, E_ITEMS, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H))c[i])(F(o, 3)); }
static u64 pixel(Obj *o, N2 p) { return p.v[1] * o->res.v[0] + p.v[0]; }
X H P(Data_Texture2d_Instantiate_A)(N2 r, Col c) { return top(texture(r, c)); }
X H P(Data_Texture2d_Instantiate_B)(Uid id) { N2 r = { { 0, 0 } }; Col c = { 0, 0, 0, 0 }; Obj *o = texture(r, c); o->id = id; return top(o); }
UP(P(Data_Texture2d), 3) EV(P(Data_Texture2d), DataChanged, E_ITEMS)
X u64 P(Data_Texture2d_GetAllocated)(H h) { return O(h)->ndata > 0; }
X N2 P(Data_Texture2d_GetResolution)(H h) { return O(h)->res; }
X u64 P(Data_Texture2d_GetSize)(H h) { return O(h)->ndata / sizeof(Col); }
X Col P(Data_Texture2d_GetDefaultValue)(H h) { return O(h)->def; }
X Col P(Data_Texture2d_GetValue_A)(H h, u64 i) { Col c = O(h)->def; if (i < O(h)->ndata / 4) memcpy(&c, O(h)->data + i * 4, 4); return c; }
X Col P(Data_Texture2d_GetValue_B)(H h, N2 p) { return P(Data_Texture2d_GetValue_A)(h, pixel(O(h), p)); }
X void P(Data_Texture2d_SetValue_A)(H h, u64 i, Col c) { if (i < O(h)->ndata / 4) memcpy(O(h)->data + i * 4, &c, 4), texture_changed(O(h)); }
X void P(Data_Texture2d_SetValue_B)(H h, N2 p, Col c) { P(Data_Texture2d_SetValue_A)(h, pixel(O(h), p), c); }
X void P(Data_Texture2d_CopyTo_A)(H h, Col *d) { memcpy(d, O(h)->data, O(h)->ndata); }
X void P(Data_Texture2d_CopyFrom_A)(H h, const Col *d) { memcpy(O(h)->data, d, O(h)->ndata); texture_changed(O(h)); }
X void P(Data_Texture2d_Clear)(H h) { Obj *o = O(h); for (size_t i = 0; i < o->ndata; i += 4) memcpy(o->data + i, &o->def, 4); texture_changed(o); }
X N2 P(Data_Texture2d_IndexToPixel)(H h, u64 i) { N2 p = { { i % (O(h)->res.v[0] ? O(h)->res.v[0] : 1), i / (O(h)->res.v[0] ? O(h)->res.v[0] : 1) } }; return p; }
X u64 P(Data_Texture2d_PixelToIndex)(H h, N2 p) { return pixel(O(h), p); }
X u64 P(Data_Texture2d_GetDataSize)(H h) { return sizeof(N2) + sizeof(Col) + O(h)->ndata; }
X void P(Data_Texture2d_Serialize)(H h, unsigned char *d)
{ Obj *o = O(h); memcpy(d, &o->res, sizeof o->res); memcpy(d + sizeof o->res, &o->def, sizeof o->def); memcpy(d + sizeof o->res + sizeof o->def, o->data, o->ndata); }
X void P(Data_Texture2d_Deserialize)(H h, const unsigned char *d)
{
	Obj *o = O(h); memcpy(&o->res, d, sizeof o->res); memcpy(&o->def, d + sizeof o->res, sizeof o->def);
	o->ndata = o->res.v[0] * o->res.v[1] * 4; o->data = realloc(o->data, o->ndata + 1);
	memcpy(o->data, d + sizeof o->res + sizeof o->def, o->ndata); texture_changed(o);
}
X H P(Data_Texture2d_CreateGradient)(N2 r, Col tl, Col tr, Col bl, Col br)
{
	Obj *o = texture(r, tl);
	for (u64 y = 0; y < r.v[1]; y++) for (u64 x = 0; x < r.v[0]; x++) {
		f64 u = r.v[0] > 1 ? (f64)x / (r.v[0] - 1) : 0, v = r.v[1] > 1 ? (f64)y / (r.v[1] - 1) : 0;
		const uint8_t *a = &tl.r, *b = &tr.r, *c = &bl.r, *d = &br.r; uint8_t *p = o->data + 4 * (y * r.v[0] + x);
		for (int k = 0; k < 4; k++) p[k] = (uint8_t)((a[k] * (1 - u) + b[k] * u) * (1 - v) + (c[k] * (1 - u) + d[k] * u) * v + 0.5);
	}
	return top(o);
}

/* Task infos of native tasks. */
MAKE(P(Threading_TaskInfo), "TaskInfo", 1)
X f64 P(Threading_TaskInfo_GetProgress)(H h) { return task(h)->progress; } X void P(Threading_TaskInfo_SetProgress)(H h, f64 v) { task(h)->progress = v; }
X u64 P(Threading_TaskInfo_GetResult)(H h) { return task(h)->result; } X void P(Threading_TaskInfo_SetResult)(H h, u64 v) { task(h)->result = v; }
X u64 P(Threading_TaskInfo_GetStatus)(H h) { return task(h)->status; } X void P(Threading_TaskInfo_SetStatus)(H h, u64 v) { task(h)->status = v; }
X void P(Threading_TaskInfo_CheckStatus)(H h) { (void)h; }

/* Regular fields (see field in runtime.h) report updates as item events; the fast marching method
   fills its output field plainly. */
UP(P(Data_RegularField), 3)
X void P(Data_RegularField_OnUpdateSubscribe)(H h, void *c) { sub(h, E_ITEMS, c); }
X void P(Data_RegularField_OnUpdateUnsubscribe)(H h, void *c) { unsub(h, E_ITEMS, c); }
X u64 P(Data_RegularField_GetCellCount)(H h) { return cells(O(h)); }
X N3 P(Data_RegularField_GetGridResolution)(H h) { N3 r; memcpy(&r, grid(O(h))->r, sizeof r); return r; }
X Box P(Data_RegularField_GetWorldBounds)(H h) { return grid(O(h))->b; }
typedef struct { i64 v[3]; } I3;
#define FIELD(N, T) X H P(Data_##N##_Instantiate_B)(Box b, N3 r, T d) { return top(field(#N, b, r.v, &d, sizeof d)); } UP(P(Data_##N), 4) \
	X T P(Data_##N##_GetValue_A)(H h, u64 i) { T v; memcpy(&v, cell(O(h), i), sizeof v); return v; } \
	X void P(Data_##N##_SetValue_A)(H h, u64 i, T v) { memcpy(cell(O(h), i), &v, sizeof v); }
FIELD(DenseScalarFieldReal, f64) FIELD(DenseScalarFieldInteger, i64) FIELD(DenseDataFieldUniqueId, Uid)
FIELD(DenseVectorFieldReal3, R3) FIELD(DenseVectorFieldInteger3, I3)
#define EXTREME(N, OP) X f64 P(Data_DenseScalarFieldReal_Get##N##Value)(H h) \
	{ f64 m = 0, v; for (u64 i = 0; i < cells(O(h)); i++) { memcpy(&v, cell(O(h), i), sizeof v); if (!i || v OP m) m = v; } return m; }
EXTREME(Min, <) EXTREME(Max, >)
X void P(Algorithm_FastMarchingMethod_Execute_E)(H t, H global, H domains, H out, Uid id, u64 accurate)
{ (void)global; (void)domains; (void)id; (void)accurate; fill_plain(O(out)); task_done(t); }

/* Grid ranges (min, end) and cell sizes of regular fields, dense cells by grid position; a sparse
   field is kept as a plain grid. A composite mesh holds one render mesh per block of its grid. */
typedef struct { u64 min[3], max[3]; } Rng;
static u64 at(Obj *o, N3 p) { return p.v[0] + grid(o)->r[0] * (p.v[1] + grid(o)->r[1] * p.v[2]); }
static R3 size(Obj *o) { R3 s; for (int k = 0; k < 3; k++) s.v[k] = (grid(o)->b.v[k + 3] - grid(o)->b.v[k]) / (grid(o)->r[k] ? grid(o)->r[k] : 1); return s; }
X Rng P(Data_RegularField_GetGridRange)(H h) { Rng r = { { 0 }, { 0 } }; memcpy(r.max, grid(O(h))->r, sizeof r.max); return r; }
X R3 P(Data_RegularField_GetCellSize)(H h) { return size(O(h)); }
X Box P(Data_RegularField_RangeToBounds)(H h, Rng r)
{ Box b; R3 s = size(O(h)); for (int k = 0; k < 3; k++) b.v[k] = grid(O(h))->b.v[k] + s.v[k] * r.min[k], b.v[k + 3] = grid(O(h))->b.v[k] + s.v[k] * r.max[k]; return b; }
#define GRID(N, T) X T P(Data_##N##_GetValue_B)(H h, N3 p) { return P(Data_##N##_GetValue_A)(h, at(O(h), p)); } \
	X void P(Data_##N##_SetValue_B)(H h, N3 p, T v) { P(Data_##N##_SetValue_A)(h, at(O(h), p), v); } \
	X T P(Data_##N##_GetDefaultValue)(H h) { T v; memcpy(&v, grid(O(h))->def, sizeof v); return v; } \
	X void P(Data_##N##_Fill)(H h, T v) { for (u64 i = 0; i < cells(O(h)); i++) memcpy(cell(O(h), i), &v, sizeof v); }
GRID(DenseScalarFieldReal, f64) GRID(DenseDataFieldUniqueId, Uid)
#define SPARSE(N, T) X H P(Data_##N##_Instantiate)(Box b, N3 r, T d) { return top(field(#N, b, r.v, &d, sizeof d)); } UP(P(Data_##N), 4)
SPARSE(SparseScalarFieldReal, f64) SPARSE(SparseDataFieldUniqueId, Uid)
X H P(Data_CompositeMesh_Instantiate)(Box b, N3 r)
{
	Obj *o = mk("CompositeMesh"); (void)b; memcpy(o->val, &r, sizeof r);
	for (u64 i = 0; i < r.v[0] * r.v[1] * r.v[2]; i++) { Obj *m = mk("RenderMesh"); m->refs = 1; list_insert(o, (u64)-1, top(m)); }
	return top(o);
}
UP(P(Data_CompositeMesh), 3)
X void P(Data_CompositeMesh_OnBlockDataChangedSubscribe)(H h, void *c) { sub(h, E_CHANGED, c); }
X void P(Data_CompositeMesh_OnBlockDataChangedUnsubscribe)(H h, void *c) { unsub(h, E_CHANGED, c); }
X u64 P(Data_CompositeMesh_GetBlockCount)(H h) { return O(h)->nitem; }
X H P(Data_CompositeMesh_GetBlock_A)(H h, u64 i) { return i < O(h)->nitem ? O(h)->item[i] : NULL; }
X H P(Data_CompositeMesh_GetBlock_B)(H h, N3 p) { u64 *r = (u64 *)O(h)->val; return P(Data_CompositeMesh_GetBlock_A)(h, p.v[0] + r[0] * (p.v[1] + r[1] * p.v[2])); }
MAKE(P(Data_FaceTree), "FaceTree", 1)
X void P(Algorithm_FastMarchingMethod_Execute_A)(H field, Rng r, f64 threshold, f64 depth, u64 accurate)
{ (void)r; (void)threshold; (void)depth; (void)accurate; fill_plain(O(field)); }

/* Licence providers: the stand-in has none, so every check refuses and no session ever opens. */
static H current;
X H P(Protection_LicenseProvider_GetCurrent)(void) { return current; }
X void P(Protection_LicenseProvider_SetCurrent)(H h) { current = h; }
X H P(Protection_LicenseProvider_GetSession)(H h) { (void)h; return NULL; }
X void P(Protection_LicenseProvider_BeginSession)(H h) { (void)h; logmsg(2, "No license provider is available to this build; no session was opened."); }
X void P(Protection_LicenseProvider_EndSession)(H h) { (void)h; }
X void P(Protection_LicenseProvider_UpdateSession)(H h) { (void)h; }
X u64 P(Protection_LicenseProvider_CheckAvailability)(H h) { (void)h; return 0; }
UP(P(Protection_LicenseProvider), 1)
MAKE(P(Protection_LicenseUplink), "LicenseUplink", 2)
GS_S(P(Protection_LicenseUplink), UserLogin, S_A) GS_S(P(Protection_LicenseUplink), UserPassword, S_B)
GS_S(P(Protection_LicenseUplink), RemoteHost, S_C)
MAKE(P(Protection_LicenseDongle), "LicenseDongle", 2)
X u64 P(Protection_LicenseDongle_GetDeviceHandle)(H h) { (void)h; return 0; }
X Uid P(Protection_LicenseDongle_GetDeviceId)(H h) { Uid v; memcpy(&v, O(h)->val, sizeof v); return v; }
X void P(Protection_LicenseDongle_SetDeviceId)(H h, Uid v) { memcpy(O(h)->val, &v, sizeof v); }
X Uid P(Protection_LicenseDongle_GetDevicePassCode)(H h) { Uid v; memcpy(&v, &O(h)->res, sizeof v); return v; }
X void P(Protection_LicenseDongle_SetDevicePassCode)(H h, Uid v) { memcpy(&O(h)->res, &v, sizeof v); }
X Tst P(Protection_LicenseDongle_CheckCurrentTime)(H h) { Tst t = { 0 }; (void)h; return t; }
X Tst P(Protection_LicenseDongle_CheckExpiryTime)(H h) { Tst t = { 0 }; (void)h; return t; }
X u64 P(Protection_LicenseDongle_CheckValidity)(H h) { (void)h; return 0; }
X void P(Protection_LicenseDongle_FindDeviceHandle)(H h) { (void)h; }
X const char *P(Protection_LicenseDongle_CreateRenewalRequest)(H h) { (void)h; return ""; }
X u64 P(Protection_LicenseDongle_ApplyRenewalCode)(H h, const char *code) { (void)h; (void)code; return 0; }
X Uid P(Protection_LicenseSession_GetSessionId)(H h) { Uid v = { 0, 0 }; (void)h; return v; }
X Uid P(Protection_LicenseSession_GetLicenseId)(H h) { Uid v = { 0, 0 }; (void)h; return v; }
X const char *P(Protection_LicenseSession_GetTenantName)(H h) { (void)h; return ""; }
X Tst P(Protection_LicenseSession_GetCurrentTime)(H h) { Tst t = { 0 }; (void)h; return t; }
X Tst P(Protection_LicenseSession_GetIssueTime)(H h) { Tst t = { 0 }; (void)h; return t; }
X Tst P(Protection_LicenseSession_GetExpiryTime)(H h) { Tst t = { 0 }; (void)h; return t; }
X u64 P(Protection_LicenseSession_GetProductFeatures)(H h) { (void)h; return 0; }
X u64 P(Protection_LicenseSession_GetUsageContext)(H h) { (void)h; return 0; }
X u64 P(Protection_LicenseSession_IsValid)(H h) { (void)h; return 0; }
UP(P(Protection_LicenseSession), 1)
