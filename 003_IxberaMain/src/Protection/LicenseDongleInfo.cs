/*
 * Describes one license dongle as a persistable entity whose fields live in bindable property
 * objects. The constructor builds five properties and registers each as a feature, the plain
 * accessors read and write through them, and the static Create, Deserialize and Serialize hooks
 * let the persistence layer rebuild it. Serialize and Deserialize walk the same four properties in
 * the same order, so the stored values line up on reading. Available is left out of both and is
 * not carried through an archive.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using static Ixbera.Base.Text.Format;

namespace Ixbera.Main.Protection
{
	#region Class

	public sealed class LicenseDongleInfo : Entity, ILicenseDongleInfo
	{
		#region Properties

		public UniqueId DeviceId
		{
			get { return DeviceIdProperty.Value; }
			set { DeviceIdProperty.Value = value; }
		}

		public UniqueId DevicePasscode
		{
			get { return DevicePasscodeProperty.Value; }
			set { DevicePasscodeProperty.Value = value; }
		}

		public string RenewalRequest
		{
			get { return RenewalRequestProperty.Value; }
			set { RenewalRequestProperty.Value = value; }
		}

		public bool Selected
		{
			// Selected and Available go through the logical property's Boolean view rather than
			// through Value.
			get { return SelectedProperty.Boolean; }
			set { SelectedProperty.Boolean = value; }
		}

		public bool Available
		{
			get { return AvailableProperty.Boolean; }
			set { AvailableProperty.Boolean = value; }
		}

		public IPropertyUniqueId DeviceIdProperty
		{
			get; private set;
		}

		public IPropertyUniqueId DevicePasscodeProperty
		{
			get; private set;
		}

		public IPropertyString RenewalRequestProperty
		{
			get; private set;
		}

		public IPropertyLogical SelectedProperty
		{
			get; private set;
		}

		public IPropertyLogical AvailableProperty
		{
			get; private set;
		}

		#endregion
		#region Serialization

		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity)
		{
			// Only an exact LicenseDongleInfo request is built, and it reuses the stored entity id
			// instead of a new random one; any other type yields null.
			entity = context.EntityType == typeof(LicenseDongleInfo) ? new LicenseDongleInfo(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			LicenseDongleInfo dongleInfo;
			// An entity of another type is ignored without reading anything.
			if ((dongleInfo = entity as LicenseDongleInfo) != null)
			{
				// Values are read back in the order Serialize wrote them; inserting or reordering
				// a property here without doing the same in Serialize shifts every following
				// value.
				context.Deserialize(dongleInfo.DeviceIdProperty);
				context.Deserialize(dongleInfo.DevicePasscodeProperty);
				context.Deserialize(dongleInfo.RenewalRequestProperty);
				context.Deserialize(dongleInfo.SelectedProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			LicenseDongleInfo dongleInfo;
			if ((dongleInfo = entity as LicenseDongleInfo) != null)
			{
				context.Serialize(dongleInfo.DeviceIdProperty);
				context.Serialize(dongleInfo.DevicePasscodeProperty);
				context.Serialize(dongleInfo.RenewalRequestProperty);
				context.Serialize(dongleInfo.SelectedProperty);
			}
		}

		#endregion
		#region Construction

		/// <summary>
		/// A new dongle record gets a fresh id from the PRNG.
		/// </summary>
		public LicenseDongleInfo()
			: this(UniqueId.CreateFromPRNG())
		{
		}

		public LicenseDongleInfo(UniqueId id)
			: base(id)
		{
			// Each property is captioned, kept in its typed accessor and then added as a feature;
			// the accessor alone would not make it part of the entity's feature set.
			var deviceIdProperty = new PropertyUniqueId() { Caption = Caption("DeviceId") };
			var deviceIdProperty_ = (IFeature)deviceIdProperty;
			DeviceIdProperty = deviceIdProperty;
			AddFeature(deviceIdProperty_);

			var devicePasscodeProperty = new PropertyUniqueId() { Caption = Caption("DevicePasscode") };
			var devicePasscodeProperty_ = (IFeature)devicePasscodeProperty;
			DevicePasscodeProperty = devicePasscodeProperty;
			AddFeature(devicePasscodeProperty_);

			var renewalRequestProperty = new PropertyString() { Caption = Caption("RenewalRequest") };
			var renewalRequestProperty_ = (IFeature)renewalRequestProperty;
			RenewalRequestProperty = renewalRequestProperty;
			AddFeature(renewalRequestProperty_);

			var selectedProperty = new PropertyLogical() { Caption = Caption("Selected") };
			var selectedProperty_ = (IFeature)selectedProperty;
			SelectedProperty = selectedProperty;
			AddFeature(selectedProperty_);

			// Available cannot be edited and shows a different glyph for true and for false.
			var availableProperty = new PropertyLogical() { Caption = Caption("Available"), GlyphTrue = GlyphType.ProtectionDongleAvailable, GlyphFalse = GlyphType.ProtectionDongleUnavailable, Editable = false };
			var availableProperty_ = (IFeature)availableProperty;
			AvailableProperty = availableProperty;
			AddFeature(availableProperty_);
		}

		#endregion
	}

	#endregion
}
