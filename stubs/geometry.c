/*
 * Stand-in for Ixbera.Geometry.dll (built as libIxbera.Geometry.so). The CAD kernel is not
 * rebuilt: a primitive builder's UpdateShape gives a design shape that records the builder's
 * properties, with the volume, area and bounds of its solid by plain formulas (the cube's is
 * build_act in runtime.h); an operation builder's UpdateShape fills its shape from its operands'
 * shapes (the union's is op_act); a pattern builder's UpdateModel does so for its model
 * (pattern_act); a design shape holds the bytes written to it and moves its bounds by an applied
 * transform; the model exporter writes what its items' shapes hold; the shape tools, the sampler
 * and the sculpting toolbox do plain work and report their task done.
 */
struct Obj;
static void prim_act(struct Obj *o, const char *c);
static void ops_act(struct Obj *o, const char *c);
static void profile_act(struct Obj *o, const char *c);
static void record_act(struct Obj *o, const char *c);
#define PRIM "PropertyEntity:Shape PropertyEntity:Message PropertyReal:FilletRadius Command:UpdateShape "
#define ROUND " PropertyReal2:Angle PropertyLogical:Closed PropertyLogical:Inverted"
#define OPER "PropertyEntity:Shape PropertyEntity:Message Command:UpdateShape "
#define ITEM "PropertyEntity:Shape=DesignShape PropertyReal3:Position PropertyQuaternion:Rotation PropertyReal3:Scale PropertyColor:Tint " \
	"PropertyEntity:Parent "
