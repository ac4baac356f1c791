namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Response sent in response to a <c>SESSION_BEGIN</c> command.
    /// </summary>
    public sealed class SessionBeginResponse : IServerResponse
    {
        /// <summary>
        /// Code for the error that occurred when processing the command. A value of
        /// <see cref="ErrorCode.NoError"/> means that no error occurred, and all other
        /// fields of this message should be considered valid. In any other case, no
        /// other fields of this message can be considered valid.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Produces a multi-line dump for diagnostics only; nothing parses this text back.
        /// </summary>
        public override string ToString()
        {
            return "--> SessionBeginResponse\n" + $"    {nameof(Error)}: {Error}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, SessionBeginResponse instance)
        {
            // The error code always goes on the wire as a fixed 8-byte unsigned value, whatever
            // the enum's own underlying type.
            writer.Write((ulong)instance.Error);
        }

        public static SessionBeginResponse Deserialize(System.IO.BinaryReader reader)
        {
            // Reads the same 8 bytes; a value with no named ErrorCode member still casts without
            // failing.
            var error = (ErrorCode)reader.ReadUInt64();
            return new SessionBeginResponse
            {
                Error = error
            };
        }
    }
}
