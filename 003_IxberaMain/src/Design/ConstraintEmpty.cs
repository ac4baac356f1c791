/*
 * Implements the constraint that admits no point, which intersections return when their inputs do
 * not meet. Its projections always fail, and its gizmo only registers it in the workspace without
 * drawing anything. The entity framework builds it through Create, Deserialize and Initialize,
 * which gathers the workspace and project for OnInitialize, and code builds it through
 * Create(Project), which also names it and links it under the layout root.
 */
using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Physics;

namespace Ixbera.Main.Design
{
    public sealed class ConstraintEmpty : Constraint
    {
        /// <summary>
        /// Builds a registered empty constraint in the project; with no position to shift, the
        /// offset has no effect.
        /// </summary>
        public override Constraint Clone(Project project, Real3 offset)
        {
            var result = ConstraintEmpty.Create(project);
            CopyProperties(this, result);
            return result;
        }

        /// <summary>
        /// Always fails, handing back the input vertex unchanged so the out value is still defined.
        /// </summary>
        public override bool TryFindProjection(Real3 vertex, out Real3 projection)
        {
            projection = vertex;
            return false;
        }

        /// <summary>
        /// Always fails, with the ray origin as the out value.
        /// </summary>
        public override bool TryFindProjection(WorldRay ray, out Real3 projection)
        {
            projection = ray.Origin;
            return false;
        }

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);

            // Initialization requires a ProjectWorkspace among the dependencies and throws
            // ArgumentException without one, because the gizmo is attached under the workspace's
            // gizmos.
            var workspace = dependencies.Filter<ProjectWorkspace>().FirstOrDefault()
                ?? throw new ArgumentException($"{GetType()}.{nameof(OnInitialize)}: "
                    + $"Missing dependency ({typeof(ProjectWorkspace)}).");

            // The gizmo is created only if none exists yet, so running initialization again does
            // not attach a second one.
            if (Gizmo == null)
            {
                Gizmo = new ConstraintEmptyGizmo(this);
                Gizmo.Parent = workspace.Gizmos;
            }
            SubscribeEvents();
        }

        /// <summary>
        /// Detaches the gizmo from the workspace and clears the reference before base teardown.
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

        [EntityConstruction]
        public static new void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Returns null for any type other than ConstraintEmpty, so this factory only builds
            // its own type.
            entity = context.EntityType == typeof(ConstraintEmpty) ? new ConstraintEmpty(context.EntityId) : null;
        }

        [EntityDeserialization]
        public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            Constraint.Deserialize(context, entity);
        }

        [EntityInitialization]
        public static new void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            ConstraintEmpty constraint;
            if ((constraint = entity as ConstraintEmpty) != null)
            {
                // Both lookups are put in the list whatever their result; the workspace
                // requirement is enforced in OnInitialize.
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
        }

        public static void CopyProperties(ConstraintEmpty source, ConstraintEmpty target)
        {
        }

        /// <summary>
        /// Pre-increments the project's constraint counter, so a count of 4 yields the name
        /// "Constraint 5 - Empty" and leaves the count at 5. It initializes before linking under
        /// the layout root.
        /// </summary>
        public static ConstraintEmpty Create(Project project)
        {
            var constraint = new ConstraintEmpty();
            constraint.Name = $"Constraint {++project.Data.ConstraintCount} - Empty";
            constraint.Initialize(new EntityList
            {
                project.Workspace,
                project.Data,
            });
            constraint.LinkParent(project.Data.LayoutRoot);
            return constraint;
        }

        public ConstraintEmpty() : this(UniqueId.CreateFromPRNG())
        {
        }

        public ConstraintEmpty(UniqueId id) : base(id)
        {
        }
    }
}