#define TOOL "PropertyLogical:Automatic PropertyEntity:Shape "
#define R2P "PropertyReal2:"
#define LOCAL_TYPES \
	{ "ConeBuilder", 4, PRIM R2P "Radius PropertyReal:Height" ROUND, 0, 0, prim_act }, \
	{ "CuboidBuilder", 4, PRIM "PropertyReal3:Diameter", 0, 0, prim_act }, \
	{ "CylinderBuilder", 4, PRIM "PropertyReal:Radius PropertyReal:Height" ROUND, 0, 0, prim_act }, \
	{ "EllipsoidBuilder", 4, PRIM "PropertyReal3:Semidiameter " R2P "Cap" ROUND, 0, 0, prim_act }, \
	{ "FrustumBuilder", 4, PRIM "PropertyNatural:Sides " R2P "Radius PropertyReal:Height", 0, 0, prim_act }, \
	{ "PrismBuilder", 4, PRIM "PropertyNatural:Sides PropertyReal:Radius PropertyReal:Height", 0, 0, prim_act }, \
	{ "PyramidBuilder", 4, PRIM R2P "Width PropertyReal:Height", 0, 0, prim_act }, \
	{ "SphereBuilder", 4, PRIM "PropertyReal:Radius", 0, 0, prim_act }, \
	{ "TorusBuilder", 4, PRIM "PropertyReal:Radius PropertyReal:Thickness" ROUND, 0, 0, prim_act }, \
	{ "DecompositionBuilder", 4, OPER "PropertyEntity:Compound PropertyNatural:Index", 0, 0, ops_act }, \
	{ "DifferenceBuilder", 4, OPER "EntityList:Operands", 0, 0, ops_act }, \
	{ "IntersectionBuilder", 4, OPER "EntityList:Operands", 0, 0, ops_act }, \
	{ "SubtractionBuilder", 4, OPER "PropertyEntity:Minuend PropertyEntity:Subtrahend", 0, 0, ops_act }, \
	{ "EndBuilder", 4, PATTERN "PropertyEntity:Profile PropertyReal3:Position " R2P "DraftLength PropertyReal:SharedRadius " \
		"PropertyEnumeration:Shape", 0, 0, pattern_act }, \
	{ "JointBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyEntity:Profile2 PropertyEntity:Profile3 " \
		"PropertyInteger:ProfilesSize PropertyReal3:Position PropertyReal:FilletIncrement PropertyReal:SharedRadius " \
		"PropertyEnumeration:Shape", 0, 0, pattern_act }, \
	{ "SlopeBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyEntity:Profile2 PropertyEntity:Profile3 " \
		"PropertyEntity:Profile4 PropertyInteger:ProfilesSize PropertyReal3:Position PropertyReal:FilletIncrement " \
		"PropertyReal:SharedRadius PropertyReal3:GravityDirection PropertyEnumeration:Shape", 0, 0, pattern_act }, \
	{ "FunnelBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyReal3:GravityDirection PropertyReal3:Position " \
		"PropertyReal:FilletIncrement PropertyReal:SharedRadius PropertyEnumeration:Shape", 0, 0, pattern_act }, \
	{ "FeederVerticalBuilder", 5, FEEDER "PropertyEntity:ProfileHead PropertyReal:Length PropertyReal:OffsetLength " \
		R2P "DraftLength PropertyReal:SharedFilletRadius PropertyReal:SharedFilletRadiusNeck", 0, 0, pattern_act }, \
	{ "StraightBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyEntity:IngateProfileLeft " \
		"PropertyEntity:IngateProfileRight " R2P "DraftLengthLeft " R2P "DraftLengthRight PropertyReal3:PositionLeft " \
		"PropertyReal3:PositionRight PropertyEnumeration:IngateLocation PropertyReal:FilletIncrement PropertyReal:SharedFilletRadius", \
		0, 0, pattern_act }, \
	{ "FilterBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyReal:Width PropertyReal:Height " \
		"PropertyReal:Depth PropertyReal:SealingEdge PropertyReal3:Position PropertyEnumeration:Shape PropertyReal:FilletIncrement " \
		"PropertyReal:SharedFilletRadius PropertyReal:SealingFilletRadius", 0, 0, pattern_act }, \
	{ "DownsprueBuilder", 4, PATTERN "PropertyEntity:Profile0 PropertyEntity:Profile1 PropertyReal:VolumeFlow " R2P "Offset " \
		"PropertyReal3:GravityDirection", 0, 0, pattern_act }, \
	{ "ProfileBuilder", 3, "PropertyEntity:Mesh PropertyEntity:Shape PropertyEntity:Data PropertyEntity:Message Command:Update", \
		0, 0, record_act }, \
	{ "ProfileData", 3, "PropertyReal3:Position PropertyReal3:Tangent PropertyReal3:Normal PropertyLogical:FindNormal " \
		"PropertyLogical:UseGlobalFilletIncrement PropertyEnumeration:CalculationBasis PropertyEnumeration:Shape PropertyReal:TotalArea " \
		"PropertyReal:TotalHeight PropertyReal:PartingRatio " R2P "DraftAngle PropertyReal:Diameter PropertyReal:FilletIncrement " \
		R2P "FilletRatio Command:Recalculate " R2P "FilletRadius " R2P "FilletCenterHeight " R2P "Width " R2P "FilletInnerWidth " \
		R2P "FilletOuterWidth " R2P "Height " R2P "FilletUpperHeight " R2P "FilletLowerHeight PropertyReal:Circumference " \
		"PropertyReal:OffsetFactor", 0, 0, profile_act }, \
	{ "ShapeAnalyzer", 3, TOOL "PropertyLogical:CheckTopologyOnly PropertyLogical:AllowParallelExecution " \
		"PropertyLogical:ExactDistanceCalculation PropertyString:Output" }, \
	{ "ShapeHealer", 3, TOOL "PropertyReal:Precision PropertyReal:MinimumTolerance PropertyReal:MaximumTolerance " \
		"PropertyLogical:FixVertexPosition PropertyLogical:WireModifyTopology PropertyLogical:WireFixGapsByRange PropertyLogical:WireFixTail" }, \
	{ "ShapeSimplifier", 3, TOOL "PropertyLogical:ExperimentalMethod PropertyLogical:UnifyEdges PropertyLogical:UnifyFaces " \
		"PropertyLogical:ConcatenateSplines PropertyLogical:AllowInternalEdges" }, \
	{ "ShapeSampler", 1 }, { "PropertyReal4x4", 7, 0, "PropertyReal", 16 }, \
	{ "ModelExporter", 3, "EntityList:Models PropertyString:Filepath PropertyEnumeration:Format PropertyLogical:Fusion PropertyString:LastError" }, \
	{ "ModelExporterItem", 3, "PropertyEntity:Data PropertyReal3:ScaleOrigin PropertyReal3:PositionOrigin PropertyQuaternion:RotationOrigin" }, \
	{ "ExporterModelItem", 3, "PropertyEntity:Shape PropertyReal4x4:Transform" }, \
	{ "ExporterInstanceItem", 3, "PropertyEntity:Model PropertyReal4x4:Transform PropertyColor:Tint" }, \
	{ "Importer", 3, "PropertyString:Filepath PropertyLogical:SolidifyFragments EntityList:Items" }, \
	{ "ImporterSolidItem", 4, ITEM }, { "ImporterFragmentItem", 4, ITEM }, { "ImporterGroupItem", 4, ITEM "EntityList:Children" }, \
	{ "ImporterInstanceItem", 4, ITEM "PropertyEntity:Target" }, \
	{ "Message", 3, "PropertyUniqueId:Source PropertyEnumeration:Category PropertyString:Text" },
#include "runtime.h"
#include <errno.h>
#include <math.h>

