/*
 * Carries the details of one license as shown in a panel: license and tenant identity, product
 * edition and usage, issue and expiry times, and the current session's time and user. All ten
 * values live in bindable properties that the constructor creates and registers as features, and
 * the plain accessors read and write through them. Unlike the other license entities here, it has
 * no persistence hooks and no constructor taking an id, so each instance gets a new random id.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using static Ixbera.Base.Text.Format;

namespace Ixbera.Main.Protection
{
	#region Class

	public sealed class PanelLicenseInfo : Entity
	{
		#region Properties

		public UniqueId LicenseId
		{
			get { return LicenseIdProperty.Value; }
			set { LicenseIdProperty.Value = value; }
		}

		public UniqueId TenantId
		{
			get { return TenantIdProperty.Value; }
			set { TenantIdProperty.Value = value; }
		}

		public string TenantName
		{
			get { return TenantNameProperty.Value; }
			set { TenantNameProperty.Value = value; }
		}

		public ProductEdition ProductEdition
		{
			// The enumeration property stores a ulong and the getter casts it back to
			// ProductEdition, so a member with numeric value 2 is stored as 2 and read back as
			// that member.
			get { return (ProductEdition)ProductEditionProperty.Value; }
			set { ProductEditionProperty.Value = (ulong)value; }
		}

		public ProductUsage ProductUsage
		{
			get { return (ProductUsage)ProductUsageProperty.Value; }
			// ProductUsage makes the same ulong round trip as ProductEdition.
			set { ProductUsageProperty.Value = (ulong)value; }
		}

		public Timestamp IssueTime
		{
			// IssueTime, ExpiryTime and SessionTime all pass Timestamp values straight through
			// their timestamp properties.
			get { return IssueTimeProperty.Value; }
			set { IssueTimeProperty.Value = value; }
		}

		public Timestamp ExpiryTime
		{
			get { return ExpiryTimeProperty.Value; }
			set { ExpiryTimeProperty.Value = value; }
		}

		public Timestamp SessionTime
		{
			get { return SessionTimeProperty.Value; }
			set { SessionTimeProperty.Value = value; }
		}

		public UniqueId SessionUserId
		{
			get { return SessionUserIdProperty.Value; }
			set { SessionUserIdProperty.Value = value; }
		}

		public string SessionUserLogin
		{
			get { return SessionUserLoginProperty.Value; }
			set { SessionUserLoginProperty.Value = value; }
		}

		public IPropertyUniqueId LicenseIdProperty
		{
			get; private set;
		}

		public IPropertyUniqueId TenantIdProperty
		{
			get; private set;
		}

		public IPropertyString TenantNameProperty
		{
			get; private set;
		}

		public IPropertyEnumeration ProductEditionProperty
		{
			get; private set;
		}

		public IPropertyEnumeration ProductUsageProperty
		{
			get; private set;
		}

		public IPropertyTimestamp IssueTimeProperty
		{
			get; private set;
		}

		public IPropertyTimestamp ExpiryTimeProperty
		{
			get; private set;
		}

		public IPropertyTimestamp SessionTimeProperty
		{
			get; private set;
		}

		public IPropertyUniqueId SessionUserIdProperty
		{
			get; private set;
		}

		public IPropertyString SessionUserLoginProperty
		{
			get; private set;
		}

		#endregion
		#region Construction

		/// <summary>
		/// Every instance starts with a fresh id from the PRNG; there is no way to give it a known
		/// id.
		/// </summary>
		public PanelLicenseInfo()
			: base(UniqueId.CreateFromPRNG())
		{
			// Each property is captioned, kept in its typed accessor and added as a feature,
			// following the same pattern for all ten.
			var licenseIdProperty = new PropertyUniqueId() { Caption = Caption("LicenseId") };
			var licenseIdProperty_ = (IFeature)licenseIdProperty;
			LicenseIdProperty = licenseIdProperty;
			AddFeature(licenseIdProperty_);

			var tenantIdProperty = new PropertyUniqueId() { Caption = Caption("TenantId") };
			var tenantIdProperty_ = (IFeature)tenantIdProperty;
			TenantIdProperty = tenantIdProperty;
			AddFeature(tenantIdProperty_);

			var tenantNameProperty = new PropertyString() { Caption = Caption("TenantName") };
			var tenantNameProperty_ = (IFeature)tenantNameProperty;
			TenantNameProperty = tenantNameProperty;
			AddFeature(tenantNameProperty_);

			// Type is set to the enum whose values the property holds: ProductEdition here and
			// ProductUsage below.
			var productEditionProperty = new PropertyEnumeration() { Caption = Caption("ProductEdition"), Type = typeof(ProductEdition) };
			var productEditionProperty_ = (IFeature)productEditionProperty;
			ProductEditionProperty = productEditionProperty;
			AddFeature(productEditionProperty_);

			var productUsageProperty = new PropertyEnumeration() { Caption = Caption("ProductUsage"), Type = typeof(ProductUsage) };
			var productUsageProperty_ = (IFeature)productUsageProperty;
			ProductUsageProperty = productUsageProperty;
			AddFeature(productUsageProperty_);

			var issueTimeProperty = new PropertyTimestamp() { Caption = Caption("IssueTime") };
			var issueTimeProperty_ = (IFeature)issueTimeProperty;
			IssueTimeProperty = issueTimeProperty;
			AddFeature(issueTimeProperty_);

			var expiryTimeProperty = new PropertyTimestamp() { Caption = Caption("ExpiryTime") };
			var expiryTimeProperty_ = (IFeature)expiryTimeProperty;
			ExpiryTimeProperty = expiryTimeProperty;
			AddFeature(expiryTimeProperty_);

			var sessionTimeProperty = new PropertyTimestamp() { Caption = Caption("SessionTime") };
			var sessionTimeProperty_ = (IFeature)sessionTimeProperty;
			SessionTimeProperty = sessionTimeProperty;
			AddFeature(sessionTimeProperty_);

			var sessionUserIdProperty = new PropertyUniqueId() { Caption = Caption("SessionUserId") };
			var sessionUserIdProperty_ = (IFeature)sessionUserIdProperty;
			SessionUserIdProperty = sessionUserIdProperty;
			AddFeature(sessionUserIdProperty_);

			// SessionUserLogin is a plain string kept alongside the SessionUserId unique id.
			var sessionUserLoginProperty = new PropertyString() { Caption = Caption("SessionUserLogin") };
			var sessionUserLoginProperty_ = (IFeature)sessionUserLoginProperty;
			SessionUserLoginProperty = sessionUserLoginProperty;
			AddFeature(sessionUserLoginProperty_);
		}

		#endregion
	}

	#endregion
}
