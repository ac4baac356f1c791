/*
 * Holds one project's design data: settings kept as property features, entity lists such as
 * models, domains, subdomains and profiles, and one counter per kind of object. Attach and Detach
 * keep Subdomains and Profiles in step, creating or destroying the profiles that join a link and a
 * path through the vertices and edges of the LayoutRoot. The persistence hooks build the object
 * with the workspace found in the environment, read fields in a layout that depends on the file's
 * build number, and pass the workspace as the dependency for initialization. Serialize always
 * writes the newest layout. ImportLegacyArchives converts files up to build 2067 and needs the
 * legacy lists that Deserialize fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Instances;
using Ixbera.Main.Design.Patterns;
using Ixbera.Main.Sculpting;
using Persistence = Ixbera.Base.Data.Persistence;

namespace Ixbera.Main
{
    /// <summary>
    /// Every setting is a feature registered with AddFeature in the constructor; the plain
    /// properties below only read or write that feature's Value.
    /// </summary>
    public sealed class ProjectData : Binding.PresentableEntity
    {
        /// <summary>
        /// The getter casts with as, so this reads null until OnInitialize or Deserialize stores a
        /// LayoutRoot; only this class can replace it.
        /// </summary>
        public LayoutRoot LayoutRoot
        {
            get => LayoutRootProperty.Value as LayoutRoot;
            private set => LayoutRootProperty.Value = value;
        }
        /// <summary>
        /// The three domain references start unset and are picked through the DomainCreator and
        /// DomainSelector on their features; ImportLegacyArchives copies DefaultCastingDomain onto
        /// every Pattern subdomain of an old file.
        /// </summary>
        public IDomain DefaultCastingDomain
        {
            get => DefaultCastingDomainProperty.Value as IDomain;
            set => DefaultCastingDomainProperty.Value = value;
        }
        public IDomain DefaultMoldingDomain
        {
            get => DefaultMoldingDomainProperty.Value as IDomain;
            set => DefaultMoldingDomainProperty.Value = value;
        }
        public IDomain BoundingVolumeDomain
        {
            get => BoundingVolumeDomainProperty.Value as IDomain;
            set => BoundingVolumeDomainProperty.Value = value;
        }
        /// <summary>
        /// Read-only views over features the constructor fills with fresh objects; Workspace is the
        /// instance passed to the constructor, and its feature is marked not mutable.
        /// </summary>
        public DemoldingOptions Demolding => DemoldingProperty.Value as DemoldingOptions;
        public ProjectWorkspace Workspace => WorkspaceProperty.Value as ProjectWorkspace;
        public GlobalProperties Globals => GlobalsProperty.Value as GlobalProperties;
        public GatingSystemDefaults DefaultValues => DefaultValuesProperty.Value as GatingSystemDefaults;
        public Graticule Graticule { get => GraticuleProperty.Value as Graticule; set => GraticuleProperty.Value = value; }
        public Data.RegularGridLayout CurrentGridLayout { get => CurrentGridLayoutProperty.Value as Data.RegularGridLayout; set => CurrentGridLayoutProperty.Value = value; }
        /// <summary>
        /// Created empty in the constructor and filled by Deserialize; Attach and Detach are the
        /// methods here that change Subdomains and Profiles together.
        /// </summary>
        public EntityList Models { get; }
        public EntityList Domains { get; }
        public EntityList InterfaceConditions { get; }
        public EntityList FeedingZones { get; }
        public EntityList PartingPlanes { get; }
        public EntityList Subdomains { get; }
        public EntityList Profiles { get; }
        public EntityList Annotations { get; }
        public EntityList CameraAngles { get; }
        // temporary
        private EntityList LegacyInstanceList { get; set; }
        // temporary
        private EntityList LegacyConstraintList { get; set; }
        // temporary
        private EntityList LegacyVertexList { get; set; }
        // temporary
        private EntityList LegacyEdgeList { get; set; }
        /// <summary>
        /// Each counter is stored in a PropertyNatural feature as a ulong; this class changes them
        /// only through these setters and Deserialize.
        /// </summary>
        public ulong DomainCount { get => DomainCountProperty.Value; set => DomainCountProperty.Value = value; }
        public ulong FeedingZoneCount { get => FeedingZoneCountProperty.Value; set => FeedingZoneCountProperty.Value = value; }
        public ulong PartingPlaneCount { get => PartingPlaneCountProperty.Value; set => PartingPlaneCountProperty.Value = value; }
        public ulong ConstraintCount { get => ConstraintCountProperty.Value; set => ConstraintCountProperty.Value = value; }
        public ulong OriginCount { get => OriginCountProperty.Value; set => OriginCountProperty.Value = value; }
        public ulong VertexCount { get => VertexCountProperty.Value; set => VertexCountProperty.Value = value; }
        public ulong EdgeCount { get => EdgeCountProperty.Value; set => EdgeCountProperty.Value = value; }
        public ulong AnnotationCount { get => AnnotationCountProperty.Value; set => AnnotationCountProperty.Value = value; }
        public ulong CameraAngleCount { get => CameraAngleCountProperty.Value; set => CameraAngleCountProperty.Value = value; }
        public ulong OperationDecompositionCount { get => OperationDecompositionCountProperty.Value; set => OperationDecompositionCountProperty.Value = value; }
        public ulong OperationDifferenceCount { get => OperationDifferenceCountProperty.Value; set => OperationDifferenceCountProperty.Value = value; }
        public ulong OperationIntersectionCount { get => OperationIntersectionCountProperty.Value; set => OperationIntersectionCountProperty.Value = value; }
        public ulong OperationSubtractionCount { get => OperationSubtractionCountProperty.Value; set => OperationSubtractionCountProperty.Value = value; }
        public ulong OperationUnionCount { get => OperationUnionCountProperty.Value; set => OperationUnionCountProperty.Value = value; }
        public ulong PrimitiveConeCount { get => PrimitiveConeCountProperty.Value; set => PrimitiveConeCountProperty.Value = value; }
        public ulong PrimitiveCubeCount { get => PrimitiveCubeCountProperty.Value; set => PrimitiveCubeCountProperty.Value = value; }
        public ulong PrimitiveCuboidCount { get => PrimitiveCuboidCountProperty.Value; set => PrimitiveCuboidCountProperty.Value = value; }
        public ulong PrimitiveCylinderCount { get => PrimitiveCylinderCountProperty.Value; set => PrimitiveCylinderCountProperty.Value = value; }
        public ulong PrimitiveEllipsoidCount { get => PrimitiveEllipsoidCountProperty.Value; set => PrimitiveEllipsoidCountProperty.Value = value; }
        public ulong PrimitiveFrustumCount { get => PrimitiveFrustumCountProperty.Value; set => PrimitiveFrustumCountProperty.Value = value; }
        public ulong PrimitivePrismCount { get => PrimitivePrismCountProperty.Value; set => PrimitivePrismCountProperty.Value = value; }
        public ulong PrimitivePyramidCount { get => PrimitivePyramidCountProperty.Value; set => PrimitivePyramidCountProperty.Value = value; }
        public ulong PrimitiveSphereCount { get => PrimitiveSphereCountProperty.Value; set => PrimitiveSphereCountProperty.Value = value; }
        public ulong PrimitiveTorusCount { get => PrimitiveTorusCountProperty.Value; set => PrimitiveTorusCountProperty.Value = value; }
        /// <summary>
        /// Analysis is not written by Serialize or read by Deserialize, so a loaded project keeps
        /// the one built in the constructor; Sculpt is read only from files above build 2721.
        /// </summary>
        public Analysis.WorkspaceDiscretization Analysis => AnalysisProperty.Value as Analysis.WorkspaceDiscretization;
        public Sculpting.WorkspaceDiscretization Sculpt => SculptProperty.Value as Sculpting.WorkspaceDiscretization;
        /// <summary>
        /// Each basis feature stores its enum value cast to ulong, and the feature's Type names the
        /// enum that number belongs to.
        /// </summary>
        public IPropertyEnumeration BasisUpwardDirectionProperty { get; }
        public IPropertyEnumeration BasisForwardDirectionProperty { get; }
        public IPropertyEnumeration BasisHandednessProperty { get; }
        public IPropertyEntity LayoutRootProperty { get; }
        public IPropertyEntity DefaultCastingDomainProperty { get; }
        public IPropertyEntity DefaultMoldingDomainProperty { get; }
        public IPropertyEntity BoundingVolumeDomainProperty { get; }
        public PropertyEntity CurrentGridLayoutProperty { get; }
        public PropertyEntity DemoldingProperty { get; }
        public PropertyEntity WorkspaceProperty { get; }
        public PropertyEntity GlobalsProperty { get; }
        public PropertyEntity DefaultValuesProperty { get; }
        public PropertyEntity GraticuleProperty { get; }
        public PropertyEntity AnalysisProperty { get; }
        public PropertyEntity SculptProperty { get; }
        /// <summary>
        /// Declared in the order Serialize writes the counters; Deserialize reads them in this
        /// order too for builds above 2067.
        /// </summary>
        public PropertyNatural DomainCountProperty { get; }
        public PropertyNatural FeedingZoneCountProperty { get; }
        public PropertyNatural PartingPlaneCountProperty { get; }
        public PropertyNatural ConstraintCountProperty { get; }
        public PropertyNatural OriginCountProperty { get; }
        public PropertyNatural VertexCountProperty { get; }
        public PropertyNatural EdgeCountProperty { get; }
        public PropertyNatural AnnotationCountProperty { get; }
        public PropertyNatural CameraAngleCountProperty { get; }
        public PropertyNatural OperationDecompositionCountProperty { get; }
        public PropertyNatural OperationDifferenceCountProperty { get; }
        public PropertyNatural OperationIntersectionCountProperty { get; }
        public PropertyNatural OperationSubtractionCountProperty { get; }
        public PropertyNatural OperationUnionCountProperty { get; }
        public PropertyNatural PrimitiveConeCountProperty { get; }
        public PropertyNatural PrimitiveCubeCountProperty { get; }
        public PropertyNatural PrimitiveCuboidCountProperty { get; }
        public PropertyNatural PrimitiveCylinderCountProperty { get; }
        public PropertyNatural PrimitiveEllipsoidCountProperty { get; }
        public PropertyNatural PrimitiveFrustumCountProperty { get; }
        public PropertyNatural PrimitivePrismCountProperty { get; }
        public PropertyNatural PrimitivePyramidCountProperty { get; }
        public PropertyNatural PrimitiveSphereCountProperty { get; }
        public PropertyNatural PrimitiveTorusCountProperty { get; }
        /// <summary>
        /// Scans every Edge in the LayoutRoot lazily, so LayoutRoot must be set when the result is
        /// enumerated; an edge whose head and tail are both the vertex is yielded once.
        /// </summary>
        public IEnumerable<Edge> FindEdges(Vertex vertex)
        {
            foreach (var feature in LayoutRoot.Filter<Edge>())
            {
                if (feature.Head == vertex || feature.Tail == vertex)
                {
                    yield return feature;
                }
            }
        }
        /// <summary>
        /// Yields, lazily and in list order, each profile whose Link or Path is the given
        /// subdomain, so a link can match many profiles and a path at most its head and tail
        /// profiles.
        /// </summary>
        public IEnumerable<Profile> FindInterfaces(Subdomain component)
        {
            foreach (Profile feature in Profiles)
            {
                if (feature.Link == component || feature.Path == component)
                {
                    yield return feature;
                }
            }
        }
        /// <summary>
        /// Returns the first profile joining exactly this link and this path, or null when none
        /// exists; cost grows linearly with Profiles.
        /// </summary>
        public Profile FindInterface(Design.Patterns.Link link, Design.Patterns.Path path)
        {
            foreach (Profile profile in Profiles)
            {
                if (profile.Link == link && profile.Path == path)
                {
                    return profile;
                }
            }
            return null;
        }
        /// <summary>
        /// Undoes Attach: every profile touching the subdomain is destroyed and removed, then the
        /// subdomain leaves Subdomains.
        /// </summary>
        public void Detach(Subdomain subdomain)
        {
            // A subdomain that is not attached throws a plain Exception before any state changes.
            if (!Subdomains.Contains(subdomain)) throw new Exception();
            // FindInterfaces is a lazy iterator over Profiles, so it is copied into a list first;
            // the same list is later handed to Profiles.Remove.
            var interfaces = new List<Profile>(FindInterfaces(subdomain));
            foreach (var p in interfaces)
            {
                // Both sides are flagged Modified, so the link and the path on either side of each
                // removed profile are marked changed.
                p.Link.Modified = true;
                p.Path.Modified = true;
                // Only the path keeps head and tail profile references; clearing them stops the
                // path pointing at a destroyed profile.
                if (p.Path.HeadProfile == p)
                {
                    p.Path.HeadProfile = null;
                }
                if (p.Path.TailProfile == p)
                {
                    p.Path.TailProfile = null;
                }
                // Profiles are destroyed one by one, but removed from Profiles together in the
                // next step.
                p.Destroy();
            }
            Profiles.Remove(interfaces);
            Subdomains.Remove(subdomain);
        }
        /// <summary>
        /// Adds the subdomain and wires it to its neighbours by kind; a link or path attached after
        /// its counterpart creates the joining profiles, so links and paths may arrive in either
        /// order as long as each end exists by then.
        /// </summary>
        public void Attach(Subdomain subdomain)
        {
            // Attaching the same subdomain twice throws a plain Exception, which keeps Subdomains
            // free of duplicates.
            if (Subdomains.Contains(subdomain)) throw new Exception();
            Subdomains.Add(subdomain);
            if (subdomain is Design.Patterns.Link l)
            {
                // The vertex gets a back reference, then each edge at that vertex which already
                // has a path gets a profile at the matching end. A loop edge with head and tail on
                // this vertex gets two profiles, one per end.
                l.Vertex.Link = l;
                foreach (var edge in LayoutRoot.Filter<Edge>())
                {
                    if (edge.Head == l.Vertex && edge.Path != null)
                    {
                        edge.Path.HeadProfile = Profile.Create(Workspace, l, edge.Path);
                        Profiles.Add(edge.Path.HeadProfile);
                    }
                    if (edge.Tail == l.Vertex && edge.Path != null)
                    {
                        edge.Path.TailProfile = Profile.Create(Workspace, l, edge.Path);
                        Profiles.Add(edge.Path.TailProfile);
                    }
                }
            }
            else if (subdomain is Design.Patterns.Path p)
            {
                // The edge gets its back reference first, then a head profile and a tail profile
                // are made from the Link stored on each end vertex, so both end vertices are
                // expected to have links already.
                p.Edge.Path = p;
                {
                    p.HeadProfile = Profile.Create(Workspace, p.Edge.Head.Link, p);
                    // The newly joined link and path are both marked Modified, as Detach does when
                    // it removes a profile.
                    p.HeadProfile.Link.Modified = true;
                    p.HeadProfile.Path.Modified = true;
                    Profiles.Add(p.HeadProfile);
                }
                {
                    p.TailProfile = Profile.Create(Workspace, p.Edge.Tail.Link, p);
                    p.TailProfile.Link.Modified = true;
                    p.TailProfile.Path.Modified = true;
                    Profiles.Add(p.TailProfile);
                }
            }
            else if (subdomain is Instance i)
            {
                // An instance without an Origin is only added to Subdomains; with one, the origin
                // points back to the instance.
                if (i.Origin != null)
                {
                    i.Origin.Instance = i;
                }
            }
        }
        /// <summary>
        /// Reuses a domain by name or makes one, then assigns it to the subdomain.
        /// </summary>
        public void AssignDefaultDomain(Subdomain subdomain, string name)
        {
            // The name match uses string ==, so it is ordinal and case sensitive; with several
            // domains of the same name, the first in Domains wins.
            var domain = Domains.OfType<IDomain>().Where(d => d.Name == name).FirstOrDefault();
            if (domain == null)
            {
                // The new domain comes from the computation module with this project passed in,
                // and only its name is set here.
                domain = Application.Instance.ComputationModule.CreateDomain(this);
                domain.Name = name;
            }
            subdomain.Domain = domain;
        }
        /// <summary>
        /// The tint is chosen before the model joins Models, so its own colour is not among those
        /// it must differ from.
        /// </summary>
        public void AddModel(Model model)
        {
            CreateTint(model);
            Models.Add(model);
        }
        private void CreateTint(Model model)
        {
            // With no models, the hue is a random value in [0, 1) from NextDouble; otherwise
            // FindDifferentHue picks one against the tints of all existing models. Every model in
            // Models is cast to Design.Model.
            double h = Models.Count > 0 ? Color.FindDifferentHue(Models.Cast<Design.Model>().Select(m => m.Data.Tint)) : new Random().NextDouble();
            // Only the hue varies: saturation and lightness are fixed at 0.5 and alpha at 1, so
            // all tints share brightness and are opaque.
            double s = 0.5, l = 0.5, a = 1;
            model.Data.Tint = Color.FromHSL(h, s, l, a);
        }
        /// <summary>
        /// Converts the contents of the legacy lists read by Deserialize into compounds and new
        /// objects, then drops those lists.
        /// </summary>
        public void ImportLegacyArchives(Project project, Persistence.IArchiveManifest manifest)
        {
            // Same threshold as in Deserialize: files up to build 2067 fill the four legacy lists,
            // so they are non-null here.
            if (manifest.Version.Build <= 2067)
            {
                // Four compounds are created, one per legacy list, and each converted item is
                // linked under the one named for its kind.
                var originList = Compound.Create(project.Workspace, this);
                originList.Name = "Instances";
                var constraintList = Compound.Create(project.Workspace, this);
                constraintList.Name = "Constraints";
                var vertexList = Compound.Create(project.Workspace, this);
                vertexList.Name = "Vertices";
                var edgeList = Compound.Create(project.Workspace, this);
                edgeList.Name = "Edges";
                // Each legacy instance is split into an Origin that takes its scale, rotation and
                // position, and an UnknownObject that takes its model data and domain.
                foreach (var legacyInstance in LegacyInstanceList.Filter<LegacyInstance>())
                {
                    var origin = Origin.Create(project);
                    origin.Scale = legacyInstance.Scale;
                    origin.Rotation = legacyInstance.Rotation;
                    origin.Position = legacyInstance.Position;
                    var unknown = UnknownObject.Create(project.Workspace, this, origin, legacyInstance.Model.Data);
                    unknown.Domain = legacyInstance.Domain;
                    origin.LinkParent(originList);
                    // The legacy instance is destroyed once its data has been copied and its
                    // origin linked under Instances.
                    legacyInstance.Destroy();
                }
                // Constraints, vertices and edges keep their identity and are only moved under the
                // new compounds by LinkParent.
                foreach (var legacyConstraint in LegacyConstraintList.Filter<Constraint>())
                {
                    legacyConstraint.LinkParent(constraintList);
                }
                foreach (var legacyVertex in LegacyVertexList.Filter<Vertex>())
                {
                    legacyVertex.LinkParent(vertexList);
                }
                foreach (var legacyEdge in LegacyEdgeList.Filter<Edge>())
                {
                    legacyEdge.LinkParent(edgeList);
                }
                // The lists are cleared and then set to null, so later code sees no legacy data.
                LegacyInstanceList.Clear();
                LegacyConstraintList.Clear();
                LegacyVertexList.Clear();
                LegacyEdgeList.Clear();
                LegacyInstanceList = null;
                LegacyConstraintList = null;
                LegacyVertexList = null;
                LegacyEdgeList = null;
                // Every Pattern subdomain, converted or not, takes DefaultCastingDomain, which may
                // itself be null if the file stored none.
                foreach (var feature in Subdomains)
                {
                    if (feature is Pattern pattern)
                    {
                        pattern.Domain = DefaultCastingDomain;
                    }
                }
            }
        }
        /// <summary>
        /// The base runs first; a LayoutRoot is then made only when none exists, as for a new
        /// project or a file up to build 2067, whose layout root is not read. Its only dependency
        /// is the workspace.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            if (LayoutRoot == null)
            {
                LayoutRoot = new LayoutRoot();
                LayoutRoot.Initialize(new EntityList { Workspace });
            }
        }
        /// <summary>
        /// The LayoutRoot is destroyed before the base and the reference is cleared; this expects
        /// LayoutRoot to be set, as OnInitialize ensures.
        /// </summary>
        protected override void OnDestroy()
        {
            LayoutRoot.Destroy();
            LayoutRoot = null;
            base.OnDestroy();
        }
        /// <summary>
        /// Construction hook for loading: the workspace comes from the environment, and the result
        /// of TryFind is not checked, so a missing workspace ends in the constructor's
        /// ArgumentNullException.
        /// </summary>
        [Persistence.EntityConstruction]
        public static void Create(Persistence.IEntityConstructionContext context, out IEntity entity)
        {
            context.Environment.TryFind(out ProjectWorkspace workspace);
            entity = new ProjectData(workspace);
        }
        /// <summary>
        /// Reads fields in exactly the order Serialize wrote them for the file's build, skipping
        /// those that build lacks. Example, build 2000: Globals, Models, Domains,
        /// InterfaceConditions, the legacy instance list, FeedingZones, PartingPlanes, the legacy
        /// constraint, vertex and edge lists, Subdomains, Profiles and Annotations; then counters
        /// with OriginCount right after DomainCount; no grid layout, camera angles, layout root or
        /// sculpt.
        /// </summary>
        [Persistence.EntityDeserialization]
        public static void Deserialize(Persistence.IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is ProjectData v)
            {
                // Globals is the first field at every build; anything not read keeps the value set
                // in the constructor.
                context.Deserialize(v.GlobalsProperty);
                // Build thresholds used in this method: above 1810 adds parting planes and
                // demolding, above 1985 adds feeding zones, above 2054 adds the grid layout and
                // camera angles, above 2067 drops the legacy lists and adds the layout root, and
                // above 2721 adds the sculpt.
                if (context.Manifest.Version.Build > 2054)
                {
                    context.Deserialize(v.CurrentGridLayoutProperty);
                }
                context.Deserialize(v.Models);
                context.Deserialize(v.Domains);
                context.Deserialize(v.InterfaceConditions);
                if (context.Manifest.Version.Build <= 2067)
                {
                    // A legacy list exists only for these builds; newer files leave all four lists
                    // null.
                    v.LegacyInstanceList = new EntityList();
                    context.Deserialize(v.LegacyInstanceList);
                }
                if (context.Manifest.Version.Build > 1985)
                {
                    context.Deserialize(v.FeedingZones);
                }
                if (context.Manifest.Version.Build > 1810)
                {
                    context.Deserialize(v.PartingPlanes);
                }
                if (context.Manifest.Version.Build <= 2067)
                {
                    v.LegacyConstraintList = new EntityList();
                    v.LegacyVertexList = new EntityList();
                    v.LegacyEdgeList = new EntityList();
                    context.Deserialize(v.LegacyConstraintList);
                    context.Deserialize(v.LegacyVertexList);
                    context.Deserialize(v.LegacyEdgeList);
                }
                context.Deserialize(v.Subdomains);
                context.Deserialize(v.Profiles);
                context.Deserialize(v.Annotations);
                if (context.Manifest.Version.Build > 2054)
                {
                    context.Deserialize(v.CameraAngles);
                }
                context.Deserialize(v.DomainCountProperty);
                // OriginCount moved in the stream: up to build 2067 it follows DomainCount, above
                // it follows ConstraintCount, matching the order Serialize writes now.
                if (context.Manifest.Version.Build <= 2067)
                {
                    context.Deserialize(v.OriginCountProperty);
                }
                if (context.Manifest.Version.Build > 1985)
                {
                    context.Deserialize(v.FeedingZoneCountProperty);
                }
                if (context.Manifest.Version.Build > 1810)
                {
                    context.Deserialize(v.PartingPlaneCountProperty);
                }
                context.Deserialize(v.ConstraintCountProperty);
                if (context.Manifest.Version.Build > 2067)
                {
                    context.Deserialize(v.OriginCountProperty);
                }
                context.Deserialize(v.VertexCountProperty);
                context.Deserialize(v.EdgeCountProperty);
                context.Deserialize(v.AnnotationCountProperty);
                if (context.Manifest.Version.Build > 2054)
                {
                    context.Deserialize(v.CameraAngleCountProperty);
                }
                context.Deserialize(v.OperationDecompositionCountProperty);
                context.Deserialize(v.OperationDifferenceCountProperty);
                context.Deserialize(v.OperationIntersectionCountProperty);
                context.Deserialize(v.OperationSubtractionCountProperty);
                context.Deserialize(v.OperationUnionCountProperty);
                context.Deserialize(v.PrimitiveConeCountProperty);
                context.Deserialize(v.PrimitiveCubeCountProperty);
                context.Deserialize(v.PrimitiveCuboidCountProperty);
                context.Deserialize(v.PrimitiveCylinderCountProperty);
                context.Deserialize(v.PrimitiveEllipsoidCountProperty);
                context.Deserialize(v.PrimitiveFrustumCountProperty);
                context.Deserialize(v.PrimitivePrismCountProperty);
                context.Deserialize(v.PrimitivePyramidCountProperty);
                context.Deserialize(v.PrimitiveSphereCountProperty);
                context.Deserialize(v.PrimitiveTorusCountProperty);
                if (context.Manifest.Version.Build > 1810)
                {
                    context.Deserialize(v.DemoldingProperty);
                }
                // The three domain references and the basis settings are read at every build,
                // after the counters and the optional Demolding.
                context.Deserialize(v.DefaultCastingDomainProperty);
                context.Deserialize(v.DefaultMoldingDomainProperty);
                context.Deserialize(v.BoundingVolumeDomainProperty);
                context.Deserialize(v.BasisUpwardDirectionProperty);
                context.Deserialize(v.BasisForwardDirectionProperty);
                context.Deserialize(v.BasisHandednessProperty);
                if (context.Manifest.Version.Build > 2067)
                {
                    context.Deserialize(v.LayoutRootProperty);
                }
                // Files up to build 2721 carry no sculpt, so the fresh one from the constructor stays.
                if (context.Manifest.Version.Build > 2721)
                {
                    context.Deserialize(v.SculptProperty);
                }
            }
        }
        /// <summary>
        /// Initialization hook: passes the environment's workspace as the only dependency, the same
        /// dependency OnInitialize gives a new LayoutRoot.
        /// </summary>
        [Persistence.EntityInitialization]
        public static void Initialize(Persistence.IEntityInitializationContext context, IEntity entity)
        {
            if (entity is ProjectData v)
            {
                context.Environment.TryFind(out ProjectWorkspace workspace);
                var dependencies = new EntityList { workspace };
                v.Initialize(dependencies);
            }
        }
        /// <summary>
        /// Writes every field of the newest layout with no build checks; Deserialize mirrors this
        /// order for builds above 2721.
        /// </summary>
        [Persistence.EntitySerialization]
        public static void Serialize(Persistence.IEntitySerializationContext context, IEntity entity)
        {
            if (entity is ProjectData v)
            {
                // Any change to this order or field set breaks loading unless Deserialize is
                // changed to match, with a new build threshold for older files.
                context.Serialize(v.GlobalsProperty);
                context.Serialize(v.CurrentGridLayoutProperty);
                context.Serialize(v.Models);
                context.Serialize(v.Domains);
                context.Serialize(v.InterfaceConditions);
                context.Serialize(v.FeedingZones);
                context.Serialize(v.PartingPlanes);
                context.Serialize(v.Subdomains);
                context.Serialize(v.Profiles);
                context.Serialize(v.Annotations);
                context.Serialize(v.CameraAngles);
                context.Serialize(v.DomainCountProperty);
                context.Serialize(v.FeedingZoneCountProperty);
                context.Serialize(v.PartingPlaneCountProperty);
                context.Serialize(v.ConstraintCountProperty);
                context.Serialize(v.OriginCountProperty);
                context.Serialize(v.VertexCountProperty);
                context.Serialize(v.EdgeCountProperty);
                context.Serialize(v.AnnotationCountProperty);
                context.Serialize(v.CameraAngleCountProperty);
                context.Serialize(v.OperationDecompositionCountProperty);
                context.Serialize(v.OperationDifferenceCountProperty);
                context.Serialize(v.OperationIntersectionCountProperty);
                context.Serialize(v.OperationSubtractionCountProperty);
                context.Serialize(v.OperationUnionCountProperty);
                context.Serialize(v.PrimitiveConeCountProperty);
                context.Serialize(v.PrimitiveCubeCountProperty);
                context.Serialize(v.PrimitiveCuboidCountProperty);
                context.Serialize(v.PrimitiveCylinderCountProperty);
                context.Serialize(v.PrimitiveEllipsoidCountProperty);
                context.Serialize(v.PrimitiveFrustumCountProperty);
                context.Serialize(v.PrimitivePrismCountProperty);
                context.Serialize(v.PrimitivePyramidCountProperty);
                context.Serialize(v.PrimitiveSphereCountProperty);
                context.Serialize(v.PrimitiveTorusCountProperty);
                context.Serialize(v.DemoldingProperty);
                context.Serialize(v.DefaultCastingDomainProperty);
                context.Serialize(v.DefaultMoldingDomainProperty);
                context.Serialize(v.BoundingVolumeDomainProperty);
                context.Serialize(v.BasisUpwardDirectionProperty);
                context.Serialize(v.BasisForwardDirectionProperty);
                context.Serialize(v.BasisHandednessProperty);
                // LayoutRoot and Sculpt are always written, so files saved now skip the legacy
                // conversion when loaded.
                context.Serialize(v.LayoutRootProperty);
                context.Serialize(v.SculptProperty);
            }
        }
        /// <summary>
        /// Each new instance gets an identity from UniqueId.CreateFromPRNG, and a null workspace
        /// throws ArgumentNullException before any feature is made.
        /// </summary>
        public ProjectData(ProjectWorkspace workspace) : base(UniqueId.CreateFromPRNG())
        {
            if (workspace == null) throw new ArgumentNullException(nameof(workspace));
            // Default basis as in WorkspaceBasis: up is -X2 (north), forward is +X1 (east), right-handed.
            AddFeature(BasisUpwardDirectionProperty = new PropertyEnumeration { Type = typeof(Real3.Direction), Value = (ulong)Real3.Direction.NegativeX2 });
            AddFeature(BasisForwardDirectionProperty = new PropertyEnumeration { Type = typeof(Real3.Direction), Value = (ulong)Real3.Direction.PositiveX1 });
            AddFeature(BasisHandednessProperty = new PropertyEnumeration { Type = typeof(Orientation), Value = (ulong)Orientation.RightHanded });
            {
                // No Value is set, so LayoutRoot stays null until OnInitialize or Deserialize
                // fills it; the feature is hidden and not editable.
                AddFeature(LayoutRootProperty = new PropertyEntity { Caption = Format.Caption("LayoutRoot"), Unlinking = false, Editable = false, Visible = false });
            }
            Models = new EntityList();
            Domains = new EntityList();
            InterfaceConditions = new EntityList();
            FeedingZones = new EntityList();
            PartingPlanes = new EntityList();
            Subdomains = new EntityList();
            Profiles = new EntityList();
            Annotations = new EntityList();
            CameraAngles = new EntityList();
            // Counters start at the PropertyNatural default and are registered in the same order
            // Serialize writes them.
            AddFeature(DomainCountProperty = new PropertyNatural());
            AddFeature(FeedingZoneCountProperty = new PropertyNatural());
            AddFeature(PartingPlaneCountProperty = new PropertyNatural());
            AddFeature(ConstraintCountProperty = new PropertyNatural());
            AddFeature(OriginCountProperty = new PropertyNatural());
            AddFeature(VertexCountProperty = new PropertyNatural());
            AddFeature(EdgeCountProperty = new PropertyNatural());
            AddFeature(AnnotationCountProperty = new PropertyNatural());
            AddFeature(CameraAngleCountProperty = new PropertyNatural());
            AddFeature(OperationDecompositionCountProperty = new PropertyNatural());
            AddFeature(OperationDifferenceCountProperty = new PropertyNatural());
            AddFeature(OperationIntersectionCountProperty = new PropertyNatural());
            AddFeature(OperationSubtractionCountProperty = new PropertyNatural());
            AddFeature(OperationUnionCountProperty = new PropertyNatural());
            AddFeature(PrimitiveConeCountProperty = new PropertyNatural());
            AddFeature(PrimitiveCubeCountProperty = new PropertyNatural());
            AddFeature(PrimitiveCuboidCountProperty = new PropertyNatural());
            AddFeature(PrimitiveCylinderCountProperty = new PropertyNatural());
            AddFeature(PrimitiveEllipsoidCountProperty = new PropertyNatural());
            AddFeature(PrimitiveFrustumCountProperty = new PropertyNatural());
            AddFeature(PrimitivePrismCountProperty = new PropertyNatural());
            AddFeature(PrimitivePyramidCountProperty = new PropertyNatural());
            AddFeature(PrimitiveSphereCountProperty = new PropertyNatural());
            AddFeature(PrimitiveTorusCountProperty = new PropertyNatural());
            // The three domain features carry a creator and a selector and allow unlinking, so
            // each can be emptied again after a domain is chosen.
            AddFeature(DefaultCastingDomainProperty = new PropertyEntity { Caption = Format.Caption("DefaultCastingDomain"), Creator = new DomainCreator(), Selector = new DomainSelector(), Unlinking = true });
            AddFeature(DefaultMoldingDomainProperty = new PropertyEntity { Caption = Format.Caption("DefaultMoldingDomain"), Creator = new DomainCreator(), Selector = new DomainSelector(), Unlinking = true });
            AddFeature(BoundingVolumeDomainProperty = new PropertyEntity { Caption = Format.Caption("BoundingVolumeDomain"), Creator = new DomainCreator(), Selector = new DomainSelector(), Unlinking = true });
            // Demolding starts with default options and is not editable through its feature.
            AddFeature(DemoldingProperty = new PropertyEntity { Caption = Format.Caption("Demolding"), Value = new DemoldingOptions { }, Editable = false });
            AddFeature(GlobalsProperty = new PropertyEntity { Caption = Format.Caption("Globals"), Value = new GlobalProperties() });
            // The graticule is created here and its feature is neither editable nor mutable.
            AddFeature(GraticuleProperty = new PropertyEntity { Caption = Format.Caption("Graticule"), Value = new Graticule(), Editable = false, Mutable = false });
            {
                // No Value is set, so CurrentGridLayout is null for new projects and for files up
                // to build 2054.
                AddFeature(CurrentGridLayoutProperty = new PropertyEntity { Caption = Format.Caption("CurrentGridLayout"), Editable = false, Unlinking = false, });
            }
            // The workspace passed in is stored here as immutable; Workspace returns it, and
            // Attach passes it on to Profile.Create.
            AddFeature(WorkspaceProperty = new PropertyEntity { Caption = Format.Caption("Workspace"), Value = workspace, Mutable = false, Editable = false });
            AddFeature(DefaultValuesProperty = new PropertyEntity { Caption = Format.Caption("DefaultValues"), Type = typeof(GatingSystemDefaults), Value = new GatingSystemDefaults { } });
            // Analysis and Sculpt both start as fresh WorkspaceDiscretization objects; only Sculpt
            // can be replaced by loaded data.
            AddFeature(AnalysisProperty = new PropertyEntity { Caption = Format.Caption("Analysis"), Type = typeof(Analysis.WorkspaceDiscretization), Value = new Analysis.WorkspaceDiscretization { } });
            AddFeature(SculptProperty = new PropertyEntity { Caption = Format.Caption("Sculpt"), Type = typeof(Sculpting.WorkspaceDiscretization), Value = new Sculpting.WorkspaceDiscretization { } });
        }
    }
}
