/*
 * Reply to a listing request, carrying one page of license ids and an error code. The body is an
 * Int32 count, then that many serialized UniqueIds, then the error as a UInt64.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class LicenseListingResponse : IServerResponse
    {
        #region Properties - Data

        public List<UniqueId> LicenseIds { get; set; }

        #endregion

        #region Properties - Errors

        public ErrorCode Error { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> LicenseListingResponse\n" +
                   String.Format("    {0}: {1}\n",    "LicenseIds", this.LicenseIds) +
                   String.Format("    {0}:      {1}\n", "Error",      this.Error);
        }

        public static void Serialize(BinaryWriter writer, LicenseListingResponse instance)
        {
            // A null list is sent as a count of zero, so the receiver always gets a list, which is
            // empty in that case.
            if (instance.LicenseIds != null)
            {
                writer.Write(instance.LicenseIds.Count);
                foreach (UniqueId licenseId in instance.LicenseIds)
                {
                    UniqueId.Serialize(writer, licenseId);
                }
            }
            else
            {
                writer.Write(0);
            }

            writer.Write((UInt64)instance.Error);
        }
        public static LicenseListingResponse Deserialize(BinaryReader reader)
        {
            // A negative count makes the List constructor throw; inside DataLink.Read, that
            // exception closes the link.
            Int32 licenseIdCount = reader.ReadInt32();
            List<UniqueId> licenseIds = new List<UniqueId>(licenseIdCount);

            for (Int32 i = 0; i < licenseIdCount; ++i)
            {
                UniqueId licenseId;
                UniqueId.Deserialize(reader, out licenseId);
                licenseIds.Add(licenseId);
            }

            // The error comes after the ids, matching the write order.
            ErrorCode error = (ErrorCode)reader.ReadUInt64();

            return new LicenseListingResponse
            {
                LicenseIds = licenseIds,
                Error      = error
            };
        }

        #endregion
    }
}
