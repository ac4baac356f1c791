namespace Ixbera.Base.Network.Message
{
    /// <summary>
    /// Response sent in response to a <c>USER_INFO</c> command.
    /// </summary>
    public sealed class UserInfoResponse : IServerResponse
    {
        /// <summary>
        /// ID of the user to whom the command pertained.
        /// </summary>
        public UniqueId UserId { get; set; }

        /// <summary>
        /// ID of the tenant to which the user belongs.
        /// </summary>
        public UniqueId TenantId { get; set; }

        /// <summary>
        /// User's role in the tenant.
        /// </summary>
        public UserRole Role { get; set; }

        /// <summary>
        /// Login of the user. Each user has a unique login.
        /// </summary>
        public string Login { get; set; }

        /// <summary>
        /// Code for the error that occurred when processing the command. A value of
        /// <see cref="ErrorCode.NoError"/> means that no error occurred, and all other
        /// fields of this message should be considered valid. In any other case, no
        /// other fields of this message can be considered valid.
        /// </summary>
        public ErrorCode Error { get; set; }

        /// <summary>
        /// Diagnostic dump only; a null Login prints as empty.
        /// </summary>
        public override string ToString()
        {
            return "--> UserInfoResponse\n"
                + $"    {nameof(UserId)}:   {UserId}\n"
                + $"    {nameof(TenantId)}: {TenantId}\n"
                + $"    {nameof(Role)}:     {Role}\n"
                + $"    {nameof(Login)}:    {Login}\n"
                + $"    {nameof(Error)}:    {Error}\n";
        }

        /// <summary>
        /// Wire order is user ID, tenant ID, role, login, error; Deserialize depends on this exact
        /// sequence, and all fields are written even when Error is not NoError.
        /// </summary>
        public static void Serialize(System.IO.BinaryWriter writer, UserInfoResponse instance)
        {
            UniqueId.Serialize(writer, instance.UserId);
            UniqueId.Serialize(writer, instance.TenantId);
            // Role is widened to a fixed 8-byte unsigned value, like ErrorCode, so its size on the
            // wire does not depend on the enum's declared type.
            writer.Write((ulong)instance.Role);
            // Write(string) throws on null, so a null Login is sent as empty; after a round trip,
            // null and empty look the same.
            writer.Write(instance.Login ?? string.Empty);
            writer.Write((ulong)instance.Error);
        }

        public static UserInfoResponse Deserialize(System.IO.BinaryReader reader)
        {
            // Reads must follow the exact write order; any change on one side must be made on the
            // other.
            UniqueId.Deserialize(reader, out var userId);
            UniqueId.Deserialize(reader, out var tenantId);
            // Any 64-bit value casts to UserRole, including ones with no named member.
            var role = (UserRole)reader.ReadUInt64();
            var login = reader.ReadString();
            var error = (ErrorCode)reader.ReadUInt64();
            return new UserInfoResponse
            {
                UserId = userId, 
                TenantId = tenantId, 
                Role = role, 
                Login = login, 
                Error = error
            };
        }
    }
}
