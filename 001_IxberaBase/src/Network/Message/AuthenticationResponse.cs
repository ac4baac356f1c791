/*
 * Server reply to a login, holding the user id, the server version and an error code. These are
 * serialized as a UniqueId followed by two UInt64 values, in that order. The error is widened to
 * UInt64 on write and cast back on read, so a number with no matching ErrorCode still round-trips,
 * and only ToText falls back to its generic message.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class AuthenticationResponse : IServerResponse
    {
        #region Properties - Data

        public UniqueId  UserId       { get; set; }
        public UInt64    ServerVersion{ get; set; }
        public ErrorCode Error        { get; set; }

        #endregion

        #region Internal Methods

        public override String ToString()
        {
            return "--> AuthenticationResponse\n" +
                   String.Format("    {0}:        {1}\n", "UserId",        this.UserId)       +
                   String.Format("    {0}: {1}\n",        "ServerVersion", this.ServerVersion) +
                   String.Format("    {0}:         {1}\n", "Error",         this.Error);
        }

        public static void Serialize(BinaryWriter writer, AuthenticationResponse instance)
        {
            UniqueId.Serialize(writer, instance.UserId);
            writer.Write(instance.ServerVersion);
            writer.Write((UInt64)instance.Error);
        }
        public static AuthenticationResponse Deserialize(BinaryReader reader)
        {
            AuthenticationResponse instance = new AuthenticationResponse();
            UniqueId userId;
            UniqueId.Deserialize(reader, out userId);
            instance.UserId        = userId;
            instance.ServerVersion = reader.ReadUInt64();
            // Fields are read in exactly the order Serialize writes them.
            instance.Error         = (ErrorCode)reader.ReadUInt64();
            return instance;
        }

        #endregion
    }
}
