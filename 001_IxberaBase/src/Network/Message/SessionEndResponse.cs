namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Response sent in response to a <c>SESSION_END</c> command.
    /// </summary>
    public sealed class SessionEndResponse : IServerResponse
    {
        /// <summary>
        /// Code for the error that occurred when processing the command. A value of
        /// <see cref="ErrorCode.NoError"/> means that no error occurred, and all other
        /// fields of this message should be considered valid. In any other case, no
        /// other fields of this message can be considered valid.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Diagnostic dump only; nothing parses this text back.
        /// </summary>
        public override string ToString()
        {
            return "--> SessionEndResponse\n" + $"    {nameof(Error)}: {Error}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, SessionEndResponse instance)
        {
            // The body is just the error code as a fixed 8-byte unsigned value.
            writer.Write((ulong)instance.Error);
        }

        public static SessionEndResponse Deserialize(System.IO.BinaryReader reader)
        {
            // Reads the same 8 bytes; an unnamed value still casts to ErrorCode without failing.
            var error = (ErrorCode)reader.ReadUInt64();
            return new SessionEndResponse
            {
                Error = error
            };
        }
    }
}
