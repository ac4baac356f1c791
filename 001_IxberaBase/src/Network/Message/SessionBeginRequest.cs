/*
 * Request to start a session on a license. Its body is just the license id, written and read
 * through UniqueId's Serialize and Deserialize pair.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class SessionBeginRequest
    {
        #region Properties - Data

        public UniqueId LicenseId { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> SessionBeginRequest\n" +
                   String.Format("    {0}: {1}\n", "LicenseId", this.LicenseId);
        }

        public static void Serialize(BinaryWriter writer, SessionBeginRequest instance)
        {
            UniqueId.Serialize(writer, instance.LicenseId);
        }
        /// <summary>
        /// Builds a fresh instance for each frame; the handler receives it through DataLink.Read.
        /// </summary>
        public static SessionBeginRequest Deserialize(BinaryReader reader)
        {
            SessionBeginRequest instance = new SessionBeginRequest();
            UniqueId licenseId;
            UniqueId.Deserialize(reader, out licenseId);
            instance.LicenseId = licenseId;
            return instance;
        }

        #endregion
    }
}