#define P(n) Ixbera_Geometry_##n
#define NEW(T, N, d) X H P(T##_Instantiate)(void) { return top(mk(#N)); } X H P(T##_Upcast)(H h) { return up(h, d); }
#define NEW_AB(T, N, d, F) X H P(T##_Instantiate_A)(void) { return top(F(mk(#N))); } \
	X H P(T##_Instantiate_B)(Uid id) { Obj *o = F(mk(#N)); o->id = id; return top(o); } X H P(T##_Upcast)(H h) { return up(h, d); }
#define SAME(o) (o)
typedef struct { f64 v[2]; } R2;
typedef struct { f64 v[3]; } R3;
typedef struct { f64 v[4]; } R4;
typedef struct { f64 m[16]; } M4;
DEFSET(r2set, R2)

/* Model data (and an import item) starts unscaled and unrotated; model data holds a shape
   analyzer, healer and simplifier of its own, each set to the model's shape. */
static Obj *unit(Obj *o)
{
	f64 one[3] = { 1, 1, 1 }, identity[4] = { 0, 0, 0, 1 }; const char *tool[] = { "Analyzer", "Healer", "Simplifier" };
	memcpy(feat(o, "Scale")->val, one, sizeof one); memcpy(feat(o, "Rotation")->val, identity, sizeof identity);
	for (int i = 0; i < 3 && feat(o, tool[i]); i++) {
		char type[32]; Obj *t; snprintf(type, sizeof type, "Shape%s", tool[i]); t = mk(type); t->refs = 1;
		hset(feat(t, "Shape"), hget(feat(o, "Shape"))); hset(feat(o, tool[i]), ent(t));
	}
	return o;
}
/* New profile data is a circular section of area 100 parted in half, recalculated as its inputs are. */
static Obj *section(Obj *o)
{ uset(feat(o, "Shape"), 3); rset(feat(o, "TotalArea"), 100); rset(feat(o, "PartingRatio"), 50); profile_act(o, "Recalculate"); return o; }
/* A pattern builder's model and sketch are model data as above; a feeder's neck profile is its own. */
static H pattern(const char *type)
{
	Obj *o = mk(type), *neck = feat(o, "ProfileNeck"), *d;
	unit(O(hget(feat(o, "Model")))); unit(O(hget(feat(o, "Sketch"))));
	if (neck) d = section(mk("ProfileData")), d->refs = 1, hset(neck, ent(d));
	return top(o);
}

X H P(Modeling_PrimitiveBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Modeling_OperationBuilder_Upcast)(H h) { return up(h, 3); }
NEW(Modeling_Operations_UnionBuilder, UnionBuilder, 4) NEW(Modeling_Operations_DecompositionBuilder, DecompositionBuilder, 4)
NEW(Modeling_Operations_DifferenceBuilder, DifferenceBuilder, 4) NEW(Modeling_Operations_IntersectionBuilder, IntersectionBuilder, 4)
NEW(Modeling_Operations_SubtractionBuilder, SubtractionBuilder, 4)
NEW(Modeling_Primitives_CubeBuilder, CubeBuilder, 4) NEW(Modeling_Primitives_ConeBuilder, ConeBuilder, 4)
NEW(Modeling_Primitives_CuboidBuilder, CuboidBuilder, 4) NEW(Modeling_Primitives_CylinderBuilder, CylinderBuilder, 4)
NEW(Modeling_Primitives_EllipsoidBuilder, EllipsoidBuilder, 4) NEW(Modeling_Primitives_FrustumBuilder, FrustumBuilder, 4)
NEW(Modeling_Primitives_PrismBuilder, PrismBuilder, 4) NEW(Modeling_Primitives_PyramidBuilder, PyramidBuilder, 4)
NEW(Modeling_Primitives_SphereBuilder, SphereBuilder, 4) NEW(Modeling_Primitives_TorusBuilder, TorusBuilder, 4)
X H P(Design_PatternBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Design_FeederBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Design_Message_Upcast)(H h) { return up(h, 3); }
#define PATTERN_NEW(N, d) X H P(Design_##N##_Instantiate)(void) { return pattern(#N); } X H P(Design_##N##_Upcast)(H h) { return up(h, d); }
PATTERN_NEW(FeederConeBuilder, 5) PATTERN_NEW(FeederVerticalBuilder, 5) PATTERN_NEW(EndBuilder, 4) PATTERN_NEW(JointBuilder, 4)
PATTERN_NEW(SlopeBuilder, 4) PATTERN_NEW(FunnelBuilder, 4) PATTERN_NEW(StraightBuilder, 4) PATTERN_NEW(FilterBuilder, 4)
PATTERN_NEW(DownsprueBuilder, 4)
NEW(Design_ProfileBuilder, ProfileBuilder, 3) NEW_AB(Design_ProfileData, ProfileData, 3, section)
NEW_AB(Cascade_ModelData, ModelData, 3, unit)

/* A builder's shape (the one it holds, else a new one) gets the given text as its bytes, with the
   volume, area, modulus (volume over area) and bounds given. */
static void put(Obj *o, const char *text, int empty, f64 v, f64 a, Box b)
{
	Obj *shape = O(hget(feat(o, "Shape")));
	if (!shape) shape = shape_new(), shape->refs = 1;
	free(shape->data); shape->data = (unsigned char *)strdup(text); shape->ndata = strlen(text);
	uset(feat(shape, "Empty"), empty); rset(feat(shape, "SolidVolume"), v); rset(feat(shape, "SurfaceArea"), a);
	rset(feat(shape, "Modulus"), a > 0 ? v / a : 0); bset(feat(shape, "Bounds"), b); hset(feat(o, "Shape"), ent(shape));
}
/* The text of an entity: its type and its numeric properties, " Caption=value[,value]". */
static char *record(Obj *o, char *t, int size)
{
	int n = snprintf(t, size, "%s", o ? o->ti->name : "");
	for (size_t i = 0; o && i < o->nfeat && n < size; i++) {
		Obj *f = o->feat[i]; const char *ty = f->ti->name; f64 x[3]; i64 u;
		int k = !strcmp(ty, "PropertyReal") ? 1 : !strcmp(ty, "PropertyReal2") ? 2 : !strcmp(ty, "PropertyReal3") ? 3 : 0;
		memcpy(x, f->val, sizeof x); memcpy(&u, f->val, sizeof u);
		if (strstr(" PropertyNatural PropertyInteger PropertyLogical PropertyEnumeration", ty))
			n += snprintf(t + n, size - n, " %s=%lld", str(f->s[S_CAPTION]), (long long)u);
		if (k) n += snprintf(t + n, size - n, " %s=", str(f->s[S_CAPTION]));
		for (int j = 0; j < k && n < size; j++) n += snprintf(t + n, size - n, j ? ",%g" : "%g", x[j]);
	}
	return t;
}
static f64 rv(Obj *o, const char *c, int i) { f64 x[3] = { 0 }; if (feat(o, c)) memcpy(x, feat(o, c)->val, sizeof x); return x[i]; }
static u64 nv(Obj *o, const char *c) { u64 x = 0; if (feat(o, c)) memcpy(&x, feat(o, c)->val, sizeof x); return x; }

/* Primitives by plain formulas, centred on the origin: an open round solid counts its share of a
   full turn and its cut faces (an ellipsoid's not), a polygonal one goes by its sides and their
   circumradius (a pyramid's square by its width), an ellipsoid's caps cut its height. */
static void prim_act(Obj *o, const char *c)
{
	const char *t = o->ti->name; char text[1024]; int open = feat(o, "Closed") && !nv(o, "Closed");
	f64 a1 = rv(o, "Angle", 0), a2 = rv(o, "Angle", 1), f = (a1 < a2 ? a2 - a1 : 360 - a1 + a2) / 360, h = rv(o, "Height", 0);
	f64 v = 0, a = 0, x = 0, y = 0, z0 = -h / 2, z1 = h / 2, r1 = rv(o, "Radius", 0), r2 = strstr(t, "Cone") || strstr(t, "Frustum") ? rv(o, "Radius", 1) : r1;
	f = !open ? 1 : nv(o, "Inverted") ? 1 - f : f;
	if (!strcmp(t, "CuboidBuilder")) {
		f64 d[3] = { rv(o, "Diameter", 0), rv(o, "Diameter", 1), rv(o, "Diameter", 2) };
		v = d[0] * d[1] * d[2]; a = 2 * (d[0] * d[1] + d[1] * d[2] + d[2] * d[0]); x = d[0] / 2; y = d[1] / 2; z1 = d[2] / 2; z0 = -z1;
	} else if (strstr(t, "Cone") || strstr(t, "Cylinder")) {
		v = f * M_PI * h * (r1 * r1 + r1 * r2 + r2 * r2) / 3; x = y = fmax(r1, r2);
		a = f * M_PI * ((r1 + r2) * sqrt((r1 - r2) * (r1 - r2) + h * h) + r1 * r1 + r2 * r2) + (open ? (r1 + r2) * h : 0);
	} else if (strstr(t, "Frustum") || strstr(t, "Prism") || strstr(t, "Pyramid")) {
		f64 n = strstr(t, "Pyramid") ? 4 : (f64)nv(o, "Sides"), q = M_PI / n, A1, A2;
		if (strstr(t, "Pyramid")) r1 = rv(o, "Width", 0) * M_SQRT1_2, r2 = rv(o, "Width", 1) * M_SQRT1_2;
		A1 = n / 2 * r1 * r1 * sin(2 * q); A2 = n / 2 * r2 * r2 * sin(2 * q);
		v = n >= 3 ? h / 3 * (A1 + A2 + sqrt(A1 * A2)) : 0; x = y = fmax(r1, r2) * (strstr(t, "Pyramid") ? M_SQRT1_2 : 1);
		a = n >= 3 ? A1 + A2 + n * (r1 + r2) * sin(q) * sqrt(pow((r1 - r2) * cos(q), 2) + h * h) : 0;
	} else if (strstr(t, "Sphere") || strstr(t, "Ellipsoid")) {
		int s = !feat(o, "Semidiameter"); f64 e = s ? r1 : rv(o, "Semidiameter", 2), c0 = rv(o, "Cap", 0), c1 = rv(o, "Cap", 1), p = 1.6075;
		x = s ? r1 : rv(o, "Semidiameter", 0); y = s ? r1 : rv(o, "Semidiameter", 1); z0 = c0 - e; z1 = e - c1;
		v = e > 0 ? 2 * M_PI * f * x * y * (e - (c0 + c1) / 2 + (pow(c0 - e, 3) - pow(e - c1, 3)) / (6 * e * e)) : 0;
		a = 4 * M_PI * f * pow((pow(x * y, p) + pow(x * e, p) + pow(y * e, p)) / 3, 1 / p);
	} else if (strstr(t, "Torus")) {
		f64 r = rv(o, "Thickness", 0);
		v = f * 2 * M_PI * M_PI * r1 * r * r; a = f * 4 * M_PI * M_PI * r1 * r + (open ? 2 * M_PI * r * r : 0); x = y = r1 + r; z1 = r; z0 = -r;
	}
	put(o, record(o, text, sizeof text), !(v > 0), v, a, (Box){ { -x, -y, z0, x, y, z1 } }); (void)c;
}

/* Operations: an intersection's bounds are the ones its operands' shapes share; a difference,
   subtraction or decomposition (a compound holds one solid, index 0) keeps its first operand's.
   An empty operand shape empties an intersection, an empty first one any operation. */
static void ops_act(Obj *o, const char *c)
{
	Obj *l = feat(o, "Operands"), *d[64]; size_t m = 0; int inter = !strcmp(o->ti->name, "IntersectionBuilder"), full = 0;
	const char *one[] = { "Minuend", "Subtrahend", "Compound" }; Box b = { { 0 } }, a; char text[128];
	for (size_t i = 0; l && i < l->nitem && m < 64; i++) d[m++] = O(l->item[i]);
	for (int i = 0; !l && i < 3; i++) if (feat(o, one[i])) d[m++] = O(hget(feat(o, one[i])));
	for (size_t i = 0; i < m && (inter || !i); i++) {
		Obj *s = O(hget(feat(d[i], "Shape")));
		if (!(full = s && !nv(s, "Empty"))) break;
		memcpy(&a, feat(s, "Bounds")->val, sizeof a);
		for (int k = 0; k < 6; k++) if (!i || (k < 3 ? a.v[k] > b.v[k] : a.v[k] < b.v[k])) b.v[k] = a.v[k];
	}
	for (int k = 0; k < 3; k++) if (b.v[k] > b.v[k + 3] || nv(o, "Index")) full = 0;
	snprintf(text, sizeof text, "%s operands=%zu", o->ti->name, m);
	put(o, text, !full, 0, 0, full ? b : (Box){ { 0 } }); (void)c;
}

/* A profile builder's Update gives its shape the text of its profile data, at the profile's
   position. A profile's Recalculate: a circular section of diameter d (area pi d^2 / 4), any
   other a square one of side d; d comes from the basis (0 the area, 1 the height), and the
   parting ratio (%) splits the height. */
static void record_act(Obj *o, const char *c)
{
	char text[2048]; Obj *d = O(hget(feat(o, "Data"))); Box b;
	for (int k = 0; k < 6; k++) b.v[k] = rv(d, "Position", k % 3);
	put(o, record(d, text, sizeof text), !d, 0, 0, b); (void)c;
}
static void profile_act(Obj *o, const char *c)
{
	int round = nv(o, "Shape") == 3; f64 k = round ? M_PI / 4 : 1, p = rv(o, "PartingRatio", 0) / 100;
	f64 d = nv(o, "CalculationBasis") ? rv(o, "TotalHeight", 0) : sqrt(rv(o, "TotalArea", 0) / k);
	rset(feat(o, "TotalHeight"), d); rset(feat(o, "TotalArea"), k * d * d); rset(feat(o, "Circumference"), (round ? M_PI : 4) * d);
	r2set(feat(o, "Width"), (R2){ { d, d } }); r2set(feat(o, "Height"), (R2){ { d * p, d * (1 - p) } });
	if (round) rset(feat(o, "Diameter"), d);
	(void)c;
}

/* The CAD readers are not rebuilt: an import reads nothing and gives one unnamed model (an
   importer: one solid item), in place and unscaled, whose shape records the format and the path. */
static void import(H h, H info, const char *format)
{
	Obj *o = O(h), *l = feat(o, "Models") ? feat(o, "Models") : feat(o, "Items"), *item = unit(mk(feat(o, "Models") ? "ModelData" : "ImporterSolidItem"));
	Obj *shape = O(hget(feat(item, "Shape"))); char text[1024];
	int n = snprintf(text, sizeof text, "%s %s %s", o->ti->name, format, str(feat(o, "Filepath")->s[S_TEXT]));
	shape->data = (unsigned char *)strdup(text); shape->ndata = (size_t)n; uset(feat(shape, "Empty"), 0);
	item->refs = 1; sset(&item->s[S_NAME], NULL); list_insert(l, (u64)-1, ent(item)); task_done(info);
}
NEW(Cascade_ModelImporter, ModelImporter, 3) NEW(Cascade_Importer, Importer, 3)
X void P(Cascade_ModelImporter_ImportFromSTEP)(H h, H info) { import(h, info, "STEP"); }
X void P(Cascade_ModelImporter_ImportFromIGES)(H h, H info) { import(h, info, "IGES"); }
X void P(Cascade_Importer_ImportFromSTEP)(H h, H info) { import(h, info, "STEP"); }
X void P(Cascade_Importer_ImportFromIGES)(H h, H info) { import(h, info, "IGES"); }
X H P(Cascade_ImporterItem_Upcast)(H h) { return up(h, 3); }
NEW_AB(Cascade_ImporterSolidItem, ImporterSolidItem, 4, unit) NEW_AB(Cascade_ImporterFragmentItem, ImporterFragmentItem, 4, unit)
NEW_AB(Cascade_ImporterGroupItem, ImporterGroupItem, 4, unit) NEW_AB(Cascade_ImporterInstanceItem, ImporterInstanceItem, 4, unit)
/* A converter's tessellation is not rebuilt: a conversion leaves the mesh (shape) as it is. */
NEW_AB(Cascade_ModelConverter, ModelConverter, 3, SAME)
X void P(Cascade_ModelConverter_ShapeToMesh)(H h, H info) { (void)h; task_done(info); }
X void P(Cascade_ModelConverter_MeshToShape)(H h, H info) { (void)h; task_done(info); }

/* Sets an object's bytes (a shape's, a mesh's), kept with a closing zero byte. */
static void bytes_set(Obj *o, const unsigned char *bytes, u64 n)
{ o->data = realloc(o->data, n + 1); if (n) memcpy(o->data, bytes, n); o->data[n] = 0; o->ndata = n; }

/* Copying model data copies its transform, tint and name, and what its shape and mesh hold
   (bytes and values) into the target's own; the target keeps its shape tools. */
static void dup_into(Obj *d, Obj *s)
{
	void *c[NCB];
	if (!d || !s || d == s) return;
	copy_entity(d, s); bytes_set(d, s->data, s->ndata);
	snap(d, E_ITEMS, c); for (int i = 0; i < NCB; i++) if (c[i]) ((void (*)(H))c[i])(top(d));
}
X void P(Cascade_ModelData_CopyFrom)(H h, H src)
{
	Obj *d = O(h), *s = O(src);
	if (!s || d == s) return;
	sset(&d->s[S_NAME], s->s[S_NAME]);
	for (size_t i = 0; i < d->nfeat; i++) {
		Obj *a = d->feat[i], *b = feat(s, str(a->s[S_CAPTION])); const char *cap = str(a->s[S_CAPTION]);
		if (strcmp(a->ti->name, "PropertyEntity")) memcpy(a->val, b->val, sizeof a->val);
		else if (!strcmp(cap, "Mesh") || !strcmp(cap, "Shape")) dup_into(O(hget(a)), O(hget(b)));
	}
}
X void P(Cascade_ModelData_CopyTo)(H h, H dst) { if (dst) P(Cascade_ModelData_CopyFrom)(dst, h); }

NEW_AB(Cascade_DesignShape, DesignShape, 3, SAME)
/* A shape is written as its bytes and a closing zero byte, so an unbuilt shape still writes one. */
X u64 P(Cascade_DesignShape_GetDataSize)(H h) { return O(h)->ndata + 1; }
X void P(Cascade_DesignShape_Serialize)(H h, unsigned char *bytes, u64 n)
{ Obj *o = O(h); if (n > o->ndata) bytes[o->ndata] = 0, n = o->ndata; if (n) memcpy(bytes, o->data, n); }
X void P(Cascade_DesignShape_Deserialize)(H h, const unsigned char *bytes, u64 n) { bytes_set(O(h), bytes, n && !bytes[n - 1] ? n - 1 : n); }
X void P(Cascade_DesignShape_CopyFrom)(H h, H src) { if (src) bytes_set(O(h), O(src)->data, O(src)->ndata); }
X void P(Cascade_DesignShape_CopyTo)(H h, H dst) { if (dst) bytes_set(O(dst), O(h)->data, O(h)->ndata); }
/* A transform (row-major, on column vectors) moves a shape's bounds to the box around its moved
   corners and scales its volume by the determinant, its area by the determinant's power 2/3. */
X void P(Cascade_DesignShape_ApplyTransform_A)(H h, M4 m)
{
	Obj *o = O(h); Box a, b; f64 *e = m.m, s, v, ar;
	memcpy(&a, feat(o, "Bounds")->val, sizeof a);
	for (int c = 0; c < 8; c++) for (int i = 0; i < 3; i++) {
		f64 p = e[i * 4 + 3];
		for (int j = 0; j < 3; j++) p += e[i * 4 + j] * a.v[j + 3 * (c >> j & 1)];
		if (!c || p < b.v[i]) b.v[i] = p;
		if (!c || p > b.v[i + 3]) b.v[i + 3] = p;
	}
	s = fabs(e[0] * (e[5] * e[10] - e[6] * e[9]) - e[1] * (e[4] * e[10] - e[6] * e[8]) + e[2] * (e[4] * e[9] - e[5] * e[8]));
	v = rget(feat(o, "SolidVolume")) * s; ar = rget(feat(o, "SurfaceArea")) * pow(s, 2.0 / 3);
	rset(feat(o, "SolidVolume"), v); rset(feat(o, "SurfaceArea"), ar); rset(feat(o, "Modulus"), ar > 0 ? v / ar : 0); bset(feat(o, "Bounds"), b);
}
/* Scale, then rotation (unit quaternion x, y, z, w), then translation. */
static M4 srt(R3 s, R4 q, R3 t)
{
	f64 x = q.v[0], y = q.v[1], z = q.v[2], w = q.v[3];
	f64 r[9] = { 1 - 2 * (y * y + z * z), 2 * (x * y - z * w), 2 * (x * z + y * w), 2 * (x * y + z * w), 1 - 2 * (x * x + z * z),
		2 * (y * z - x * w), 2 * (x * z - y * w), 2 * (y * z + x * w), 1 - 2 * (x * x + y * y) };
	M4 m = { { 0 } };
	for (int i = 0; i < 3; i++) { for (int j = 0; j < 3; j++) m.m[i * 4 + j] = r[i * 3 + j] * s.v[j]; m.m[i * 4 + 3] = t.v[i]; }
	m.m[15] = 1; return m;
}
static const R3 ONE = { { 1, 1, 1 } }, ZERO = { { 0 } }; static const R4 IDENTITY = { { 0, 0, 0, 1 } };
X void P(Cascade_DesignShape_ApplyTransform_B)(H h, R3 s, R4 q, R3 t) { P(Cascade_DesignShape_ApplyTransform_A)(h, srt(s, q, t)); }
X void P(Cascade_DesignShape_ApplyPosition)(H h, R3 p) { P(Cascade_DesignShape_ApplyTransform_A)(h, srt(ONE, IDENTITY, p)); }
X void P(Cascade_DesignShape_ApplyRotation)(H h, R4 q) { P(Cascade_DesignShape_ApplyTransform_A)(h, srt(ONE, q, ZERO)); }
X void P(Cascade_DesignShape_ApplyScale)(H h, R3 s) { P(Cascade_DesignShape_ApplyTransform_A)(h, srt(s, IDENTITY, ZERO)); }

/* The exporter writes for each item a line (format, item name, size of its shape) and then the
   bytes its shape (a model item's data's shape) holds; a file that can't be opened fails the
   task, with the reason as its last error. */
NEW(Cascade_ModelExporter, ModelExporter, 3) NEW(Cascade_ModelExporterItem, ModelExporterItem, 3)
NEW_AB(Cascade_ExporterModelItem, ExporterModelItem, 3, SAME) NEW_AB(Cascade_ExporterInstanceItem, ExporterInstanceItem, 3, SAME)
X void P(Cascade_ModelExporter_Start)(H h, H info)
{
	Obj *o = O(h), *l = feat(o, "Models"); const char *format[] = { "STL", "IGES", "STEP" }; u64 k = nv(o, "Format");
	FILE *f = fopen(str(feat(o, "Filepath")->s[S_TEXT]), "wb");
	if (!f) { sset(&feat(o, "LastError")->s[S_TEXT], strerror(errno)); task(info)->progress = 1; task(info)->result = 2; return; }
	for (size_t i = 0; i < l->nitem; i++) {
		Obj *it = O(l->item[i]), *s = O(hget(feat(it, "Shape")));
		if (!s) s = O(hget(feat(O(hget(feat(it, "Data"))), "Shape")));
		fprintf(f, "%s %s %zu\n", format[k < 3 ? k : 0], str(it->s[S_NAME]), s ? s->ndata : 0);
		if (s && s->data) fwrite(s->data, 1, s->ndata, f);
		fputc('\n', f);
	}
	fclose(f); task_done(info);
}

/* The shape tools: the analyzer's output reports what its shape holds; healing and simplifying
   leave the shape as it is. */
NEW_AB(Cascade_ShapeAnalyzer, ShapeAnalyzer, 3, SAME) NEW_AB(Cascade_ShapeHealer, ShapeHealer, 3, SAME)
NEW_AB(Cascade_ShapeSimplifier, ShapeSimplifier, 3, SAME)
X void P(Cascade_ShapeAnalyzer_Start)(H h, H info)
{
	Obj *s = O(hget(feat(O(h), "Shape"))); char text[256];
	snprintf(text, sizeof text, "%s shape, %zu bytes, solid volume %g, surface area %g", !s ? "No" : nv(s, "Empty") ? "Empty" : "Valid",
		s ? s->ndata : 0, rv(s, "SolidVolume", 0), rv(s, "SurfaceArea", 0));
	sset(&feat(O(h), "Output")->s[S_TEXT], text); task_done(info);
}
X void P(Cascade_ShapeHealer_Start)(H h, H info) { (void)h; task_done(info); }
X void P(Cascade_ShapeSimplifier_Start)(H h, H info) { (void)h; task_done(info); }
/* The sampler gives the cells of its subdomain field whose centres lie in its shape's bounds the
   subdomain's id, and fills its proximity field plainly. */
typedef struct { Uid id; H shape, domain, proximity, displacement, layout; } Sampler;
X H P(Cascade_ShapeSampler_Instantiate)(Uid id, H shape, H domain, H proximity, H displacement, H layout)
{
	Obj *o = mk("ShapeSampler"); Sampler s = { id, shape, domain, proximity, displacement, layout };
	o->data = memcpy(malloc(sizeof s), &s, sizeof s); o->ndata = sizeof s; return top(o);
}
X H P(Cascade_ShapeSampler_Upcast)(H h) { return up(h, 1); }
X void P(Cascade_ShapeSampler_Start)(H h, H info)
{
	Sampler *s = (Sampler *)O(h)->data; Obj *f = O(s->domain); Box b; memcpy(&b, feat(O(s->shape), "Bounds")->val, sizeof b);
	for (u64 i = 0; i < cells(f); i++) {
		Grid *g = grid(f); u64 at[3] = { i % g->r[0], i / g->r[0] % g->r[1], i / g->r[0] / g->r[1] }; int in = 1;
		for (int k = 0; k < 3; k++) { f64 x = g->b.v[k] + (at[k] + 0.5) * (g->b.v[k + 3] - g->b.v[k]) / g->r[k]; in &= x >= b.v[k] && x <= b.v[k + 3]; }
		if (in) memcpy(cell(f, i), &s->id, sizeof s->id);
	}
	fill_plain(O(s->proximity)); task_done(info);
}

/* Sculpting: the toolbox keeps its fields, and a brush fills the modified proximity field
   plainly, as a boolean operation fills its output proximity field (see runtime.h). */
X H P(Sculpting_Toolbox_Instantiate)(H geometry, H proximity, H incGeometry, H incProximity)
{ Obj *o = mk("Toolbox"); H f[4] = { geometry, proximity, incGeometry, incProximity }; memcpy(o->val, f, sizeof f); return top(o); }
X H P(Sculpting_Toolbox_Upcast)(H h) { return up(h, 1); }
X void P(Sculpting_Toolbox_SetFields)(H h, H a, H b, H c, H d) { H f[4] = { a, b, c, d }; memcpy(O(h)->val, f, sizeof f); }
static void brush(H h) { H f[4]; memcpy(f, O(h)->val, sizeof f); fill_plain(O(f[3])); }
X void P(Sculpting_Toolbox_Inflate)(H h, R3 p, R3 n, f64 r, f64 s, Uid id) { (void)p; (void)n; (void)r; (void)s; (void)id; brush(h); }
X void P(Sculpting_Toolbox_Deflate)(H h, R3 p, R3 n, f64 r, f64 s, Uid id) { (void)p; (void)n; (void)r; (void)s; (void)id; brush(h); }
X void P(Sculpting_Toolbox_Smoothen)(H h, R3 p, R3 n, f64 r, f64 s, Uid id) { (void)p; (void)n; (void)r; (void)s; (void)id; brush(h); }
X void P(Sculpting_Toolbox_Flatten)(H h, R3 pp, R3 pn, R3 p, R3 n, f64 r, f64 s, Uid id)
{ (void)pp; (void)pn; (void)p; (void)n; (void)r; (void)s; (void)id; brush(h); }
X H P(Sculpting_BooleanOperation_Instantiate)(H a, H b, H c, H d, H outIncidence, H outProximity)
{ Obj *o = mk("BooleanOperation"); (void)a; (void)b; (void)c; (void)d; (void)outIncidence; memcpy(o->val, &outProximity, sizeof outProximity); return top(o); }
X H P(Sculpting_BooleanOperation_Upcast)(H h) { return up(h, 1); }
X void P(Sculpting_BooleanOperation_FindUnion)(H h) { fill_plain(O(hget(O(h)))); }
X void P(Sculpting_BooleanOperation_FindDifference)(H h) { fill_plain(O(hget(O(h)))); }
X void P(Sculpting_BooleanOperation_FindIntersection)(H h) { fill_plain(O(hget(O(h)))); }
