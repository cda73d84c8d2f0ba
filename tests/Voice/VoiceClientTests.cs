/*
 * Runs xunit tests that connect real VoiceClients over loopback TCP to a SocketServer hosting a
 * VoiceSession, checking join, user lists, chat, user updates, leaving, voice relay and a join
 * timeout. Each test instance gets its own server, started in the constructor and disposed
 * afterwards, so tests share no session state. Event handlers push client notifications into a
 * BlockingCollection, and Next waits on it with a timeout, so asynchronous events become ordered
 * assertions.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using NorsaRex.Client;
using NorsaRex.Contracts;
using VoiceServer;
using Xunit;

namespace Dratavo.Tests.Voice
{
	/// <summary>VoiceClients in a session on the voice server stand-in (127.0.0.1).</summary>
	[Collection(Sockets.SocketTests.Collection)]
	public class VoiceClientTests : IDisposable
	{
		/// <summary>
		/// Port 0 is passed in, and the tests read the listening port back from server.Port instead
		/// of assuming one.
		/// </summary>
		private readonly SocketServer server = new SocketServer(0);

		public VoiceClientTests()
		{
			// Created before Start, so it exists before any client can connect; no reference to it
			// is kept.
			new VoiceSession(server);
			server.Start();
		}

		public void Dispose()
		{
			server.Dispose();
		}

		/// <summary>
		/// Asserts a successful, connected join, so a failed connection stops the test here instead
		/// of surfacing later as a null client.
		/// </summary>
		private VoiceClient Join(string name)
		{
			JoinSessionResponse response;
			var client = VoiceClient.Connect(new[] { server.Port }, Info(name), false, "1.0", out response);
			Assert.NotNull(client);
			Assert.Equal(JoinSessionStatus.Success, response.Status);
			Assert.Equal(ConnectionState.Connected, client.ConnectionState);
			return client;
		}

		private static VoiceConnectionInfo Info(string name)
		{
			return new VoiceConnectionInfo
			{
				IPAddress = IPAddress.Loopback,
				InstanceID = "session-1",
				DisplayName = name,
				CodecInfo = new CodecInfo { Name = "opus", SampleRate = 48000, PacketMilliseconds = 20 },
			};
		}

		/// <summary>
		/// Waits up to 5000 ms for one item, then fails with "nothing arrived" instead of hanging
		/// the run.
		/// </summary>
		private static T Next<T>(BlockingCollection<T> items)
		{
			T item;
			Assert.True(items.TryTake(out item, 5000), "nothing arrived");
			return item;
		}

		[Fact]
		public void TwoClientsJoinAndSeeEachOther()
		{
			using (var first = Join("Ann"))
			{
				var joined = new BlockingCollection<VoiceSessionMember>();
				// Subscribed before Bob connects, so the join notification cannot be raised before
				// a handler exists.
				first.UserJoined += (s, e) => joined.Add(e.Value.User);

				JoinSessionResponse response;
				using (var second = VoiceClient.Connect(new[] { server.Port }, Info("Bob"), false, "1.0", out response))
				{
					Assert.NotEqual(first.ClientID, second.ClientID);
					// The join response includes the joiner. The names are sorted because member
					// order is not part of the check.
					Assert.Equal(new[] { "Ann", "Bob" }, response.Users.Select(u => u.DisplayName).OrderBy(n => n));
					var member = Next(joined);
					Assert.Equal(second.ClientID, member.ID);
					Assert.Equal("Bob", member.DisplayName);
				}
			}
		}

		[Fact]
		public void VoiceFromOneArrivesAtTheOther()
		{
			// Ids 128 and 129: a frame's first byte (the receiver's id) then carries the voice-packet version bits,
			// so only the raw voice packet, read by the client's own RTP reader, gives the sender and data back.
			typeof(SocketServer).GetField("lastClientID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(server, 127);
			using (var first = Join("Ann"))
			using (var second = Join("Bob"))
			{
				var voice = new BlockingCollection<TransmitNotification>();
				// Attached before Transmit, so the relayed packet cannot arrive unobserved.
				second.VoiceTransmission += (s, e) => voice.Add(e.Value);

				// Only the second client listens, so this checks that the other member receives
				// the sender's id and the bytes unchanged.
				first.Transmit(new byte[] { 9, 8, 7, 6 });

				var packet = Next(voice);
				Assert.Equal(first.ClientID, packet.SenderID);
				Assert.Equal(new byte[] { 9, 8, 7, 6 }, packet.VoiceData);
			}
		}

		[Fact]
		public void ChatMessageIsDelivered()
		{
			using (var first = Join("Ann"))
			using (var second = Join("Bob"))
			{
				var chat = new BlockingCollection<ChatMessageNotification>();
				second.ChatMessageReceived += (s, e) => chat.Add(e.Value);

				first.SendChatMessage("hello");

				var message = Next(chat);
				Assert.Equal("hello", message.Body);
				Assert.Equal(first.ClientID, message.SenderID);
			}
		}

		[Fact]
		public void UserListAndUserUpdateArrive()
		{
			using (var first = Join("Ann"))
			using (var second = Join("Bob"))
			{
				var lists = new BlockingCollection<GetUsersResponse>();
				var updates = new BlockingCollection<UserUpdatedNotification>();
				second.UserListUpdated += (s, e) => lists.Add(e.Value);
				second.UserUpdated += (s, e) => updates.Add(e.Value);

				second.GetUserList();
				// Expects exactly the two member ids. They are sorted so that list order does not
				// matter.
				Assert.Equal(new[] { first.ClientID, second.ClientID }, Next(lists).Users.Select(u => u.ID).OrderBy(i => i));

				// Only the display name and region are asserted afterwards; the URL and the third
				// argument go unchecked.
				first.UpdateUser("Annie", "http://127.0.0.1/a.png", "annie", "eu");
				var update = Next(updates);
				Assert.Equal(first.ClientID, update.ID);
				Assert.Equal("Annie", update.DisplayName);
				Assert.Equal("eu", update.InGameRegion);
			}
		}

		[Fact]
		public void LeavingTellsTheOther()
		{
			using (var first = Join("Ann"))
			using (var second = Join("Bob"))
			{
				var left = new BlockingCollection<int>();
				second.UserLeft += (s, e) => left.Add(e.Value.UserID);

				// The first client leaves explicitly here and is disposed later by its using
				// block; the second should receive the first's id.
				first.LeaveSession();

				Assert.Equal(first.ClientID, Next(left));
			}
		}

		[Fact]
		public void JoiningAServerThatDoesNotAnswerTimesOut()
		{
			// Port 0 lets the OS pick a free port. Connections complete, but nothing reads or
			// replies, so the join request goes unanswered.
			var silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				JoinSessionResponse response;
				var client = VoiceClient.Connect(new[] { ((IPEndPoint)silent.LocalEndpoint).Port }, Info("Ann"), false, "1.0", out response);
				// On timeout Connect returns null, yet still fills response with the Timeout
				// status.
				Assert.Null(client);
				Assert.Equal(JoinSessionStatus.Timeout, response.Status);
			}
			finally
			{
				// Stopped in finally so the listener is released even when an assertion throws.
				silent.Stop();
			}
		}
	}
}
