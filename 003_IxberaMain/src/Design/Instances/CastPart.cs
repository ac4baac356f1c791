/*
 * Defines a layout instance type that reports casting, not molding, and carries a percentage
 * partial yield. Code creates parts through the static Create, which checks its arguments,
 * initializes the part with the workspace and origin, and attaches it to the project. Clone
 * follows that path and then copies settings. Persistence instead builds an empty part through the
 * construction hook, reads it through the deserialization hook and initializes it through the
 * initialization hook.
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
    public sealed class CastPart : Instance
    {
        /// <summary>
        /// Registered as a feature in the constructor, so persistence and any bound editor work on
        /// this same property object.
        /// </summary>
        public IPropertyReal PartialYieldProperty { get; }

        public double PartialYield
        {
            get => this.PartialYieldProperty.Value;
            set => this.PartialYieldProperty.Value = value;
        }

        /// <summary>
        /// Destroys any instance already on the target origin first, so that origin ends up holding
        /// only the clone, which is built from the same model data and then given this part's name
        /// and yield.
        /// </summary>
        public override Instance Clone(ProjectWorkspace workspace, ProjectData project, Origin origin)
        {
            origin?.Instance?.Destroy();

            var clone = Create(workspace, project, origin, this.Data);
            CopyProperties(this, clone);
            return clone;
        }

        /// <summary>
        /// Copies the base properties first; the name and yield set afterwards overwrite the values
        /// the target got from its model.
        /// </summary>
        public static void CopyProperties(CastPart source, CastPart target)
        {
            Instance.CopyProperties(source, target);

            target.Name = source.Name;
            target.PartialYield = source.PartialYield;
        }

        /// <summary>
        /// Returns a part only for the exact CastPart type and null otherwise; the null model makes
        /// the name start as the default caption.
        /// </summary>
        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            entity = context.EntityType == typeof(CastPart)
                ? new CastPart(context.EntityId, null)
                : null;
        }

        [EntityDeserialization]
        public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base data is read before the yield, the same order Serialize writes them; changing
            // one order without the other would misread stored projects.
            Instance.Deserialize(context, entity);

            if (entity is CastPart instance)
            {
                context.Deserialize(instance.PartialYieldProperty);
            }
        }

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
            if (entity is CastPart instance)
            {
                // Unlike the static Create, the dependency list here holds only the workspace
                // found in the environment, with no origin.
                context.Environment.TryFind(out ProjectWorkspace workspace);
                var dependencies = new EntityList
                {
                    workspace
                };
                instance.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            Instance.Serialize(context, entity);

            if (entity is CastPart instance)
            {
                context.Serialize(instance.PartialYieldProperty);
            }
        }

        public override bool IsCasting => true;

        public override bool IsMolding => false;

        /// <summary>
        /// Each argument must be non-null, or an ArgumentNullException is thrown before anything is
        /// built; the part is initialized before it is attached.
        /// </summary>
        public static CastPart Create(ProjectWorkspace workspace, ProjectData project, Origin origin, IModelData model)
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

            var instance = new CastPart(model);
            instance.Initialize(dependencies);
            project.Attach(instance);
            return instance;
        }

        private CastPart(IModelData model)
            : this(UniqueId.CreateFromPRNG(), model)
        { }

        public CastPart(UniqueId id, IModelData model)
            : base(id, model)
        {
            this.Name = model?.Name ?? Format.Caption("CastPart");

            this.Glyph = GlyphType.InstanceCastPart;

            {
                // Yield is stepped by 1 and coerced into 0 to 100, starting at 100; for example,
                // 120 coerces to 100 and -5 to 0.
                var property = new PropertyReal
                {
                    Caption = Format.Caption("PartialYield"),
                    Unit = "%",
                    Decrement = x => x - 1.0,
                    Increment = x => x + 1.0,
                    Coercion = x => Function.Clamp(x, 0, 100),
                    Value = 100.0
                };
                this.PartialYieldProperty = property;
                this.AddFeature(property);
            }


        }
    }
}
