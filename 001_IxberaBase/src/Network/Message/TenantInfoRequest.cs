namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Request sent in response to a <c>TENANT_INFO</c> command.
    /// </summary>
    public sealed class TenantInfoRequest
    {
        /// <summary>
        /// ID of the tenant to query.
        /// </summary>
        public UniqueId TenantId { get; set; }

        /// <summary>
        /// Diagnostic dump only; nothing parses this text back.
        /// </summary>
        public override string ToString()
        {
            return "--> TenantInfoRequest\n" + $"    {nameof(TenantId)}: {TenantId}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, TenantInfoRequest instance)
        {
            // The message body is only the tenant ID, laid out as UniqueId writes it.
            UniqueId.Serialize(writer, instance.TenantId);
        }

        public static TenantInfoRequest Deserialize(System.IO.BinaryReader reader)
        {
            // Mirrors Serialize exactly; any trailing bytes after the ID stay unread.
            UniqueId.Deserialize(reader, out var tenantId);
            return new TenantInfoRequest
            {
                TenantId = tenantId
            };
        }
    }
}
