/*
 * Paged request for the license ids of one tenant, holding the tenant id, the index of the first
 * item and the number of items wanted. Serialize writes the UniqueId and then two UInt64 values,
 * and Deserialize reads them back in the same order. Both paging values are unsigned, so a
 * negative start or count cannot be expressed.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class LicenseListingRequest
    {
        #region Properties - Data

        public UniqueId  TenantId   { get; set; }
        public UInt64    StartIndex { get; set; }
        public UInt64    ItemCount  { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> LicenseListingRequest\n" +
                   String.Format("    {0}:   {1}\n", "TenantId",   this.TenantId) +
                   String.Format("    {0}: {1}\n",   "StartIndex", this.StartIndex) +
                   String.Format("    {0}:  {1}\n",  "ItemCount",  this.ItemCount);
        }

        public static void Serialize(BinaryWriter writer, LicenseListingRequest instance)
        {
            UniqueId.Serialize(writer, instance.TenantId);
            writer.Write(instance.StartIndex);
            writer.Write(instance.ItemCount);
        }
        /// <summary>
        /// Reads the fields in the order Serialize wrote them.
        /// </summary>
        public static LicenseListingRequest Deserialize(BinaryReader reader)
        {
            LicenseListingRequest instance = new LicenseListingRequest();
            UniqueId tenantId;
            UniqueId.Deserialize(reader, out tenantId);
            instance.TenantId   = tenantId;
            instance.StartIndex = reader.ReadUInt64();
            instance.ItemCount  = reader.ReadUInt64();
            return instance;
        }

        #endregion
    }
}
