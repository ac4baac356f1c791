/*
 * Defines a constraint that pins a single 3D position, plus the hooks the persistence system uses
 * to create, read, set up and write it. Create builds the constraint, names it from the project's
 * constraint counter, initializes it with the workspace and project data, and links it under the
 * layout root. During initialization a ConstraintPointGizmo is attached to the workspace's gizmo
 * tree, and OnDestroy detaches it again. Every change to PositionProperty is passed on as a
 * parameter-changed event. Projection always returns the stored position.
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
    /// <summary>
    /// A constraint for a point.
    /// </summary>
    public sealed class ConstraintPoint : Constraint
    {
        //  PROPERTIES

        /// <summary>
        /// Returns the position of this point.
        /// </summary>
        public Real3 Position
        {
            // Reads and writes go through PositionProperty, so setting Position fires ValueChanged
            // and, from there, the constraint's parameter-changed event.
            get => PositionProperty.Value;
            set => PositionProperty.Value = value;
        }

        public IPropertyReal3 PositionProperty { get; }

        //  CLASS METHODS

        public static void CopyProperties(ConstraintPoint source, ConstraintPoint target)
        {
            // Only the position is copied; the target keeps its own id and name.
            target.Position = source.Position;
        }

        /// <summary>
        /// Creates a new point constraint.
        /// </summary>
        public static ConstraintPoint Create(Project project)
        {
            // The parameterless constructor gives the new constraint a fresh random id.
            var constraint = new ConstraintPoint();
            // The counter is incremented before it is read, so a project whose ConstraintCount is
            // 4 ends at 5 and names this constraint "Constraint 5 - Point".
            constraint.Name = $"Constraint {++project.Data.ConstraintCount} - Point";
            // The workspace must be in this list because OnInitialize throws without a
            // ProjectWorkspace.
            constraint.Initialize(new EntityList()
            {
                project.Workspace,
                project.Data
            });
            // Linking happens after initialization, so the constraint already has its gizmo when
            // it joins the layout root.
            constraint.LinkParent(project.Data.LayoutRoot);
            return constraint;
        }

        //  CONSTRUCTORS

        public ConstraintPoint()
            : this(UniqueId.CreateFromPRNG())
        { }

        public ConstraintPoint(UniqueId id)
            : base(id)
        {
            //  Assign features:

            Glyph = GlyphType.DesignConstraintPoint;

            // A new point starts at the origin until Position is set.
            var propertyPosition = new PropertyReal3()
            {
                Caption = Format.Caption("Position"),
                Value = Real3.Zero
            };
            // The property is added as a feature through its IFeature view, while PositionProperty
            // keeps the typed reference.
            var featurePosition = (IFeature)propertyPosition;
            PositionProperty = propertyPosition;
            AddFeature(featurePosition);

            //  Subscribe to events:

            PositionProperty.ValueChanged += HandlePropertyValueChanged;
        }

        //  METHODS

        /// <summary>
        /// Clones this constraint, with an offset. Does not clone the
        /// layout connections.
        /// </summary>
        public override Constraint Clone(Project project, Real3 offset)
        {
            // The clone gets a new id and the next counter-based name from Create; only the
            // position is then copied over.
            var constraint = ConstraintPoint.Create(project);
            ConstraintPoint.CopyProperties(this, constraint);
            // The offset is added to the copied position, so a source at (1, 2, 3) with offset (0,
            // 0, 1) gives a clone at (1, 2, 4).
            constraint.Position += offset;
            return constraint;
        }

        public override bool TryFindProjection(Real3 vertex, out Real3 projection)
        {
            // A point has only one candidate location, so every vertex projects onto it and the
            // call always succeeds.
            projection = Position;
            return true;
        }

        public override bool TryFindProjection(WorldRay ray, out Real3 projection)
        {
            // The ray is ignored for the same reason: the only projection is the stored position.
            projection = Position;
            return true;
        }

        /// <summary>
        /// Initializes sub-entities for this instance.
        /// </summary>
        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            //  Get the workspace entity:

            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault() ??
                throw new ArgumentException(
                    $"{GetType()}.{nameof(OnInitialize)}: " +
                    $"Missing dependency ({typeof(ProjectWorkspace)}).");

            //  Create the gizmo:

            if (Gizmo == null)
            {
                // The null check stops a second gizmo from being created if initialization runs
                // again on the same instance.
                Gizmo = new ConstraintPointGizmo(this);
                // Parenting the gizmo to the workspace's gizmo collection is what OnDestroy
                // undoes.
                Gizmo.Parent = workspace.Gizmos;
            }

            //  Subscribe to events:

            SubscribeEvents();
        }

        protected override void OnDestroy()
        {
            UnsubscribeEvents();

            //  Destroy the gizmo:

            Gizmo.Parent = null;
            // The parent is cleared before the reference is dropped, so the gizmo leaves the
            // workspace gizmo tree.
            Gizmo = null;

            //  Invoke base method:

            base.OnDestroy();
        }

        private void SubscribeEvents()
        {
        }

        private void UnsubscribeEvents()
        {
        }

        private void HandlePropertyValueChanged(object sender, EventArgs e)
        {
            // Turns a position change into the constraint-level parameter event that other
            // listeners observe.
            RaiseParameterChangedEvent();
        }

        /// <summary>
        /// A constructor function for Ixbera's persistence system.
        /// </summary>
        [EntityConstruction]
        public static void Create(
            IEntityConstructionContext context,
            out IEntity entity)
        {
            // Any other requested type yields null so that a different construction function can
            // handle it; the class is sealed, so the match is exact.
            entity = (context.EntityType == typeof(ConstraintPoint)) ?
                new ConstraintPoint(context.EntityId) : null;
        }

        /// <summary>
        /// A deserialization function for Ixbera's persistence system.
        /// </summary>
        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base constraint fields are read first, then the position, in the same order
            // Serialize writes them.
            Constraint.Deserialize(context, entity);

            if (entity is ConstraintPoint constraint)
            {
                context.Deserialize(constraint.PositionProperty);
            }
        }

        /// <summary>
        /// An initialization function for Ixbera's persistence system.
        /// </summary>
        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is ConstraintPoint constraint)
            {
                // The TryFind results are not checked; the list passes on whatever workspace and
                // content were found, matching the order Create uses.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                context.Content.TryFind(out ProjectData content);

                constraint.Initialize(new EntityList()
                {
                    workspace,
                    content
                });
            }
        }

        /// <summary>
        /// A serialization function for Ixbera's persistence system.
        /// </summary>
        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            // Base fields are written before the position, mirroring Deserialize.
            Constraint.Serialize(context, entity);

            if (entity is ConstraintPoint constraint)
            {
                context.Serialize(constraint.PositionProperty);
            }
        }
    }
}
