namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Request sent in response to a <c>USER_INFO</c> command.
    /// </summary>
    public sealed class UserInfoRequest
    {
        /// <summary>
        /// ID of the user to whom the command pertains.
        /// </summary>
        public UniqueId UserId { get; set; }

        /// <summary>
        /// Diagnostic dump only; nothing parses this text back.
        /// </summary>
        public override string ToString()
        {
            return "--> UserInfoRequest\n" + $"    {nameof(UserId)}: {UserId}\n";
        }

        public static void Serialize(System.IO.BinaryWriter writer, UserInfoRequest instance)
        {
            // The message body is only the user ID, laid out as UniqueId writes it.
            UniqueId.Serialize(writer, instance.UserId);
        }

        public static UserInfoRequest Deserialize(System.IO.BinaryReader reader)
        {
            // Mirrors Serialize exactly; any trailing bytes after the ID stay unread.
            UniqueId.Deserialize(reader, out var userId);
            return new UserInfoRequest
            {
                UserId = userId
            };
        }
    }
}
