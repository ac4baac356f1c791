/*
 * Stand-in for Ixbera.Analysis.dll (built as libIxbera.Analysis.so): the material database
 * entities (root, groups, casting and molding materials, exothermic compounds) with their
 * features and temperature curves, a project's domains, interface conditions, demolding infos and
 * simulation logs, and the analysis algorithms. No computation is rebuilt: each fills its output
 * fields plainly and reports its task done.
 */
#define LOCAL_TYPES { "DemoldingInfo", 3, "PropertyUniqueId:Part PropertyEnumeration:Category PropertyReal3:Direction" }, \
	{ "SimulationLog", 3, "PropertyLogical:Selected PropertyEnumeration:Value PropertyEnumeration:Aggregation " \
		"PropertyReal3:Location PropertyEntity:Domain PropertyEntity:Curve=SplineReal" }, \
	{ "VolumetricHotspotDetection", 3, "PropertyEntity:FieldModulus PropertyEntity:FieldDomains PropertyEntity:FieldHotspotSegments " \
		"PropertyReal:DomainVolume PropertyNatural:HotspotCount PropertyReal:PersistenceThreshold PropertyString:LastError" }, \
	{ "FeedingZoneComputation", 3, "PropertyEntity:FieldModulus PropertyEntity:FieldSubdomains PropertyEntity:FieldFeedingZones " \
		"PropertyEntity:FieldArrivalTime PropertyReal:CastPartVolume PropertyNatural:FeedingZoneCount PropertyString:LastError" }, \
	{ "ProjectedAreaEvaluation", 3, "PropertyEntity:Texture PropertyReal:PixelSize PropertyReal:ProjectedArea" }, \
	{ "HotspotDetection", 3 }, { "ModulusComputationThermal", 2 }, { "VolumeComputation", 1 }, { "InterfaceComputation", 1 }, \
	{ "UndercutDetection", 1 }, { "DualScanline", 1 }, { "DualMarchingCubes", 1 }, { "DenseScalarFieldNatural", 4 },
#include "runtime.h"
#include <dlfcn.h>

