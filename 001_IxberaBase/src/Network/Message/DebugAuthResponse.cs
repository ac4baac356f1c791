/*
 * Server reply that bundles license details, three timestamps and the server version with an error
 * code. Serialize writes, in order: the license id, the tenant name as a length-prefixed string,
 * the current, issue and expiry times, then the edition, usage, server version and error as UInt64
 * values. Deserialize reads the same sequence, so a change to one method has to be mirrored in the
 * other. Enum fields are widened to UInt64 on the wire, so values without a named member still
 * round-trip unchanged. A null tenant name is sent as empty and arrives as an empty string.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class DebugAuthResponse : IServerResponse
    {
        #region Properties - License Data

        public UniqueId       LicenseId        { get; set; }
        public String         TenantName       { get; set; }
        public Timestamp      CurrentTime      { get; set; }
        public Timestamp      IssueTime        { get; set; }
        public Timestamp      ExpiryTime       { get; set; }
        public ProductEdition ProductEdition   { get; set; }
        public ProductUsage   ProductUsage     { get; set; }

        #endregion

        #region Properties - Server Data

        public UInt64         ServerVersion    { get; set; }
        public ErrorCode      Error            { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> DebugAuthResponse\n" +
                   String.Format("    {0}:      {1}\n", "LicenseId",      this.LicenseId)       +
                   "    TenantName:     " + this.TenantName + "\n" +
                   String.Format("    {0}:    {1}\n", "CurrentTime",    this.CurrentTime)     +
                   String.Format("    {0}:      {1}\n", "IssueTime",      this.IssueTime)       +
                   String.Format("    {0}:     {1}\n", "ExpiryTime",     this.ExpiryTime)      +
                   String.Format("    {0}: {1}\n",     "ProductEdition", this.ProductEdition)  +
                   String.Format("    {0}:   {1}\n",   "ProductUsage",   this.ProductUsage)    +
                   String.Format("    {0}:  {1}\n",    "ServerVersion",  this.ServerVersion)   +
                   String.Format("    {0}:          {1}\n", "Error",          this.Error);
        }

        public static void Serialize(BinaryWriter writer, DebugAuthResponse instance)
        {
            UniqueId.Serialize(writer, instance.LicenseId);
            writer.Write(instance.TenantName ?? String.Empty);
            Timestamp.Serialize(writer, instance.CurrentTime);
            Timestamp.Serialize(writer, instance.IssueTime);
            Timestamp.Serialize(writer, instance.ExpiryTime);
            // Edition and usage are written as UInt64 whatever the underlying type of their enums,
            // and Deserialize casts them back.
            writer.Write((UInt64)instance.ProductEdition);
            writer.Write((UInt64)instance.ProductUsage);
            writer.Write(instance.ServerVersion);
            writer.Write((UInt64)instance.Error);
        }
        public static DebugAuthResponse Deserialize(BinaryReader reader)
        {
            DebugAuthResponse instance = new DebugAuthResponse();
            UniqueId licenseId;
            UniqueId.Deserialize(reader, out licenseId);
            instance.LicenseId      = licenseId;
            // Read here, between the id and the timestamps, to match the write order.
            instance.TenantName     = reader.ReadString();
            Timestamp currentTime;
            Timestamp.Deserialize(reader, out currentTime);
            instance.CurrentTime    = currentTime;
            Timestamp issueTime;
            Timestamp.Deserialize(reader, out issueTime);
            instance.IssueTime      = issueTime;
            Timestamp expiryTime;
            Timestamp.Deserialize(reader, out expiryTime);
            instance.ExpiryTime     = expiryTime;
            instance.ProductEdition = (ProductEdition)reader.ReadUInt64();
            instance.ProductUsage   = (ProductUsage)reader.ReadUInt64();
            instance.ServerVersion  = reader.ReadUInt64();
            instance.Error          = (ErrorCode)reader.ReadUInt64();
            return instance;
        }

        #endregion
    }
}
