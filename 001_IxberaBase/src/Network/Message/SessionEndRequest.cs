namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Request sent in response to a <c>SESSION_END</c> command.
    /// </summary>
    public sealed class SessionEndRequest
    {
        /// <summary>
        /// ID of the license for which to finish a session.
        /// </summary>
        public UniqueId LicenseId { get; set; }

        /// <summary>
        /// Diagnostic dump only; nothing parses this text back.
        /// </summary>
        public override string ToString()
        {
            return "--> SessionEndRequest\n" + $"    {nameof(LicenseId)}: {LicenseId}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, SessionEndRequest instance)
        {
            // The whole message body is the license ID alone, so its layout is exactly that of
            // UniqueId.
            UniqueId.Serialize(writer, instance.LicenseId);
        }

        public static SessionEndRequest Deserialize(System.IO.BinaryReader reader)
        {
            // Reads exactly what Serialize wrote; any extra bytes after the ID are left in the
            // stream.
            UniqueId.Deserialize(reader, out var licenseId);
            return new SessionEndRequest
            {
                LicenseId = licenseId
            };
        }
    }
}
