/*
 * A writable catalog of user-defined components. Create builds, initializes and appends one new
 * component, and Clone builds a second catalog with the same settings and cloned assets. The
 * static hooks cover construction, initialization and persistence. Deserialize and Serialize run
 * the base catalog's step before the asset list, so the two must keep matching order.
 */
namespace Ixbera.Main.Design.Extension
{
    using Ixbera.Base;
    using Ixbera.Base.Async;
    using Ixbera.Base.Binding;
    using Ixbera.Base.Data.Persistence;
    using Ixbera.Main.Data;

    /// <summary>
    /// A catalog offering access to all available user-defined components.
    /// </summary>
    public class CatalogUserComponents : AssetCatalog
    {
        /// <inheritdoc />
        public override bool WriteAccess => true;

        /// <inheritdoc />
        public override Asset Create()
        {
            // The new component is initialized with an empty dependency list before it joins
            // AssetList, so the caller gets a ready entity.
            var item = new UserComponent();
            item.Initialize(new EntityList());
            AssetList.Add(item);
            return item;
        }

        /// <inheritdoc />
        public override AssetCatalog Clone()
        {
            var instance = new CatalogUserComponents();
            instance.Initialize(new EntityList());
            instance.CopyFrom(this);
            // A catalog named "Parts" yields a clone named "Parts (Clone)".
            instance.Name = this.Name + " (Clone)";

            foreach (var asset in this.Assets)
            {
                var item = asset.Clone();
                // Reassigning the name keeps each copied asset under its source's name, whatever
                // Clone itself set.
                item.Name = asset.Name;
                instance.AssetList.Add(item);
            }

            return instance;
        }

        #region EVENT HANDLING

        private void SubscribeEvents()
        {
        }
        private void UnsubscribeEvents()
        {
        }

        #endregion

        #region SERIALIZATION

        [EntityConstruction]
        public static void Create(IEntityConstructionContext context, out IEntity entity)
        {
            // The exact type comparison returns null for any other type, subclasses included.
            entity = context.EntityType == typeof(CatalogUserComponents) ? new CatalogUserComponents(context.EntityId) : null;
        }

        [EntityDeserialization]
        public new static void Deserialize(IEntityDeserializationContext context, IEntity entity)
        {
            // Base catalog data is read first, in the same order Serialize writes it.
            AssetCatalog.Deserialize(context, entity);
            if (entity is CatalogUserComponents catalog)
            {
                context.Deserialize(catalog.AssetList);
            }
        }

        [EntityInitialization]
        public static void Initialize(IEntityInitializationContext context, IEntity entity)
        {
            if (entity is CatalogUserComponents catalog)
            {
                var dependencies = new EntityList();
                // The catalog is initialized with no dependencies, just as Create and Clone do.
                catalog.Initialize(dependencies);
            }
        }

        [EntitySerialization]
        public new static void Serialize(IEntitySerializationContext context, IEntity entity)
        {
            AssetCatalog.Serialize(context, entity);
            if (entity is CatalogUserComponents catalog)
            {
                context.Serialize(catalog.AssetList);
            }
        }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="CatalogUserComponents"/> class.
        /// </summary>
        public CatalogUserComponents() : this(UniqueId.CreateFromPRNG()) { }

        /// <summary>
        /// Creates a new instance of the <see cref="CatalogUserComponents"/> class.
        /// </summary>
        /// <param name="id">Specifies the ID of the new instance.</param>
        protected CatalogUserComponents(UniqueId id) : base(id)
        {
            // Each instance gets its own user-component filter at construction.
            Filter = new FilterUserComponents();
        }
    }
}
