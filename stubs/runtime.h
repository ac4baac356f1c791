/*
 * Stand-in runtime, compiled into each of the four native library stand-ins (common.c, geometry.c,
 * analysis.c, engine.c). The real Ixbera native libraries are not part of the project; this is a
 * plain object model that lets Ixbera.Interop run: handles per class level, reference counts,
 * named features, properties with change events, entity lists and data buffers. Nothing is
 * computed for real. Only entry points named by a [DllImport] of Ixbera.Interop are exported.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <time.h>
#include <unistd.h>

#define X __attribute__((visibility("default")))
#define U __attribute__((unused)) static

typedef uint64_t u64; typedef int64_t i64; typedef double f64; typedef void *H;
typedef struct { u64 hi, lo; } Uid;            /* Ixbera.Base.UniqueId */
typedef struct { u64 ticks; } Tst;             /* Ixbera.Base.Timestamp */
typedef struct { uint8_t r, g, b, a; } Col;    /* Ixbera.Base.Color */
typedef struct { u64 v[2]; } N2;               /* Ixbera.Base.Math.Natural2 */

enum { NF = 8, NCB = 8 };  /* handles (class levels) per object, callbacks per event */
enum { V_VISIBLE, V_FOCUSED, V_PERSIST, V_RESTRICT, V_EDIT, V_MUTABLE, V_PERSISTENCE, V_PRECISION,
       V_ENABLED, V_GLYPH, V_REQUIRE, V_HOTKEY, V_INIT, V_DESTROYED, V_MULTILINE, V_ALIGN, NV };
enum { S_NAME, S_CAPTION, S_DESC, S_UNIT, S_TEXT, S_LEGEND, S_PATTERN, S_A, S_B, S_C, NS };
enum { E_CHANGED, E_EXPIRED, E_MEMBER, E_ITEMS, NE };

typedef struct Obj Obj;
/* A handle is the address of one facet; facet d stands for the wrapper class at depth d below
   SharedObject (0), so each Upcast gives a distinct handle of the same object. */
typedef struct { Obj *o; } Facet;
typedef struct {
	const char *name; int depth; const char *feats; const char *sub; int nsub;
	void (*act)(Obj *self, const char *command);
} Ti;
struct Obj {
	Facet f[NF]; const Ti *ti; int refs; Uid id; Obj *owner;
	u64 v[NV]; char *s[NS]; void *cb[NE][NCB];
	unsigned char val[48];               /* property value */
	Obj **feat; size_t nfeat;
	H *item; size_t nitem;               /* entity list items */
	unsigned char *data; size_t ndata;   /* texture pixels, shape bytes */
	N2 res; Col def;
	void (*sync)(Obj *o);                /* after a value set: keeps a vector and its components in step */
	pthread_mutex_t lock;
};

static pthread_mutex_t G = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;

U void prop_act(Obj *o, const char *c);
U void build_act(Obj *o, const char *c);
U void pattern_act(Obj *o, const char *c);
U void op_act(Obj *o, const char *c);

#ifndef LOCAL_TYPES
#define LOCAL_TYPES
#endif
#define HIER "PropertyEntity:Parent EntityList:Children "
#define ARCH HIER "PropertyString:Description PropertyEntity:Thumbnail "
#define MAT ARCH "PropertyInteger:DiscretizationRank PropertyReal:InitialTemperature PropertyReal:DefaultDiffusivity " \
	"PropertyEntity:ThermalConductivity=SplineReal PropertyEntity:VolumetricMassDensity=SplineReal " \
	"PropertyEntity:SpecificHeatCapacity=SplineReal "
#define PATTERN "PropertyEntity:Model=ModelData PropertyEntity:Sketch=ModelData PropertyEntity:Message " \
	"Command:UpdateProperties Command:UpdateModel Command:UpdateSketch "
#define FEEDER PATTERN "PropertyReal3:Position PropertyReal3:Normal PropertyReal3:Tangent PropertyReal:PartModulus " \
	"PropertyReal3:LocationOfFeedingDomain PropertyReal:HeadModulusFactor PropertyReal:NeckModulusFactor PropertyReal:FilletIncrement " \
	"PropertyEntity:ProfileNeck PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyEntity:Profile2 PropertyEntity:Profile3 " \
	"PropertyInteger:ProfilesSize PropertyReal:PartingRatio PropertyReal:HeightRatio PropertyReal:VerticalNeckRatio " \
	"PropertyReal:ActualModulus PropertyReal:HeadVolume "