#define P(n) Ixbera_Analysis_Data_##n
#define A(n) Ixbera_Analysis_Algorithm_##n
#define ENTITY_(S, N, d) \
	X H S(N##_Instantiate_A)(void) { return top(mk(#N)); } \
	X H S(N##_Instantiate_B)(Uid id) { Obj *o = mk(#N); o->id = id; return top(o); } \
	X H S(N##_Upcast)(H h) { return up(h, d); }
#define ENTITY(N, d) ENTITY_(P, N, d)
#define COPY(N) \
	X H P(N##_CopyFrom)(H h, H src) { copy_entity(O(h), O(src)); return h; } \
	X H P(N##_CopyTo)(H h, H dst) { copy_entity(O(dst), O(h)); return h; }
#define UP(N, d) X H A(N##_Upcast)(H h) { return up(h, d); }

X H P(ArchiveEntity_Upcast)(H h) { return up(h, 4); }
X H P(Material_Upcast)(H h) { return up(h, 5); }
ENTITY(MaterialGroup, 5) COPY(MaterialGroup)
ENTITY(MaterialDatabaseRoot, 6)
ENTITY(CastingMaterial, 6) COPY(CastingMaterial)
ENTITY(MoldingMaterial, 6) COPY(MoldingMaterial)
ENTITY(ExothermicCompound, 6) COPY(ExothermicCompound)
ENTITY(Domain, 3) ENTITY(InterfaceCondition, 3) ENTITY(DemoldingInfo, 3) ENTITY(SimulationLog, 3)

/* A plain fill: a real (vector) field gets its cell index in each component, an id field the id. */
U void fill(H h, Uid id)
{
	Obj *o = O(h);
	for (u64 i = 0; i < cells(o); i++) if (grid(o)->es == sizeof id) memcpy(cell(o, i), &id, sizeof id);
		else for (u64 k = 0; k < grid(o)->es; k += 8) { f64 v = (f64)i; memcpy(cell(o, i) + k, &v, sizeof v); }
}
U f64 cellvol(Obj *o) { f64 v = 1; for (int k = 0; k < 3; k++) v *= (grid(o)->b.v[k + 3] - grid(o)->b.v[k]) / (grid(o)->r[k] ? grid(o)->r[k] : 1); return v; }
U f64 value(Obj *o, u64 i) { f64 v = 0; if (o && i < cells(o)) memcpy(&v, cell(o, i), sizeof v); return v; }
U int has(Obj *o, u64 i, Uid id) { return i < cells(o) && !memcmp(cell(o, i), &id, sizeof id); }
typedef struct { u64 v[3]; } N3;
U N3 pos(Obj *o, u64 i) { N3 p = { { i % grid(o)->r[0], i / grid(o)->r[0] % grid(o)->r[1], i / grid(o)->r[0] / grid(o)->r[1] } }; return p; }
U void fail(H t, Obj *o, const char *e) { sset(&feat(o, "LastError")->s[S_TEXT], e); task(t)->progress = 1; task(t)->result = 2; }

/* Algorithms with a task keep their output fields (and an id) and fill them plainly when run. */
U H keep(const char *type, H a, H b, H c, Uid id) { Obj *o = mk(type); H v[3] = { a, b, c }; memcpy(o->val, v, sizeof v); memcpy(o->val + sizeof v, &id, sizeof id); return top(o); }
U void run(H h, H t) { Uid id; memcpy(&id, O(h)->val + 3 * sizeof(H), sizeof id); for (int i = 0; i < 3; i++) fill(((H *)O(h)->val)[i], id); task_done(t); }
static const Uid nil;
/* A thermal run also keeps its domain and log lists, its time and the ambient temperature: each run
   adds a log to the list for each domain that has none and refills every domain's log curve, from
   the domain's initial temperature at the start to the ambient one at the run's time. */
typedef struct { H domains, logs; f64 time, ambient; } Thermal;
U void protocol(const Thermal *th)
{
	static const char *const cap[] = { "ParameterName", "Time", "ParameterUnit", "s", "ValueName", "Temperature", "ValueUnit", "\u00b0C" };
	Obj *d = O(th->domains), *l = O(th->logs);
	for (size_t i = 0; d && l && i < d->nitem; i++) {
		Obj *dom = O(d->item[i]), *p = NULL, *c, *k;
		for (size_t j = 0; j < l->nitem && !p; j++) if (O(hget(feat(O(l->item[j]), "Domain"))) == dom) p = O(l->item[j]);
		if (!p) {  /* a new log: the temperature in the domain (2), its average (2), over time */
			p = mk("SimulationLog"); p->refs = 1; sset(&p->s[S_NAME], dom->s[S_NAME]); hset(feat(p, "Domain"), d->item[i]);
			uset(feat(p, "Value"), 2); uset(feat(p, "Aggregation"), 2);
			for (int n = 0; n < 8; n += 2) sset(&feat(O(hget(feat(p, "Curve"))), cap[n])->s[S_TEXT], cap[n + 1]);
			list_insert(l, (u64)-1, ent(p));
		}
		if (!(c = O(hget(feat(p, "Curve"))))) continue;
		for (k = feat(c, "Knots"); k->nitem; ) list_remove(k, k->nitem - 1);
		spline_append(c, 0, rget(feat(dom, "InitialTemperature"))); spline_append(c, th->time, th->ambient);
	}
}
X H A(ModulusComputationDiffusive_Instantiate)(H modulus, H proximity, H buffer, u64 gpu)
{ (void)proximity; (void)buffer; (void)gpu; return keep("ModulusComputationDiffusive", modulus, 0, 0, nil); }
X H A(ModulusComputationThermal_Instantiate)(H displacement, H interfaces, H domains, H modulus, H niyama, H temperature, H buffer,
	H domainList, H interfaceList, H logList, H stepList, H table, H casting, H molding, u64 temporal, u64 phase, u64 termination,
	u64 limit, u64 target, f64 tolerance, f64 step, f64 stepLimit, f64 stepRatio, f64 time, f64 process, f64 power, f64 ambient,
	f64 film, f64 niyamaPoint, f64 snapshot, u64 gpu, u64 import)
{
	H h = keep("ModulusComputationThermal", modulus, niyama, temperature, nil); Thermal th = { domainList, logList, time, ambient };
	(void)displacement; (void)interfaces; (void)domains; (void)buffer; (void)interfaceList; (void)stepList;
	(void)table; (void)casting; (void)molding; (void)temporal; (void)phase; (void)termination; (void)limit; (void)target; (void)tolerance;
	(void)step; (void)stepLimit; (void)stepRatio; (void)process; (void)power; (void)film; (void)niyamaPoint;
	(void)snapshot; (void)gpu; (void)import;
	O(h)->data = malloc(sizeof th); memcpy(O(h)->data, &th, sizeof th); return h;
}
UP(ModulusComputationDiffusive, 2) UP(ModulusComputationThermal, 2) UP(ModulusComputationBase, 1)
X void A(ModulusComputationBase_Execute)(H h, H t) { if (O(h)->data) protocol((Thermal *)O(h)->data); run(h, t); }
X H A(VolumeComputation_Instantiate)(H displacement, H volume) { (void)displacement; return keep("VolumeComputation", volume, 0, 0, nil); }
X H A(InterfaceComputation_Instantiate)(H domains, H surface, H interfaces) { (void)domains; (void)surface; return keep("InterfaceComputation", interfaces, 0, 0, nil); }
X H A(UndercutDetection_Instantiate)(H infos, H entities, H undercut, u64 depth) { (void)infos; (void)entities; (void)depth; return keep("UndercutDetection", undercut, 0, 0, nil); }
X H A(DualScanline_Instantiate)(H domains, H displacement, H parity, H faces, Uid id, u64 ignore)
{ (void)displacement; (void)parity; (void)faces; (void)ignore; return keep("DualScanline", domains, 0, 0, id); }
X H A(DualMarchingCubes_Instantiate)(H partition, H interfaces, H displacement, H dualDisplacement, H dualDomains, H buffer, Uid id)
{ (void)partition; (void)interfaces; (void)displacement; (void)buffer; return keep("DualMarchingCubes", dualDisplacement, dualDomains, 0, id); }
#define RUN(N) X void A(N##_Execute)(H h, H t) { run(h, t); } UP(N, 1)
RUN(VolumeComputation) RUN(InterfaceComputation) RUN(UndercutDetection) RUN(DualScanline) RUN(DualMarchingCubes)

/* Algorithms called in one go fill their output fields plainly; a blur of width zero copies its
   input; the scanline and the surface sampling mark their geometry's cells with their id; mesh
   preprocessing leaves the face tree as it is. */
typedef struct { u64 min[3], max[3]; } Rng;
typedef struct { f64 m[16]; } M4;
X void A(BlockAccumulation_UpdateValues)(H areaBlock, H areaDetail, H volumeBlock, H volumeDetail, Rng r, N3 block)
{ (void)areaDetail; (void)volumeDetail; (void)r; (void)block; fill(areaBlock, nil); fill(volumeBlock, nil); }
X void A(BlockAccumulation_Execute)(H volumeDetail, H areaDetail, H thicknessDetail, H volumeBlock, H areaBlock, H thicknessBlock, Rng r, N3 block)
{ (void)volumeDetail; (void)areaDetail; (void)thicknessDetail; (void)r; (void)block; fill(volumeBlock, nil); fill(areaBlock, nil); fill(thicknessBlock, nil); }
X void A(GaussianBlur_Execute)(H in, H out, H temp, u64 radius, f64 deviation, Rng r)
{
	Obj *a = O(in), *b = O(out); (void)temp; (void)radius; (void)deviation; (void)r;
	if (a != b) memcpy(b->data + sizeof(Grid), a->data + sizeof(Grid), (a->ndata < b->ndata ? a->ndata : b->ndata) - sizeof(Grid));
}
X void A(ProximityComputation_Execute)(H geometry, H faces, Rng r, f64 radius, Uid mask, H proximity)
{ (void)geometry; (void)faces; (void)r; (void)radius; (void)mask; fill(proximity, nil); }
X void A(SurfaceSampling_SampleGeometry)(H geometry, H proximity, H displacement, H parity, H faces, u64 ignore, Rng r, Uid id, u64 radius)
{ (void)displacement; (void)parity; (void)faces; (void)ignore; (void)r; (void)radius; fill(geometry, id); fill_plain(O(proximity)); }
X void A(SurfaceSampling_SampleProximity)(H proximity, H faces, Rng r, u64 radius) { (void)faces; (void)r; (void)radius; fill(proximity, nil); }
X void A(ThicknessComputation_Execute)(H volume, H faces, Rng r, H thickness) { (void)volume; (void)faces; (void)r; fill(thickness, nil); }
X void A(TricubicInterpolation_Resampling)(H in, H out, Rng r) { (void)in; (void)r; fill(out, nil); }
X void A(Scanline_CreateAsync)(H geometry, H displacement, H parity, H faces, Rng r, Uid id) { (void)displacement; (void)parity; (void)faces; (void)r; fill(geometry, id); }
X H A(Scanline_CrashTheGame)(void) { abort(); }  /* the native crash test ends the process */
X void A(MeshPreprocessing_Create)(H tree, H mesh, M4 transform) { (void)tree; (void)mesh; (void)transform; }
UP(BlockAccumulation, 1) UP(GaussianBlur, 1) UP(ProximityComputation, 1) UP(SurfaceSampling, 1) UP(ThicknessComputation, 1)
UP(TricubicInterpolation, 1) UP(Scanline, 1) UP(MeshPreprocessing, 1) UP(MarchingCubes, 1) UP(SurfaceExtraction, 1)

/* Surface extraction is not rebuilt: the surface is the box around the range's cells that hold the
   geometry id and reach the threshold, written through Ixbera.Common's render mesh (the library
   beside this one); area and volume fields are filled plainly. */
typedef struct { f64 v[3]; } R3;
static void surface(H sampling, H geometry, Rng r, Uid id, f64 threshold, H area, H volume, H mesh)
{
	static H (*set)(H, u64, u64, u64, const R3 *, const R3 *, const void *, const N3 *); Dl_info d; char path[4096];
	static const N3 t[] = { { { 0, 4, 6 } }, { { 0, 6, 2 } }, { { 1, 3, 7 } }, { { 1, 7, 5 } }, { { 0, 1, 5 } }, { { 0, 5, 4 } },
		{ { 2, 6, 7 } }, { { 2, 7, 3 } }, { { 0, 2, 3 } }, { { 0, 3, 1 } }, { { 4, 5, 7 } }, { { 4, 7, 6 } } };
	Obj *s = O(sampling), *g = O(geometry), *f = s ? s : g; Box b = { { 0 } }; R3 p[8], n[8]; int any = 0;
	fill(area, nil); fill(volume, nil);
	if (!mesh || !f) return;
	for (u64 i = 0; i < cells(f); i++) {
		N3 c = pos(f, i); int in = (!g || has(g, i, id)) && (!s || value(s, i) >= threshold);
		for (int k = 0; k < 3; k++) in = in && c.v[k] >= r.min[k] && c.v[k] < r.max[k];
		for (int k = 0; in && k < 6; k++) {
			f64 e = grid(f)->b.v[k % 3] + (grid(f)->b.v[k % 3 + 3] - grid(f)->b.v[k % 3]) * (c.v[k % 3] + k / 3) / grid(f)->r[k % 3];
			if (!any || (k < 3 ? e < b.v[k] : e > b.v[k])) b.v[k] = e;
		}
		any |= in;
	}
	for (int j = 0; j < 8; j++) for (int k = 0; k < 3; k++) p[j].v[k] = b.v[k + 3 * (j >> k & 1)], n[j].v[k] = (j >> k & 1 ? 1 : -1) * 0.5773502691896258;
	if (!set) {
		dladdr((void *)surface, &d);
		snprintf(path, sizeof path, "%.*slibIxbera.Common.so", (int)(strrchr(d.dli_fname, '/') + 1 - d.dli_fname), d.dli_fname);
		set = (H (*)(H, u64, u64, u64, const R3 *, const R3 *, const void *, const N3 *))dlsym(dlopen(path, RTLD_LAZY), "Ixbera_Common_Data_RenderMesh_SetData");
	}
	set(mesh, any ? 8 : 0, 0, any ? 12 : 0, p, n, NULL, t);
}
X void A(MarchingCubes_IsoSurfaceExtraction)(H sampling, H index, Rng r, f64 threshold, u64 averaged, H mesh)
{ (void)index; (void)averaged; surface(sampling, NULL, r, nil, threshold, NULL, NULL, mesh); }
X void A(MarchingCubes_GeoSurfaceExtraction)(H displacement, H geometry, H index, Rng r, Uid mask, u64 create, u64 averaged, u64 displaced, H area, H volume, H mesh)
{ (void)displacement; (void)index; (void)create; (void)averaged; (void)displaced; surface(NULL, geometry, r, mask, 0, area, volume, mesh); }
X void A(MarchingCubes_JointSurfaceExtraction)(H sampling, H displacement, H geometry, H index, Rng r, Uid mask, f64 threshold, u64 create, u64 averaged,
	u64 displaced, H area, H volume, H mesh)
{ (void)displacement; (void)index; (void)create; (void)averaged; (void)displaced; surface(sampling, geometry, r, mask, threshold, area, volume, mesh); }
X void A(SurfaceExtraction_ExtractSculptingIsosurface)(H sampling, H entities, H proximity, H index, Rng r, Uid id, f64 threshold, H mesh)
{ (void)proximity; (void)index; surface(sampling, entities, r, id, threshold, NULL, NULL, mesh); }
X void A(SurfaceExtraction_ExtractSculptingSurface)(H entities, H proximity, H index, Rng r, Uid id, H mesh, H area, H volume)
{ (void)index; surface(proximity, entities, r, id, 0, area, volume, mesh); }

/* Record lists (ids, hotspots, results) that an algorithm entity keeps in its data. */
typedef struct { unsigned char *p; size_t n; } List;
U List *rec(Obj *o, int k) { if (!o->data) o->data = calloc(3, sizeof(List)); return (List *)o->data + k; }
U void rec_add(List *l, const void *r, size_t n) { l->p = realloc(l->p, l->n + n); memcpy(l->p + l->n, r, n); l->n += n; }
U void rec_del(List *l, const void *r, size_t n)
{ for (size_t i = 0; i + n <= l->n; ) if (!memcmp(l->p + i, r, n)) memmove(l->p + i, l->p + i + n, l->n - i - n), l->n -= n; else i += n; }
#define RECS(N, F, T, k) X void A(N##_Add##F)(H h, T v) { rec_add(rec(O(h), k), &v, sizeof v); } \
	X void A(N##_Remove##F)(H h, T v) { rec_del(rec(O(h), k), &v, sizeof v); } X void A(N##_Clear##F##s)(H h) { rec(O(h), k)->n = 0; }

/* The maximum filter's results are the cells that reach the value threshold, up to the maximum count. */
X H A(HotspotDetection_Instantiate)(H values, H distance, H exclusion, u64 radius, u64 max, f64 threshold, f64 distanceThreshold)
{ Obj *o = mk("HotspotDetection"); (void)distance; (void)exclusion; (void)radius; (void)distanceThreshold; memcpy(o->val, &values, sizeof values); memcpy(o->val + 8, &max, 8); memcpy(o->val + 16, &threshold, 8); return top(o); }
X void A(HotspotDetection_Execute)(H h, H t)
{
	Obj *o = O(h), *f = O(hget(o)); u64 max; f64 threshold; List *l = rec(o, 0); memcpy(&max, o->val + 8, 8); memcpy(&threshold, o->val + 16, 8);
	l->n = 0;
	for (u64 i = 0; i < cells(f) && l->n / 8 < max; i++) if (value(f, i) >= threshold) rec_add(l, &i, sizeof i);
	task_done(t);
}
X u64 A(HotspotDetection_GetResultsCount)(H h) { return rec(O(h), 0)->n / 8; }
X void A(HotspotDetection_CopyResults)(H h, u64 *d) { memcpy(d, rec(O(h), 0)->p, rec(O(h), 0)->n); }
UP(HotspotDetection, 3)

/* The volumetric hotspot of each domain is its cell of highest modulus, its segment the whole domain. */
typedef struct { N3 at; f64 volume; } Hotspot;
ENTITY_(A, VolumetricHotspotDetection, 3) RECS(VolumetricHotspotDetection, DomainId, Uid, 0)
X void A(VolumetricHotspotDetection_ComputationProcedure)(H h, H t)
{
	Obj *o = O(h), *m = O(hget(feat(o, "FieldModulus"))), *d = O(hget(feat(o, "FieldDomains"))), *seg = O(hget(feat(o, "FieldHotspotSegments")));
	List *ids = rec(o, 0), *hs = rec(o, 1); f64 total = 0;
	if (!m || !d) { fail(t, o, "The modulus and domain fields are not set."); return; }
	hs->n = 0;
	for (size_t k = 0; k < ids->n; k += sizeof(Uid)) {
		Uid id; u64 best = 0, count = 0, zone = hs->n / sizeof(Hotspot) + 1; memcpy(&id, ids->p + k, sizeof id);
		for (u64 i = 0; i < cells(d); i++) if (has(d, i, id)) {
			if (!count++ || value(m, i) > value(m, best)) best = i;
			if (seg && i < cells(seg)) memcpy(cell(seg, i), &zone, sizeof zone);
		}
		if (count) { Hotspot s = { pos(d, best), count * cellvol(d) }; rec_add(hs, &s, sizeof s); total += s.volume; }
	}
	rset(feat(o, "DomainVolume"), total); uset(feat(o, "HotspotCount"), hs->n / sizeof(Hotspot)); task_done(t);
}
X N3 A(VolumetricHotspotDetection_GetHotspot)(H h, u64 i) { return ((Hotspot *)rec(O(h), 1)->p)[i].at; }
X f64 A(VolumetricHotspotDetection_GetHotspotSegmentVolume)(H h, u64 i) { return ((Hotspot *)rec(O(h), 1)->p)[i].volume; }

/* Each cast part cell feeds from its nearest hotspot (grid distance); the arrival time is filled plainly. */
ENTITY_(A, FeedingZoneComputation, 3) RECS(FeedingZoneComputation, CastPartId, Uid, 0) RECS(FeedingZoneComputation, Hotspot, N3, 1)
X void A(FeedingZoneComputation_ComputationProcedure)(H h, H t)
{
	Obj *o = O(h), *s = O(hget(feat(o, "FieldSubdomains"))), *zones, *arrival; List *ids = rec(o, 0), *hs = rec(o, 1), *v = rec(o, 2);
	u64 nh = hs->n / sizeof(N3), zero = 0; f64 part = 0, none = 0;
	if (!s) { fail(t, o, "The subdomain field is not set."); return; }
	zones = field("DenseScalarFieldNatural", grid(s)->b, grid(s)->r, &zero, sizeof zero); arrival = field("DenseScalarFieldReal", grid(s)->b, grid(s)->r, &none, sizeof none);
	zones->refs = arrival->refs = 1; fill(top(arrival), nil);
	v->n = 0; for (u64 i = 0; i < nh; i++) rec_add(v, &none, sizeof none);
	for (u64 i = 0; i < cells(s); i++) for (size_t k = 0; k < ids->n; k += sizeof(Uid)) if (has(s, i, *(Uid *)(ids->p + k))) {
		N3 c = pos(s, i); u64 best = 0, zone; f64 dmin = 0;
		for (u64 j = 0; j < nh; j++) {
			f64 dd = 0; for (int a = 0; a < 3; a++) { f64 e = (f64)c.v[a] - (f64)((N3 *)hs->p)[j].v[a]; dd += e * e; }
			if (!j || dd < dmin) dmin = dd, best = j;
		}
		part += cellvol(s); zone = nh ? best + 1 : 0; memcpy(cell(zones, i), &zone, sizeof zone);
		if (nh) ((f64 *)v->p)[best] += cellvol(s);
		break;
	}
	hset(feat(o, "FieldFeedingZones"), ent(zones)); hset(feat(o, "FieldArrivalTime"), ent(arrival));
	rset(feat(o, "CastPartVolume"), part); uset(feat(o, "FeedingZoneCount"), nh); task_done(t);
}
X f64 A(FeedingZoneComputation_GetFeedingZoneVolume)(H h, u64 i) { List *v = rec(O(h), 2); return i < v->n / 8 ? ((f64 *)v->p)[i] : 0; }

/* The projected area counts the texture's covered (not transparent) pixels, each of the pixel size squared. */
X H A(ProjectedAreaEvaluation_Instantiate)(void) { return top(mk("ProjectedAreaEvaluation")); }
X void A(ProjectedAreaEvaluation_Execute)(H h, H t)
{
	Obj *o = O(h), *x = O(hget(feat(o, "Texture"))); f64 a = rget(feat(o, "PixelSize")), n = 0;
	for (size_t i = 3; x && i < x->ndata; i += 4) n += x->data[i] != 0;
	rset(feat(o, "ProjectedArea"), n * a * a); task_done(t);
}
UP(ProjectedAreaEvaluation, 3)
