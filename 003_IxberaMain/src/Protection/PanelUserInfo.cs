/*
 * Collects license, tenant and session user details into an Entity whose features are bindable
 * typed properties. Each public accessor forwards to the Value of a property object made in the
 * constructor, where the object is captioned, stored in a get-only interface property and
 * registered through AddFeature. The two enumeration fields travel as ulong and are cast to
 * ProductEdition or ProductUsage when read.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

namespace Ixbera.Main.Protection
{
    /// <summary>
    /// Constructed with an id from UniqueId.CreateFromPRNG, so callers do not supply one.
    /// </summary>
    public sealed class PanelUserInfo : Entity
    {
        public UniqueId LicenseId
        {
            get
            {
                return LicenseIdProperty.Value;
            }
            set
            {
                LicenseIdProperty.Value = value;
            }
        }

        /// <summary>
        /// TenantId and LicenseId are separate UniqueId properties; setting one leaves the other
        /// unchanged.
        /// </summary>
        public UniqueId TenantId
        {
            get
            {
                return TenantIdProperty.Value;
            }
            set
            {
                TenantIdProperty.Value = value;
            }
        }

        /// <summary>
        /// The getter returns whatever TenantNameProperty.Value holds; this accessor adds no
        /// default or trimming.
        /// </summary>
        public string TenantName
        {
            get
            {
                return TenantNameProperty.Value;
            }
            set
            {
                TenantNameProperty.Value = value;
            }
        }

        /// <summary>
        /// Writes cast the enum to ulong and reads cast it back, so the stored number is the enum's
        /// underlying value, for example 1 for a member defined as 1.
        /// </summary>
        public ProductEdition ProductEdition
        {
            get
            {
                return (ProductEdition)ProductEditionProperty.Value;
            }
            set
            {
                ProductEditionProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// ProductUsage uses the same ulong storage; its property's Type is set to
        /// typeof(ProductUsage) in the constructor.
        /// </summary>
        public ProductUsage ProductUsage
        {
            get
            {
                return (ProductUsage)ProductUsageProperty.Value;
            }
            set
            {
                ProductUsageProperty.Value = (ulong)value;
            }
        }

        public Timestamp IssueTime
        {
            get
            {
                return IssueTimeProperty.Value;
            }
            set
            {
                IssueTimeProperty.Value = value;
            }
        }

        /// <summary>
        /// ExpiryTime is stored as given; nothing here compares it with IssueTime or SessionTime.
        /// </summary>
        public Timestamp ExpiryTime
        {
            get
            {
                return ExpiryTimeProperty.Value;
            }
            set
            {
                ExpiryTimeProperty.Value = value;
            }
        }

        public Timestamp SessionTime
        {
            get
            {
                return SessionTimeProperty.Value;
            }
            set
            {
                SessionTimeProperty.Value = value;
            }
        }

        public UniqueId SessionUserId
        {
            get
            {
                return SessionUserIdProperty.Value;
            }
            set
            {
                SessionUserIdProperty.Value = value;
            }
        }

        /// <summary>
        /// Forwards to SessionUserLoginProperty; the login string is separate from SessionUserId
        /// and neither is checked against the other.
        /// </summary>
        public string SessionUserLogin
        {
            get
            {
                return SessionUserLoginProperty.Value;
            }
            set
            {
                SessionUserLoginProperty.Value = value;
            }
        }

        /// <summary>
        /// Get-only and set once in the constructor; callers bind to these objects, while the plain
        /// accessors above only forward to their Value.
        /// </summary>
        public IPropertyUniqueId LicenseIdProperty { get; }

        public IPropertyUniqueId TenantIdProperty { get; }

        public IPropertyString TenantNameProperty { get; }

        public IPropertyEnumeration ProductEditionProperty { get; }

        public IPropertyEnumeration ProductUsageProperty { get; }

        public IPropertyTimestamp IssueTimeProperty { get; }

        public IPropertyTimestamp ExpiryTimeProperty { get; }

        public IPropertyTimestamp SessionTimeProperty { get; }

        public IPropertyUniqueId SessionUserIdProperty { get; }

        public IPropertyString SessionUserLoginProperty { get; }

        /// <summary>
        /// The constructor repeats one pattern per property: build and caption it, view it as
        /// IFeature, keep it in the matching interface property and register the feature on the
        /// entity.
        /// </summary>
        public PanelUserInfo() : base(UniqueId.CreateFromPRNG())
        {
            PropertyUniqueId licenseIdProperty = new PropertyUniqueId() { Caption = Format.Caption("LicenseId") };
            IFeature licenseIdFeature = licenseIdProperty;
            LicenseIdProperty = licenseIdProperty;
            AddFeature(licenseIdFeature);

            PropertyUniqueId tenantIdProperty = new PropertyUniqueId() { Caption = Format.Caption("TenantId") };
            IFeature tenantIdFeature = tenantIdProperty;
            TenantIdProperty = tenantIdProperty;
            AddFeature(tenantIdFeature);

            PropertyString tenantNameProperty = new PropertyString() { Caption = Format.Caption("TenantName") };
            IFeature tenantNameFeature = tenantNameProperty;
            TenantNameProperty = tenantNameProperty;
            AddFeature(tenantNameFeature);

            // Setting Type to typeof(ProductEdition) pairs the stored ulong with the enum that the
            // ProductEdition accessor casts to.
            PropertyEnumeration productEditionProperty = new PropertyEnumeration() { Caption = Format.Caption("ProductEdition"), Type = typeof(ProductEdition) };
            IFeature productEditionFeature = productEditionProperty;
            ProductEditionProperty = productEditionProperty;
            AddFeature(productEditionFeature);

            // Type here has to match the ProductUsage cast in the accessor above.
            PropertyEnumeration productUsageProperty = new PropertyEnumeration() { Caption = Format.Caption("ProductUsage"), Type = typeof(ProductUsage) };
            IFeature productUsageFeature = productUsageProperty;
            ProductUsageProperty = productUsageProperty;
            AddFeature(productUsageFeature);

            PropertyTimestamp issueTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("IssueTime") };
            IFeature issueTimeFeature = issueTimeProperty;
            IssueTimeProperty = issueTimeProperty;
            AddFeature(issueTimeFeature);

            PropertyTimestamp expiryTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("ExpiryTime") };
            IFeature expiryTimeFeature = expiryTimeProperty;
            ExpiryTimeProperty = expiryTimeProperty;
            AddFeature(expiryTimeFeature);

            // Format.Caption gets the literal "SessionTime", so the caption follows this string
            // rather than the member name.
            PropertyTimestamp sessionTimeProperty = new PropertyTimestamp() { Caption = Format.Caption("SessionTime") };
            IFeature sessionTimeFeature = sessionTimeProperty;
            SessionTimeProperty = sessionTimeProperty;
            AddFeature(sessionTimeFeature);

            PropertyUniqueId sessionUserIdProperty = new PropertyUniqueId() { Caption = Format.Caption("SessionUserId") };
            IFeature sessionUserIdFeature = sessionUserIdProperty;
            SessionUserIdProperty = sessionUserIdProperty;
            AddFeature(sessionUserIdFeature);

            PropertyString sessionUserLoginProperty = new PropertyString() { Caption = Format.Caption("SessionUserLogin") };
            IFeature sessionUserLoginFeature = sessionUserLoginProperty;
            SessionUserLoginProperty = sessionUserLoginProperty;
            // Registration order of the features follows the declaration order of the interface
            // properties above.
            AddFeature(sessionUserLoginFeature);
        }
    }
}
