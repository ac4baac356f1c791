/*
 * Stand-in for Ixbera.Analysis.dll (built as libIxbera.Analysis.so): the material database
 * entities (root, groups, casting and molding materials, exothermic compounds) with their
 * features and temperature curves, and a project's domains and interface conditions. No
 * computation is rebuilt.
 */
#include "runtime.h"

#define P(n) Ixbera_Analysis_Data_##n
#define ENTITY(N, d) \
	X H P(N##_Instantiate_A)(void) { return top(mk(#N)); } \
	X H P(N##_Instantiate_B)(Uid id) { Obj *o = mk(#N); o->id = id; return top(o); } \
	X H P(N##_Upcast)(H h) { return up(h, d); }
#define COPY(N) \
	X H P(N##_CopyFrom)(H h, H src) { copy_entity(O(h), O(src)); return h; } \
	X H P(N##_CopyTo)(H h, H dst) { copy_entity(O(dst), O(h)); return h; }

X H P(ArchiveEntity_Upcast)(H h) { return up(h, 4); }
X H P(Material_Upcast)(H h) { return up(h, 5); }
ENTITY(MaterialGroup, 5) COPY(MaterialGroup)
ENTITY(MaterialDatabaseRoot, 6)
ENTITY(CastingMaterial, 6) COPY(CastingMaterial)
ENTITY(MoldingMaterial, 6) COPY(MoldingMaterial)
ENTITY(ExothermicCompound, 6) COPY(ExothermicCompound)
ENTITY(Domain, 3) ENTITY(InterfaceCondition, 3)

/* The diffusive modulus computation keeps its modulus field and fills it plainly (see runtime.h). */
#define A(n) Ixbera_Analysis_Algorithm_##n
X H A(ModulusComputationDiffusive_Instantiate)(H modulus, H proximity, H buffer, u64 gpu)
{ Obj *o = mk("ModulusComputationDiffusive"); (void)proximity; (void)buffer; (void)gpu; memcpy(o->val, &modulus, sizeof modulus); return top(o); }
X H A(ModulusComputationDiffusive_Upcast)(H h) { return up(h, 2); }
X H A(ModulusComputationBase_Upcast)(H h) { return up(h, 1); }
X void A(ModulusComputationBase_Execute)(H h, H t) { fill_plain(O(hget(O(h)))); task_done(t); }

/* Surface sampling fills the proximity field plainly; mesh preprocessing and surface extraction
   leave the face tree and the render mesh as they are. */
typedef struct { u64 min[3], max[3]; } Rng;
typedef struct { f64 m[16]; } M4;
X void A(MeshPreprocessing_Create)(H tree, H mesh, M4 transform) { (void)tree; (void)mesh; (void)transform; }
X void A(SurfaceSampling_SampleGeometry)(H geometry, H proximity, H displacement, H parity, H faces, u64 ignore, Rng r, Uid id, u64 radius)
{ (void)geometry; (void)displacement; (void)parity; (void)faces; (void)ignore; (void)r; (void)id; (void)radius; fill_plain(O(proximity)); }
X void A(SurfaceExtraction_ExtractSculptingSurface)(H entity, H proximity, H index, Rng r, Uid id, H mesh, H area, H volume)
{ (void)entity; (void)proximity; (void)index; (void)r; (void)id; (void)mesh; (void)area; (void)volume; }
