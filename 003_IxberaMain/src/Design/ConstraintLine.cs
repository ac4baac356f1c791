/*
 * Implements a constraint line, a support point plus a unit direction, with two persisted Real3
 * properties. A change to either property raises ParameterChanged. Projection of a point uses the
 * dot product with the unit direction, and projection of a ray uses the shortest segment between
 * the two lines. Creation, cloning, persistence and gizmo lifetime follow the same pattern as the
 * other constraint types, with the support and direction added to serialization and copying.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
    public sealed class ConstraintLine : Constraint
    {
        public Real3 Support
        {
            get => SupportProperty.Value;
            set => SupportProperty.Value = value;
        }

        public Real3 Direction
        {
            get => DirectionProperty.Value;
            set => DirectionProperty.Value = value;
        }

        public IPropertyReal3 SupportProperty { get; }

        public IPropertyReal3 DirectionProperty { get; }

        public override Constraint Clone(Project project, Real3 offset)
        {
            // Creates a registered line, copies support and direction, and then moves only the
            // support, so the copy stays parallel to the original.
            var result = ConstraintLine.Create(project);
            CopyProperties(this, result);
            result.Support += offset;
            return result;
        }

        public override bool TryFindProjection(Real3 vertex, out Real3 projection)
        {
            // Relies on Direction being unit length, which the coercion ensures. Example: support
            // (0,0,0), direction (1,0,0) and vertex (3,4,0) give a dot product of 3 and the
            // projection (3,0,0). This never fails.
            projection = Support + (Function.ProductDot(Direction, vertex - Support) * Direction);
            return true;
        }

        public override bool TryFindProjection(WorldRay ray, out Real3 projection)
        {
            // Treats both the line and the ray as two-point segments and returns the first output
            // point of the shortest-segment search as the projection; when the search reports
            // failure, the result is zero and false.
            if (Base.Physics.Algorithm.FindShortestLineSegment(
                Support, Support + Direction,
                ray.Origin, ray.Origin + ray.Direction,
                out var distance, out _))
            {
                projection = distance;
                return true;
            }
            projection = Real3.Zero;
            return false;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // A ProjectWorkspace dependency is mandatory, and its absence throws
            // ArgumentException.
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault()
                ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: "
                    + $"Missing dependency ({typeof(ProjectWorkspace)}).");

            // The gizmo is created only when none exists, so initializing again does not duplicate
            // it.
            if (Gizmo == null)
            {
                Gizmo = new ConstraintLineGizmo(this);
                Gizmo.Parent = workspace.Gizmos;
            }
            SubscribeEvents();
        }

        /// <summary>
        /// Clears the gizmo's parent and reference before base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            UnsubscribeEvents();
            Gizmo.Parent = null;
            Gizmo = null;
            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

        /// <summary>
        /// Both geometric properties route through this handler, so listeners learn of any change
        /// to support or direction.
        /// </summary>
        private void HandlePropertyValueChanged(object sender, EventArgs args)
        {
            RaiseParameterChangedEvent();
        }

        [EntityConstruction]
        public static new void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Returns null for any type other than ConstraintLine.
            entity = context.EntityType == typeof(ConstraintLine) ? new ConstraintLine(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Constraint.Deserialize(context, entity);
            ConstraintLine constraint;
            if ((constraint = entity as ConstraintLine) != null)
            {
                // The read order of support then direction must match the write order in
                // Serialize.
                context.Deserialize(constraint.SupportProperty);
                context.Deserialize(constraint.DirectionProperty);
            }
        }

        [EntityInitialization]
        public static new void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            ConstraintLine constraint;
            if ((constraint = entity as ConstraintLine) != null)
            {
                // Both lookups are put in the list whatever their result, and OnInitialize
                // enforces the workspace requirement.
                context.Environment.TryFind<ProjectWorkspace>(out var workspace);
                context.Content.TryFind<ProjectData>(out var project);
                var deps = new EntityList
                {
                    workspace,
                    project,
                };
                constraint.Initialize(deps);
            }
        }

        [EntitySerialization]
        public static new void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Constraint.Serialize(context, entity);
            ConstraintLine constraint;
            if ((constraint = entity as ConstraintLine) != null)
            {
                context.Serialize(constraint.SupportProperty);
                context.Serialize(constraint.DirectionProperty);
            }
        }

        /// <summary>
        /// Assigns through the setters, so the direction goes through coercion and ParameterChanged
        /// fires on the target.
        /// </summary>
        public static void CopyProperties(ConstraintLine source, ConstraintLine target)
        {
            target.Support = source.Support;
            target.Direction = source.Direction;
        }

        public static ConstraintLine Create(Project project)
        {
            var constraint = new ConstraintLine();
            // Pre-increments the shared counter, so a count of 2 gives the name "Constraint 3 -
            // Line".
            constraint.Name = $"Constraint {++project.Data.ConstraintCount} - Line";
            constraint.Initialize(new EntityList
            {
                project.Workspace,
                project.Data,
            });
            constraint.LinkParent(project.Data.LayoutRoot);
            return constraint;
        }

        public ConstraintLine() : this(UniqueId.CreateFromPRNG())
        {
        }

        public ConstraintLine(UniqueId id) : base(id)
        {
            Glyph = GlyphType.DesignConstraintLine;
            IProperty<Real3> supportProperty = SupportProperty = AddFeature<PropertyReal3>(-1, property =>
            {
                property.Caption = Format.Caption("Support");
                property.Value = Real3.Zero;
            });
            // The direction is always stored normalized. A vector within 1e-06 of zero falls back
            // to +X1, so Direction is never zero-length; for example, (0,3,4) is stored as
            // (0,0.6,0.8).
            IProperty<Real3> directionProperty = DirectionProperty = AddFeature<PropertyReal3>(-1, property =>
            {
                property.Caption = Format.Caption("Direction");
                property.Coercion = v => Function.IsApproxZero(v, 1e-06) ? Real3.PositiveX1 : Function.Normalization(v);
                property.Value = Real3.PositiveX1;
            });
            // The handlers are attached in the constructor rather than in SubscribeEvents, so
            // parameter events fire even before initialization.
            supportProperty.ValueChanged += HandlePropertyValueChanged;
            directionProperty.ValueChanged += HandlePropertyValueChanged;
        }
    }
}
