/*
 * Same fields and byte layout as AuthenticationRequest. As a separate type it gets its own type
 * key from its full name, so a receiver can route it to a different handler. Strings are
 * length-prefixed; a null string is sent as empty and arrives as an empty string.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class DebugAuthRequest
    {
        #region Properties

        public String         UserLogin     { get; set; }
        public String         UserPassword  { get; set; }
        public ProductVersion ClientVersion { get; set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Masks the password with one asterisk per character.
        /// </summary>
        public override String ToString()
        {
            return "--> DebugAuthRequest\n" +
                   "    UserLogin:     " + this.UserLogin + "\n" +
                   "    UserPassword:  " + new String('*', this.UserPassword.Length) + "\n" +
                   String.Format("    {0}: {1}\n", "ClientVersion",  this.ClientVersion);
        }

        public static void Serialize(BinaryWriter writer, DebugAuthRequest instance)
        {
            writer.Write(instance.UserLogin    ?? String.Empty);
            writer.Write(instance.UserPassword ?? String.Empty);
            ProductVersion.Serialize(writer, instance.ClientVersion);
        }
        public static DebugAuthRequest Deserialize(BinaryReader reader)
        {
            DebugAuthRequest instance = new DebugAuthRequest();
            instance.UserLogin    = reader.ReadString();
            instance.UserPassword = reader.ReadString();
            ProductVersion clientVersion;
            ProductVersion.Deserialize(reader, out clientVersion);
            instance.ClientVersion = clientVersion;
            return instance;
        }

        #endregion
    }
}