static const Ti TYPES[] = {
	{ "PropertyReal", 6 }, { "PropertyInteger", 6 }, { "PropertyNatural", 6 },
	{ "PropertyLogical", 4, 0, "Command", 1, prop_act }, { "PropertyEnumeration", 4, 0, "Command", 2, prop_act },
	{ "PropertyColor", 4, 0, "PropertyReal", 4 }, { "PropertyUniqueId", 4 }, { "PropertyEntity", 4 },
	{ "PropertyString", 4 }, { "EntityList", 3 }, { "Command", 3 },
	{ "PropertyReal3", 7, 0, "PropertyReal", 3 }, { "PropertyAlignedBox", 4, 0, "PropertyReal3", 4 },
	{ "PropertyReal2", 7, 0, "PropertyReal", 2 },
	{ "SplineReal", 5, "PropertyReal:ParameterMin PropertyReal:ParameterMax PropertyString:ParameterSymbol "
		"PropertyString:ParameterName PropertyString:ParameterUnit PropertyString:ValueSymbol PropertyString:ValueName "
		"PropertyString:ValueUnit PropertyColor:Tint PropertyEnumeration:Interpolation PropertyEnumeration:Extrapolation "
		"EntityList:Knots PropertyReal:ValueMin PropertyReal:ValueMax" },
	{ "SplineKnotReal", 4, "PropertyReal:Parameter PropertyReal:Value" },
	{ "Texture2d", 3 },
	{ "MaterialGroup", 5, ARCH },
	{ "MaterialDatabaseRoot", 6, ARCH "PropertyEntity:CastingMaterials=MaterialGroup PropertyEntity:MoldingMaterials=MaterialGroup "
		"PropertyEntity:ExothermicCompounds=MaterialGroup PropertyEntity:HeatExchangeDevices=MaterialGroup "
		"PropertyEntity:SpecialFluids=MaterialGroup" },
	{ "CastingMaterial", 6, MAT "PropertyReal:LiquidusTemperature PropertyReal:SolidusTemperature "
		"PropertyReal:SpecificLatentHeat PropertyEntity:FractionSolid=SplineReal" },
	{ "MoldingMaterial", 6, MAT },
	{ "ExothermicCompound", 6, MAT "PropertyReal:IgnitionTemperature PropertyReal:TotalReactionTime "
		"PropertyReal:TotalSpecificReactionHeat PropertyEntity:SpecificReactionHeat=SplineReal" },
	{ "CubeBuilder", 4, "PropertyEntity:Shape PropertyEntity:Message PropertyReal:FilletRadius Command:UpdateShape "
		"PropertyReal:Diameter", 0, 0, build_act },
	{ "DesignShape", 3, "PropertyLogical:Empty PropertyReal:SolidVolume PropertyReal:SurfaceArea PropertyReal:Modulus "
		"PropertyAlignedBox:Bounds Command:Clear" },
	{ "RenderMesh", 3, "PropertyNatural:VertexCount PropertyNatural:WireframeEdgeCount PropertyNatural:SurfaceTriangleCount "
		"PropertyLogical:Empty PropertyAlignedBox:Bounds PropertyReal:SolidVolume PropertyReal:SurfaceArea PropertyReal:Modulus "
		"PropertyReal:Sphericity PropertyReal:Convexity PropertyReal:Anisotropy PropertyReal:Elongation PropertyString:DataString "
		"Command:ReadFromString Command:WriteToString" },
	{ "ModelData", 3, "PropertyEntity:Mesh=RenderMesh PropertyEntity:Shape=DesignShape PropertyReal3:Scale PropertyQuaternion:Rotation "
		"PropertyReal3:Translation PropertyColor:Tint "
		"PropertyLogical:Modified PropertyEntity:Analyzer PropertyEntity:Healer PropertyEntity:Simplifier Command:ApplyTransform" },
	{ "UnionBuilder", 4, "PropertyEntity:Shape PropertyEntity:Message Command:UpdateShape EntityList:Operands", 0, 0, op_act },
	{ "FeederConeBuilder", 5, FEEDER "PropertyEnumeration:Shape PropertyReal:Diameter PropertyReal:CenterHeight "
		"PropertyReal2:FilletRadius PropertyReal:HeightAtInflectionPoint PropertyReal:WidthAtInflectionPoint PropertyReal:InnerWidth "
		"PropertyReal2:WidthAbove PropertyReal2:WidthBelow PropertyReal2:Height PropertyReal2:HeightBelow PropertyReal2:FilletDistance "
		"PropertyReal:SharedFilletRadius", 0, 0, pattern_act },
	{ "Domain", 3, "PropertyLogical:Selected PropertyColor:DisplayColor PropertyEntity:Material PropertyInteger:DiscretizationRank "
		"PropertyReal:InitialTemperature" },
	{ "InterfaceCondition", 3, "PropertyEntity:First_Domain PropertyEntity:Second_Domain PropertyReal:Heat_Transfer_Coefficient" },
	{ "LicenseUplink", 2 }, { "LicenseDongle", 2 }, { "LicenseSession", 1 }, { "RenderSystem", 1 },
	{ "DenseScalarFieldReal", 4 }, { "DenseScalarFieldInteger", 4 }, { "DenseDataFieldUniqueId", 4 }, { "DenseVectorFieldReal3", 4 },
	{ "DenseVectorFieldInteger3", 4 }, { "ModulusComputationDiffusive", 2 },
	{ "PropertyQuaternion", 7, 0, "PropertyReal", 4 }, { "TaskInfo", 1 },
	{ "ModelImporter", 3, "PropertyString:Filepath EntityList:Models" },
	{ "ModelConverter", 3, "PropertyLogical:SurfaceExtraction PropertyLogical:WireframeExtraction PropertyLogical:SizeBasedTesselation "
		"PropertyReal:RelativeDeviation PropertyReal:LinearDeviation PropertyReal:AngularDeviation PropertyReal:SewingTolerance "
		"PropertyEntity:Shape PropertyEntity:Mesh Command:PresetLow Command:PresetMedium Command:PresetHigh" },
	{ "SparseScalarFieldReal", 4 }, { "SparseDataFieldUniqueId", 4 }, { "CompositeMesh", 3 }, { "FaceTree", 1 },
	{ "Toolbox", 1 }, { "BooleanOperation", 1 },
	LOCAL_TYPES  /* each library's own types, defined before it includes this file */
};

