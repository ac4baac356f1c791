/*
 * Holds a license ID and a client timestamp for a SESSION_CHECK exchange, with static methods that
 * write and read both fields as a binary pair and a ToString for display.
 */
namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Request sent in response to a <c>SESSION_CHECK</c> command.
    /// </summary>
    public sealed class SessionCheckRequest
    {
        /// <summary>
        /// ID of the client's license.
        /// </summary>
        public UniqueId LicenseId { get; set; }

        /// <summary>
        /// Current server-time of the client.
        /// </summary>
        public Timestamp SessionTime { get; set; }

        public override string ToString()
        {
            return "--> SessionCheckRequest\n"
                + $"    {nameof(LicenseId)}:   {LicenseId}\n"
                + $"    {nameof(SessionTime)}: {SessionTime}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, SessionCheckRequest instance)
        {
            // The order of fields is the wire format: Deserialize reads LicenseId first and then
            // SessionTime, so swapping these writes would misalign every read.
            UniqueId.Serialize(writer, instance.LicenseId);
            Timestamp.Serialize(writer, instance.SessionTime);
        }

        public static SessionCheckRequest Deserialize(System.IO.BinaryReader reader)
        {
            // Each read consumes its field's bytes before the next one starts, so the reads must
            // mirror the order used in Serialize.
            UniqueId.Deserialize(reader, out var licenseId);
            Timestamp.Deserialize(reader, out var sessionTime);
            return new SessionCheckRequest
            {
                LicenseId = licenseId,
                SessionTime = sessionTime
            };
        }
    }
}
