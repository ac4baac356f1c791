/*
 * Stand-in for Ixbera.Geometry.dll (built as libIxbera.Geometry.so). The CAD kernel is not
 * rebuilt: a primitive builder's UpdateShape gives a design shape that records the builder's
 * properties (see build_act in runtime.h), so does a pattern builder's UpdateModel for its model
 * (pattern_act), an operation builder's UpdateShape fills its shape from its operands (op_act),
 * and a design shape holds the bytes written to it and moves its bounds by an applied position.
 */
#include "runtime.h"

#define P(n) Ixbera_Geometry_##n

X H P(Modeling_PrimitiveBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Modeling_OperationBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Modeling_Operations_UnionBuilder_Instantiate)(void) { return top(mk("UnionBuilder")); }
X H P(Modeling_Operations_UnionBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Modeling_Primitives_CubeBuilder_Instantiate)(void) { return top(mk("CubeBuilder")); }
X H P(Modeling_Primitives_CubeBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Design_PatternBuilder_Upcast)(H h) { return up(h, 3); }
X H P(Design_FeederBuilder_Upcast)(H h) { return up(h, 4); }
X H P(Design_FeederConeBuilder_Instantiate)(void) { return top(mk("FeederConeBuilder")); }
X H P(Design_FeederConeBuilder_Upcast)(H h) { return up(h, 5); }
X H P(Cascade_ModelData_Upcast)(H h) { return up(h, 3); }
X H P(Cascade_ModelData_Instantiate_A)(void) { return top(mk("ModelData")); }
X H P(Cascade_ModelData_Instantiate_B)(Uid id) { Obj *o = mk("ModelData"); o->id = id; return top(o); }

/* The CAD reader is not rebuilt: an import reads nothing and gives one unnamed model, in place and
   unscaled, whose shape records the format and the file path. */
static void import(H h, H info, const char *format)
{
	Obj *data = mk("ModelData"), *shape = O(hget(feat(data, "Shape"))); f64 one[3] = { 1, 1, 1 }, identity[4] = { 0, 0, 0, 1 }; char text[1024];
	int n = snprintf(text, sizeof text, "ModelImporter %s %s", format, str(feat(O(h), "Filepath")->s[S_TEXT]));
	shape->data = (unsigned char *)strdup(text); shape->ndata = (size_t)n; uset(feat(shape, "Empty"), 0);
	memcpy(feat(data, "Scale")->val, one, sizeof one); memcpy(feat(data, "Rotation")->val, identity, sizeof identity);
	data->refs = 1; sset(&data->s[S_NAME], NULL); list_insert(feat(O(h), "Models"), (u64)-1, ent(data)); task_done(info);
}
X H P(Cascade_ModelImporter_Instantiate)(void) { return top(mk("ModelImporter")); }
X H P(Cascade_ModelImporter_Upcast)(H h) { return up(h, 3); }
X void P(Cascade_ModelImporter_ImportFromSTEP)(H h, H info) { import(h, info, "STEP"); }
X void P(Cascade_ModelImporter_ImportFromIGES)(H h, H info) { import(h, info, "IGES"); }
/* A converter's tessellation is not rebuilt: a conversion leaves the mesh (shape) as it is. */
X H P(Cascade_ModelConverter_Instantiate_A)(void) { return top(mk("ModelConverter")); }
X H P(Cascade_ModelConverter_Instantiate_B)(Uid id) { Obj *o = mk("ModelConverter"); o->id = id; return top(o); }
X H P(Cascade_ModelConverter_Upcast)(H h) { return up(h, 3); }
X void P(Cascade_ModelConverter_ShapeToMesh)(H h, H info) { (void)h; task_done(info); }
X void P(Cascade_ModelConverter_MeshToShape)(H h, H info) { (void)h; task_done(info); }

X H P(Cascade_DesignShape_Instantiate_A)(void) { return top(shape_new()); }
X H P(Cascade_DesignShape_Instantiate_B)(Uid id) { Obj *o = shape_new(); o->id = id; return top(o); }
X H P(Cascade_DesignShape_Upcast)(H h) { return up(h, 3); }
X u64 P(Cascade_DesignShape_GetDataSize)(H h) { return O(h)->ndata; }
X void P(Cascade_DesignShape_Serialize)(H h, unsigned char *bytes, u64 n) { memcpy(bytes, O(h)->data, n < O(h)->ndata ? n : O(h)->ndata); }
X void P(Cascade_DesignShape_Deserialize)(H h, const unsigned char *bytes, u64 n)
{ Obj *o = O(h); o->data = realloc(o->data, n + 1); memcpy(o->data, bytes, n); o->ndata = n; }
typedef struct { f64 v[3]; } R3;
X void P(Cascade_DesignShape_ApplyPosition)(H h, R3 p)
{ Box b; memcpy(&b, feat(O(h), "Bounds")->val, sizeof b); for (int k = 0; k < 6; k++) b.v[k] += p.v[k % 3]; bset(feat(O(h), "Bounds"), b); }
X void P(Cascade_DesignShape_CopyFrom)(H h, H src) { if (src) P(Cascade_DesignShape_Deserialize)(h, O(src)->data, O(src)->ndata); }
X void P(Cascade_DesignShape_CopyTo)(H h, H dst) { if (dst) P(Cascade_DesignShape_Deserialize)(dst, O(h)->data, O(h)->ndata); }

/* Sculpting: the toolbox keeps its fields; a boolean operation fills its output proximity field
   plainly (see runtime.h). */
X H P(Sculpting_Toolbox_Instantiate)(H geometry, H proximity, H incGeometry, H incProximity)
{ Obj *o = mk("Toolbox"); H f[4] = { geometry, proximity, incGeometry, incProximity }; memcpy(o->val, f, sizeof f); return top(o); }
X H P(Sculpting_Toolbox_Upcast)(H h) { return up(h, 1); }
X H P(Sculpting_BooleanOperation_Instantiate)(H a, H b, H c, H d, H outIncidence, H outProximity)
{ Obj *o = mk("BooleanOperation"); (void)a; (void)b; (void)c; (void)d; (void)outIncidence; memcpy(o->val, &outProximity, sizeof outProximity); return top(o); }
X H P(Sculpting_BooleanOperation_Upcast)(H h) { return up(h, 1); }
X void P(Sculpting_BooleanOperation_FindUnion)(H h) { fill_plain(O(hget(O(h)))); }
X void P(Sculpting_BooleanOperation_FindDifference)(H h) { fill_plain(O(hget(O(h)))); }