U Obj *O(H h) { return h ? ((Facet *)h)->o : NULL; }
/* A task info holds its progress, result and status; a native task ends with progress 1 and success (1). */
typedef struct { f64 progress; u64 result, status; } Task;
U Task *task(H h) { return (Task *)((Facet *)h)->o->val; }
U void task_done(H h) { task(h)->progress = 1; task(h)->result = 1; }
U H F(Obj *o, int d) { return o ? &o->f[d < 0 ? 0 : d >= NF ? NF - 1 : d] : NULL; }
U H top(Obj *o) { return o ? F(o, o->ti->depth) : NULL; }
U H up(H h, int depth) { return F(O(h), depth - 1); }
U H ent(Obj *o) { return F(o, 2); }  /* the Entity-level handle, as EntityHelper.ManagedToNative gives it */
U const char *str(const char *s) { return s ? s : ""; }
U void sset(char **d, const char *s) { char *o = *d; *d = s ? strdup(s) : NULL; free(o); }

U Uid newid(void)
{
	static u64 s; Uid r; u64 *p[2] = { &r.hi, &r.lo };
	pthread_mutex_lock(&G);
	if (!s) s = (u64)time(0) ^ ((u64)getpid() << 32) ^ (u64)(uintptr_t)&s;
	for (int i = 0; i < 2; i++) {  /* splitmix64 */
		u64 z = (s += 0x9E3779B97F4A7C15ull);
		z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9ull; z = (z ^ (z >> 27)) * 0x94D049BB133111EBull;
		*p[i] = z ^ (z >> 31);
	}
	pthread_mutex_unlock(&G);
	return r;
}

U const Ti *ti(const char *n)
{
	for (size_t i = 0; i < sizeof TYPES / sizeof *TYPES; i++) if (!strcmp(TYPES[i].name, n)) return &TYPES[i];
	return NULL;
}

