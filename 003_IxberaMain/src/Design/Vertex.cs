/*
 * Defines a vertex of the design layout whose position follows its own transform's global position
 * and is shown through a gizmo in the workspace and an overlay label. The private constructor
 * registers every property as a feature, and OnInitialize then wires those properties to the
 * workspace and project that come in as dependencies. OnDestroy undoes that wiring. A position
 * change marks the vertex's link, the paths of its interfaces and the links of the profiles on
 * those paths as modified. The persistence hooks build, read, initialize and write vertices, and a
 * factory creates a new, named vertex under the project's layout root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Design.Patterns;
using Path = Ixbera.Main.Design.Patterns.Path;

namespace Ixbera.Main.Design
{
    public sealed class Vertex : LayoutElement
    {
        /// <summary>
        /// Both dependencies must be in the list, or initialization stops with an ArgumentException
        /// before any wiring is done.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            // The null-conditional covers Filter returning null, so that case also ends in the
            // exception rather than a NullReferenceException.
            var workspace = dependencies.Filter<ProjectWorkspace>()?.FirstOrDefault() ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: Missing dependency ({typeof(ProjectWorkspace)}).");
            var project   = dependencies.Filter<ProjectData>()?.FirstOrDefault() ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: Missing dependency ({typeof(ProjectData)}).");

            // Gizmo.
            Gizmo = new VertexGizmo(this);
            // The gizmo is parented under the workspace's gizmo collection, not under the vertex,
            // so OnDestroy must detach it explicitly.
            Gizmo.Parent = workspace.Gizmos;

            // Label.
            Label.Parent = Gizmo;
            // Real4.One * 4 gives a margin of 4 on each of the four sides.
            Label.Margin = Real4.One * 4;

            // Constraints.
            ConstraintsView.Selector = new ConstraintSelector(project, ConstraintList.Filter<Constraint>());
            // Position is sourced from the transform's global position, so reading or setting
            // Position goes through the transform.
            PositionProperty.Source  = Transform.GlobalPositionProperty;

            // This must follow the gizmo's creation, because SubscribeEvents dereferences Gizmo.
            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            // Properties.
            Link?.Destroy();
            // The link is destroyed and the position source is cut before base.OnDestroy runs, so
            // nothing keeps driving this vertex during teardown.
            PositionProperty.Source = null;

            // Gizmo.
            Gizmo.Parent = null;

            // Label.
            Label.Parent = null;

            // Children.
            ConstraintList.Clear();

            // Unsubscribing happens before the base teardown, while Gizmo is still set, because
            // UnsubscribeEvents dereferences it.
            UnsubscribeEvents();
            base.OnDestroy();
        }

        public bool AutoAssign
        {
            get => AutoAssignProperty.Boolean;
            set => AutoAssignProperty.Boolean = value;
        }

        public Real3 Position
        {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        public VertexGizmo Gizmo
        {
            // The as cast yields null when nothing is set or the value is not a VertexGizmo.
            get => GizmoProperty.Value as VertexGizmo;
            private set => GizmoProperty.Value = value;
        }

        /// <summary>
        /// This is never null after construction, because the label property's coercion rejects
        /// null.
        /// </summary>
        public OverlayText Label => LabelProperty.Value as OverlayText;

        public Patterns.Link Link
        {
            get => LinkProperty.Value as Patterns.Link;
            set => LinkProperty.Value = value;
        }

        public IEnumerable<Constraint> Constraints => ConstraintList.Filter<Constraint>();

        public bool Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        public IPropertyLogical AutoAssignProperty { get; }
        public IPropertyReal3 PositionProperty { get; }
        public EntityList ConstraintList { get; }
        public EntityListView ConstraintsView { get; }
        public IPropertyEntity LabelProperty { get; }
        public IPropertyEntity LinkProperty { get; }
        public IPropertyLogical VisibleProperty { get; }

        /// <summary>
        /// The gizmo's position is sourced from this vertex's position, completing the chain
        /// transform → Position → gizmo.
        /// </summary>
        private void SubscribeEvents()
        {
            // Gizmo.
            Gizmo.Transform.GlobalPositionProperty.Source = PositionProperty;
            VisibleProperty.ValueChanged += HandleVisibleChanged;
            PositionProperty.ValueChanged += HandlePositionChanged;
        }

        private void UnsubscribeEvents()
        {
            // Gizmo.
            Gizmo.Transform.GlobalPositionProperty.Source = null;
            VisibleProperty.ValueChanged -= HandleVisibleChanged;
            PositionProperty.ValueChanged -= HandlePositionChanged;
        }

        /// <summary>
        /// Moves are only restricted when the gizmo has a constraint, the vertex sits directly
        /// under the layout root and the value actually changes. In that case a plane is built
        /// through the requested point, with its normal pointing from the request back toward the
        /// current position. The requested point is then projected onto the intersection of the
        /// gizmo's constraint and that plane. If no projection is found, the current position is
        /// kept and the move is rejected. During construction Gizmo is still null, so the initial
        /// Zero passes through unchanged.
        /// </summary>
        private Real3 CoercePosition(Real3 value)
        {
            // Online coercion during mouse moves.
            if (Gizmo != null && Gizmo.Constraint != null && Parent is LayoutRoot && Position != value)
            {
                var plane = new ConstraintPlane { Support = value, Normal = Function.Normalization(Position - value) };
                if (Constraint.Intersection(Gizmo.Constraint, plane).TryFindProjection(value, out var position))
                    return position;
                return Position;
            }
            return value;
        }

        /// <summary>
        /// Mirrors the vertex's visibility onto its gizmo and, when a link is set, onto the link's
        /// Model, Sketch and Dummy.
        /// </summary>
        private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
        {
            Gizmo.Visible = Visible;
            if (Link != null)
            {
                Link.Model.Visible = Visible;
                Link.Sketch.Visible = Visible;
                Link.Dummy.Visible = Visible;
            }
        }

        /// <summary>
        /// Nothing is marked while no project is open.
        /// </summary>
        private void HandlePositionChanged(object sender, ValueChangedArgs<Real3> e)
        {
            var project = Application.Instance.ProjectManager.CurrentData;
            if (project is null)
                return;

            var paths = project.Data.FindInterfaces(Link).Select(profile => profile.Path);
            // The HashSet holds each subdomain once, even when the link and several profiles point
            // to the same path or link.
            var subdomains = new HashSet<Subdomain>(paths);

            // Update self.
            if (Link != null)
                subdomains.Add(Link);

            // Update connected path sections.
            foreach (var path in paths)
            {
                // Profiles are marked modified directly, and their links are collected so they can
                // be marked along with the paths.
                foreach (var profile in project.Data.FindInterfaces(path))
                {
                    subdomains.Add(profile.Link);
                    profile.Modified = true;
                }
            }

            // Update subdomains.
            foreach (var subdomain in subdomains)
                subdomain.Modified = true;
        }

        #region Persistence

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Yields null for any type other than Vertex.
            entity = context.EntityType == typeof(Vertex) ? new Vertex(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            LayoutElement.Deserialize(context, entity);

            if (entity is Vertex v)
            {
                context.Deserialize(v.AutoAssignProperty);
                // Files from builds below 2453 stored the position itself, so it is read and
                // pushed into the transform. Newer files do not carry it, and Serialize does not
                // write it. The remaining reads must stay in the same order as the writes in
                // Serialize.
                if (context.Manifest.Version.Build < ulong.Parse("2453")) // Legacy.
                {
                    context.Deserialize(v.PositionProperty); // Obsolete.
                    v.Transform.GlobalPosition = v.Position;
                }
                context.Deserialize(v.LinkProperty);
                context.Deserialize(v.ConstraintList);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Vertex v)
            {
                // The TryFind results are not checked here, so checking for missing dependencies
                // is left to OnInitialize.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                context.Content.TryFind(out ProjectData project);
                var dependencies = new EntityList {workspace, project};
                v.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            LayoutElement.Serialize(context, entity);

            if (entity is Vertex v)
            {
                context.Serialize(v.AutoAssignProperty);
                context.Serialize(v.LinkProperty);
                context.Serialize(v.ConstraintList);
            }
        }

        #endregion Persistence

        #region Factory methods

        /// <summary>
        /// The name uses the incremented vertex counter; for example, a count of 4 gives "Vertex
        /// 5". The vertex is initialized before it is linked under the layout root.
        /// </summary>
        public static Vertex Create(Project project)
        {
            // Create.
            var vertex = new Vertex { Name = $"{nameof(Vertex)} {++project.Data.VertexCount}" };

            // Initialize.
            var dependencies = new EntityList { project.Workspace, project.Data };
            vertex.Initialize(dependencies);

            // Link to root node.
            vertex.LinkParent(project.Data.LayoutRoot);

            return vertex;
        }

        #endregion Factories

        #region Construction

        /// <summary>
        /// New vertices get a random id, while loaded vertices receive their stored id through the
        /// persistence Create.
        /// </summary>
        private Vertex() : this(UniqueId.CreateFromPRNG())
        {
        }

        /// <summary>
        /// The position coercion is assigned before the initial Zero, so that value also goes
        /// through CoercePosition. The label is created here as a fixed OverlayText that cannot be
        /// edited, and its coercion throws on null.
        /// </summary>
        private Vertex(UniqueId id) : base(id)
        {
            // Assignment.
            AddFeature(AutoAssignProperty = new PropertyLogical { Caption = Format.Caption(nameof(AutoAssign)), Boolean = true }, -1);

            // Position.
            AddFeature(PositionProperty = new PropertyReal3 { Caption = Format.Caption(nameof(Position)), Coercion = CoercePosition, Value = Real3.Zero }, -1);

            // Constraints.
            AddFeature(ConstraintsView = new EntityListView(ConstraintList = new EntityList()) { Caption = Format.Caption(nameof(Constraints)) }, -1);

            // Label.
            AddFeature(LabelProperty = new PropertyEntity { Caption = Format.Caption(nameof(Label)), Coercion = e => e ?? throw new ArgumentNullException(), Value = new OverlayText(), Editable = false, Mutable = false }, -1);

            // Adjacent link.
            AddFeature(LinkProperty = new PropertyEntity { Caption = Format.Caption(nameof(Link)), Editable = false }, -1);

            // Visibility.
            AddFeature(VisibleProperty = new PropertyLogical { Caption = Format.Caption(nameof(Visible)), GlyphFalse = GlyphType.VisibilityFalse, GlyphTrue = GlyphType.VisibilityTrue, Boolean = true }, -1);
        }

        #endregion Construction
    }
}
