/*
 * Base for a client that keeps one TLS connection to a server and exchanges framed messages over
 * it through a DataLink. Connect opens the TCP connection, checks the server certificate during
 * the handshake and creates the link. Update must then be called repeatedly to pump incoming
 * messages, and it turns a link that has closed itself into a Disconnect. Derived classes react
 * through OnConnect and OnDisconnect and send through Uplink, which is set together with Connected
 * and cleared on Disconnect.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Ixbera.Base.Network
{
    public abstract class SecureClient
    {
        #region Properties - Protocol

        protected MessageProtocol   Protocol { get; }

        #endregion

        #region Properties - Connection

        public String   Hostname        { get; set; }
        public UInt64   Port            { get; set; }
        public Boolean  Connected       { get; set; }

        protected DataLink Uplink { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Does nothing while already connected. Failures while resolving or connecting, an
        /// out-of-range port, and handshake errors other than authentication failures are logged
        /// and swallowed, which leaves Connected false.
        /// </summary>
        public void Connect(String hostname, UInt64 port)
        {
            // Make sure the server is not connected.
            if (!this.Connected)
            {
                try
                {
                    // Use the interpreted parameters to establish a connection.
                    this.CreateSecureLink(new TcpClient(hostname, (Int32)port));
                }
                catch(Exception)
                {
                    Log.Failure("Unable to connect to host " + hostname + " on port " + port + ".");
                    return;
                }
            }
        }
        /// <summary>
        /// The link is closed and released before OnDisconnect runs, so the derived class sees
        /// Connected false and no Uplink.
        /// </summary>
        public void Disconnect()
        {
            // Make sure the server is connected.
            if (this.Connected)
            {
                // Disconnect from remote endpoint.
                this.Uplink.Close();
                this.Uplink    = null;
                this.Connected = false;
                
                // Inform the derived class about the disconnect event.
                this.OnDisconnect();
            }
        }
        /// <summary>
        /// Polls without waiting, because Receive returns once no bytes are pending. A link that
        /// closed itself after an error is caught here and disconnected.
        /// </summary>
        public void Update()
        {
            if (this.Connected)
            {
                if (this.Uplink.Open)
                {
                    this.Uplink.Receive();
                }
                else
                {
                    this.Disconnect();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// OnConnect runs only after Uplink and Connected are set, so it can send straight away. An
        /// authentication failure closes both the TLS stream and the TCP client and leaves the
        /// client disconnected.
        /// </summary>
        private void CreateSecureLink(TcpClient client)
        {
            // Establish connection to the server under an secure overlay...
            SslStream secureStream = new SslStream(client.GetStream(), false, ValidateServerCertificate, null, EncryptionPolicy.RequireEncryption);

            try
            {
                // Secure the connection using this hostname.
                secureStream.AuthenticateAsClient("ixbera.com");

                // Register the new socket connection.
                DataLink link = new DataLink(client, secureStream, this.Protocol);
                this.Uplink     = link;
                this.Connected  = true;

                // Inform the derived class about the connect event.
                this.OnConnect();
            }
            catch (AuthenticationException exception)
            {
                Log.Exception(exception);
                Log.Failure("Secure network stream authentication failed.");
                secureStream.Close();
                client.Close();
            }
        }
        /// <summary>
        /// Accepts the server certificate only when the platform reported no policy errors for it,
        /// such as a name mismatch or a chain error.
        /// </summary>
        private Boolean ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        #endregion

        #region Protected Methods - Events

        protected virtual void OnConnect() { }
        protected virtual void OnDisconnect() { }

        #endregion

        /// <summary>
        /// The protocol's size settings are read each time a link is created, while its message
        /// actions are looked up for each frame.
        /// </summary>
        public SecureClient(MessageProtocol protocol)
        {
            this.Protocol = protocol;
        }
    }
}
