using System;
using System.Collections.Generic;
using System.Linq;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Base.Math;

using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design
{
    /// <summary>
    /// Represents an <see cref="Collimation"/> origin.
    /// </summary>
    public sealed class Origin : LayoutElement
    {
        #region Properties

        /// <summary>
        /// The position of the <see cref="Collimation"/> origin.
        /// </summary>
        public Real3 Position
        {
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        /// <summary>
        /// The rotation quaternion of the <see cref="Collimation"/> origin.
        /// </summary>
        public Quaternion Rotation
        {
            get => RotationProperty.Value;
            set => RotationProperty.Value = value;
        }

        /// <summary>
        /// The scale vector of the <see cref="Collimation"/> origin.
        /// </summary>
        public Real3 Scale
        {
            get => ScaleProperty.Value;
            set => ScaleProperty.Value = value;
        }

        /// <summary>
        /// The <see cref="Design.OriginGizmo"/> representing the origin.
        /// </summary>
        public OriginGizmo Gizmo
        {
            get => GizmoProperty.Value as OriginGizmo;
            private set => GizmoProperty.Value = value;
        }

        /// <summary>
        /// The <see cref="Binding.OverlayText"/> displayed next to the origin in the collimation.
        /// </summary>
        public OverlayText Label => LabelProperty.Value as OverlayText;

        /// <summary>
        /// The referenced <see cref="Design.Instance"/>.
        /// </summary>
        public Instance Instance
        {
            get => InstanceProperty.Value as Instance;
            set => InstanceProperty.Value = value;
        }

        /// <summary>
        /// Selection of constraints ordered by priority.
        /// </summary>
        public IEnumerable<Constraint> Constraints
        {
            get => ConstraintList.Filter<Constraint>();
        }

        /// <summary>
        /// Indicates the visibility of the origin.
        /// </summary>
        public Boolean Visible
        {
            get => VisibleProperty.Boolean;
            set => VisibleProperty.Boolean = value;
        }

        /// <summary>
        /// The <see cref="IPropertyReal3"/> of the position.
        /// </summary>
        public IPropertyReal3 PositionProperty { get; }

        /// <summary>
        /// The <see cref="IPropertyQuaternion"/> of the rotation.
        /// </summary>
        public IPropertyQuaternion RotationProperty { get; }

        /// <summary>
        /// The <see cref="IPropertyReal3"/> of the scale.
        /// </summary>
        public IPropertyReal3 ScaleProperty { get; }

        /// <summary>
        /// The <see cref="EntityList"/> of the <see cref="Constraints"/>.
        /// </summary>
        public EntityList ConstraintList { get; }

        /// <summary>
        /// The <see cref="EntityListView"/> of the <see cref="Constraints"/>.
        /// </summary>
        public EntityListView ConstraintsView { get; }

        /// <summary>
        /// The <see cref="IPropertyEntity"/> of the <see cref="Label"/>.
        /// </summary>
        public IPropertyEntity LabelProperty { get; }

        /// <summary>
        /// The <see cref="IPropertyEntity"/> of the <see cref="Instance"/>.
        /// </summary>
        public IPropertyEntity InstanceProperty { get; }

        /// <summary>
        /// Moves the origin to match the <see cref="Locator"/> position.
        /// </summary>
        public ICommand MoveToLocatorCommand { get; }

        /// <summary>
        /// Rotates the origin to match the <see cref="Locator"/> normal.
        /// </summary>
        public ICommand RotateToLocatorCommand { get; }

        /// <summary>
        /// The <see cref="IPropertyLogical"/> of the <see cref="Visible"/>.
        /// </summary>
        public IPropertyLogical VisibleProperty { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the <see cref="Position"/> to match the <see cref="Locator.Position"/>.
        /// </summary>
        public void MoveToLocator()
        {
            // Gizmo is only set in OnInitialize, so this and RotateToLocator need initialization
            // to have run first.
            Position = Gizmo.Workspace.Locator.Position;
        }

        /// <summary>
        /// Updates the <see cref="Rotation"/> to match the <see cref="Locator.Normal"/> orientation.
        /// </summary>
        public void RotateToLocator()
        {
            var zAxis = Gizmo.Workspace.Locator.Normal;

            // A locator normal of near zero length (within 1e-6) falls back to +X and gives the
            // identity rotation rather than an undefined direction.
            Rotation = Quaternion.FromDirections(Real3.PositiveX3, Function.IsApproxZero(zAxis, 1e-6) ?
                Real3.PositiveX3 : zAxis, epsilon: 1e-6);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <param name="dependencies">
        /// The <see cref="ProjectWorkspace"/> containing the origin.
        /// </param>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Both the workspace and the project are required; if either is missing from the list,
            // initialization throws before anything is attached.
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ?? throw new ArgumentException(
                $"{GetType()}.{nameof(OnInitialize)}: " + $"Missing dependency ({typeof(ProjectWorkspace)}).");

            var project = dependencies.Filter<ProjectData>().FirstOrDefault() ?? throw new ArgumentException(
                $"{GetType()}.{nameof(OnInitialize)}: " + $"Missing dependency ({typeof(ProjectData)}).");

            // The gizmo has to exist before the label is parented to it and before SubscribeEvents
            // binds the gizmo's position.
            Gizmo = new OriginGizmo(this);
            Gizmo.Parent = workspace.Gizmos;

            Label.Parent = Gizmo;

            Label.Margin = Real4.One * 4.0;

            ConstraintsView.Selector = new ConstraintSelector(project, ConstraintList.Filter<Constraint>());

            // Position, rotation and scale are sourced from the global transform, so reading them
            // reads the transform.
            PositionProperty.Source = Transform.GlobalPositionProperty;
            RotationProperty.Source = Transform.GlobalRotationProperty;
            ScaleProperty.Source = Transform.GlobalScaleProperty;

            SubscribeEvents();
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void OnDestroy()
        {
            // The referenced instance is destroyed along with the origin, not just detached from
            // it.
            Instance?.Destroy();
            Instance = null;

            ScaleProperty.Source = null;
            RotationProperty.Source = null;
            PositionProperty.Source = null;

            // Gizmo and Label are detached before UnsubscribeEvents, which still reads Gizmo, so
            // Gizmo must stay non-null until then.
            Gizmo.Parent = null;

            Label.Parent = null;

            ConstraintList.Clear();

            UnsubscribeEvents();

            base.OnDestroy();
        }

        /// <summary>
        /// Subscribes to events.
        /// </summary>
        private void SubscribeEvents()
        {
            VisibleProperty.ValueChanged += HandleVisibleChanged;
            Gizmo.Transform.GlobalPositionProperty.Source = PositionProperty;
        }

        /// <summary>
        /// Unsubscribes from events.
        /// </summary>
        private void UnsubscribeEvents()
        {
            VisibleProperty.ValueChanged -= HandleVisibleChanged;
            Gizmo.Transform.GlobalPositionProperty.Source = null;
        }

        /// <summary>
        /// Coerces a new <see cref="Position"/> value.
        /// </summary>
        /// <remarks>
        /// Coerces the value in the projection of the new position and the existing projected locator normal.
        /// </remarks>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The coerced value.</returns>
        private Real3 CoercePosition(Real3 value)
        {
            // Coercion applies only when the gizmo has a constraint, the origin sits directly
            // under the layout root, and the value is really changing; in every other case the
            // value passes through unchanged.
            if (Gizmo != null && Gizmo.Constraint != null && Parent is LayoutRoot && Position != value)
            {
                // This plane passes through the new value and faces along the move direction from
                // the current position; intersecting it with the gizmo constraint limits where the
                // projection can land.
                var normal = new ConstraintPlane()
                {
                    Support = value,
                    Normal = Function.Normalization(Position - value),
                };

                if (Constraint.Intersection(Gizmo.Constraint, normal).TryFindProjection(value, out Real3 coerced))
                {
                    return coerced;
                }
                else
                {
                    // If no projection exists the move is rejected and the current position is
                    // kept.
                    return Position;
                }
            }
            else
            {
                return value;
            }
        }

        private void HandleVisibleChanged(Object sender, ValueChangedArgs<Logical> e)
        {
            // Visibility is passed on to the gizmo and, when there is an instance, to its model
            // and sketch.
            Gizmo.Visible = Visible;

            if (Instance != null)
            {
                Instance.Model.Visible = Visible;
                Instance.Sketch.Visible = Visible;
            }
        }

        #endregion

        #region Persistence

        /// <summary>
        /// <inheritdoc cref="IExchangeable"/>
        /// </summary>
        /// <param name="context">The <see cref="EntityConstructionContext"/>.</param>
        /// <param name="entity">The <see cref="IEntity"/> instance.</param>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Only the exact Origin type is built here; for any other type the entity is null.
            entity = context.EntityType == typeof(Origin) ? new Origin(context.EntityId) : null;
        }

        /// <summary>
        /// <inheritdoc cref="IExchangeable"/>
        /// </summary>
        /// <param name="context">The <see cref="IEntityDeserializationContext"/>.</param>
        /// <param name="entity">The <see cref="IEntity"/> to read the <see cref="IEntity"/> from.</param>
        [EntityDeserialization]
        public new static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            LayoutElement.Deserialize(context, entity);

            if (entity is Origin origin)
            {
                // Files older than build 2453 still stored the transform properties, so they are
                // read only for those files; Serialize no longer writes them.
                if (context.Manifest.Version.Build < 2453)
                {
                    context.Deserialize(origin.PositionProperty);
                    context.Deserialize(origin.RotationProperty);
                    context.Deserialize(origin.ScaleProperty);
                }

                // The read order, instance then constraints, must match the write order in
                // Serialize.
                context.Deserialize(origin.InstanceProperty);
                context.Deserialize(origin.ConstraintList);
            }
        }

        /// <summary>
        /// <inheritdoc cref="IExchangeable"/>
        /// </summary>
        /// <param name="context">The <see cref="IEntityInitializationContext"/>.</param>
        /// <param name="entity">The <see cref="IEntity"/> to initialize.</param>
        [EntityInitialization]
        public new static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is Origin origin)
            {
                // TryFind results are not checked; if either dependency is missing, OnInitialize
                // throws an ArgumentException.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                context.Content.TryFind(out ProjectData project);

                var dependencies = new EntityList()
                {
                    workspace,
                    project,
                };

                origin.Initialize(dependencies);
            }
        }

        /// <summary>
        /// <inheritdoc cref="IExchangeable"/>
        /// </summary>
        /// <param name="context">The <see cref="IEntitySerializationContext"/>.</param>
        /// <param name="entity">The <see cref="IEntity"/> to write.</param>
        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            LayoutElement.Serialize(context, entity);

            if (entity is Origin origin)
            {
                context.Serialize(origin.InstanceProperty);
                context.Serialize(origin.ConstraintList);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates and initializes a default <see cref="Origin"/>.
        /// </summary>
        /// <param name="project">The parent <see cref="Project"/>.</param>
        /// <returns>The created origin.</returns>
        public static Origin Create(Project project)
        {
            // Each new origin increments the project's counter, so names run "Origin 1", "Origin
            // 2" and so on.
            var origin = new Origin()
            {
                Name = $"Origin {++project.Data.OriginCount}",
            };

            var dependencies = new EntityList()
            {
                project.Workspace,
                project.Data,
            };

            // Initialization runs before the origin is linked under the layout root.
            origin.Initialize(dependencies);
            origin.LinkParent(project.Data.LayoutRoot);

            return origin;
        }

        #endregion

        #region Constructors

        private Origin() : this(UniqueId.CreateFromPRNG()) { }

        private Origin(UniqueId id) : base(id)
        {
            {
                var property = new PropertyReal3()
                {
                    Caption = Format.Caption("Position"),

                    Coercion = CoercePosition,
                };

                PositionProperty = property;
                base.AddFeature(property);
            }
            {
                var property = new PropertyQuaternion()
                {
                    Caption = Format.Caption("Rotation"),
                };

                RotationProperty = property;
                base.AddFeature(property);
            }
            {
                var property = new PropertyReal3()
                {
                    Caption = Format.Caption("Scale"),
                };

                ScaleProperty = property;
                base.AddFeature(property);
            }
            {
                ConstraintList = new EntityList();

                var view = new EntityListView(ConstraintList)
                {
                    Caption = Format.Caption("Constraints"),
                };

                ConstraintsView = view;
                base.AddFeature(view);

            }
            {
                var property = new PropertyEntity()
                {
                    Caption = Format.Caption("Label"),

                    Coercion = e => e ?? throw new ArgumentNullException(),
                };

                // The label is created here and cannot be replaced or set to null, so Label is
                // never null.
                property.Value = new OverlayText();
                property.Editable = false;
                property.Mutable = false;

                LabelProperty = property;
                base.AddFeature(property);
            }
            {
                var property = new PropertyEntity()
                {
                    Caption = Format.Caption("Instance"),
                };

                // The instance cannot be edited through the property UI and is set only in code.
                property.Editable = false;

                InstanceProperty = property;
                base.AddFeature(property);
            }
            {
                var command = new Command()
                {
                    Caption = Format.Caption("MoveToLocator"),
                    Glyph = GlyphType.WorkspaceLocator,
                    Action = MoveToLocator,
                };

                MoveToLocatorCommand = command;
                base.AddFeature(command);
            }
            {
                var command = new Command()
                {
                    Caption = Format.Caption("RotateToLocator"),
                    Glyph = GlyphType.ModelingOrientation,
                    Action = RotateToLocator,
                };

                RotateToLocatorCommand = command;
                base.AddFeature(command);
            }
            {
                var property = new PropertyLogical()
                {
                    Caption = Format.Caption("Visible"),

                    GlyphFalse = GlyphType.VisibilityFalse,
                    GlyphTrue = GlyphType.VisibilityTrue,

                    Boolean = true,
                };

                VisibleProperty = property;
                base.AddFeature(property);
            }
        }

        #endregion
    }
}
