/*
 * Sends a login request and blocks until the server's authentication reply arrives, the link
 * drops, five seconds pass, or the application stops running. The constructor registers both
 * message types on the protocol. The reply handler copies the license fields into Data and then
 * sets LastResponse. The wait loop polls LastResponse between Update calls.
 */
using System;
using System.Linq;
using System.Threading;
using Ixbera.Base;
using Ixbera.Base.Network;
using Ixbera.Base.Network.Message;

namespace Ixbera.Main.Protection
{
	///
	/// <summary>
	/// Client for managing license handling data.
	/// </summary>
	///
	public class LicenseClient : SecureClient
	{
		private DateTime RequestTime
		{ get; set; }

		private DebugAuthResponse LastResponse
		{ get; set; }

		public LicenseClientData Data
		{ get; }

		/// <summary>
		/// Nothing is returned. Callers read Data, whose fields are overwritten only when a reply
		/// is handled, so after a timeout or disconnect they keep their earlier values.
		/// </summary>
		public void Authenticate(String login, String password)
		{
			this.Uplink.Transmit( new DebugAuthRequest()
			{
				UserLogin = login,
				UserPassword = password,
				ClientVersion = AssemblyMetadata.Version
			} );

			this.AwaitResponse();
		}



		private void LogMessage<MessageType>(DataLink uplink, MessageType message)
		{
			Log.Report( String.Format("Received '{0}' from server at {1}:\n\n{2}",
				typeof(MessageType).Name, uplink.Endpoint, message) );
		}


		/// <summary>
		/// Polls every 50 ms, so the five-second limit allows about 100 checks. Returns true only
		/// once a reply has been stored, and false on disconnect, timeout, or when
		/// Application.Instance.Running becomes false.
		/// </summary>
		private Boolean AwaitResponse()
		{
			// Clearing first keeps a reply to an earlier request from counting as success for this
			// one.
			this.LastResponse = null;
			this.RequestTime = DateTime.Now;
			TimeSpan timeout = TimeSpan.FromSeconds(5);

			while ( Application.Instance.Running )
			{
				Thread.Sleep(50);

				/// Success!
				if ( !(this.LastResponse is null) )
				{ return true; }

				/// This is a bad thing!
				if ( !this.Connected )
				{ return false; }

				/// This is also bad!
				if ( (DateTime.Now - this.RequestTime) > timeout )
				{ return false; }

				/// poll to check the server's response
				this.Update();
			}
			return false;
		}


		private void InitializeProtocol()
		{
			this.Protocol.RegisterMessage<DebugAuthRequest>(true, false, null);
			this.Protocol.RegisterMessage<DebugAuthResponse>(false, true, this.HandleMessage);
		}

		private void HandleMessage(DataLink uplink, DebugAuthResponse message)
		{
			// Data is filled in before LastResponse is set, so once the wait loop sees a non-null
			// response, every copied field is already in place.
			this.Data.LicenseId = message.LicenseId;
			this.Data.TenantName = message.TenantName;
			this.Data.CurrentTime = message.CurrentTime;
			this.Data.IssueTime = message.IssueTime;
			this.Data.ExpiryTime = message.ExpiryTime;
			this.Data.ProductEdition = message.ProductEdition;
			this.Data.ProductUsage = message.ProductUsage;
			this.Data.LastError = message.Error;

			this.LastResponse = message;
		}


		public LicenseClient()
			:
			base(new MessageProtocol())
		{
			// Data has to exist before the protocol is set up, because the registered reply
			// handler writes into it.
			this.Data = new LicenseClientData();
			this.InitializeProtocol();
		}
	}



	///
	/// <summary>
	/// License handling data.
	/// </summary>
	///
	public class LicenseClientData
	{
		public String RemoteHost { get; set; }

		public UInt64 RemotePort { get; set; }

		public String UserLogin { get; set; }

		public String UserPassword { get; set; }

		public UInt64 ServerVersion { get; set; }

		public ErrorCode LastError { get; set; }

		public UniqueId LicenseId { get; set; }

		public String TenantName { get; set; }

		public Timestamp CurrentTime { get; set; }

		public Timestamp IssueTime { get; set; }

		public Timestamp ExpiryTime { get; set; }

		public ProductEdition ProductEdition { get; set; }

		public ProductUsage ProductUsage { get; set; }
	}
}
