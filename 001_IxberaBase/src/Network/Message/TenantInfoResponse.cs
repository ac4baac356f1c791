namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Response sent in response to a <c>TENANT_INFO</c> command.
    /// </summary>
    public sealed class TenantInfoResponse : IServerResponse
    {
        /// <summary>
        /// Name of the business running this tenant.
        /// Can be empty.
        /// </summary>
        public string BusinessName { get; set; }

        /// <summary>
        /// Code for the error that occurred when processing the command. A value of
        /// <see cref="ErrorCode.NoError"/> means that no error occurred, and all other
        /// fields of this message should be considered valid. In any other case, no
        /// other fields of this message can be considered valid.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Diagnostic dump only; a null BusinessName prints as empty.
        /// </summary>
        public override string ToString()
        {
            return "--> TenantInfoResponse\n"
                + $"    {nameof(BusinessName)}: {BusinessName}\n"
                + $"    {nameof(Error)}:        {Error}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, TenantInfoResponse instance)
        {
            // BinaryWriter.Write(string) throws on null, so null is sent as an empty string; the
            // receiver therefore never sees null, only empty.
            writer.Write(instance.BusinessName ?? string.Empty);
            // The error code follows the length-prefixed string, so it is sent even when Error is
            // not NoError.
            writer.Write((ulong)instance.Error);
        }

        public static TenantInfoResponse Deserialize(System.IO.BinaryReader reader)
        {
            // ReadString consumes the length prefix that Write(string) emitted, so it must come
            // before the error code as on the write side.
            var businessName = reader.ReadString();
            var error = (ErrorCode)reader.ReadUInt64();
            return new TenantInfoResponse
            {
                BusinessName = businessName, 
                Error = error
            };
        }
    }
}