U Obj *feat(Obj *o, const char *caption)
{
	for (size_t i = 0; o && i < o->nfeat; i++) if (!strcmp(str(o->feat[i]->s[S_CAPTION]), caption)) return o->feat[i];
	return NULL;
}

/* Callbacks are copied under the lock and called outside it, so a handler may call back in. */
U void snap(Obj *o, int e, void **c) { pthread_mutex_lock(&G); memcpy(c, o->cb[e], sizeof o->cb[e]); pthread_mutex_unlock(&G); }
U void sub(H h, int e, void *c)
{
	Obj *o = O(h); if (!o || !c) return;
	pthread_mutex_lock(&G);
	for (int i = 0; i < NCB; i++) if (!o->cb[e][i]) { o->cb[e][i] = c; break; }
	pthread_mutex_unlock(&G);
}
U void unsub(H h, int e, void *c)
{
	Obj *o = O(h); if (!o || !c) return;
	pthread_mutex_lock(&G);
	for (int i = 0; i < NCB; i++) if (o->cb[e][i] == c) o->cb[e][i] = NULL;
	pthread_mutex_unlock(&G);
}

/* Sets a value property, raising ValueExpired(current, future) before and ValueChanged(previous,
   current) after; an unchanged value raises nothing. */
#define DEFSET(NAME, T) U void NAME(Obj *o, T v) { \
	T a; void *c[NCB]; if (!o) return; memcpy(&a, o->val, sizeof a); if (!memcmp(&a, &v, sizeof v)) return; \
	snap(o, E_EXPIRED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(T, T))c[i])(a, v); \
	memcpy(o->val, &v, sizeof v); if (o->sync) o->sync(o); \
	snap(o, E_CHANGED, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(T, T))c[i])(a, v); }
DEFSET(hset, H)
DEFSET(rset, f64)
DEFSET(uset, u64)
U f64 rget(Obj *o) { f64 v = 0; if (o) memcpy(&v, o->val, sizeof v); return v; }
U H hget(Obj *o) { H v = NULL; if (o) memcpy(&v, o->val, sizeof v); return v; }

typedef struct { u64 action; H item; u64 index; } ItemsArgs;
U void spline_update(Obj *s);
U void items_fire(Obj *l, u64 action, H item, u64 index)
{
	void *c[NCB]; ItemsArgs a = { action, item, index }; snap(l, E_ITEMS, c);
	for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H, ItemsArgs))c[i])(top(l), a);
	if (l->owner && feat(l->owner, "Knots") == l) spline_update(l->owner);  /* a spline's knots changed */
}
U void list_insert(Obj *l, u64 i, H item)
{
	if (!l) return;
	pthread_mutex_lock(&G);
	if (i > l->nitem) i = l->nitem;
	l->item = realloc(l->item, (l->nitem + 1) * sizeof *l->item);
	memmove(l->item + i + 1, l->item + i, (l->nitem - i) * sizeof *l->item);
	l->item[i] = item; l->nitem++;
	pthread_mutex_unlock(&G);
	items_fire(l, 0, item, i);
}
U void list_remove(Obj *l, u64 i)
{
	H item;
	if (!l || i >= l->nitem) return;
	pthread_mutex_lock(&G);
	item = l->item[i]; memmove(l->item + i, l->item + i + 1, (--l->nitem - i) * sizeof *l->item);
	pthread_mutex_unlock(&G);
	items_fire(l, 1, item, i);
}
U u64 list_find(Obj *l, H item)
{
	for (size_t i = 0; l && i < l->nitem; i++) if (O(l->item[i]) == O(item)) return i;
	return (u64)-1;
}

U Obj *mk(const char *type);
/* Links a hierarchical entity under a new parent: Parent property and the parents' Children lists. */
U void relink(Obj *o, Obj *parent)
{
	Obj *p = feat(o, "Parent"), *old = O(hget(p));
	if (!p || old == parent) return;
	if (old) list_remove(feat(old, "Children"), list_find(feat(old, "Children"), ent(o)));
	hset(p, parent ? ent(parent) : NULL);
	if (parent) list_insert(feat(parent, "Children"), (u64)-1, ent(o));
}

