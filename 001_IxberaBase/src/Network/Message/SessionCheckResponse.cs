namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Response sent in response to a <c>SESSION_CHECK</c> command.
    /// </summary>
    public sealed class SessionCheckResponse : IServerResponse
    {
        /// <summary>
        /// Current server-time.
        /// </summary>
        public Timestamp SessionTime { get; set; }

        /// <summary>
        /// Code for the error that occurred when processing the command. A value of
        /// <see cref="ErrorCode.NoError"/> means that no error occurred, and all other
        /// fields of this message should be considered valid. In any other case, no
        /// other fields of this message can be considered valid.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Diagnostic dump only; field order here need not match the wire order.
        /// </summary>
        public override string ToString()
        {
            return "--> SessionCheckResponse\n"
                + $"    {nameof(SessionTime)}: {SessionTime}\n"
                + $"    {nameof(Error)}:       {Error}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, SessionCheckResponse instance)
        {
            // Session time precedes the error code on the wire, so the time bytes are present even
            // when Error is not NoError.
            Timestamp.Serialize(writer, instance.SessionTime);
            writer.Write((ulong)instance.Error);
        }

        public static SessionCheckResponse Deserialize(System.IO.BinaryReader reader)
        {
            // Order must mirror Serialize: timestamp, then the 8-byte error code.
            Timestamp.Deserialize(reader, out var sessionTime);
            // Any 64-bit value casts to ErrorCode, including ones with no named member.
            var error = (ErrorCode)reader.ReadUInt64();
            return new SessionCheckResponse
            {
                SessionTime = sessionTime,
                Error = error
            };
        }
    }
}
