/*
 * Request for the details of one license. Its body is exactly one serialized license id, which
 * Serialize and Deserialize pass straight to UniqueId's own pair.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class LicenseInfoRequest
    {
        #region Properties - Data

        public UniqueId  LicenseId { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> LicenseInfoRequest\n" +
                   String.Format("    {0}: {1}\n", "LicenseId",  this.LicenseId);
        }

        public static void Serialize(BinaryWriter writer, LicenseInfoRequest instance)
        {
            UniqueId.Serialize(writer, instance.LicenseId);
        }
        /// <summary>
        /// Builds a new instance for each incoming frame; MessageProtocol binds this method by
        /// name.
        /// </summary>
        public static LicenseInfoRequest Deserialize(BinaryReader reader)
        {
            LicenseInfoRequest instance = new LicenseInfoRequest();
            UniqueId licenseId;
            UniqueId.Deserialize(reader, out licenseId);
            instance.LicenseId = licenseId;
            return instance;
        }

        #endregion
    }
}
