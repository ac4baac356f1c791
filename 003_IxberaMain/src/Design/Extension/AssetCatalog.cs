using System;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design.Extension
{
	/// <summary>
	/// Base of editable asset catalogs holding an owned asset list and an optional filter entity.
	/// </summary>
	public abstract class AssetCatalog : ItemBase
	{
		#region Properties

		public IAssetFilter Filter
		{
			// Get the filter property's value as an asset filter.
			get => this.FilterProperty.Value as IAssetFilter;

			// Set the filter property's value to the new asset filter.
			protected set => this.FilterProperty.Value = (IEntity)value;
		}

        #endregion

        #region Property accessors
        /// <summary>
        /// Returns only the Asset entries of the list, skipping entries of any other type.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Asset> Assets
		{
			get
			{
				return this.AssetList.Filter<Asset>();
			}
		}
        public IPropertyEntity FilterProperty
        {
            get;
        }
        public IEntityList AssetList
        {
            get;
        }

        #endregion

        #region Methods

		public abstract Boolean WriteAccess
		{
			get;
		}
		public abstract AssetCatalog Clone();
		public abstract Asset Create();
		/// <summary>
		/// The clone's name gets a " (Clone)" suffix, so "Riser" becomes "Riser (Clone)"; repeated
		/// duplication keeps appending it.
		/// </summary>
		public Asset Duplicate(Asset asset)
		{
			// Create a clone of the asset.
			Asset clone = asset.Clone();
			// Update its name.
			clone.Name = asset.Name + " (Clone)";
			// Add the clone to the asset list.
			this.AssetList.Add(clone);
			// Return the clone.
			return clone;
		}
		/// <summary>
		/// Assets not in this catalog throw; removed assets are destroyed as well, since the
		/// catalog owns them.
		/// </summary>
		public void Remove(Asset asset)
		{
			// Check that the asset is in the catalog.
			if (this.AssetList.Contains(asset))
			{
				// Remove the asset from the catalog.
				this.AssetList.Remove(asset);
				asset.Destroy();
			}
			else
			{
				// Abort.
				throw new Exception("Asset not contained in catalog.");
			}
		}

		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// Call the base class's method.
			base.OnInitialize(dependencies);

			// Subscribe to events.
			this.SubscribeEvents();
		}
		protected override void OnDestroy()
		{
			// Unsubscribe from events.
			this.UnsubscribeEvents();

			// Call the base class's method.
			base.OnDestroy();
		}

		private void SubscribeEvents()
		{
		}
		private void UnsubscribeEvents()
		{
		}

		[EntityDeserialization]
		public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// Files from builds before 2273 hold no ItemBase fields for catalogs, so only the
			// asset list is read from them.
			if (context.Manifest.Version.Build >= 2273)
			{
				ItemBase.Deserialize(context, entity);
				if (entity is AssetCatalog assetcatalog)
				{
					context.Deserialize(assetcatalog.AssetList);
				}
			}
			else
			{
				if (entity is AssetCatalog assetcatalog)
				{
					context.Deserialize(assetcatalog.AssetList);
				}
			}
		}
		[EntitySerialization]
		public static new void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			// The filter property is not written; only the base fields and the asset list are
			// saved.
			ItemBase.Serialize(context, entity);
			if (entity is AssetCatalog assetcatalog)
			{
				context.Serialize(assetcatalog.AssetList);
			}
		}

		private AssetCatalog()
			: this(UniqueId.CreateFromPRNG())
		{
		}
		protected AssetCatalog(UniqueId id)
			: base(id)
		{
			// Create properties.
            this.FilterProperty = new PropertyEntity()
            {
                Caption = "Filter".Caption(),
                Type = typeof(IAssetFilter)
            };
            this.AddFeature(this.FilterProperty);
			this.AssetList = new EntityList();
		}
		#endregion
    }
}
