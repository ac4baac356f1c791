/*
 * Holds the list of license provider entities as one persistable entity, which is the object
 * LicenseProviderFile writes and reads. Only ProviderList is serialized, and Providers gives a
 * typed view over it.
 */
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;

namespace Ixbera.Main.Protection
{
	#region Class

	public class LicenseProviderRegistry : Entity
	{
		#region Properties

		public IEnumerable<ILicenseProviderInfo> Providers
		{
			// The list is passed through Filter with ILicenseProviderInfo on every read of this
			// property.
			get { return ProviderList.Filter<ILicenseProviderInfo>(); }
		}

		public IEntityList ProviderList
		{
			get; private set;
		}

		#endregion
		#region Serialization

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			entity = context.EntityType == typeof(LicenseProviderRegistry) ? new LicenseProviderRegistry(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			if (entity is LicenseProviderRegistry registry)
			{
				context.Deserialize(registry.ProviderList);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			if (entity is LicenseProviderRegistry registry)
			{
				context.Serialize(registry.ProviderList);
			}
		}

		#endregion
		#region Construction

		public LicenseProviderRegistry()
			: this(UniqueId.CreateFromPRNG())
		{
		}

		public LicenseProviderRegistry(UniqueId id)
			: base(id)
		{
			// Created empty in the constructor, so ProviderList is never null, even before
			// deserialization fills it.
			ProviderList = new EntityList();
		}

		#endregion
	}

	#endregion
}
