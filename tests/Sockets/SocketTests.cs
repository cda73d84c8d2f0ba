/*
 * Tests the socket layer end to end over loopback. A SocketServer on a free port accepts
 * TestClient connections, and both ends pass received messages to ContractDispatcher. The
 * dispatchers are registered once in the static constructor and are shared by both ends, so Handle
 * uses the socket's type to choose between queuing the contract for the test and sending a reply.
 * The tests cover chunked payloads, dropping unauthenticated clients, key exchange with encrypted
 * contracts, malformed headers, UDP to a mapped IPv6 address, sending during a partial receive,
 * and JSON validation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Dratavo.SocketInterface;
using Dratavo.SocketMessages;
using ProtoBuf;
using VoiceServer;
using Xunit;

namespace Dratavo.Tests.Sockets
{
	[ProtoContract]
	public class EchoContract : Contract<EchoContract> { [ProtoMember(1)] public byte[] Payload { get; set; } }

	[ProtoContract]
	public class KeyOffer : Contract<KeyOffer> { [ProtoMember(1)] public byte[] PublicKey { get; set; } }

	[ProtoContract]
	public class KeySecret : Contract<KeySecret> { [ProtoMember(1)] public byte[] Secret { get; set; } }

	[ProtoContract, EncryptedContract]
	public class SecretNote : Contract<SecretNote> { [ProtoMember(1)] public string Text { get; set; } }

	[ProtoContract]
	public class CheckedNote : Contract<CheckedNote>
	{
		[ProtoMember(1)] public string Text { get; set; }
		/// <summary>
		/// A null Text fails validation; the JSON test relies on this to expect that contracts
		/// without Text are not handled.
		/// </summary>
		public override bool Validate() { return Text != null; }
	}

	public class TestClient : ClientSocketInterface
	{
		public readonly BlockingCollection<object> Received = new BlockingCollection<object>();

		public TestClient(int port) : this(IPAddress.Loopback, port, ClientSocketOptions.TcpOnly) { }

		public TestClient(IPAddress address, int port, ClientSocketOptions options) : base(address, port, options)
		{
			// The handler is attached before Connect, so a message that arrives right after
			// connecting still reaches Handle and Received.
			MessageReceived += (s, e) => ContractDispatcher.TryDispatch(this, e.Message);
			Assert.True(Connect());
		}

		public T Next<T>() where T : class
		{
			object value;
			Assert.True(Received.TryTake(out value, 5000), "nothing received");
			return Assert.IsType<T>(value);
		}
	}

	/// <summary>A processor that receives and sends on one event args (a receive is not posted again).</summary>
	public class TwoWayProcessor : BaseChannelProcessor
	{
		public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

		/// <summary>
		/// Passes null as the base's second argument and a caller-made SocketAsyncEventArgs, then
		/// routes Completed by LastOperation itself, so one args object serves both receive and
		/// send.
		/// </summary>
		public TwoWayProcessor(BaseSocketInterface owner, SocketAsyncEventArgs e, Socket socket) : base(owner, null, e, ChannelType.Tcp, socket)
		{
			e.Completed += (s, a) => { if (a.LastOperation == SocketAsyncOperation.Receive) ProcessReceive(a); else ProcessSend(a); };
		}

		/// <summary>
		/// Received is set only after the data is processed, so the test can wait until the partial
		/// frame has been taken in before it sends.
		/// </summary>
		public override void ProcessReceive(SocketAsyncEventArgs e)
		{
			ProcessIncomingData(e);
			Received.Set();
		}
	}

	public class ChannelOwner : BaseSocketInterface { public ChannelOwner() : base(1) { } }

	/// <summary>The code waits 2 s for some answers (a join): these tests run alone, not beside other areas' tests.</summary>
	[CollectionDefinition(SocketTests.Collection, DisableParallelization = true)]
	public class LoopbackCollection { }

	/// <summary>Client and server stand-in exchanging contracts over 127.0.0.1; the server echoes, answers a key offer, and replies to notes.</summary>
	[Collection(Collection)]
	public class SocketTests : IDisposable
	{
		public const string Collection = "Loopback sockets";

		private readonly SocketServer server = new SocketServer(0);
		private readonly BlockingCollection<ServerSocketInterface> accepted = new BlockingCollection<ServerSocketInterface>();

		static SocketTests()
		{
			// Echo replies with the same contract. KeySecret passes no reply because Handle calls
			// reply only when the socket is not a TestClient.
			ContractDispatcher.AddContractDispatcher<EchoContract>((s, m) => Handle(s, m, () => m));
			ContractDispatcher.AddContractDispatcher<KeySecret>((s, m) => Handle(s, m, null));
			ContractDispatcher.AddContractDispatcher<SecretNote>((s, m) => Handle(s, m, () => new SecretNote { Text = m.Text.ToUpperInvariant() }));
			// EncryptionAlgorithm is set after SendContract, and KeySecret has no
			// EncryptedContract attribute, so the client can read the secret before it holds the
			// key.
			ContractDispatcher.AddContractDispatcher<KeyOffer>((s, m) =>
			{
				var aes = Aes.Create();
				var secret = CryptoHelper.CreateSecret(aes, m.PublicKey);
				var server = (ServerSocketInterface)s;
				server.SendContract(new KeySecret { Secret = secret });
				server.EncryptionAlgorithm = aes;
			});
		}

		private static void Handle(ISocketInterface s, object contract, Func<IContract> reply)
		{
			// A client socket queues what it got for the test; any other socket is cast to the
			// server end, which replies.
			if (s is TestClient)
				((TestClient)s).Received.Add(contract);
			else
				((ServerSocketInterface)s).SendContract(reply());
		}

		public SocketTests()
		{
			// Each accepted connection has dispatch attached and is queued, so a test can Take the
			// server end of its client and watch its events.
			server.ClientAccepted += c =>
			{
				c.MessageReceived += (s, e) => ContractDispatcher.TryDispatch(c, e.Message);
				accepted.Add(c);
			};
			server.Start();
		}

		public void Dispose()
		{
			server.Dispose();
		}

		[Fact]
		public void ContractsGoBothWaysIncludingOneOfSeveralChunks()
		{
			using (var client = new TestClient(server.Port))
			{
				client.SendContract(new EchoContract { Payload = new byte[] { 1, 2, 3 } });
				Assert.Equal(new byte[] { 1, 2, 3 }, client.Next<EchoContract>().Payload);

				// Byte i is i mod 256 (byte 300 holds 44), so a payload reassembled in the wrong
				// order would not compare equal.
				var large = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
				client.SendContract(new EchoContract { Payload = large });
				Assert.Equal(large, client.Next<EchoContract>().Payload);
			}
		}

		[Fact]
		public void UnauthenticatedClientIsDroppedWhenItsFirstMessageNeedsASecondReceive()
		{
			using (var client = new TestClient(server.Port))
			{
				var disconnected = new BlockingCollection<SocketDisconnectReason>();
				var serverSide = accepted.Take();
				serverSide.Disconnected += (s, e) => disconnected.Add(e.DisconnectReason);

				// No authentication has taken place and this first message is 5000 bytes; the
				// server end is expected to drop the client with NotAuthenticated rather than
				// deliver it.
				client.SendContract(new EchoContract { Payload = new byte[5000] });

				SocketDisconnectReason reason;
				Assert.True(disconnected.TryTake(out reason, 5000));
				Assert.Equal(SocketDisconnectReason.NotAuthenticated, reason);
			}
		}

		[Fact]
		public void EncryptedContractTravelsAfterTheKeyExchange()
		{
			using (var client = new TestClient(server.Port))
			using (var rsa = CryptoHelper.NewRsaProvider())
			{
				// The client offers its RSA public key and sets the returned secret on a new AES
				// instance through the RSA provider. It turns on its own encryption only after the
				// secret has arrived.
				client.SendContract(new KeyOffer { PublicKey = rsa.ExportPublicKey() });
				var aes = Aes.Create();
				CryptoHelper.SetSecret(aes, rsa, client.Next<KeySecret>().Secret);
				client.EncryptionAlgorithm = aes;

				// ToMessage with the negotiated key yields the body in the form it would be sent,
				// so the check looks at encrypted bytes, not the contract object.
				var wire = new SecretNote { Text = "hello there" }.ToMessage(0, aes).GetBody();
				Assert.DoesNotContain("hello there", Encoding.UTF8.GetString(wire));

				client.SendContract(new SecretNote { Text = "hello there" });
				Assert.Equal("HELLO THERE", client.Next<SecretNote>().Text);
			}
		}

		[Fact]
		public void MalformedHeaderIsLoggedWithoutDisconnectOrMessage()
		{
			using (var client = new TestClient(server.Port))
			{
				var serverSide = accepted.Take();
				int events = 0;
				serverSide.Disconnected += (s, e) => Interlocked.Increment(ref events);
				serverSide.MessageReceived += (s, e) => Interlocked.Increment(ref events);

				// A frame whose header gives a body size of 0.
				client.SendMessage(Message.FromOutgoing(0, new byte[0], Contract<EchoContract>.MessageType, true));

				// Nothing is expected to happen, so there is no event to wait for. The test sleeps
				// 500 ms, then checks that neither Disconnected nor MessageReceived fired and the
				// connection is still open.
				Thread.Sleep(500);
				Assert.Equal(0, events);
				Assert.True(serverSide.IsConnected);
			}
		}

		[Fact]
		public void ContractAfterAMalformedHeaderIsStillReceived()
		{
			using (var client = new TestClient(server.Port))
			{
				client.SendContract(new EchoContract { Payload = new byte[] { 1 } });
				client.Next<EchoContract>();
				client.SendMessage(Message.FromOutgoing(0, new byte[0], Contract<EchoContract>.MessageType, true));
				Thread.Sleep(300);

				client.SendContract(new EchoContract { Payload = new byte[] { 2 } });
				Assert.Equal(new byte[] { 2 }, client.Next<EchoContract>().Payload);
			}
		}

		[Fact]
		public void PacketGoesOverUdpToAnIPv6Address()
		{
			// 127.0.0.1 written as an IPv6 address (::ffff:127.0.0.1).
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// The TCP listener only reserves a free port number; the UDP socket binds the same
			// number on IPv4 loopback to catch the packet.
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port)))
			using (var client = new TestClient(IPAddress.Loopback.MapToIPv6(), port, ClientSocketOptions.TcpAndUdp))
			{
				udp.Client.ReceiveTimeout = 5000;
				client.SendPacket(new EchoContract { Payload = new byte[] { 1, 2, 3 } });
				var from = new IPEndPoint(IPAddress.Any, 0);
				// The frame header is expected to hold the message type as a little-endian Int32
				// at byte offset 8 of the datagram.
				Assert.Equal(Contract<EchoContract>.MessageType, udp.Receive(ref from).ToInt32LE(8));
			}
			listener.Stop();
		}

		[Fact]
		public void MessageSentWhileAnotherIsHalfReceivedGoesOutWhole()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
			{
				socket.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
				using (var peer = listener.AcceptSocket())
				{
					var e = new SocketAsyncEventArgs();
					e.SetBuffer(new byte[3000], 0, 3000);
					var processor = new TwoWayProcessor(new ChannelOwner(), e, socket);

					// Only the first 20 bytes of a frame with a 100-byte body are sent, so the
					// processor holds a partial frame when SendMessage runs.
					peer.Send(Message.FromOutgoing(0, new byte[100], 7).GetBytes(), 20, SocketFlags.None);
					processor.Start();
					Assert.True(processor.Received.Wait(5000));

					var message = Message.FromOutgoing(0, new byte[] { 1, 2, 3 }, 9);
					var sent = message.GetBytes().ToArray();
					processor.SendMessage(message);
					var buffer = new byte[200];
					peer.ReceiveTimeout = 5000;
					// One Receive of up to 200 bytes must give exactly the new frame, whole and
					// with nothing of the half-received frame mixed in.
					Assert.Equal(sent, buffer.Take(peer.Receive(buffer)).ToArray());
					processor.Dispose();
				}
			}
			listener.Stop();
		}

		[Fact]
		public void JsonContractIsValidatedLikeABinaryOne()
		{
			var handled = new List<CheckedNote>();
			ContractDispatcher.AddContractDispatcher<CheckedNote>((s, m) => handled.Add(m));
			var typeID = Contract<CheckedNote>.MessageType;

			// Three JSON messages: no Body, an empty Body and a Body with Text. Only the last
			// yields a non-null Text, so exactly one reaches the handler.
			ContractDispatcher.TryDispatch(null, "{\"TypeID\":" + typeID + "}");
			ContractDispatcher.TryDispatch(null, "{\"TypeID\":" + typeID + ",\"Body\":{}}");
			ContractDispatcher.TryDispatch(null, "{\"TypeID\":" + typeID + ",\"Body\":{\"Text\":\"hi\"}}");

			Assert.Equal(1, handled.Count);
			Assert.Equal("hi", handled[0].Text);
		}
	}
}