U Obj *mk(const char *type)
{
	const Ti *t = ti(type); Obj *o; pthread_mutexattr_t a;
	if (!t) return NULL;
	o = calloc(1, sizeof *o);
	for (int i = 0; i < NF; i++) o->f[i].o = o;
	pthread_mutexattr_init(&a); pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE); pthread_mutex_init(&o->lock, &a);
	o->ti = t; o->id = newid(); sset(&o->s[S_NAME], t->name);
	o->v[V_VISIBLE] = o->v[V_EDIT] = o->v[V_MUTABLE] = o->v[V_ENABLED] = o->v[V_PERSIST] = 1;  /* persistent unless set otherwise */
	for (const char *p = t->feats; p && *p; ) {  /* "Type:Caption" or "Type:Caption=ValueType", space separated, '_' for a space */
		const char *c = strchr(p, ':') + 1, *e = c + strcspn(c, " ="), *n = e;
		char ty[64], cap[64], vt[64] = ""; Obj *f;
		snprintf(ty, sizeof ty, "%.*s", (int)(c - 1 - p), p);
		snprintf(cap, sizeof cap, "%.*s", (int)(e - c), c);
		for (char *u = cap; *u; u++) if (*u == '_') *u = ' ';
		if (*e == '=') n = e + 1 + strcspn(e + 1, " "), snprintf(vt, sizeof vt, "%.*s", (int)(n - e - 1), e + 1);
		p = n + strspn(n, " ");
		f = mk(ty); sset(&f->s[S_CAPTION], cap); sset(&f->s[S_NAME], cap); f->owner = o; f->refs = 1;
		o->feat = realloc(o->feat, (o->nfeat + 1) * sizeof *o->feat); o->feat[o->nfeat++] = f;
		if (*vt) {  /* a value entity that comes with its owner, a subgroup linked as child */
			Obj *v = mk(vt); v->refs = 1; sset(&v->s[S_NAME], cap); hset(f, ent(v));
			if (feat(v, "Parent") && feat(o, "Children")) relink(v, o);
		}
	}
	return o;
}

/* A command of a value property, or a component of an aligned box (a copy of its current value) or
   of a color, made anew on each request (the wrappers register each one they are handed). */
U H part(H h, int i)
{
	Obj *o = O(h), *p; f64 *v = (f64 *)o->val, b[3]; char n[2] = { (char)('0' + i) };
	if (i >= o->ti->nsub) return NULL;
	p = mk(o->ti->sub); p->owner = o; sset(&p->s[S_CAPTION], n);
	if (!strcmp(o->ti->name, "PropertyAlignedBox"))
		for (int k = 0; k < 3; k++) b[k] = i < 2 ? v[3 * i + k] : i == 2 ? (v[k] + v[k + 3]) / 2 : v[k + 3] - v[k];
	if (!strcmp(o->ti->name, "PropertyAlignedBox")) memcpy(p->val, b, sizeof b);
	return top(p);
}

/* Commands of value properties: toggle a logical, step an enumeration up ("0") or down ("1"). */
U void prop_act(Obj *o, const char *c)
{
	u64 v; memcpy(&v, o->val, sizeof v);
	uset(o, !strcmp(o->ti->name, "PropertyLogical") ? !v : *c == '0' ? v + 1 : v ? v - 1 : 0);
}

/* Splines keep their knots as SplineKnotReal entities in the "Knots" list; evaluation is piecewise
   linear and constant beyond the ends. */
