/*
 * Ties a Link and a Path to the head or tail profile data of the path's edge. It places that data
 * along the link and keeps a gizmo, overlay label, arrow and profile builder in step with it.
 * Create and the serialization hooks both set Link and Path before Initialize runs, because
 * OnInitialize reads them to choose Data, wires the graphics and builder, and subscribes to change
 * events. A change to a watched Data property marks this profile, its link, its path and the
 * interfaces found for the same link as modified. A true Modified also marks the gizmo, so
 * UpdateProperties later recomputes placement and UpdateSketch rebuilds the shape and mesh.
 * OnDestroy unsubscribes before it clears the references the handlers read.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design.Patterns;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// Every public value is held in a property entity feature added in the constructor. The typed
    /// getters cast with as, so a value of another type reads back as null.
    /// </summary>
    public sealed class Profile : PresentableEntity
    {
        /// <summary>
        /// Starts true because the constructor sets it, so the first UpdateProperties call does its
        /// work. Setting it true also marks the gizmo, through HandleModifiedChanged.
        /// </summary>
        public bool Modified
        {
            get => ModifiedProperty.Boolean;
            set => ModifiedProperty.Boolean = value;
        }
        public Link Link
        {
            get => LinkProperty.Value as Link;
            private set => LinkProperty.Value = value;
        }
        public Path Path
        {
            get => PathProperty.Value as Path;
            private set => PathProperty.Value = value;
        }
        public IProfileData Data
        {
            get => DataProperty.Value as IProfileData;
            private set => DataProperty.Value = value;
        }
        public ProfileGizmo Gizmo
        {
            get => GizmoProperty.Value as ProfileGizmo;
            private set => GizmoProperty.Value = value;
        }
        /// <summary>
        /// Label and Arrow have no setter: both objects are created in the constructor and their
        /// property entities are not mutable, so they last as long as the profile.
        /// </summary>
        public OverlayText Label
        {
            get => LabelProperty.Value as OverlayText;
        }
        public GizmoArrow Arrow
        {
            get => ArrowProperty.Value as GizmoArrow;
        }
        /// <summary>
        /// Created by the modeling kernel in the constructor; OnInitialize gives it its shape, mesh
        /// and data.
        /// </summary>
        public IProfileBuilder Builder
        {
            get => BuilderProperty.Value as IProfileBuilder;
            private set => BuilderProperty.Value = value;
        }
        public IPropertyEntity LinkProperty { get; }
        public IPropertyEntity PathProperty { get; }
        public IPropertyEntity DataProperty { get; }
        public IPropertyEntity GizmoProperty { get; }
        public IPropertyEntity LabelProperty { get; }
        public IPropertyEntity ArrowProperty { get; }
        public IPropertyEntity BuilderProperty { get; }
        public IPropertyLogical ModifiedProperty { get; }

        /// <summary>
        /// Does nothing until Modified is set. It places Data.Position back along the tangent from
        /// the link by offset times OffsetFactor. For example, a link at (10,0,0) with tangent
        /// (1,0,0), offset 2 and factor 1 gives (8,0,0).
        /// </summary>
        public void UpdateProperties()
        {
            if (!Modified) return;

            // Update data transform
            Data.Recalculate();
            double offset = Link.GetOffset(this);
            // When Function.IsValid rejects the offset, a warning is logged and the data falls
            // back to the link position, so the arrow still gets a defined place.
            if (Function.IsValid(offset))
                Data.Position = Link.Position - (Data.Tangent * offset * Data.OffsetFactor);
            else
            {
                Log.Warning($"{nameof(Profile)}.{nameof(UpdateProperties)}:" +
                    $" invalid offset on profile {Name} ({offset}).");
                Data.Position = Link.Position;
            }

            // Update arrow transform
            Arrow.Position = Data.Position;
            Arrow.Direction = Data.Normal;
            // The arrow is 1.5 times the largest component of Height, so a height with components
            // 2 and 4 gives length 6.
            Arrow.Length = Data.Height.ComponentMax * 1.5;

            // The flag is cleared only after every step succeeds, so an exception above leaves it
            // set for the next call.
            Modified = false;
        }

        /// <summary>
        /// Gated by the gizmo's own flag, which HandleModifiedChanged sets. Builder.Update must run
        /// before the converter reads Builder.Shape.
        /// </summary>
        public void UpdateSketch()
        {
            if (!Gizmo.Modified) return;

            // Execute profile builder
            Builder.Update();

            // Update mesh
            if (Gizmo.Mesh != null)
            {
                IModelConverter converter = Application.Instance.ModelingKernel.CreateModelConverter();
                converter.Shape = Builder.Shape;
                converter.Mesh = Gizmo.Mesh;
                // The task is executed and awaited synchronously, so the mesh is filled before the
                // HasSurface check below.
                ITask task = converter.ShapeToMesh();
                task.Execute();
                task.Await();

                // Create planar mesh
                if (!Gizmo.Mesh.HasSurface) MeshBuilder.CreatePlane(
                    Gizmo.Mesh, Data.Position, Data.Tangent, Function.Max(Data.Diameter, 5.0));
            }

            Gizmo.Modified = false;
        }

        /// <summary>
        /// Needs a ProjectWorkspace among the dependencies, otherwise it throws ArgumentException.
        /// Link and Path must already be set, because the link's vertex is matched against the
        /// edge's head and tail to pick Data.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ??
                throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: " +
                    $"Missing dependency ({typeof(ProjectWorkspace)}).");

            // Get profile data
            if (Link.Vertex == Path.Edge.Head)
                Data = Path.Edge.HeadProfileData;
            else if (Link.Vertex == Path.Edge.Tail)
                Data = Path.Edge.TailProfileData;
            else throw new Exception(); // should not happen

            // Initialize graphics
            Gizmo = new ProfileGizmo(this);
            Gizmo.Parent = workspace.Gizmos;
            Label.Parent = Gizmo;
            Arrow.Parent = Gizmo;

            // Label properties
            Label.Transform.GlobalPositionProperty.Source = Data.PositionProperty;
            Label.Margin = Real4.One * 4.0;

            // Builder properties
            Builder.Shape = Application.Instance.ModelingKernel.CreateDesignShape();
            Builder.Mesh = Gizmo.Mesh;
            Builder.Data = Data;

            // Events
            SubscribeEvents();
        }
        protected override void OnDestroy()
        {
            // This must run first, while Data and Builder are still set; both are nulled below.
            UnsubscribeEvents();

            // Clear links
            Link = null;
            Path = null;

            // Clear gizmo
            Gizmo.Mesh?.Clear();
            Gizmo.Parent = null;

            // Clear arrow
            Arrow.Mesh?.Clear();
            Arrow.Parent = null;

            // Clear builder
            Builder = null;

            // Clear profile data
            Data = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Every watched Data property routes to the same handler. The list must match
        /// UnsubscribeEvents exactly, or a handler stays attached after destroy.
        /// </summary>
        private void SubscribeEvents()
        {
            Data.NormalProperty.ValueChanged += HandleDataPropertyChanged;
            Data.UseGlobalFilletIncrementProperty.ValueChanged += HandleDataPropertyChanged;
            Data.CalculationBasisProperty.ValueChanged += HandleDataPropertyChanged;
            Data.ShapeProperty.ValueChanged += HandleDataPropertyChanged;
            Data.TotalAreaProperty.ValueChanged += HandleDataPropertyChanged;
            Data.TotalHeightProperty.ValueChanged += HandleDataPropertyChanged;
            Data.PartingRatioProperty.ValueChanged += HandleDataPropertyChanged;
            Data.DraftAngleProperty.ValueChanged += HandleDataPropertyChanged;
            Data.DiameterProperty.ValueChanged += HandleDataPropertyChanged;
            Data.FilletIncrementProperty.ValueChanged += HandleDataPropertyChanged;
            Data.FilletRatioProperty.ValueChanged += HandleDataPropertyChanged;
            Data.OffsetFactorProperty.ValueChanged += HandleDataPropertyChanged;
            ModifiedProperty.ValueChanged += HandleModifiedChanged;
            Builder.MessageProperty.ValueChanged += HandleBuilderMessageChanged;
        }
        private void UnsubscribeEvents()
        {
            Data.NormalProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.UseGlobalFilletIncrementProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.CalculationBasisProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.ShapeProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.TotalAreaProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.TotalHeightProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.PartingRatioProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.DraftAngleProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.DiameterProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.FilletIncrementProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.FilletRatioProperty.ValueChanged -= HandleDataPropertyChanged;
            Data.OffsetFactorProperty.ValueChanged -= HandleDataPropertyChanged;
            ModifiedProperty.ValueChanged -= HandleModifiedChanged;
            Builder.MessageProperty.ValueChanged -= HandleBuilderMessageChanged;
        }

        /// <summary>
        /// Link and Path are set in the initializer before Initialize, which reads both; the
        /// workspace is the only dependency passed.
        /// </summary>
        public static Profile Create(ProjectWorkspace workspace, Link link, Path path)
        {
            var profile = new Profile() { Link = link, Path = path };
            profile.Initialize(new EntityList() { workspace });
            return profile;
        }

        private void HandleModifiedChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // Only a change to true is forwarded. The reset to false at the end of
            // UpdateProperties leaves the gizmo flag for UpdateSketch to clear.
            if (e.CurrentValue == Logical.True) Gizmo.Modified = true;
        }
        /// <summary>
        /// Marks the link and path as well. When the current project data is a Project, each
        /// profile returned by FindInterfaces for this link is marked too, so neighbours at the
        /// same vertex recalculate.
        /// </summary>
        private void HandleDataPropertyChanged(object sender, EventArgs e)
        {
            // Set modified flags
            Modified = true;
            Link.Modified = true;
            Path.Modified = true;

            // Set modified flags on other interfaces of the same path tail / head vertex.
            if (Application.Instance.ProjectManager.CurrentData is Project project)
                foreach (Profile profile in project.Data.FindInterfaces(Link))
                    profile.Modified = true;
        }
        private void HandleBuilderMessageChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            // With no message the label text is emptied. Otherwise the colour follows the
            // category: warnings orange, failures red, anything else black.
            if (Builder.Message is IMessage message)
            {
                Label.Text = message.Text;
                if (message.Category == MessageCategory.Warning)
                    Label.Foreground = Color.Orange;
                else if (message.Category == MessageCategory.Failure)
                    Label.Foreground = Color.Red;
                else Label.Foreground = Color.Black;
            }
            else Label.Text = string.Empty;
        }

        #region Serialization

        /// <summary>
        /// Returns null for any other entity type, so only Profile ids are built here.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
            => entity = context.EntityType == typeof(Profile) ?
                new Profile(context.EntityId) : null;

        /// <summary>
        /// Only Link and Path are persisted; Data, Gizmo and the builder wiring are rebuilt when
        /// the profile is initialized.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            if (entity is Profile profile)
            {
                context.Deserialize(profile.LinkProperty);
                context.Deserialize(profile.PathProperty);
            }
        }
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Profile profile)
            {
                // Looks up the workspace from the environment and passes it the same way Create
                // does.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                profile.Initialize(new EntityList() { workspace });
            }
        }
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            if (entity is Profile profile)
            {
                context.Serialize(profile.LinkProperty);
                context.Serialize(profile.PathProperty);
            }
        }
        #endregion

        #region Lifecycle

        /// <summary>
        /// A fresh id comes from UniqueId.CreateFromPRNG; construction during loading uses the id
        /// overload instead.
        /// </summary>
        public Profile() : this(UniqueId.CreateFromPRNG()) { }
        public Profile(UniqueId id) : base(id)
        {
            AddFeature(LinkProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Link)),
                Type = typeof(Link),
                Editable = false
            });
            AddFeature(PathProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Path)),
                Type = typeof(Path),
                Editable = false
            });
            AddFeature(DataProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Data)),
                Editable = false
            });
            // The coercion rejects null, and the entity is not mutable, so the label object is
            // fixed for the profile's lifetime.
            AddFeature(LabelProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Label)),
                Coercion = e => e ?? throw new ArgumentNullException(),
                Value = new OverlayText(),
                Editable = false,
                Mutable = false
            });
            AddFeature(ArrowProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Arrow)),
                Type = typeof(GizmoArrow),
                Value = new GizmoArrow(),
                Editable = false,
                Mutable = false
            });
            AddFeature(GizmoProperty = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Gizmo)),
                Editable = false
            });
            AddFeature(BuilderProperty = new PropertyEntity()
            {
                Caption = Format.Caption("Builder"),
                Value = Application.Instance.ModelingKernel.CreateProfileBuilder(),
                Editable = false
            });
            // Starts true and hidden, so a new or loaded profile is placed on its first update.
            AddFeature(ModifiedProperty = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(Modified)),
                Boolean = true,
                Editable = false,
                Visible = false
            });
        }
        #endregion
    }
}
