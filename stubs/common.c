/*
 * Stand-in for Ixbera.Common.dll (built as libIxbera.Common.so): shared objects and collections,
 * view models, entities, features, properties, entity lists, commands, splines, textures, render
 * meshes, regular fields, face trees, plain algorithms, log pipes, callback registration and
 * licence providers. The licence entry points always refuse: no provider is available, no session
 * opens, nothing is valid and no feature is granted.
 */
struct Obj;
static void hull_act(struct Obj *, const char *); static void pca_act(struct Obj *, const char *); static void b64_act(struct Obj *, const char *);
#define CURVE "PropertyReal:ParameterMin PropertyReal:ParameterMax PropertyString:ParameterSymbol PropertyString:ParameterName " \
	"PropertyString:ParameterUnit PropertyString:ValueSymbol PropertyString:ValueName PropertyString:ValueUnit PropertyColor:Tint " \
	"PropertyEnumeration:Interpolation PropertyEnumeration:Extrapolation EntityList:Knots "
#define VEC(N, S, n) { "Property" #N, 7, 0, "Property" #S, n }
#define SPL(n) { "SplineReal" #n, 5, CURVE "PropertyReal" #n ":ValueMin PropertyReal" #n ":ValueMax" }, \
	{ "SplineKnotReal" #n, 4, "PropertyReal:Parameter PropertyReal" #n ":Value" }
#define LOCAL_TYPES { "PropertyHandle", 4 }, { "PropertyTimestamp", 4 }, VEC(Real4, Real, 4), VEC(Real2x2, Real, 4), \
	VEC(Real3x3, Real, 9), VEC(Real4x4, Real, 16), VEC(Integer2, Integer, 2), VEC(Integer3, Integer, 3), VEC(Integer4, Integer, 4), \
	VEC(Integer2x2, Integer, 4), VEC(Integer3x3, Integer, 9), VEC(Integer4x4, Integer, 16), VEC(Natural2, Natural, 2), \
	VEC(Natural3, Natural, 3), VEC(Natural4, Natural, 4), VEC(Natural2x2, Natural, 4), VEC(Natural3x3, Natural, 9), \
	VEC(Natural4x4, Natural, 16), SPL(2), SPL(3), SPL(4), { "DenseScalarFieldNatural", 4 }, { "DenseVectorFieldNatural3", 4 }, \
	{ "SparseVectorFieldReal3", 4 }, { "RegularFieldHelper", 1 }, { "VertexOctree", 1 }, { "ExportSample", 1 }, \
	{ "SharedCollection", 1 }, { "SharedEnumerator", 1 }, \
	{ "TaskExecution", 3, "PropertyReal:Progress PropertyEnumeration:Result PropertyEnumeration:Status" }, \
	{ "RegularGridLayout", 3, "PropertyNatural3:Resolution PropertyNatural:CellCount PropertyReal3:CellSize PropertyAlignedBox:Bounds" }, \
	{ "ConvexHull", 3, "PropertyEntity:SourceMesh PropertyEntity:TargetMesh PropertyLogical:AutoTolerance PropertyReal:Tolerance " \
		"PropertyReal:SolidVolume PropertyString:LastError Command:Execute", 0, 0, hull_act }, \
	{ "MeshFilter", 3, "PropertyReal:Precision PropertyReal:SurfaceFeatureAngle PropertyReal:WireframeFeatureAngle " \
		"PropertyLogical:SurfaceExtraction PropertyLogical:WireframeExtraction PropertyEntity:SourceMesh PropertyEntity:TargetMesh" }, \
	{ "PrincipalComponentAnalysis", 3, "PropertyEntity:Mesh PropertyReal3:Centroid PropertyReal3:Eigenvalues " \
		"PropertyReal3x3:Eigenvectors PropertyEnumeration:ComputationMode PropertyString:LastError Command:Execute", 0, 0, pca_act }, \
	{ "Base64Converter", 3, "PropertyString:Input PropertyString:Output Command:Encode Command:Decode", 0, 0, b64_act },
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
static void *readText, *readData, *idFns[8], *timeFns[3], *hotkeyFns[2], *lockFns[2];
X void P(AssemblyResources_SetCallbackReadText)(void *c) { readText = c; }
X void P(AssemblyResources_UnsetCallbackReadText)(void) { readText = NULL; }
X void P(AssemblyResources_SetCallbackReadData)(void *c) { readData = c; }
X void P(AssemblyResources_UnsetCallbackReadData)(void) { readData = NULL; }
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
typedef struct { f64 v[3]; } R3; typedef struct { f64 v[2]; } R2; typedef struct { f64 v[4]; } R4;
PROP(PropertyReal3, R3) PROP(PropertyAlignedBox, Box) PROP(PropertyReal2, R2) PROP(PropertyQuaternion, R4)
#define BOX(N, i) X H P(Binding_PropertyAlignedBox_Get##N##ComponentProperty)(H h) { return part(h, i); }
BOX(Min, 0) BOX(Max, 1) BOX(Center, 2) BOX(Size, 3)
UP(P(Binding_PropertyComposite), 5) UP(P(Binding_PropertyVector), 6)
X u64 P(Binding_PropertyComposite_GetComponentCount)(H h) { return O(h)->ti->nsub; }
GS_U(P(Binding_PropertyVector), Alignment, V_ALIGN)
#define COMPONENT(N, i) X H P(Binding_PropertyColor_GetComponent##N)(H h) { return part(h, i); }
COMPONENT(R, 0) COMPONENT(G, 1) COMPONENT(B, 2) COMPONENT(A, 3)
UP(P(Binding_PropertyMatrix), 6)

/* Vector and matrix properties keep their value (in data when above the 48 bytes of val) and raise
   ValueExpired/ValueChanged as PROP does. Each component handed out (in its owner's item list, its
   index in res) reads and writes its element: a set of either one sets the other through its own
   setter, whose return on an unchanged value ends the round. */
typedef struct { u64 v[3]; } N3;
typedef struct { i64 v[2]; } I2; typedef struct { i64 v[3]; } I3; typedef struct { i64 v[4]; } I4;
typedef struct { i64 v[9]; } I9; typedef struct { i64 v[16]; } I16; typedef struct { u64 v[4]; } N4;
typedef struct { u64 v[9]; } N9; typedef struct { u64 v[16]; } N16; typedef struct { f64 v[9]; } R9; typedef struct { f64 v[16]; } R16;
static unsigned char *pv(Obj *o, size_t n)
{
	if (n <= sizeof o->val) return o->val;
	if (!o->data) o->data = calloc(1, n), o->ndata = n;
	return o->data;
}
static void down(Obj *o)  /* the owner's elements into its components */
{
	H *c; size_t n; pthread_mutex_lock(&G); n = o->nitem; c = malloc(n * sizeof *c + 1); memcpy(c, o->item, n * sizeof *c); pthread_mutex_unlock(&G);
	for (size_t k = 0; k < n; k++) {
		Obj *p = O(c[k]); u64 e; f64 r; memcpy(&e, pv(o, o->ti->nsub * 8) + p->res.v[0] * 8, 8); memcpy(&r, &e, 8);
		if (strcmp(p->ti->name, "PropertyReal")) uset(p, e); else rset(p, r);
	}
	free(c);
}
static H comp(H h, u64 i, void (*fn)(Obj *))
{
	Obj *o = O(h), *p; char n[4];
	if (i >= (u64)o->ti->nsub) return NULL;
	p = mk(o->ti->sub); p->owner = o; snprintf(n, sizeof n, "%d", (int)i); sset(&p->s[S_CAPTION], n);
	memcpy(p->val, pv(o, o->ti->nsub * 8) + i * 8, 8); p->res.v[0] = i; p->sync = o->sync = fn;
	list_insert(o, (u64)-1, top(p));
	return top(p);
}
#define PARTS(N, Ty) static void sync_##N(Obj *o) { \
	Ty v; if (o->nitem) { down(o); return; } \
	memcpy(&v, pv(o->owner, sizeof v), sizeof v); memcpy((unsigned char *)&v + o->res.v[0] * 8, o->val, 8); set_##N(o->owner, v); } \
	X H P(Binding_##N##_GetComponent)(H h, u64 i) { return comp(h, i, sync_##N); }
PARTS(PropertyReal3, R3) PARTS(PropertyReal2, R2) PARTS(PropertyQuaternion, R4)
#define VPROP(N, Ty) static void set_##N(Obj *o, Ty v) { \
	Ty a; void *c[NCB]; unsigned char *p = pv(o, sizeof v); memcpy(&a, p, sizeof a); if (!memcmp(&a, &v, sizeof v)) return; \
	snap(o, E_EXPIRED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(Ty, Ty))c[i])(a, v); \
	memcpy(p, &v, sizeof v); if (o->sync) o->sync(o); \
	snap(o, E_CHANGED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(Ty, Ty))c[i])(a, v); } \
	MAKE(P(Binding_##N), #N, ti(#N)->depth) X void P(Binding_##N##_SetValue)(H h, Ty v) { set_##N(O(h), v); } \
	X Ty P(Binding_##N##_GetValue)(H h) { Ty v; memcpy(&v, pv(O(h), sizeof v), sizeof v); return v; } \
	PARTS(N, Ty) \
	EV(P(Binding_##N), ValueChanged, E_CHANGED) EV(P(Binding_##N), ValueExpired, E_EXPIRED)
VPROP(PropertyReal4, R4) VPROP(PropertyReal2x2, R4) VPROP(PropertyReal3x3, R9) VPROP(PropertyReal4x4, R16)
VPROP(PropertyInteger2, I2) VPROP(PropertyInteger3, I3) VPROP(PropertyInteger4, I4)
VPROP(PropertyInteger2x2, I4) VPROP(PropertyInteger3x3, I9) VPROP(PropertyInteger4x4, I16)
VPROP(PropertyNatural2, N2) VPROP(PropertyNatural3, N3) VPROP(PropertyNatural4, N4)
VPROP(PropertyNatural2x2, N4) VPROP(PropertyNatural3x3, N9) VPROP(PropertyNatural4x4, N16)
PROP(PropertyHandle, H) PROP(PropertyTimestamp, Tst)

/* A timestamp's text is the program's long format (through its registered callback, else
   "yyyy-mm-dd hh:mm:ss"); text in either form sets the value (ticks of 100 ns since 0001-01-01). */
static i64 days(i64 y, i64 m, i64 d)  /* days since 1970-01-01 of a proleptic Gregorian date */
{
	i64 e, yoe; y -= m <= 2; e = (y >= 0 ? y : y - 399) / 400; yoe = y - e * 400;
	return e * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1 - 719468;
}
X const char *P(Binding_PropertyTimestamp_GetText)(H h)
{
	static __thread char t[128]; Tst v; const char *s; i64 z, e, doe, yoe, doy, mp, sec;
	memcpy(&v, O(h)->val, sizeof v);
	if (timeFns[2] && (s = ((char *(*)(Tst))timeFns[2])(v))) { snprintf(t, sizeof t, "%s", s); free((char *)s); return t; }
	z = (i64)(v.ticks / 864000000000ull) + days(1, 1, 1) + 719468; sec = (i64)(v.ticks / 10000000ull % 86400);
	e = z / 146097; doe = z - e * 146097; yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
	doy = doe - (365 * yoe + yoe / 4 - yoe / 100); mp = (5 * doy + 2) / 153;
	snprintf(t, sizeof t, "%04lld-%02lld-%02lld %02lld:%02lld:%02lld", (long long)(yoe + e * 400 + (mp >= 10)), (long long)(mp < 10 ? mp + 3 : mp - 9),
		(long long)(doy - (153 * mp + 2) / 5 + 1), (long long)(sec / 3600), (long long)(sec / 60 % 60), (long long)(sec % 60));
	return t;
}
X void P(Binding_PropertyTimestamp_SetText)(H h, const char *s)
{
	static const char *M[] = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
	int y, m = 0, d, hh, mi, se; char mn[32]; Tst v;
	if (sscanf(str(s), "%*[^,], %d %31s %d, %d:%d:%d", &d, mn, &y, &hh, &mi, &se) == 6) { while (m < 12 && strcmp(M[m], mn)) m++; m++; }
	else if (sscanf(str(s), "%d-%d-%d %d:%d:%d", &y, &m, &d, &hh, &mi, &se) != 6) return;
	if (m < 1 || m > 12 || y < 1) return;
	v.ticks = (u64)(days(y, m, d) - days(1, 1, 1)) * 864000000000ull + (u64)(hh * 3600 + mi * 60 + se) * 10000000ull;
	set_PropertyTimestamp(O(h), v);
}

/* Scalar properties keep a label and the text put in; text that reads as a number of the property's
   kind sets the value, other text stays as the input. Increase/Decrease step by one unit of the last
   shown digit (a natural stops at 0). */
static int kind(Obj *o) { return !strcmp(o->ti->name, "PropertyReal") ? 0 : !strcmp(o->ti->name, "PropertyInteger") ? 1 : 2; }
static int parse(Obj *o, const char *s, u64 *v)
{
	char *e; f64 r; s += strspn(s, " \t");
	if (kind(o) == 0) r = strtod(s, &e), memcpy(v, &r, 8); else if (kind(o) == 1) *v = (u64)strtoll(s, &e, 10); else *v = strtoull(s, &e, 10);
	return e != s && !(kind(o) == 2 && *s == '-') && !e[strspn(e, " \t")];
}
X const char *P(Binding_PropertyScalar_GetLabel)(H h) { return str(O(h)->s[S_A]); }
X void P(Binding_PropertyScalar_SetLabel)(H h, const char *v) { sset(&O(h)->s[S_A], v); }
X u64 P(Binding_PropertyScalar_GetParsed)(H h) { u64 v; return !O(h)->s[S_B] || parse(O(h), O(h)->s[S_B], &v); }
X const char *P(Binding_PropertyScalar_GetInput)(H h)
{
	static __thread char t[64]; Obj *o = O(h); u64 v; memcpy(&v, o->val, 8);
	if (!P(Binding_PropertyScalar_GetParsed)(h)) return o->s[S_B];
	if (kind(o) == 0) snprintf(t, sizeof t, o->v[V_PRECISION] ? "%.*f" : "%.*g", o->v[V_PRECISION] ? (int)o->v[V_PRECISION] : 6, rget(o));
	else snprintf(t, sizeof t, kind(o) == 1 ? "%lld" : "%llu", kind(o) == 1 ? (long long)v : (unsigned long long)v);
	return t;
}
X void P(Binding_PropertyScalar_SetInput)(H h, const char *s)
{
	Obj *o = O(h); u64 v;
	sset(&o->s[S_B], s);
	if (s && parse(o, s, &v)) { if (kind(o)) uset(o, v); else { f64 r; memcpy(&r, &v, 8); rset(o, r); } }
}
static void step(H h, int up)
{
	Obj *o = O(h); f64 d = 1; u64 v; memcpy(&v, o->val, 8);
	for (i64 i = 0; i < (i64)o->v[V_PRECISION]; i++) d /= 10;
	if (kind(o) == 0) rset(o, rget(o) + (up ? d : -d)); else if (kind(o) == 1 || up || v) uset(o, up ? v + 1 : v - 1);
}
X void P(Binding_PropertyScalar_Increase)(H h) { step(h, 1); }
X void P(Binding_PropertyScalar_Decrease)(H h) { step(h, 0); }

/* String properties. */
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

/* Vector splines keep their knots as SplineReal does; each component is piecewise linear and
   constant beyond the ends, and ValueMin/ValueMax hold the componentwise extremes of the knots. */
static size_t vknots(Obj *s, f64 *t, f64 (*v)[4])
{
	Obj *l = feat(s, "Knots"); size_t n = 0;
	for (size_t i = 0; l && i < l->nitem && n < 256; i++, n++) {
		f64 a = rget(feat(O(l->item[i]), "Parameter")); size_t j = n;
		for (; j > 0 && t[j - 1] > a; j--) t[j] = t[j - 1], memcpy(v[j], v[j - 1], sizeof *v);
		t[j] = a; memcpy(v[j], feat(O(l->item[i]), "Value")->val, sizeof *v);
	}
	return n;
}
static void veval(Obj *s, f64 x, int derive, f64 *r)
{
	f64 t[256], v[256][4]; size_t n = vknots(s, t, v), i = 1;
	memset(r, 0, 4 * sizeof *r);
	if (!n) return;
	while (i < n - 1 && x > t[i]) i++;
	for (int k = 0; k < 4; k++) {
		f64 d = n > 1 && t[i] != t[i - 1] ? (v[i][k] - v[i - 1][k]) / (t[i] - t[i - 1]) : 0;
		if (n == 1 || x <= t[0] || x >= t[n - 1]) r[k] = derive ? 0 : x <= t[0] ? v[0][k] : v[n - 1][k];
		else r[k] = derive ? d : v[i - 1][k] + d * (x - t[i - 1]);
	}
}
static void vextremes(Obj *s, f64 *lo, f64 *hi)
{
	f64 t[256], v[256][4]; size_t n = vknots(s, t, v);
	memset(lo, 0, 4 * sizeof *lo); memset(hi, 0, 4 * sizeof *hi);
	for (size_t i = 0; i < n; i++) for (int k = 0; k < 4; k++) {
		if (!i || v[i][k] < lo[k]) lo[k] = v[i][k];
		if (!i || v[i][k] > hi[k]) hi[k] = v[i][k];
	}
}
static void vcopy(Obj *d, Obj *s)
{
	f64 t[256], v[256][4]; size_t n; Obj *l = feat(d, "Knots"); char kt[32];
	if (!d || !s || d == s) return;
	n = vknots(s, t, v); snprintf(kt, sizeof kt, "SplineKnot%s", d->ti->name + 6);
	while (l && l->nitem) list_remove(l, l->nitem - 1);
	for (size_t i = 0; i < n; i++) {
		Obj *k = mk(kt); k->refs = 1; rset(feat(k, "Parameter"), t[i]); memcpy(feat(k, "Value")->val, v[i], sizeof *v);
		list_insert(l, (u64)-1, ent(k));
	}
}
#define VSPLINE(n, T) static void vupdate##n(H l, ItemsArgs a) \
	{ Obj *s = O(l)->owner; T lo, hi; f64 x[4], y[4]; vextremes(s, x, y); memcpy(&lo, x, sizeof lo); memcpy(&hi, y, sizeof hi); \
	  set_PropertyReal##n(feat(s, "ValueMin"), lo); set_PropertyReal##n(feat(s, "ValueMax"), hi); (void)a; } \
	static Obj *spline##n(void) { Obj *o = mk("SplineReal" #n); sub(top(feat(o, "Knots")), E_ITEMS, (void *)vupdate##n); return o; } \
	X H P(Data_SplineReal##n##_Instantiate_A)(void) { return top(spline##n()); } UP(P(Data_SplineReal##n), 5) \
	X H P(Data_SplineReal##n##_Instantiate_B)(Uid id) { Obj *o = spline##n(); o->id = id; return top(o); } \
	X T P(Data_SplineReal##n##_Evaluate)(H h, f64 t) { f64 r[4]; T v; veval(O(h), t, 0, r); memcpy(&v, r, sizeof v); return v; } \
	X T P(Data_SplineReal##n##_Derive)(H h, f64 t) { f64 r[4]; T v; veval(O(h), t, 1, r); memcpy(&v, r, sizeof v); return v; } \
	X T P(Data_SplineReal##n##_Integrate)(H h, f64 t0, f64 t1) \
	{ f64 s[4] = { 0 }, r[4], d = (t1 - t0) / 256; T v; \
	  for (int i = 0; i < 256; i++) { veval(O(h), t0 + (i + 0.5) * d, 0, r); for (int k = 0; k < 4; k++) s[k] += d * r[k]; } \
	  memcpy(&v, s, sizeof v); return v; } \
	X void P(Data_SplineReal##n##_CopyFrom)(H h, H src) { vcopy(O(h), O(src)); } \
	X void P(Data_SplineReal##n##_CopyTo)(H h, H dst) { vcopy(O(dst), O(h)); } \
	X H P(Data_SplineKnotReal##n##_Instantiate_A)(void) { return top(mk("SplineKnotReal" #n)); } UP(P(Data_SplineKnotReal##n), 4) \
	X H P(Data_SplineKnotReal##n##_Instantiate_B)(Uid id) { Obj *o = mk("SplineKnotReal" #n); o->id = id; return top(o); } \
	X void P(Data_SplineKnotReal##n##_CopyFrom)(H h, H src) { copy_entity(O(h), O(src)); } \
	X void P(Data_SplineKnotReal##n##_CopyTo)(H h, H dst) { copy_entity(O(dst), O(h)); }
VSPLINE(2, R2) VSPLINE(3, R3) VSPLINE(4, R4)

/* Render meshes hold the vertices, edges and triangles written to them; nothing is drawn. */
X H P(Data_RenderMesh_Instantiate_A)(void) { return top(mk("RenderMesh")); }
X H P(Data_RenderMesh_Instantiate_B)(Uid id) { Obj *o = mk("RenderMesh"); o->id = id; return top(o); }
UP(P(Data_RenderMesh), 3)
X void P(Data_RenderMesh_OnDataChangedSubscribe)(H h, void *c) { sub(h, E_ITEMS, c); }
X void P(Data_RenderMesh_OnDataChangedUnsubscribe)(H h, void *c) { unsub(h, E_ITEMS, c); }
static u64 cnt(H h, const char *n) { u64 v = 0; memcpy(&v, feat(O(h), n)->val, sizeof v); return v; }
/* The data holds positions, normals, edges and triangles in turn; k picks one of them. */
static unsigned char *mesh(H h, int k)
{ u64 nv = cnt(h, "VertexCount"), ne = cnt(h, "WireframeEdgeCount"); size_t at[] = { 0, nv * 24, nv * 48, nv * 48 + ne * 16 }; return O(h)->data + at[k]; }
static f64 rt(f64 x)  /* square root, without libm */
{ f64 r = 1; if (!(x > 0) || x > __DBL_MAX__) return x > 0 ? x : 0; while (r * r > 4 * x) r /= 2; while (r * r < x / 4) r *= 2; for (int i = 0; i < 8; i++) r = (r + x / r) / 2; return r; }
/* After a change: the bounds of the positions (empty without any), the surface area and enclosed
   volume summed from the triangles, the modulus volume / area; then DataChanged is raised. */
static void mesh_update(H h)
{
	Obj *o = O(h); u64 nv = cnt(h, "VertexCount"), nt = cnt(h, "SurfaceTriangleCount"); R3 *p = (R3 *)mesh(h, 0); N3 *t = (N3 *)mesh(h, 3);
	Box b = { { __DBL_MAX__, __DBL_MAX__, __DBL_MAX__, -__DBL_MAX__, -__DBL_MAX__, -__DBL_MAX__ } }; f64 area = 0, vol = 0; void *c[NCB];
	for (u64 i = 0; i < nv; i++) for (int k = 0; k < 6; k++) if (k < 3 ? p[i].v[k] < b.v[k] : p[i].v[k - 3] > b.v[k]) b.v[k] = p[i].v[k % 3];
	for (u64 i = 0; i < nt; i++) {
		f64 *a, *e, *f, x[3];
		if (t[i].v[0] >= nv || t[i].v[1] >= nv || t[i].v[2] >= nv) continue;
		a = p[t[i].v[0]].v; e = p[t[i].v[1]].v; f = p[t[i].v[2]].v;
		for (int k = 0; k < 3; k++) x[k] = (e[(k + 1) % 3] - a[(k + 1) % 3]) * (f[(k + 2) % 3] - a[(k + 2) % 3]) - (e[(k + 2) % 3] - a[(k + 2) % 3]) * (f[(k + 1) % 3] - a[(k + 1) % 3]);
		area += rt(x[0] * x[0] + x[1] * x[1] + x[2] * x[2]) / 2;
		for (int k = 0; k < 3; k++) vol += a[k] * (e[(k + 1) % 3] * f[(k + 2) % 3] - e[(k + 2) % 3] * f[(k + 1) % 3]) / 6;
	}
	vol = vol < 0 ? -vol : vol;
	bset(feat(o, "Bounds"), b); rset(feat(o, "SurfaceArea"), area); rset(feat(o, "SolidVolume"), vol); rset(feat(o, "Modulus"), area > 0 ? vol / area : 0);
	snap(o, E_ITEMS, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H))c[i])(h);
}
X H P(Data_RenderMesh_SetData)(H h, u64 nv, u64 ne, u64 nt, const R3 *p, const R3 *n, const N2 *e, const N3 *t)
{
	Obj *o = O(h); size_t sz = (nv * 6 + ne * 2 + nt * 3) * 8; unsigned char *d = calloc(1, sz + 1);
	if (p) memcpy(d, p, nv * 24);
	if (n) memcpy(d + nv * 24, n, nv * 24);
	if (e) memcpy(d + nv * 48, e, ne * 16);
	if (t) memcpy(d + nv * 48 + ne * 16, t, nt * 24);
	free(o->data); o->data = d; o->ndata = sz;
	uset(feat(o, "VertexCount"), nv); uset(feat(o, "WireframeEdgeCount"), ne); uset(feat(o, "SurfaceTriangleCount"), nt); uset(feat(o, "Empty"), !nv);
	mesh_update(h);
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
	mesh_update(h);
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
#define COUNT(N) X u64 P(Data_RenderMesh_Get##N)(H h) { return cnt(h, #N); }
COUNT(VertexCount) COUNT(WireframeEdgeCount) COUNT(SurfaceTriangleCount)
/* Serialized: the three counts, then the data. */
X u64 P(Data_RenderMesh_GetDataSize)(H h) { return 24 + O(h)->ndata; }
X void P(Data_RenderMesh_Serialize)(H h, unsigned char *d)
{ u64 n[3] = { cnt(h, "VertexCount"), cnt(h, "WireframeEdgeCount"), cnt(h, "SurfaceTriangleCount") }; memcpy(d, n, 24); memcpy(d + 24, O(h)->data, O(h)->ndata); }
X void P(Data_RenderMesh_Deserialize)(H h, const unsigned char *d)
{
	u64 n[3]; const unsigned char *p = d + 24; memcpy(n, d, 24);
	P(Data_RenderMesh_SetData)(h, n[0], n[1], n[2], (R3 *)p, (R3 *)(p + n[0] * 24), (N2 *)(p + n[0] * 48), (N3 *)(p + n[0] * 48 + n[1] * 16));
}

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
/* Raw pixel memory in RGBA32 (0) or BGRA32 (1) order. */
static void pixels(unsigned char *d, const unsigned char *s, size_t n, u64 f)
{ for (size_t i = 0; i < n; i += 4) d[i] = s[i + (f ? 2 : 0)], d[i + 1] = s[i + 1], d[i + 2] = s[i + (f ? 0 : 2)], d[i + 3] = s[i + 3]; }
X void P(Data_Texture2d_CopyTo_B)(H h, unsigned char *d, u64 f) { pixels(d, O(h)->data, O(h)->ndata, f); }
X void P(Data_Texture2d_CopyFrom_B)(H h, const unsigned char *d, u64 f) { pixels(O(h)->data, d, O(h)->ndata, f); texture_changed(O(h)); }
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

/* Regular fields (see field in runtime.h): cells by index, grid position or world position (the
   cell that holds it; outside the grid reads the default and writes nothing). Update reports a
   range; serial number and key parameter are kept in val. A sparse field is kept as a plain grid
   whose content is the cells that differ from its default. */
typedef struct { u64 min[3], max[3]; } Rng;
UP(P(Data_RegularField), 3)
X void P(Data_RegularField_OnUpdateSubscribe)(H h, void *c) { sub(h, E_ITEMS, c); }
X void P(Data_RegularField_OnUpdateUnsubscribe)(H h, void *c) { unsub(h, E_ITEMS, c); }
X u64 P(Data_RegularField_GetCellCount)(H h) { return cells(O(h)); }
X N3 P(Data_RegularField_GetGridResolution)(H h) { N3 r; memcpy(&r, grid(O(h))->r, sizeof r); return r; }
X Box P(Data_RegularField_GetWorldBounds)(H h) { return grid(O(h))->b; }
static u64 at(Obj *o, N3 p)
{
	for (int k = 0; k < 3; k++) if (p.v[k] >= grid(o)->r[k]) return cells(o);
	return p.v[0] + grid(o)->r[0] * (p.v[1] + grid(o)->r[1] * p.v[2]);
}
static R3 size(Obj *o) { R3 s; for (int k = 0; k < 3; k++) s.v[k] = (grid(o)->b.v[k + 3] - grid(o)->b.v[k]) / (grid(o)->r[k] ? grid(o)->r[k] : 1); return s; }
static N3 c2g(Obj *o, u64 i) { u64 *r = grid(o)->r; N3 g = { { 0 } }; if (r[0] && r[1]) g.v[0] = i % r[0], g.v[1] = i / r[0] % r[1], g.v[2] = i / r[0] / r[1]; return g; }
static R3 g2w(Obj *o, N3 g) { R3 w, s = size(o); for (int k = 0; k < 3; k++) w.v[k] = grid(o)->b.v[k] + (g.v[k] + 0.5) * s.v[k]; return w; }
static N3 w2g(Obj *o, R3 w)  /* floor of the cell coordinate; below the grid wraps past its end */
{
	N3 g; R3 s = size(o);
	for (int k = 0; k < 3; k++) { f64 q = (w.v[k] - grid(o)->b.v[k]) / (s.v[k] ? s.v[k] : 1); i64 i = (i64)q; g.v[k] = (u64)(i - (q < i)); }
	return g;
}
X Rng P(Data_RegularField_GetGridRange)(H h) { Rng r = { { 0 }, { 0 } }; memcpy(r.max, grid(O(h))->r, sizeof r.max); return r; }
X R3 P(Data_RegularField_GetCellSize)(H h) { return size(O(h)); }
X Box P(Data_RegularField_RangeToBounds)(H h, Rng r)
{ Box b; R3 s = size(O(h)); for (int k = 0; k < 3; k++) b.v[k] = grid(O(h))->b.v[k] + s.v[k] * r.min[k], b.v[k + 3] = grid(O(h))->b.v[k] + s.v[k] * r.max[k]; return b; }
X N3 P(Data_RegularField_CellToGrid)(H h, u64 i) { return c2g(O(h), i); }
X R3 P(Data_RegularField_CellToWorld)(H h, u64 i) { return g2w(O(h), c2g(O(h), i)); }
X u64 P(Data_RegularField_GridToCell)(H h, N3 p) { return at(O(h), p); }
X R3 P(Data_RegularField_GridToWorld)(H h, N3 p) { return g2w(O(h), p); }
X u64 P(Data_RegularField_WorldToCell)(H h, R3 w) { return at(O(h), w2g(O(h), w)); }
X N3 P(Data_RegularField_WorldToGrid)(H h, R3 w) { return w2g(O(h), w); }
X u64 P(Data_RegularField_GetSerialNumber)(H h) { return ((u64 *)O(h)->val)[0]; }
X void P(Data_RegularField_SetSerialNumber)(H h, u64 v) { ((u64 *)O(h)->val)[0] = v; }
X f64 P(Data_RegularField_GetKeyParameter)(H h) { return ((f64 *)O(h)->val)[1]; }
X void P(Data_RegularField_SetKeyParameter)(H h, f64 v) { ((f64 *)O(h)->val)[1] = v; }
X void P(Data_RegularField_Update)(H h, Rng r) { void *c[NCB]; snap(O(h), E_ITEMS, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H, Rng))c[i])(h, r); }
/* Serialized: the grid header, the cells, the serial number and the key parameter. */
X u64 P(Data_RegularField_GetDataSize)(H h) { return O(h)->ndata + 16; }
X void P(Data_RegularField_Serialize)(H h, unsigned char *d) { memcpy(d, O(h)->data, O(h)->ndata); memcpy(d + O(h)->ndata, O(h)->val, 16); }
X void P(Data_RegularField_Deserialize)(H h, const unsigned char *d)
{
	Obj *o = O(h); Grid g; memcpy(&g, d, sizeof g);
	o->ndata = sizeof g + g.r[0] * g.r[1] * g.r[2] * g.es; o->data = realloc(o->data, o->ndata + g.es);
	memcpy(o->data, d, o->ndata); memcpy(o->val, d + o->ndata, 16);
}
static void fget(Obj *o, u64 i, void *v) { memcpy(v, i < cells(o) ? cell(o, i) : grid(o)->def, grid(o)->es); }
static void fput(Obj *o, u64 i, const void *v) { if (i < cells(o)) memcpy(cell(o, i), v, grid(o)->es); }
static Rng all(Obj *o) { Rng r = { { 0 }, { 0 } }; memcpy(r.max, grid(o)->r, sizeof r.max); return r; }
static void fill(Obj *o, Rng r, const void *v)
{
	N3 p;
	for (p.v[2] = r.min[2]; p.v[2] < r.max[2]; p.v[2]++) for (p.v[1] = r.min[1]; p.v[1] < r.max[1]; p.v[1]++)
		for (p.v[0] = r.min[0]; p.v[0] < r.max[0]; p.v[0]++) fput(o, at(o, p), v);
}
static int content(Obj *o, u64 i) { return memcmp(cell(o, i), grid(o)->def, grid(o)->es) != 0; }
static void apply(Obj *d, Obj *s) { for (u64 i = 0; i < cells(s); i++) if (content(s, i)) fput(d, i, cell(s, i)); }
/* The minimum (m 0), maximum (1) or average (2) per component of real (k 'r'), integer ('i') or
   natural ('n') cells, over the whole field or a sparse field's content; the default if none. */
static f64 cv(const unsigned char *p, char k, int j) { i64 i; u64 n; f64 r; memcpy(&r, p + 8 * j, 8); memcpy(&i, &r, 8); memcpy(&n, &r, 8); return k == 'r' ? r : k == 'i' ? (f64)i : (f64)n; }
static void stat(Obj *o, char k, int m, int sparse, unsigned char *r)
{
	int n = (int)(grid(o)->es / 8); f64 s[3] = { 0 }; u64 c = 0;
	memcpy(r, grid(o)->def, grid(o)->es);
	for (u64 i = 0; i < cells(o); i++) {
		if (sparse && !content(o, i)) continue;
		for (int j = 0; j < n; j++) {
			f64 v = cv(cell(o, i), k, j);
			if (!c || (m == 0 && v < cv(r, k, j)) || (m == 1 && v > cv(r, k, j))) memcpy(r + 8 * j, cell(o, i) + 8 * j, 8);
			s[j] += v;
		}
		c++;
	}
	for (int j = 0; m == 2 && c && j < n; j++) {
		f64 a = s[j] / c; i64 ai = (i64)(a < 0 ? a - 0.5 : a + 0.5); u64 an = (u64)(a + 0.5);
		memcpy(r + 8 * j, k == 'r' ? (void *)&a : k == 'i' ? (void *)&ai : (void *)&an, 8);
	}
}
#define DENSE(N, T) X H P(Data_##N##_Instantiate_B)(Box b, N3 r, T d) { return top(field(#N, b, r.v, &d, sizeof d)); } UP(P(Data_##N), 4) \
	X H P(Data_##N##_Instantiate_A)(Uid id) { Box b = { { 0 } }; u64 r[3] = { 0 }; T d; memset(&d, 0, sizeof d); Obj *o = field(#N, b, r, &d, sizeof d); o->id = id; return top(o); } \
	X T P(Data_##N##_GetValue_A)(H h, u64 i) { T v; fget(O(h), i, &v); return v; } \
	X T P(Data_##N##_GetValue_B)(H h, N3 p) { T v; fget(O(h), at(O(h), p), &v); return v; } \
	X T P(Data_##N##_GetValue_C)(H h, R3 w) { T v; fget(O(h), at(O(h), w2g(O(h), w)), &v); return v; } \
	X void P(Data_##N##_SetValue_A)(H h, u64 i, T v) { fput(O(h), i, &v); } \
	X void P(Data_##N##_SetValue_B)(H h, N3 p, T v) { fput(O(h), at(O(h), p), &v); } \
	X void P(Data_##N##_SetValue_C)(H h, R3 w, T v) { fput(O(h), at(O(h), w2g(O(h), w)), &v); } \
	X T P(Data_##N##_GetDefaultValue)(H h) { T v; memcpy(&v, grid(O(h))->def, sizeof v); return v; } \
	X void P(Data_##N##_Fill)(H h, T v) { fill(O(h), all(O(h)), &v); } \
	X void P(Data_##N##_FillRange)(H h, Rng r, T v) { fill(O(h), r, &v); } \
	X void P(Data_##N##_Clear)(H h) { fill(O(h), all(O(h)), grid(O(h))->def); }
#define STATS(N, T, k, s) X T P(Data_##N##_GetMinValue)(H h) { T v; stat(O(h), k, 0, s, (unsigned char *)&v); return v; } \
	X T P(Data_##N##_GetMaxValue)(H h) { T v; stat(O(h), k, 1, s, (unsigned char *)&v); return v; }
#define AVERAGE(N, T, k) STATS(N, T, k, 0) X T P(Data_##N##_GetAverageValue)(H h) { T v; stat(O(h), k, 2, 0, (unsigned char *)&v); return v; }
#define DELTA(N) X void P(Data_##N##_ApplyDelta)(H h, H s) { apply(O(h), O(s)); }
DENSE(DenseScalarFieldReal, f64) DENSE(DenseScalarFieldInteger, i64) DENSE(DenseScalarFieldNatural, u64) DENSE(DenseDataFieldUniqueId, Uid)
DENSE(DenseVectorFieldReal3, R3) DENSE(DenseVectorFieldInteger3, I3) DENSE(DenseVectorFieldNatural3, N3)
AVERAGE(DenseScalarFieldReal, f64, 'r') AVERAGE(DenseScalarFieldInteger, i64, 'i') AVERAGE(DenseScalarFieldNatural, u64, 'n')
AVERAGE(DenseVectorFieldReal3, R3, 'r') AVERAGE(DenseVectorFieldInteger3, I3, 'i') AVERAGE(DenseVectorFieldNatural3, N3, 'n')
DELTA(DenseScalarFieldReal) DELTA(DenseDataFieldUniqueId) DELTA(DenseVectorFieldReal3) DELTA(DenseVectorFieldInteger3) DELTA(DenseVectorFieldNatural3)
#define SPARSE(N, T) X H P(Data_##N##_Instantiate)(Box b, N3 r, T d) { return top(field(#N, b, r.v, &d, sizeof d)); } UP(P(Data_##N), 4) \
	X void P(Data_##N##_SetValue_A)(H h, u64 i, T v) { fput(O(h), i, &v); } \
	X void P(Data_##N##_SetValue_B)(H h, N3 p, T v) { fput(O(h), at(O(h), p), &v); } \
	X void P(Data_##N##_SetValue_C)(H h, R3 w, T v) { fput(O(h), at(O(h), w2g(O(h), w)), &v); } \
	X T P(Data_##N##_GetDefaultValue)(H h) { T v; memcpy(&v, grid(O(h))->def, sizeof v); return v; } \
	X void P(Data_##N##_Clear)(H h) { fill(O(h), all(O(h)), grid(O(h))->def); } \
	X void P(Data_##N##_ApplyTo)(H h, H d) { apply(O(d), O(h)); } \
	X Rng P(Data_##N##_GetContentRange)(H h) { return content_range(O(h)); }
static Rng content_range(Obj *o)  /* the block around the content; Min (1,1,1) above Max (0,0,0) when empty */
{
	Rng r = { { 1, 1, 1 }, { 0 } }; int any = 0;
	for (u64 i = 0; i < cells(o); i++) if (content(o, i)) {
		N3 g = c2g(o, i);
		for (int k = 0; k < 3; k++) {
			if (!any || g.v[k] < r.min[k]) r.min[k] = g.v[k];
			if (!any || g.v[k] + 1 > r.max[k]) r.max[k] = g.v[k] + 1;
		}
		any = 1;
	}
	return r;
}
SPARSE(SparseScalarFieldReal, f64) SPARSE(SparseDataFieldUniqueId, Uid) SPARSE(SparseVectorFieldReal3, R3)
STATS(SparseScalarFieldReal, f64, 'r', 1) STATS(SparseVectorFieldReal3, R3, 'r', 1)
/* The helper sets each cell of f to f1 + t (f2 - f1), t clamped to [0, 1] on request, and returns t. */
MAKE(P(Data_RegularFieldHelper), "RegularFieldHelper", 1)
X f64 P(Data_RegularFieldHelper_Lerp)(H h, H f, H f1, H f2, f64 t, u64 clamp)
{
	Obj *a = O(f), *b = O(f1), *c = O(f2); (void)h;
	if (clamp) t = t < 0 ? 0 : t > 1 ? 1 : t;
	for (u64 i = 0; i < cells(a) && i < cells(b) && i < cells(c); i++) {
		f64 x, y, v; memcpy(&x, cell(b, i), 8); memcpy(&y, cell(c, i), 8); v = x + t * (y - x); memcpy(cell(a, i), &v, 8);
	}
	return t;
}
/* A grid layout keeps its resolution, cell count, cell size and bounds. */
MAKE(P(Data_RegularGridLayout), "RegularGridLayout", 3)

/* A composite mesh holds one render mesh per block of its grid over its bounds (kept in data). */
X H P(Data_CompositeMesh_Instantiate)(Box b, N3 r)
{
	Obj *o = mk("CompositeMesh"); memcpy(o->val, &r, sizeof r); o->data = malloc(sizeof b); memcpy(o->data, &b, sizeof b); o->ndata = sizeof b;
	for (u64 i = 0; i < r.v[0] * r.v[1] * r.v[2]; i++) { Obj *m = mk("RenderMesh"); m->refs = 1; list_insert(o, (u64)-1, top(m)); }
	return top(o);
}
UP(P(Data_CompositeMesh), 3)
X void P(Data_CompositeMesh_OnBlockDataChangedSubscribe)(H h, void *c) { sub(h, E_CHANGED, c); }
X void P(Data_CompositeMesh_OnBlockDataChangedUnsubscribe)(H h, void *c) { unsub(h, E_CHANGED, c); }
X u64 P(Data_CompositeMesh_GetBlockCount)(H h) { return O(h)->nitem; }
X H P(Data_CompositeMesh_GetBlock_A)(H h, u64 i) { return i < O(h)->nitem ? O(h)->item[i] : NULL; }
X H P(Data_CompositeMesh_GetBlock_B)(H h, N3 p) { u64 *r = (u64 *)O(h)->val; return P(Data_CompositeMesh_GetBlock_A)(h, p.v[0] + r[0] * (p.v[1] + r[1] * p.v[2])); }
X H P(Data_CompositeMesh_GetBlock_C)(H h, R3 w)
{
	u64 *r = (u64 *)O(h)->val; Box b = { { 0 } }; N3 p;
	if (O(h)->data) memcpy(&b, O(h)->data, sizeof b);
	for (int k = 0; k < 3; k++) {
		f64 e = b.v[k + 3] - b.v[k], q = e > 0 ? (w.v[k] - b.v[k]) / e * r[k] : 0;
		p.v[k] = q < 0 ? 0 : q >= r[k] ? (r[k] ? r[k] - 1 : 0) : (u64)q;
	}
	return P(Data_CompositeMesh_GetBlock_B)(h, p);
}

/* The fast marching method is not rebuilt: it fills its output field plainly (task done). */
UP(P(Algorithm_FastMarchingMethod), 1)
X void P(Algorithm_FastMarchingMethod_Execute_A)(H field, Rng r, f64 threshold, f64 depth, u64 accurate)
{ (void)r; (void)threshold; (void)depth; (void)accurate; fill_plain(O(field)); }
X void P(Algorithm_FastMarchingMethod_Execute_B)(H dist, H ids, Rng r, Uid id, f64 depth, u64 accurate)
{ (void)ids; (void)r; (void)id; (void)depth; (void)accurate; fill_plain(O(dist)); }
X void P(Algorithm_FastMarchingMethod_Execute_C)(H t, H dist, H ids, Uid id, u64 accurate)
{ (void)ids; (void)id; (void)accurate; fill_plain(O(dist)); task_done(t); }
X void P(Algorithm_FastMarchingMethod_Execute_D)(H t, H dist, H geometry, u64 accurate)
{ (void)geometry; (void)accurate; fill_plain(O(dist)); task_done(t); }
X void P(Algorithm_FastMarchingMethod_Execute_E)(H t, H global, H domains, H out, Uid id, u64 accurate)
{ (void)global; (void)domains; (void)id; (void)accurate; fill_plain(O(out)); task_done(t); }

/* A face tree holds the corners of the triangles parsed into it, counted as a binary tree with leaves
   of up to eight faces; FindIntersections gives the mesh the faces that an axis-aligned ray hits. */
MAKE(P(Data_FaceTree), "FaceTree", 1)
X u64 P(Data_FaceTree_GetCount)(H h) { return O(h)->ndata / 72; }
X u64 P(Data_FaceTree_GetItemCount)(H h) { return O(h)->ndata / 72; }
X u64 P(Data_FaceTree_GetDepth)(H h) { u64 d = 0; while ((8ull << d) < O(h)->ndata / 72) d++; return d; }
X u64 P(Data_FaceTree_GetNodeCount)(H h) { return O(h)->ndata ? (2ull << P(Data_FaceTree_GetDepth)(h)) - 1 : 0; }
X void P(Data_FaceTree_Clear)(H h) { free(O(h)->data); O(h)->data = NULL; O(h)->ndata = 0; }
X void P(Data_FaceTree_ParseMesh)(H m, H h)
{
	Obj *o = O(h); u64 nv = cnt(m, "VertexCount"), nt = cnt(m, "SurfaceTriangleCount"); N3 *t = (N3 *)mesh(m, 3); R3 *p = (R3 *)mesh(m, 0);
	o->data = realloc(o->data, o->ndata + nt * 72 + 1);
	for (u64 i = 0; i < nt; i++) if (t[i].v[0] < nv && t[i].v[1] < nv && t[i].v[2] < nv)
		for (int k = 0; k < 3; k++) memcpy(o->data + o->ndata, &p[t[i].v[k]], 24), o->ndata += 24;
}
typedef struct { R3 origin; u64 dir; } Ray;  /* direction: -x, +x, -y, +y, -z, +z */
X void P(Data_FaceTree_FindIntersections)(H h, H m, Ray r)
{
	Obj *o = O(h); u64 n = o->ndata / 72, nh = 0; int a = (int)(r.dir / 2), b = (a + 1) % 3, c = (a + 2) % 3;
	R3 *p = malloc(o->ndata + 1); N3 *t = malloc(n * sizeof *t + 1);
	for (u64 i = 0; i < n; i++) {
		R3 *f = (R3 *)(o->data + i * 72); f64 u, v, w, d = (f[1].v[b] - f[0].v[b]) * (f[2].v[c] - f[0].v[c]) - (f[2].v[b] - f[0].v[b]) * (f[1].v[c] - f[0].v[c]);
		if (d == 0) continue;
		u = ((f[1].v[b] - r.origin.v[b]) * (f[2].v[c] - r.origin.v[c]) - (f[2].v[b] - r.origin.v[b]) * (f[1].v[c] - r.origin.v[c])) / d;
		v = ((f[2].v[b] - r.origin.v[b]) * (f[0].v[c] - r.origin.v[c]) - (f[0].v[b] - r.origin.v[b]) * (f[2].v[c] - r.origin.v[c])) / d;
		w = 1 - u - v;
		if (u < 0 || v < 0 || w < 0) continue;
		if (((u * f[0].v[a] + v * f[1].v[a] + w * f[2].v[a]) - r.origin.v[a]) * (r.dir % 2 ? 1 : -1) < 0) continue;
		memcpy(p + 3 * nh, f, 72); for (int k = 0; k < 3; k++) t[nh].v[k] = 3 * nh + k;
		nh++;
	}
	P(Data_RenderMesh_SetSurfaceData)(m, 3 * nh, nh, p, NULL, t);
	free(p); free(t);
}
/* A vertex octree keeps its depth limit, its bounds (in val) and the mesh vertices inside them. */
X H P(Data_VertexOctree_Instantiate)(u64 depth, Box b) { Obj *o = mk("VertexOctree"); o->res.v[0] = depth; memcpy(o->val, &b, sizeof b); return top(o); }
UP(P(Data_VertexOctree), 1)
X H P(Data_VertexOctree_ParseMesh)(H m, H h)
{
	Obj *o = O(h); Box b; u64 nv = cnt(m, "VertexCount"); R3 *p = (R3 *)mesh(m, 0);
	memcpy(&b, o->val, sizeof b); o->data = realloc(o->data, o->ndata + nv * 24 + 1);
	for (u64 i = 0; i < nv; i++) {
		int in = 1; for (int k = 0; k < 3; k++) in &= p[i].v[k] >= b.v[k] && p[i].v[k] <= b.v[k + 3];
		if (in) memcpy(o->data + o->ndata, &p[i], 24), o->ndata += 24;
	}
	return h;
}

/* Shared objects end with DestroyInstance; a shared collection holds items of one size (res[0]) in
   data, which its enumerators walk. */
static void destroy(Obj *o)
{
	for (size_t i = 0; i < o->nfeat; i++) destroy(o->feat[i]);
	for (int i = 0; i < NS; i++) free(o->s[i]);
	free(o->feat); free(o->item); free(o->data); pthread_mutex_destroy(&o->lock); free(o);
}
X void P(SharedObject_DestroyInstance)(H h) { if (h) destroy(O(h)); }
UP(P(SharedCollection), 1) UP(P(SharedEnumerator), 1)
X u64 P(SharedCollection_Count)(H h) { return O(h)->res.v[0] ? O(h)->ndata / O(h)->res.v[0] : 0; }
X H P(SharedCollection_GetEnumerator)(H h) { Obj *e = mk("SharedEnumerator"); e->owner = O(h); e->res.v[0] = (u64)-1; return top(e); }
X void P(SharedEnumerator_Reset)(H h) { O(h)->res.v[0] = (u64)-1; }
X int32_t P(SharedEnumerator_MoveNext)(H h) { Obj *e = O(h); u64 n = P(SharedCollection_Count)(top(e->owner)); if (e->res.v[0] + 1 <= n) e->res.v[0]++; return e->res.v[0] < n; }
X H P(SharedEnumerator_GetCurrent)(H h) { Obj *e = O(h); return e->res.v[0] < P(SharedCollection_Count)(top(e->owner)) ? e->owner->data + e->res.v[0] * e->owner->res.v[0] : NULL; }

/* The export sample stores numbers and reports them, and the built-in values passed to it, in the
   report log. */
MAKE(P(ExportSample), "ExportSample", 1)
X void P(ExportSample_StoreSomeNumber)(H h, u64 v)
{ Obj *o = O(h); o->data = realloc(o->data, o->ndata + 8); memcpy(o->data + o->ndata, &v, 8); o->ndata += 8; }
X void P(ExportSample_PrintStoredNumbers)(H h)
{
	Obj *o = O(h); char *t = malloc(32 + o->ndata / 8 * 22); int n = sprintf(t, "Stored numbers:"); u64 v;
	for (size_t i = 0; i < o->ndata; i += 8) memcpy(&v, o->data + i, 8), n += sprintf(t + n, " %llu", (unsigned long long)v);
	logmsg(1, t); free(t);
}
X void P(ExportSample_PassBuiltinTypesByValue)(H h, int32_t b, int32_t i, float f)
{ char t[96]; (void)h; snprintf(t, sizeof t, "Passed by value: bool %s, int %d, float %g", b ? "true" : "false", i, f); logmsg(1, t); }

/* A task execution keeps its progress, result and status. */
MAKE(P(Async_TaskExecution), "TaskExecution", 3)

#define MAKE2(T, N) X H C(T, _Instantiate_A)(void) { return top(mk(N)); } X H C(T, _Instantiate_B)(Uid id) { Obj *o = mk(N); o->id = id; return top(o); } UP(T, 3)
static Obj *target(Obj *o, const char *caption)  /* the mesh an algorithm writes, made when unset */
{ Obj *m = O(hget(feat(o, caption))); if (!m) m = mk("RenderMesh"), m->refs = 1, hset(feat(o, caption), ent(m)); return m; }
/* The convex hull is not rebuilt: the target mesh gets the box around the source's vertices, and
   its volume. */
MAKE2(P(Algorithm_ConvexHull), "ConvexHull")
static void hull_act(Obj *o, const char *c)
{
	Obj *s = O(hget(feat(o, "SourceMesh"))); Box b; R3 p[8]; N3 t[12]; f64 v = 1;
	static const int F[12][3] = { { 0, 2, 1 }, { 1, 2, 3 }, { 4, 5, 6 }, { 5, 7, 6 }, { 0, 1, 4 }, { 1, 5, 4 },
		{ 2, 6, 3 }, { 3, 6, 7 }, { 0, 4, 2 }, { 2, 4, 6 }, { 1, 3, 5 }, { 3, 7, 5 } };
	(void)c;
	if (!s || !cnt(top(s), "VertexCount")) { P(Binding_PropertyString_SetValue)(top(feat(o, "LastError")), "The source mesh has no vertices."); return; }
	memcpy(&b, feat(s, "Bounds")->val, sizeof b);
	for (int i = 0; i < 8; i++) for (int k = 0; k < 3; k++) p[i].v[k] = b.v[k + (i >> k & 1) * 3];
	for (int i = 0; i < 12; i++) for (int k = 0; k < 3; k++) t[i].v[k] = (u64)F[i][k];
	for (int k = 0; k < 3; k++) v *= b.v[k + 3] - b.v[k];
	P(Data_RenderMesh_SetSurfaceData)(top(target(o, "TargetMesh")), 8, 12, p, NULL, t);
	rset(feat(o, "SolidVolume"), v); P(Binding_PropertyString_SetValue)(top(feat(o, "LastError")), "");
}
X void P(Algorithm_ConvexHull_Execute)(H h) { hull_act(O(h), "Execute"); }
/* The mesh filter copies the source mesh to the target, keeping its surface and wireframe as
   their extraction switches say (task done). */
MAKE2(P(Algorithm_MeshFilter), "MeshFilter")
X void P(Algorithm_MeshFilter_Apply)(H h, H t)
{
	Obj *o = O(h), *s = O(hget(feat(o, "SourceMesh")));
	if (s) {  /* the source is copied first, as it may be the target */
		u64 nv = cnt(top(s), "VertexCount"), ne = cnt(top(s), "WireframeEdgeCount"), nt = cnt(top(s), "SurfaceTriangleCount");
		unsigned char *d = malloc(s->ndata + 1); memcpy(d, s->data, s->ndata);
		P(Data_RenderMesh_SetData)(top(target(o, "TargetMesh")), nv, *(u64 *)feat(o, "WireframeExtraction")->val ? ne : 0,
			*(u64 *)feat(o, "SurfaceExtraction")->val ? nt : 0, (R3 *)d, (R3 *)(d + nv * 24), (N2 *)(d + nv * 48), (N3 *)(d + nv * 48 + ne * 16));
		free(d);
	}
	task_done(t);
}
/* Principal component analysis of the mesh's vertices: centroid, and the eigenvalues (descending)
   and eigenvectors (rows) of their covariance, by Jacobi rotations. */
MAKE2(P(Algorithm_PrincipalComponentAnalysis), "PrincipalComponentAnalysis")
static void pca_act(Obj *o, const char *c)
{
	Obj *s = O(hget(feat(o, "Mesh"))); u64 nv = s ? cnt(top(s), "VertexCount") : 0; R3 *p = s ? (R3 *)mesh(top(s), 0) : NULL, m = { { 0 } }, e;
	f64 a[3][3] = { { 0 } }, v[3][3] = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } }; R9 w; int ix[3] = { 0, 1, 2 };
	(void)c;
	if (!nv) { P(Binding_PropertyString_SetValue)(top(feat(o, "LastError")), "The mesh has no vertices."); return; }
	for (u64 i = 0; i < nv; i++) for (int k = 0; k < 3; k++) m.v[k] += p[i].v[k] / nv;
	for (u64 i = 0; i < nv; i++) for (int j = 0; j < 3; j++) for (int k = 0; k < 3; k++) a[j][k] += (p[i].v[j] - m.v[j]) * (p[i].v[k] - m.v[k]) / nv;
	for (int r = 0; r < 50; r++) for (int i = 0; i < 2; i++) for (int j = i + 1; j < 3; j++) {
		f64 th, t, cs, sn;
		if (a[i][j] == 0) continue;
		th = (a[j][j] - a[i][i]) / (2 * a[i][j]); t = (th >= 0 ? 1 : -1) / ((th >= 0 ? th : -th) + rt(th * th + 1)); cs = 1 / rt(t * t + 1); sn = t * cs;
		for (int k = 0; k < 3; k++) { f64 x = a[k][i], y = a[k][j]; a[k][i] = cs * x - sn * y; a[k][j] = sn * x + cs * y; }
		for (int k = 0; k < 3; k++) { f64 x = a[i][k], y = a[j][k]; a[i][k] = cs * x - sn * y; a[j][k] = sn * x + cs * y; }
		for (int k = 0; k < 3; k++) { f64 x = v[k][i], y = v[k][j]; v[k][i] = cs * x - sn * y; v[k][j] = sn * x + cs * y; }
	}
	for (int i = 0; i < 3; i++) for (int j = i + 1; j < 3; j++) if (a[ix[j]][ix[j]] > a[ix[i]][ix[i]]) { int x = ix[i]; ix[i] = ix[j]; ix[j] = x; }
	for (int i = 0; i < 3; i++) { e.v[i] = a[ix[i]][ix[i]]; for (int k = 0; k < 3; k++) w.v[3 * i + k] = v[k][ix[i]]; }
	set_PropertyReal3(feat(o, "Centroid"), m); set_PropertyReal3(feat(o, "Eigenvalues"), e); set_PropertyReal3x3(feat(o, "Eigenvectors"), w);
	P(Binding_PropertyString_SetValue)(top(feat(o, "LastError")), "");
}
/* Base64: Encode writes the encoding of Input to Output, Decode the bytes that Input encodes. */
MAKE(P(Algorithm_Base64Converter), "Base64Converter", 3)
static void b64_act(Obj *o, const char *c)
{
	static const char A[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
	const unsigned char *s = (const unsigned char *)str(feat(o, "Input")->s[S_TEXT]); size_t n = strlen((const char *)s), k = 0; char *r = malloc(n * 2 + 4);
	if (!strcmp(c, "Encode")) for (size_t i = 0; i < n; i += 3) {
		u64 b = (u64)s[i] << 16 | (i + 1 < n ? (u64)s[i + 1] << 8 : 0) | (i + 2 < n ? s[i + 2] : 0);
		for (int j = 0; j < 4; j++) r[k++] = i + j - 1 < n || j < 2 ? A[b >> (18 - 6 * j) & 63] : '=';
	}
	else { u64 b = 0; int m = 0;
		for (size_t i = 0; i < n; i++) { const char *p = s[i] ? strchr(A, s[i]) : NULL; if (!p) continue; b = b << 6 | (u64)(p - A); if ((m += 6) >= 8) r[k++] = (char)(b >> (m -= 8) & 255); }
	}
	r[k] = 0; P(Binding_PropertyString_SetValue)(top(feat(o, "Output")), r); free(r);
}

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