typedef struct { f64 pmin, pmax; u64 count; } SplineArgs;
U size_t knots(Obj *s, f64 *t, f64 *v, size_t max)
{
	Obj *l = feat(s, "Knots"); size_t n = 0;
	for (size_t i = 0; l && i < l->nitem && n < max; i++, n++) {
		f64 a = rget(feat(O(l->item[i]), "Parameter")), b = rget(feat(O(l->item[i]), "Value")); size_t j = n;
		for (; j > 0 && t[j - 1] > a; j--) t[j] = t[j - 1], v[j] = v[j - 1];
		t[j] = a; v[j] = b;
	}
	return n;
}
U void spline_update(Obj *s)
{
	f64 t[256], v[256], lo = 0, hi = 0; size_t n = knots(s, t, v, 256); void *c[NCB];
	for (size_t i = 0; i < n; i++) { if (!i || v[i] < lo) lo = v[i]; if (!i || v[i] > hi) hi = v[i]; }
	rset(feat(s, "ParameterMin"), n ? t[0] : 0); rset(feat(s, "ParameterMax"), n ? t[n - 1] : 0);
	rset(feat(s, "ValueMin"), lo); rset(feat(s, "ValueMax"), hi);
	SplineArgs a = { n ? t[0] : 0, n ? t[n - 1] : 0, n }; snap(s, E_ITEMS, c);
	for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H, SplineArgs))c[i])(F(s, 4), a);
}
U void spline_append(Obj *s, f64 t, f64 v)
{
	Obj *k = mk("SplineKnotReal"); k->refs = 1;
	rset(feat(k, "Parameter"), t); rset(feat(k, "Value"), v);
	list_insert(feat(s, "Knots"), (u64)-1, ent(k));
	spline_update(s);
}
U f64 spline_eval(Obj *s, f64 x, int derive)
{
	f64 t[256], v[256]; size_t n = knots(s, t, v, 256), i = 1;
	if (!n) return 0;
	while (i < n - 1 && x > t[i]) i++;
	if (n == 1 || x <= t[0] || x >= t[n - 1] || t[i] == t[i - 1]) return derive ? 0 : x <= t[0] ? v[0] : v[n - 1];
	f64 k = (v[i] - v[i - 1]) / (t[i] - t[i - 1]);
	return derive ? k : v[i - 1] + k * (x - t[i - 1]);
}
U void spline_copy(Obj *d, Obj *s)
{
	f64 t[256], v[256]; size_t n = knots(s, t, v, 256); Obj *l = feat(d, "Knots");
	if (!d || d == s) return;
	while (l && l->nitem) list_remove(l, l->nitem - 1);
	for (size_t i = 0; i < n; i++) spline_append(d, t[i], v[i]);
}

/* Copies name and feature values between entities of one kind; hierarchy links stay. */
U void copy_entity(Obj *d, Obj *s)
{
	if (!d || !s || d == s) return;
	sset(&d->s[S_NAME], s->s[S_NAME]);
	for (size_t i = 0; i < d->nfeat; i++) {
		Obj *a = d->feat[i], *b = feat(s, str(a->s[S_CAPTION])), *va, *vb;
		if (!b || !strcmp(str(a->s[S_CAPTION]), "Parent") || !strcmp(a->ti->name, "EntityList")) continue;
		sset(&a->s[S_TEXT], b->s[S_TEXT]);
		va = O(hget(a)); vb = O(hget(b));
		if (!strcmp(a->ti->name, "PropertyEntity") && va && vb && va->ti == vb->ti && feat(va, "Knots")) spline_copy(va, vb);
		else memcpy(a->val, b->val, sizeof a->val);
	}
}

/* The modeling kernel is not rebuilt: a cube builder's shape (the one it holds, else a new one)
   records the builder's properties and gets the volume, area and bounds of its cube. */
typedef struct { f64 v[6]; } Box;
DEFSET(bset, Box)
U Obj *shape_new(void) { Obj *o = mk("DesignShape"); uset(feat(o, "Empty"), 1); return o; }
U void build_act(Obj *o, const char *c)
{
	char text[128]; Obj *shape = O(hget(feat(o, "Shape"))); f64 d = rget(feat(o, "Diameter")); Box b = { { -d / 2, -d / 2, -d / 2, d / 2, d / 2, d / 2 } };
	int n = snprintf(text, sizeof text, "%s diameter=%g fillet=%g", o->ti->name, d, rget(feat(o, "FilletRadius")));
	if (!shape) shape = shape_new(), shape->refs = 1;
	free(shape->data); shape->data = (unsigned char *)strdup(text); shape->ndata = (size_t)n;
	uset(feat(shape, "Empty"), d <= 0); rset(feat(shape, "SolidVolume"), d * d * d); rset(feat(shape, "SurfaceArea"), 6 * d * d);
	rset(feat(shape, "Modulus"), d / 6); bset(feat(shape, "Bounds"), b);
	(void)c; hset(feat(o, "Shape"), ent(shape));
}

/* A pattern builder's UpdateModel (UpdateSketch) gives its model's (sketch's) shape, which records
   the builder's real properties; a feeder's actual modulus is its part modulus times the head
   modulus factor. A feeder whose part modulus is not positive can't be sized: its shape is empty
   and the builder's message, a new one, is a failure that says so; a build clears the message. */
