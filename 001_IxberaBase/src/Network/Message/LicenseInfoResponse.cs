/*
 * Server reply describing one license, the session that holds it, and an error code. Serialize
 * writes, in order: the license id, the tenant id, the designation as a length-prefixed string,
 * the edition and usage as UInt64, the issue, expiry and session timestamps, the session user id,
 * and finally the error. Deserialize reads the same sequence into a new instance. The two methods
 * must stay in step field for field, because the byte stream carries no names or tags, and one
 * mismatch shifts every later field. A null designation is sent as empty.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class LicenseInfoResponse : IServerResponse
    {
        #region Properties - License Data

        public UniqueId       LicenseId        { get; set; }
        public UniqueId       TenantId         { get; set; }
        public String         Designation      { get; set; }
        public ProductEdition ProductEdition   { get; set; }
        public ProductUsage   ProductUsage     { get; set; }
        public Timestamp      IssueTime        { get; set; }
        public Timestamp      ExpiryTime       { get; set; }

        #endregion

        #region Properties - Session Data

        public Timestamp      SessionTime     { get; set; }
        public UniqueId       SessionUserId   { get; set; }

        #endregion

        #region Properties - Server Data

        public ErrorCode  Error { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> LicenseInfoResponse\n" +
                   String.Format("    {0}:      {1}\n", "LicenseId",      this.LicenseId)       +
                   String.Format("    {0}:       {1}\n", "TenantId",       this.TenantId)        +
                   "    Designation:    " + this.Designation + "\n" +
                   String.Format("    {0}: {1}\n",     "ProductEdition", this.ProductEdition)  +
                   String.Format("    {0}:   {1}\n",   "ProductUsage",   this.ProductUsage)    +
                   String.Format("    {0}:      {1}\n", "IssueTime",      this.IssueTime)       +
                   String.Format("    {0}:     {1}\n", "ExpiryTime",     this.ExpiryTime)      +
                   String.Format("    {0}:    {1}\n", "SessionTime",    this.SessionTime)     +
                   String.Format("    {0}:  {1}\n", "SessionUserId",  this.SessionUserId)   +
                   String.Format("    {0}:          {1}\n", "Error",          this.Error);
        }

        /// <summary>
        /// License fields come first, then the session fields, with the error last in the body.
        /// </summary>
        public static void Serialize(BinaryWriter writer, LicenseInfoResponse instance)
        {
            UniqueId.Serialize(writer, instance.LicenseId);
            UniqueId.Serialize(writer, instance.TenantId);
            writer.Write(instance.Designation ?? String.Empty);
            writer.Write((UInt64)instance.ProductEdition);
            writer.Write((UInt64)instance.ProductUsage);
            Timestamp.Serialize(writer, instance.IssueTime);
            Timestamp.Serialize(writer, instance.ExpiryTime);
            // The session time and session user id follow the license timestamps, in that order.
            Timestamp.Serialize(writer, instance.SessionTime);
            UniqueId.Serialize(writer, instance.SessionUserId);
            writer.Write((UInt64)instance.Error);
        }
        /// <summary>
        /// Each UniqueId and Timestamp is read into a local through an out parameter, because a
        /// property cannot be passed by reference.
        /// </summary>
        public static LicenseInfoResponse Deserialize(BinaryReader reader)
        {
            LicenseInfoResponse instance = new LicenseInfoResponse();
            UniqueId licenseId;
            UniqueId.Deserialize(reader, out licenseId);
            instance.LicenseId      = licenseId;
            UniqueId tenantId;
            UniqueId.Deserialize(reader, out tenantId);
            instance.TenantId       = tenantId;
            instance.Designation    = reader.ReadString();
            instance.ProductEdition = (ProductEdition)reader.ReadUInt64();
            instance.ProductUsage   = (ProductUsage)reader.ReadUInt64();
            Timestamp issueTime;
            Timestamp.Deserialize(reader, out issueTime);
            instance.IssueTime      = issueTime;
            Timestamp expiryTime;
            Timestamp.Deserialize(reader, out expiryTime);
            instance.ExpiryTime     = expiryTime;
            Timestamp sessionTime;
            Timestamp.Deserialize(reader, out sessionTime);
            instance.SessionTime    = sessionTime;
            UniqueId sessionUserId;
            UniqueId.Deserialize(reader, out sessionUserId);
            instance.SessionUserId  = sessionUserId;
            instance.Error          = (ErrorCode)reader.ReadUInt64();
            return instance;
        }

        #endregion
    }
}
