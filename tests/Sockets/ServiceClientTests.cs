/*
 * Checks that BaseServiceClient.Call renews the token and retries when the service reports an
 * expired session, and does not retry any other fault. A BasicHttpBinding service on a free
 * loopback port faults with the numeric AuthenticationStatus as its reason. The client subclass
 * supplies the channel, counts renewals and sends each echo through Call.
 */
using System;
using System.ServiceModel;
using Dratavo.CloudServices.Client;
using Dratavo.CloudServices.Models;
using Xunit;

namespace Dratavo.Tests.Sockets
{
	[ServiceContract]
	public interface ITokenService
	{
		[OperationContract]
		string Echo(string token, string text);
	}

	/// <summary>Loopback service: "fresh" is the only valid token; "stale" is an expired session, any other token lacks access.</summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
	public class TokenService : ITokenService
	{
		public string Echo(string token, string text)
		{
			if (token == "fresh")
				return text;
			var status = token == "stale" ? AuthenticationStatus.ExpiredSession : AuthenticationStatus.InsufficientAccessLevel;
			// The reason is the status's integer value as text, so an expired session and
			// insufficient access differ only by that number.
			throw new FaultException(((int)status).ToString());
		}
	}

	public class TokenClient : ClientBase<ITokenService>
	{
		public TokenClient(string address) : base(new BasicHttpBinding(), new EndpointAddress(address)) { }
		public string Echo(string token, string text) { return Channel.Echo(token, text); }
	}

	public class TokenServiceClient : BaseServiceClient<TokenServiceClient, ITokenService, TokenClient>
	{
		public string Address;
		public int Renewals;

		protected override TokenClient CreateClient() { return new TokenClient(Address); }

		protected override bool RenewToken()
		{
			Renewals++;
			CurrentToken = "fresh";
			return true;
		}

		public string Echo(string token, string text)
		{
			CurrentToken = token;
			// CurrentToken is read inside the lambda rather than taken from the token argument, so
			// the retry after RenewToken sends "fresh".
			return Call("Echo", c => c.Echo(CurrentToken, text));
		}
	}

	public class ServiceClientTests
	{
		[Fact]
		public void CallRenewsTheTokenAfterAnExpiredSessionFaultAndRetries()
		{
			var address = "http://127.0.0.1:" + FreePort() + "/TokenService";
			var host = new ServiceHost(new TokenService());
			host.AddServiceEndpoint(typeof(ITokenService), new BasicHttpBinding(), address);
			host.Open();
			try
			{
				var client = new TokenServiceClient { Address = address };
				Assert.Equal("hi", client.Echo("stale", "hi"));
				// One renewal: "stale" faults once, RenewToken sets "fresh", and the retried call
				// returns "hi".
				Assert.Equal(1, client.Renewals);

				// Any other fault is not retried: the call fails without a renewal.
				Assert.Throws<Exception>(() => client.Echo("other", "hi"));
				Assert.Equal(1, client.Renewals);
				client.Close();
			}
			finally
			{
				host.Close();
			}
		}

		/// <summary>
		/// Binding port 0 lets the OS choose a free port, which is read back and released for the
		/// service host.
		/// </summary>
		private static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