U void pattern_act(Obj *o, const char *c)
{
	char text[1024]; int n = snprintf(text, sizeof text, "%s", o->ti->name), fail = feat(o, "PartModulus") && !(rget(feat(o, "PartModulus")) > 0);
	Obj *shape, *message, *data = O(hget(feat(o, !strcmp(c, "UpdateSketch") ? "Sketch" : "Model")));
	rset(feat(o, "ActualModulus"), rget(feat(o, "PartModulus")) * rget(feat(o, "HeadModulusFactor")));
	if (!strcmp(c, "UpdateProperties")) return;
	for (size_t i = 0; i < o->nfeat && n < (int)sizeof text; i++)
		if (!strcmp(o->feat[i]->ti->name, "PropertyReal")) n += snprintf(text + n, sizeof text - n, " %s=%g", str(o->feat[i]->s[S_CAPTION]), rget(o->feat[i]));
	shape = shape_new(); shape->data = (unsigned char *)strdup(text); shape->ndata = strlen(text); shape->refs = 1;
	uset(feat(shape, "Empty"), fail); hset(feat(data, "Shape"), ent(shape));
	if ((message = fail ? mk("Message") : NULL)) {  /* from the builder (Source), category 2 (Failure) */
		message->refs = 1; memcpy(feat(message, "Source")->val, &o->id, sizeof o->id); uset(feat(message, "Category"), 2);
		sset(&feat(message, "Text")->s[S_TEXT], "The feeder can't be sized: its part modulus is not positive.");
	}
	hset(feat(o, "Message"), message ? ent(message) : NULL);
}

/* A regular field keeps a header (bounds, resolution, cell size in bytes, default value) before its
   cells. Computations are not rebuilt: a computation fills its output field plainly, each cell
   with its index. */
typedef struct { Box b; u64 r[3], es; unsigned char def[24]; } Grid;
U Grid *grid(Obj *o) { return (Grid *)o->data; }
U u64 cells(Obj *o) { return o && o->data ? grid(o)->r[0] * grid(o)->r[1] * grid(o)->r[2] : 0; }
U unsigned char *cell(Obj *o, u64 i) { return o->data + sizeof(Grid) + (i < cells(o) ? i : 0) * grid(o)->es; }
U Obj *field(const char *type, Box b, const u64 *r, const void *def, u64 es)
{
	Obj *o = mk(type); Grid g = { b, { r[0], r[1], r[2] }, es, { 0 } };
	memcpy(g.def, def, es); o->ndata = sizeof g + r[0] * r[1] * r[2] * es; o->data = malloc(o->ndata + es);
	memcpy(o->data, &g, sizeof g);
	for (u64 i = 0; i < cells(o); i++) memcpy(cell(o, i), def, es);
	return o;
}
U void fill_plain(Obj *o) { for (u64 i = 0; i < cells(o); i++) { f64 v = (f64)i; memcpy(cell(o, i), &v, sizeof v); } }

/* An operation builder's UpdateShape writes into the shape it holds (the model's own): the shape
   records the operation and its operand count, and its bounds are the union of the bounds of the
   operands' shapes that are not empty. */
U void op_act(Obj *o, const char *c)
{
	Obj *l = feat(o, "Operands"), *shape = O(hget(feat(o, "Shape"))); Box b = { { 0 } }, a; int n = 0; char text[64];
	for (size_t i = 0; l && i < l->nitem; i++) {
		Obj *s = O(hget(feat(O(l->item[i]), "Shape")));
		if (!s || *(u64 *)feat(s, "Empty")->val) continue;
		memcpy(&a, feat(s, "Bounds")->val, sizeof a);
		for (int k = 0; k < 6; k++) if (!n || (k < 3 ? a.v[k] < b.v[k] : a.v[k] > b.v[k])) b.v[k] = a.v[k];
		n++;
	}
	if (!shape) shape = shape_new(), shape->refs = 1, hset(feat(o, "Shape"), ent(shape));
	snprintf(text, sizeof text, "%s operands=%zu", o->ti->name, l ? l->nitem : 0);
	free(shape->data); shape->data = (unsigned char *)strdup(text); shape->ndata = strlen(text);
	uset(feat(shape, "Empty"), !n); bset(feat(shape, "Bounds"), b); (void)c;
}
