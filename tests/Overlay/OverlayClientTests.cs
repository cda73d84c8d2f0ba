/*
 * Checks that the overlay client sends game-state changes to the host's overlay service only once
 * it has connected and registered. Every command the service raises through OnCommand is collected
 * in a blocking queue. The client is first driven unconnected, and nothing may arrive. Its private
 * channel factory is then pointed by reflection at the host fixture's net.tcp address before it
 * connects, registers process 77 and changes state. The handler is removed in finally so later
 * tests sharing the host see no leftover subscriber.
 */
using System.Collections.Concurrent;
using System.Reflection;
using System.ServiceModel;
using Dratavo.Overlay;
using Dratavo.Overlay.Networking;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.Networking;
using Dratavo.Tests.Plugins;
using Xunit;

namespace Dratavo.Tests.Overlay
{
	[Collection("Host")]
	public class OverlayClientTests
	{
		readonly HostFixture host;

		public OverlayClientTests(HostFixture host)
		{
			this.host = host;
		}

		[Fact]
		public void GameStateReachesTheHostOnlyWhenConnected()
		{
			var commands = new BlockingCollection<string>();
			OnCommandEventHandler onCommand = (session, command, value) => commands.Add(session + " " + command + " " + value);
			OverlayManager.Instance.Service.OnCommand += onCommand;
			try
			{
				var client = OverlayClient.Instance;
				CompanionManager.Instance.ChangeGameState(GameStates.Menu);
				client.SendAutoMatchEvent("lobby", 2);
				client.AutoMatchUserResponse(1, AutoMatchResponseChoice.Cancel);
				client.Disconnect();
				Assert.Empty(commands);

				// Mono has no duplex named pipes: the client's factory is pointed at the host's net.tcp endpoint.
				typeof(OverlayClient).GetField("_pipeFactory", BindingFlags.Instance | BindingFlags.NonPublic)
					.SetValue(client, new DuplexChannelFactory<IOverlayService>(client, new NetTcpBinding(SecurityMode.None), host.Address));
				client.Connect();
				client.Register(77, "overlay", "game");
				CompanionManager.Instance.ChangeGameState(GameStates.IN_GAME);
				string received;
				// The command crosses the net.tcp channel to the service, so the test waits up to
				// 5000 ms for it rather than checking the queue at once.
				Assert.True(commands.TryTake(out received, 5000));
				// The handler joins session, command and value with spaces, so this is pid 77 from
				// Register, then the command name, then the state's name.
				Assert.Equal("77 GameStateChange IN_GAME", received);
				Assert.True(CompanionManager.Instance.IsGameLoaded);
				client.Disconnect();
				// The overlay process would exit here; under Mono an open channel holds two pool threads.
				((ICommunicationObject)typeof(OverlayClient).GetField("_serviceClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client)).Abort();
			}
			finally
			{
				OverlayManager.Instance.Service.OnCommand -= onCommand;
			}
		}
	}
}
