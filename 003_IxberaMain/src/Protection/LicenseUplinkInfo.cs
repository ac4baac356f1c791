/*
 * Describes a network license uplink as a persistable entity, with a login email, a password and a
 * remote host. It is built like LicenseDongleInfo: the constructor makes and registers the
 * properties, plain accessors work over them, and static hooks serve the persistence layer.
 * Serialize writes four properties in a fixed order. Deserialize reads them back in that order and
 * also accepts an older layout that held an extra natural number. Available is neither written nor
 * read.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using static Ixbera.Base.Text.Format;

namespace Ixbera.Main.Protection
{
	#region Class

	public sealed class LicenseUplinkInfo : Entity, ILicenseUplinkInfo
	{
        #region Properties

        public string UserEmail
        {
            get { return UserEmailProperty.Value; }
            set { UserEmailProperty.Value = value; }
        }

        public string UserPassword
        {
        get { return UserPasswordProperty.Value; }
        set { UserPasswordProperty.Value = value; }
        }

        public string RemoteHost
        {
            get { return RemoteHostProperty.Value; }
            set { RemoteHostProperty.Value = value; }
        }

        public bool Selected
		{
			// Selected and Available map to the Boolean view of their logical properties.
			get { return SelectedProperty.Boolean; }
			set { SelectedProperty.Boolean = value; }
		}

		public bool Available
		{
			get { return AvailableProperty.Boolean; }
			set { AvailableProperty.Boolean = value; }
		}

		public IPropertyString UserEmailProperty
		{
			get; private set;
		}

        public IPropertyString UserPasswordProperty
        {
        get; private set;
        }

        public IPropertyString RemoteHostProperty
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
			// Builds only for an exact LicenseUplinkInfo request and keeps the stored id; any
			// other type yields null.
			entity = context.EntityType == typeof(LicenseUplinkInfo) ? new LicenseUplinkInfo(context.EntityId) : null;
		}

		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			if (entity is LicenseUplinkInfo uplinkInfo)
			{
				context.Deserialize(uplinkInfo.UserEmailProperty);
				context.Deserialize(uplinkInfo.UserPasswordProperty);
				context.Deserialize(uplinkInfo.RemoteHostProperty);
				// Archives whose manifest build is below the threshold hold a natural number
				// between RemoteHost and Selected. It is read into a throwaway PropertyNatural and
				// dropped, so Selected receives its own value. For example, an older archive is
				// read as email, password, host, the number, then Selected, while a newer one
				// skips the number step.
				if (context.Manifest.Version.Build < 2671) context.Deserialize((IPropertyNatural)new PropertyNatural());
				context.Deserialize(uplinkInfo.SelectedProperty);
			}
		}

		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity)
		{
		}

		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			if (entity is LicenseUplinkInfo uplinkInfo)
			{
				context.Serialize(uplinkInfo.UserEmailProperty);
                context.Serialize(uplinkInfo.UserPasswordProperty);
                context.Serialize(uplinkInfo.RemoteHostProperty);
                // The discarded natural number is no longer written, which is why reading needs
                // the build check.
                context.Serialize(uplinkInfo.SelectedProperty);
			}
		}

		#endregion
		#region Construction

		/// <summary>
		/// A fresh uplink record gets a new random id.
		/// </summary>
		public LicenseUplinkInfo()
			: this(UniqueId.CreateFromPRNG())
		{
		}

		public LicenseUplinkInfo(UniqueId id)
			: base(id)
		{
			// Each property is captioned, stored in its accessor and registered with AddFeature.
			var userEmailProperty = new PropertyString() { Caption = Caption("UserEmail") };
			var userEmailProperty_ = (IFeature)userEmailProperty;
			UserEmailProperty = userEmailProperty;
			AddFeature(userEmailProperty_);

            var userPasswordProperty = new PropertyString() { Caption = Caption("UserPassword") };
            var userPasswordProperty_ = (IFeature)userPasswordProperty;
            UserPasswordProperty = userPasswordProperty;
            AddFeature(userPasswordProperty_);

            var remoteHostProperty = new PropertyString() { Caption = Caption("RemoteHost") };
            var remoteHostProperty_ = (IFeature)remoteHostProperty;
            RemoteHostProperty = remoteHostProperty;
            AddFeature(remoteHostProperty_);

            var selectedProperty = new PropertyLogical() { Caption = Caption("Selected") };
			var selectedProperty_ = (IFeature)selectedProperty;
			SelectedProperty = selectedProperty;
			AddFeature(selectedProperty_);

			// Available cannot be edited and chooses its glyph from its value.
			var availableProperty = new PropertyLogical() { Caption = Caption("Available"), GlyphTrue = GlyphType.ProtectionUplinkAvailable, GlyphFalse = GlyphType.ProtectionUplinkUnavailable, Editable = false };
			var availableProperty_ = (IFeature)availableProperty;
			AvailableProperty = availableProperty;
			AddFeature(availableProperty_);
		}

		#endregion
	}

	#endregion
}
