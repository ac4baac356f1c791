/*
 * Login request that carries the user name, password and client version, along with the static
 * Serialize and Deserialize pair that MessageProtocol binds by name. Both methods use the same
 * order: two length-prefixed strings, then the version through ProductVersion's own pair. A null
 * string is sent as empty, so the receiving side gets an empty string rather than null.
 */
using System;
using System.IO;

namespace Ixbera.Base.Network.Message
{
    public sealed class AuthenticationRequest
    {
        #region Properties - Data

        public String         UserLogin     { get; set; }
        public String         UserPassword  { get; set; }
        public ProductVersion ClientVersion { get; set; }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows one asterisk per password character, so the length appears in logs but the text
        /// does not.
        /// </summary>
        public override String ToString()
        {
            return "--> AuthenticationRequest\n" +
                   "    UserLogin:     " + this.UserLogin + "\n" +
                   "    UserPassword:  " + new String('*', this.UserPassword.Length) + "\n" +
                   String.Format("    {0}: {1}\n", "ClientVersion",  this.ClientVersion);
        }

        public static void Serialize(BinaryWriter writer, AuthenticationRequest instance)
        {
            writer.Write(instance.UserLogin    ?? String.Empty);
            writer.Write(instance.UserPassword ?? String.Empty);
            ProductVersion.Serialize(writer, instance.ClientVersion);
        }
        public static AuthenticationRequest Deserialize(BinaryReader reader)
        {
            AuthenticationRequest instance = new AuthenticationRequest();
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
