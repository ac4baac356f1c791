/*
 * Defines a layout instance type that reports molding, not casting, and stores nothing beyond the
 * base Instance data. The static Create checks its arguments, initializes a new sleeve with the
 * workspace and origin, and attaches it to the project. Clone builds through Create and then
 * copies properties. Persistence uses the construction hook, the base serialization and
 * deserialization, and an initialization hook that supplies the workspace.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Cascade;

namespace Ixbera.Main.Design.Instances
{
    public sealed class FeederSleeve : Instance
    {
        /// <summary>
        /// Any instance already on the target origin is destroyed, so the clone replaces it; the
        /// clone shares this sleeve's model and receives its name.
        /// </summary>
        public override Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin)
        {
            origin?.Instance?.Destroy();

            var clone = Create(workspace, project, origin, this.Data);
            CopyProperties(this, clone);
            return clone;
        }

        public static void CopyProperties(FeederSleeve source, FeederSleeve target)
        {
            // The name is set after the base copy, so it overrides the model-derived name of the
            // target.
            Instance.CopyProperties(source, target);

            target.Name = source.Name;
        }

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // Produces a sleeve only for the exact FeederSleeve type and null for any other; with
            // no model, the name starts as the default caption.
            entity = context.EntityType == typeof(FeederSleeve)
                ? new FeederSleeve(context.EntityId, null)
                : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity) => Instance.Deserialize(context, entity); 

        protected override void OnInitialize(IReadOnlyEntityList dependencies)
        {
            base.OnInitialize(dependencies);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is FeederSleeve instance)
            {
                // The dependency list holds only the workspace found in the environment; no origin
                // is passed on this path.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                var dependencies = new EntityList
                {
                    workspace
                };
                instance.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity) => Instance.Serialize(context, entity);

        public override bool IsCasting => false;

        public override bool IsMolding => true;

        /// <summary>
        /// Rejects any null argument with ArgumentNullException; the sleeve is initialized with
        /// workspace and origin before the project attaches it.
        /// </summary>
        public static FeederSleeve Create(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model)
        {
            if (workspace is null) { throw new ArgumentNullException(nameof(workspace)); }
            if (project is null) { throw new ArgumentNullException(nameof(project)); }
            if (origin is null) { throw new ArgumentNullException(nameof(origin)); }
            if (model is null) { throw new ArgumentNullException(nameof(model)); }

            var dependencies = new EntityList
            {
                workspace,
                origin
            };

            var instance = new FeederSleeve(model);
            instance.Initialize(dependencies);
            project.Attach(instance);
            return instance;
        }

        private FeederSleeve(IModelData model)
            : this(UniqueId.CreateFromPRNG(), model)
        { }

        /// <summary>
        /// Takes the name from the model when one is given and falls back to the caption otherwise.
        /// </summary>
        public FeederSleeve(UniqueId id, IModelData model)
            : base(id, model)
        {
            this.Name = model?.Name ?? Format.Caption("FeederSleeve");

            this.Glyph = GlyphType.InstanceFeederSleeve;
        }
    }
}
