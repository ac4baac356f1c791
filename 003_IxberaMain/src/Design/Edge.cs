/*
 * Models a directed link from a Tail vertex to a Head vertex, keeping its midpoint (Center) and
 * Length in step with both vertex positions and driving an EdgeGizmo and an overlay label in the
 * workspace. Every value lives in a property feature added in the private constructor, so the
 * plain C# properties only wrap those features. Head, Tail and both profile data must be set
 * before Initialize runs, because OnInitialize subscribes to the vertices' position events and
 * calls Update at once. New edges come from Create(project, head, tail); loaded edges go through
 * the construction, deserialization and initialization callbacks in that order.
 */
namespace Ixbera.Main.Design {
    using System;
    using System.Linq;
    using Ixbera.Base;
    using Application = Ixbera.Main.Application;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Base.Math;
    using Ixbera.Base.Text;
    using Ixbera.Main.Design.Patterns;

    /// <summary>The <see cref="Edge"/> class represents a directional link between two <see cref="Vertex"/> nodes in a layout.</summary>
    public sealed class Edge:LayoutElement {
        public bool AutoAssign {
            get { return this.AutoAssignProperty.Boolean; }
            set { this.AutoAssignProperty.Boolean = value; }
        }
        public Vertex Head {
            get { return this.HeadProperty.Value as Vertex; }
            private set { this.HeadProperty.Value = value; }
        }
        public Vertex Tail {
            get { return this.TailProperty.Value as Vertex; }
            private set { this.TailProperty.Value = value; }
        }
        public EdgeGizmo Gizmo {
            get { return this.GizmoProperty.Value as EdgeGizmo; }
            private set { this.GizmoProperty.Value = value; }
        }
        public OverlayText Label => this.LabelProperty.Value as OverlayText;
        public Path Path {
            get { return this.PathProperty.Value as Path; }
            set { this.PathProperty.Value = value; }
        }
        public IPropertyLogical AutoAssignProperty { get; }
        public IPropertyEntity HeadProperty { get; }
        public IPropertyEntity TailProperty { get; }
        public IPropertyEntity LabelProperty { get; }
        public IPropertyEntity PathProperty { get; }
        public Real3 Center {
            get { return this.CenterProperty.Value; }
            private set { this.CenterProperty.Value = value; }
        }
        public double Length {
            get { return this.LengthProperty.Value; }
            private set { this.LengthProperty.Value = value; }
        }
        public IProfileData HeadProfileData {
            get { return this.HeadProfileDataProperty.Value as IProfileData; }
            private set { this.HeadProfileDataProperty.Value = value; }
        }
        public IProfileData TailProfileData {
            get { return this.TailProfileDataProperty.Value as IProfileData; }
            private set { this.TailProfileDataProperty.Value = value; }
        }
        public bool Visible {
            get { return this.VisibleProperty.Boolean; }
            set { this.VisibleProperty.Boolean = value; }
        }
        public IPropertyReal3 CenterProperty { get; }
        public IPropertyReal LengthProperty { get; }
        public IPropertyEntity HeadProfileDataProperty { get; }
        public IPropertyEntity TailProfileDataProperty { get; }
        public IPropertyLogical VisibleProperty { get; }
        /// <summary>
        /// Requires a ProjectWorkspace among the dependencies, because the gizmo is attached under
        /// its Gizmos node; the label is then parented to the gizmo, and Update fills Center and
        /// Length, which are not serialized.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies) {
            base.OnInitialize(dependencies);
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault()??throw new ArgumentException($"{this.GetType()}.{nameof(this.OnInitialize)}: "+$"Missing dependency ({typeof(ProjectWorkspace)}).");
            this.Gizmo = new EdgeGizmo(this);
            this.Gizmo.Parent = workspace.Gizmos;
            this.Label.Parent = this.Gizmo;
            this.Label.Margin = Real4.One*4.0;
            this.SubscribeEvents();
            this.Update();
        }
        /// <summary>
        /// Teardown mirrors OnInitialize: the owned Path is destroyed, the gizmo and label are
        /// detached, and the handlers are unsubscribed before the base class runs.
        /// </summary>
        protected override void OnDestroy( ) {
            this.Path?.Destroy();
            // The null-conditional calls skip a vertex or link that is absent, so teardown does
            // not throw when one end is already gone.
            this.Head?.Link?.Touch();
            this.Tail?.Link?.Touch();
            this.Gizmo.Parent = null;
            this.Label.Parent = null;
            this.UnsubscribeEvents();
            base.OnDestroy();
        }
        private void SubscribeEvents( ) {
            // Binding the label's global position to CenterProperty makes the label follow the
            // edge midpoint without any extra handler.
            this.Label.Transform.GlobalPositionProperty.Source = this.CenterProperty;
            this.VisibleProperty.ValueChanged += this.HandleVisibleChanged;
            // Both vertices share one handler, so moving either end recomputes Center and Length.
            this.Head.PositionProperty.ValueChanged += this.HandleVertexPositionChanged;
            this.Tail.PositionProperty.ValueChanged += this.HandleVertexPositionChanged;
        }
        private void UnsubscribeEvents( ) {
            this.Label.Transform.GlobalPositionProperty.Source = null;
            this.VisibleProperty.ValueChanged -= this.HandleVisibleChanged;
            this.Head.PositionProperty.ValueChanged -= this.HandleVertexPositionChanged;
            this.Tail.PositionProperty.ValueChanged -= this.HandleVertexPositionChanged;
        }
        /// <summary>
        /// Center is the midpoint and Length the straight-line distance; for Tail (0,0,0) and Head
        /// (4,2,0), Center = (0,0,0)+(4,2,0)/2 = (2,1,0) and Length = √20 ≈ 4.47.
        /// </summary>
        private void Update( ) {
            this.Center = this.Tail.Position+(this.Head.Position-this.Tail.Position)/2.0;
            this.Length = Function.Distance(this.Head.Position, this.Tail.Position);
        }
        /// <summary>
        /// The sender and event arguments are ignored; the current Visible value is pushed to the
        /// gizmo and, when a Path exists, to its model, sketch and dummy parts, plus any head or
        /// tail profile gizmo that is present.
        /// </summary>
        private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e) {
            this.Gizmo.Visible = this.Visible;
            if (this.Path != null) {
                this.Path.Model.Visible = this.Visible;
                this.Path.Sketch.Visible = this.Visible;
                this.Path.Dummy.Visible = this.Visible;
                if (this.Path.HeadProfile!=null) this.Path.HeadProfile.Gizmo.Visible = this.Visible;
                if (this.Path.TailProfile!=null) this.Path.TailProfile.Gizmo.Visible = this.Visible;
            }
        }
        private void HandleVertexPositionChanged(object sender, ValueChangedArgs<Real3> e) {
            this.Update();
        }

        /// <summary>
        /// The profile data are created before Initialize, and the edge is linked under the layout
        /// root only after initialization has subscribed its events.
        /// </summary>
        public static Edge Create(Project project, Vertex head, Vertex tail) {
            var edge = new Edge {
                Head = head,
                Tail = tail,
                HeadProfileData = Application.Instance.ModelingKernel.CreateProfileData(),
                TailProfileData = Application.Instance.ModelingKernel.CreateProfileData()
            };
            // The pre-increment bumps the project's counter before formatting, so the first edge
            // of a fresh count is named "Edge 1".
            edge.Name = $"{"Edge"} {++project.Data.EdgeCount}";
            // The workspace satisfies OnInitialize's required dependency; the project data goes in
            // the same list.
            edge.Initialize(new EntityList { project.Workspace, project.Data });
            edge.LinkParent(project.Data.LayoutRoot);
            return edge;
        }

        #region Serialization/Deserialization
        /// <summary>Creates a new <see cref="Edge"/> instance when deserializing.</summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity) {
            // Leaves entity null for any other requested type, since Edge is sealed and only an
            // exact type match is built; the stored id is kept.
            entity = context.EntityType==typeof(Edge) ? new Edge(context.EntityId) : null;
        }
        /// <summary>Deserializes a <see cref="Edge"/> instance.</summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity) {
            // Base-class fields are read first and in the same order that Serialize writes them,
            // so both methods must change together.
            LayoutElement.Deserialize(context, entity);
            if (entity is Edge obj) {
                context.Deserialize(obj.AutoAssignProperty);
                context.Deserialize(obj.HeadProperty);
                context.Deserialize(obj.TailProperty);
                context.Deserialize(obj.PathProperty);
                context.Deserialize(obj.HeadProfileDataProperty);
                context.Deserialize(obj.TailProfileDataProperty);
            }
        }
        /// <summary>Initializes a deserialized <see cref="Edge"/> instance.</summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity) {
            if (entity is Edge obj) {
                // The TryFind results are not checked; if no workspace is found, OnInitialize
                // throws its missing-dependency ArgumentException.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                context.Content.TryFind(out ProjectData data);
                obj.Initialize(new EntityList { workspace, data });
            }
        }
        /// <summary>Serializes a <see cref="Edge"/> instance.</summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity) {
            // Center, Length, Label and Visible are not written; Center and Length are recomputed
            // on initialization, and the label and visibility start from their constructor
            // defaults.
            LayoutElement.Serialize(context, entity);
            if (entity is Edge obj) {
                context.Serialize(obj.AutoAssignProperty);
                context.Serialize(obj.HeadProperty);
                context.Serialize(obj.TailProperty);
                context.Serialize(obj.PathProperty);
                context.Serialize(obj.HeadProfileDataProperty);
                context.Serialize(obj.TailProfileDataProperty);
            }
        }
        /// <summary>
        /// Fresh edges get a new pseudo-random id, while deserialization uses the id overload to
        /// keep the stored identity.
        /// </summary>
        private Edge( ):this(UniqueId.CreateFromPRNG()) { }
        private Edge(UniqueId id):base(id) {
            // AutoAssign starts true, so an edge is created with that option on until a user or
            // loaded data changes it.
            this.AutoAssignProperty = this.AddFeature(new PropertyLogical {
                Caption = Format.Caption(nameof(this.AutoAssign)),
                Boolean = true
            });
            // Head, Tail and the profile data are read-only to editors (Editable false) and change
            // only through the private setters or deserialization.
            this.HeadProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.Head)),
                Editable = false
            });
            this.TailProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.Tail)),
                Editable = false
            });
            // Each edge owns its own OverlayText; the coercion throws on null and Mutable is
            // false, so Label stays non-null for OnInitialize and OnDestroy.
            this.LabelProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.Label)),
                Coercion = e => e??throw new ArgumentNullException(),
                Value = new OverlayText(),
                Editable = false,
                Mutable = false
            });
            this.PathProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.Path)),
                Editable = false
            });
            this.CenterProperty = this.AddFeature(new PropertyReal3 {
                Caption = Format.Caption(nameof(this.Center)),
                Editable = false
            });
            this.LengthProperty = this.AddFeature(new PropertyReal {
                Caption = Format.Caption(nameof(this.Length)),
                Editable = false
            });
            this.HeadProfileDataProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.HeadProfileData)),
                Editable = false
            });
            this.TailProfileDataProperty = this.AddFeature(new PropertyEntity {
                Caption = Format.Caption(nameof(this.TailProfileData)),
                Editable = false
            });
            // Visible starts true, and the two glyphs let the toggle show its state in the user
            // interface.
            this.VisibleProperty = this.AddFeature(new PropertyLogical {
                Caption = Format.Caption(nameof(this.Visible)),
                GlyphFalse = GlyphType.VisibilityFalse,
                GlyphTrue = GlyphType.VisibilityTrue,
                Boolean = true
            });
        }
        #endregion
        #region Destruction
        ~Edge( ) { }
        #endregion
    }
}
