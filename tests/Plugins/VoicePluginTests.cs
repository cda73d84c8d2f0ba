/*
 * Drives the voice plug-in through the shared host fixture. Each test instance starts its own
 * voice socket server on a free port and registers an overlay recorder under a fresh pid. It then
 * works VoiceManager, a second voice client or overlay commands, and reads back the events the
 * host pushes to the recorder. Dispose hangs up, disconnects and aborts the overlay channel and
 * stops the server, so the next test starts with no call and no registered overlay.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Dratavo.Radium;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.GameCommands;
using Dratavo.Radium.Overlay.Hooking;
using Dratavo.Radium.Overlay.Networking;
using Dratavo.Radium.Voice;
using Dratavo.Radium.Voice.Audio;
using FenlaLia.Plugins.NorsaRex;
using NorsaRex;
using NorsaRex.Client;
using NorsaRex.Contracts;
using VoiceServer;
using Xunit;

namespace Dratavo.Tests.Plugins
{
	/// <summary>The voice plug-in composed by the host stand-in, its overlay service and VoiceManager on a voice server stand-in (127.0.0.1).</summary>
	[Collection("Host")]
	public class VoicePluginTests : IDisposable
	{
		/// <summary>
		/// Static and advanced with Interlocked.Increment, so each instance registers with a pid
		/// not used earlier in the run: 1001, then 1002, and so on.
		/// </summary>
		static int nextPid = 1000;
		readonly SocketServer server = new SocketServer(0);
		readonly OverlayRecorder overlay = new OverlayRecorder();
		readonly IOverlayService service;
		readonly int pid = Interlocked.Increment(ref nextPid);
		// Mono's WCF holds pool threads while the overlay is connected, so a first connect may time out: the port is tried twice.
		int[] Ports { get { return new[] { server.Port, server.Port }; } }

		public VoicePluginTests(HostFixture host)
		{
			Assert.Contains(host.Plugins, p => p is VoicePlugin && p.IsLoaded);
			new VoiceSession(server);
			server.Start();
			service = host.Connect(overlay, pid);
		}

		public void Dispose()
		{
			VoiceManager.Instance.Hangup(false);
			service.Disconnect();
			((System.ServiceModel.ICommunicationObject)service).Abort();
			server.Dispose();
		}

		VoiceConnectionInfo Info(string name)
		{
			return new VoiceConnectionInfo { IPAddress = IPAddress.Loopback, InstanceID = "call", DisplayName = name, CodecInfo = new CodecInfo { SampleRate = 48000, PacketMilliseconds = 20 } };
		}

		VoiceClient JoinOther(string name)
		{
			JoinSessionResponse response;
			var client = VoiceClient.Connect(Ports, Info(name), false, "1.0", out response);
			Assert.Equal(JoinSessionStatus.Success, response.Status);
			return client;
		}

		[Fact]
		public void VoiceStateChangesReachTheOverlay()
		{
			Assert.True(VoiceManager.Instance.Join(Ports, Info("Ann"), VoiceSessionType.Call));
			Assert.False(overlay.Next<VoiceUserEventData>("VoiceConnect").IsMuted);
			using (var bob = JoinOther("Bob"))
			{
				overlay.Next<VoiceUserEventData>("VoiceUserJoined", u => u.DisplayName == "Bob");
				bob.Transmit(new byte[] { 1, 2, 3 });
				// Next skips Bob's earlier updates until one with IsTalking true arrives, failing
				// after 5 s.
				overlay.Next<VoiceUserEventData>("VoiceUserUpdated", u => u.DisplayName == "Bob" && u.IsTalking);

				VoiceManager.Instance.ToggleMute();
				overlay.Next<VoiceUserEventData>("VoiceUserUpdated", u => u.DisplayName == "Ann" && u.IsMuted);
			}
			VoiceManager.Instance.Hangup(false);
			// After hangup another VoiceConnect is expected; Next<object> accepts any argument,
			// including null.
			overlay.Next<object>("VoiceConnect");
		}

		[Fact]
		public void OverlayCommandsChangeTheVoiceState()
		{
			Assert.True(VoiceManager.Instance.Join(Ports, Info("Ann"), VoiceSessionType.Call));
			using (var bob = JoinOther("Bob"))
			{
				overlay.Next<VoiceUserEventData>("VoiceUserJoined", u => u.DisplayName == "Bob");
				var bobUser = VoiceManager.Instance.Users.Find(u => u.ID == bob.ClientID);

				service.SendUserCommand(pid, "ToggleMute", bob.ClientID, "");
				service.SendUserCommand(pid, "SetVolume", bob.ClientID, "0.25");
				// A value that is not a number must leave Bob's volume at the 0.25 set by the
				// previous command.
				service.SendUserCommand(pid, "SetVolume", bob.ClientID, "loud");
				// The asserts follow the service calls with no wait, so each command is expected
				// to take effect before its call returns.
				Assert.True(bobUser.IsMuted);
				Assert.Equal(0.25, bobUser.Volume);
				Assert.False(VoiceManager.Instance.CurrentUser.IsMuted);

				// Deafening is expected to mute playback and the user's own microphone together
				// and to send the overlay a ToggleMuteSound event.
				service.SendCommand(pid, "ToggleDeafened", "");
				Assert.True(VoiceManager.Instance.PlaybackMuted);
				Assert.True(VoiceManager.Instance.CurrentUser.IsMuted);
				overlay.Next<object>("ToggleMuteSound");

				service.SendCommand(pid, "SetOutputDeviceVolumeRequest", "0.5");
				Assert.Equal(0.5, AudioManager.Instance.PlaybackVolumeLevel);
				service.SendCommand(pid, "ToggleDeafened", "");
				Assert.False(VoiceManager.Instance.PlaybackMuted);
			}
		}

		[Fact]
		public void GameCommandWithAPlayerReachesTheOverlayForAGameWithoutBehaviour()
		{
			// Game 9 gets a watched process so the command has a process whose GameState can
			// change; finally removes it because ProcessManager is shared.
			var process = new ProcessEventArgs(new ProcessConfig { GameID = 9 }, null, null);
			ProcessManager.Instance.Watching.Add(process);
			try
			{
				GameCommandEventArgs<GameCommand>.Raise(new GameCommandEventArgs<GameCommand>(9, "game", new GameCommand
				{
					Player = new PlayerData { DisplayName = "Ann" },
					DisplayOrder = new[] { "Bob", "Ann" },
					GameState = GameStates.IN_GAME,
				}));
				Assert.Equal(new[] { "Bob", "Ann" }, overlay.Next<string[]>("GameDisplayOrderChanged"));
				Assert.Equal("IN_GAME", overlay.Next<string>("GameStateChanged"));
				Assert.Equal(GameStates.IN_GAME, process.GameState);
				// The command's Player display name is expected to be kept as the in-game name on
				// game 9's behaviour entry.
				Assert.Equal("Ann", GameBehaviorManager.Instance[9].InGameName);
			}
			finally
			{
				ProcessManager.Instance.Watching.Remove(process);
			}
		}

		[Fact]
		public void AutoMatchIsOfferedAndJoined()
		{
			// Address and ports are set first so the auto-join below connects to this test's own
			// server.
			VoiceManager.Instance.ServerAddress = IPAddress.Loopback;
			VoiceManager.Instance.ServerPorts = Ports;
			service.SendAutoMatchEvent(pid, new AutoMatchArgs { GameID = 7, Hash = 4242, PlayerCount = 3 });
			// The session ID is the hash 4242 as text, and PlayerCount 3 comes through unchanged.
			Assert.Equal(3, overlay.Next<AutoMatchData>("AutoMatchFound", d => d.SessionID == "4242").PlayerCount);

			service.AutoMatchUserResponse(pid, 4242, AutoMatchResponseChoice.AutoJoin);
			Assert.True(VoiceManager.Instance.IsConnected);
			Assert.True(VoiceManager.Instance.IsAutoMatchForGame(7));
		}
	}
}
