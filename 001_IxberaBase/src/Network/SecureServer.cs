using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace Ixbera.Base.Network
{
    /// <summary>
    /// Accepts TLS clients on port 2310 and polls each link; derived classes must call Update
    /// regularly from one thread.
    /// </summary>
    public abstract class SecureServer
    {
        #region Properties - Network

        private TcpListener             Listener    { get; }
        protected List<DataLink>        Downlinks   { get; }

        #endregion

        #region Properties - Settings

        private X509Certificate2  Certificate { get; }

        #endregion

        #region Properties - Protocol

        protected MessageProtocol Protocol { get; }

        #endregion

        #region Public Methods - Management

        public void Start()
        {
            // Backlog of 32 pending connections.
            this.Listener.Start(32);
        }
        /// <summary>
        /// Accepts new clients, then reads from existing ones, then runs the derived update.
        /// </summary>
        public void Update()
        {
            this.ClientsConnect();
            this.ClientsUpdate();
            this.OnUpdate();
        }
        public void Close()
        {
            this.ClientsDisconnect();
            this.Downlinks.Clear();
            this.Listener.Stop();
        }

        #endregion

        #region Public Methods - Events

        protected abstract void OnUpdate();
        protected abstract void OnConnectionAttempt(TcpClient client);
        protected virtual void OnClientConnect(DataLink client)
        {
            Log.Report("Client at endpoint " + client.Endpoint + " connected.");
        }
        protected virtual void OnClientDisconnect(DataLink client)
        {
            Log.Report("Client at endpoint " + client.Endpoint + " disconnected.");
        }

        #endregion

        #region Private Methods - Parsing

        /// <summary>
        /// Runs the TLS 1.2 handshake synchronously, without requesting a client certificate; only
        /// authentication and I/O failures are caught, so other exceptions reach the caller.
        /// </summary>
        private void CreateSecureLink(TcpClient client)
        {
            // Establish connection to the server under an secure overlay...
            SslStream secureStream = new SslStream(client.GetStream(), false);
            
            try
            {
                // Read and write with a 3-second timeout.
                secureStream.ReadTimeout  = 3000;
                secureStream.WriteTimeout = 3000;

                // Secure the connection using this hostname.
                secureStream.AuthenticateAsServer(this.Certificate, false, SslProtocols.Tls12, false);

                // Register the new socket connection.
                DataLink link = new DataLink(client, secureStream, this.Protocol);
                this.Downlinks.Add(link);

                // Inform the derived class about the connect event.
                this.OnClientConnect(link);
            }
            catch (Exception exception) when (exception is AuthenticationException || exception is IOException)
            {
                Log.Exception(exception);
                Log.Failure("Secure network stream authentication failed.");
                secureStream.Close();
                client.Close();
            }
        }
        private void ClientsConnect()
        {
            // Pending lets accepting happen without blocking when nobody is waiting.
            while (this.Listener.Pending())
            {
                // Wait for and accept the incoming connection.
                TcpClient incoming = this.Listener.AcceptTcpClient();
                
                // Inform the derived class about the incoming connection.
                this.OnConnectionAttempt(incoming);

                // Perform the connection negotiation procedures.
                this.CreateSecureLink(incoming);
            }
        }
        /// <summary>
        /// Closed links are collected first because removing them from Downlinks while iterating
        /// would throw.
        /// </summary>
        private void ClientsUpdate()
        {
            List<DataLink> closing = new List<DataLink>();
            
            // Process client messages...
            foreach (DataLink client in this.Downlinks)
            {
                if (client.Open)
                {
                    client.Receive();
                }
                else
                {
                    closing.Add(client);
                    continue;
                }
            }

            // Close all the relevant connections for closed clients.
            foreach (DataLink client in closing)
            {
                this.Downlinks.Remove(client);
                this.OnClientDisconnect(client);
            }
        }
        private void ClientsDisconnect()
        {
            foreach (DataLink client in this.Downlinks)
            {
                client.Close();
            }
        }

        #endregion

        public SecureServer(String certificateFilepath, String certificatePassword, MessageProtocol protocol)
        {
            this.Listener    = new TcpListener(IPAddress.Any, 2310);
            this.Downlinks   = new List<DataLink>();
            this.Protocol    = protocol;
            // Loads the server certificate and private key from the file with the given password;
            // a wrong password or path throws here.
            this.Certificate = new X509Certificate2(certificateFilepath, certificatePassword);
        }
    }
}
