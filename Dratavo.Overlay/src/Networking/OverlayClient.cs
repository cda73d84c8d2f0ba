/*
 * Keeps one process-wide duplex named-pipe connection to a local overlay service and forwards
 * game-side events over it. A caller runs Connect, which opens the channel and raises OnConnected,
 * then Register, which records the process ID that every later call sends along. Each send method
 * first checks IsConnected and returns quietly when the channel is not open. Exceptions from the
 * remote calls are logged rather than thrown, so a dropped pipe never stops the caller. When the
 * channel faults, OnDisconnected is raised with a Fault status.
 */
using System;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using Dratavo.Hashing;
using Dratavo.Logging;
using Dratavo.Radium.Overlay;
using Dratavo.Radium.Overlay.GameCommands;
using Dratavo.Radium.Overlay.Networking;
using NorsaRex;

namespace Dratavo.Overlay.Networking
{
    /// <summary>
    /// The service may call back into this object on several threads at once, and callbacks are not
    /// posted back to the caller's synchronization context.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class OverlayClient : IOverlayServiceCallback
    {
        public delegate void OnConnectedHandler(object sender);
        public delegate void OnDisconnectedHandler(object sender, ConnectionArgs e);

        /// <summary>
        /// Stays 0 until a Register call succeeds while connected, so any call made before that
        /// sends 0.
        /// </summary>
        private int _processID;
        /// <summary>
        /// The constructor is private, so this is the only instance. It is built when the type is
        /// first used.
        /// </summary>
        private static readonly OverlayClient _instance = new OverlayClient();
        /// <summary>
        /// Holds whichever channel was created by the most recent Connect. It is null before the
        /// first Connect.
        /// </summary>
        private IOverlayService _serviceClient;
        /// <summary>
        /// Built once and reused by every Connect. It passes this object as the callback instance,
        /// so all channels report back to the singleton.
        /// </summary>
        private readonly ChannelFactory<IOverlayService> _pipeFactory;

        public bool IsConnected {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // A channel that has faulted, closed or is still opening counts as disconnected,
                // so sends are skipped until it reaches Opened.
                return _serviceClient != null && ((ICommunicationObject) _serviceClient).State == CommunicationState.Opened;
            }
        }

        public static OverlayClient Instance {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _instance; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private OverlayClient()
        {
            _pipeFactory = new DuplexChannelFactory<IOverlayService>(this, CreateBinding(),
                new EndpointAddress("net.pipe://localhost/OverlayService"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NetNamedPipeBinding CreateBinding()
        {
            // Opening and closing give up after 10 seconds. The infinite receive timeout keeps an
            // idle duplex channel from being dropped for inactivity. Buffer pool, buffer and
            // message size all share the 0x4000000-byte limit.
            return new NetNamedPipeBinding
            {
                CloseTimeout = TimeSpan.FromSeconds(10),
                OpenTimeout = TimeSpan.FromSeconds(10),
                ReceiveTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(5),
                MaxBufferPoolSize = 0x4000000L,
                MaxBufferSize = 0x4000000,
                MaxReceivedMessageSize = 0x4000000L,
                Security = {
                    Mode = NetNamedPipeSecurityMode.None,
                    Transport = {
                        ProtectionLevel = ProtectionLevel.None
                    }
                }
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Connect()
        {
            // Each call makes a new channel. Handlers are attached before Open so that the Opened
            // event is seen. Open blocks and throws if the pipe cannot be reached within
            // OpenTimeout.
            _serviceClient = _pipeFactory.CreateChannel();
            ((IClientChannel) _serviceClient).Faulted += PipeProxyFaulted;
            ((IClientChannel) _serviceClient).Opened += PipeProxyOpened;
            ((ICommunicationObject) _serviceClient).Open();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PipeProxyOpened(object sender, EventArgs e)
        {
            // Runs on the channel's event thread, not on the thread that called Connect.
            if (OnConnected != null) OnConnected(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PipeProxyFaulted(object sender, EventArgs e)
        {
            // Only faults are reported. A normal close raises no event.
            if (OnDisconnected != null) OnDisconnected(this, new ConnectionArgs(ConnectionStatus.Fault));
        }

        public event OnDisconnectedHandler OnDisconnected;

        public event OnConnectedHandler OnConnected;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(int pid, string name, string gameName)
        {
            // If this returns early, the pid is not stored, and later calls keep sending the
            // previous _processID.
            if (!IsConnected) return;

            _processID = pid;
            // IntPtr.Size is 8 only in a 64-bit process, so this flag tells the service the
            // process bitness.
            _serviceClient.Register(pid, name, IntPtr.Size == 8, gameName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string msg, params object[] args)
        {
            // Every exception is swallowed here without logging, including a FormatException from
            // a msg whose placeholders do not match args.
            try {
                if (!IsConnected) return;

                _serviceClient.DebugMessage(_processID, String.Format(msg, args));
            } catch {}
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RequestEvent(string command)
        {
            // This method and the send methods after it share the same pattern: skip when not
            // connected, tag the message with _processID, and log any exception by the method's
            // name instead of rethrowing it.
            try {
                if (!IsConnected) return;

                _serviceClient.RequestEvent(_processID, command);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:RequestEvent");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendCommand(string command, string value)
        {
            try {
                if (!IsConnected) return;
                _serviceClient.SendCommand(_processID, command, value);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendCommand");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendUserCommand(string command, Int32 userId, string value)
        {
            try {
                if (!IsConnected) return;
                _serviceClient.SendUserCommand(_processID, command, userId, value);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendUserCommand");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendError(string errorType, string message)
        {
            try {
                if (!IsConnected) return;
                _serviceClient.SendError(_processID, errorType, message);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendError");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendAutoMatchEvent(string id, Int32 playerCount)
        {
            try {
                if (!IsConnected) return;

                // The game ID is prepended, so a GameID of 5 and an id of "abc" becomes "5,abc".
                // Both the hash and OriginalString use this combined string.
                id = ProcessConfig.Current.GameID + "," + id;

                var data = new AutoMatchArgs {
                    GameID = ProcessConfig.Current.GameID,
                    OriginalString = id,
                    PlayerCount = playerCount,
                    Hash = MurmurHash2.ComputeHash(id, false)
                };
                // Logs the payload before sending, so it is recorded even if the remote call then
                // fails.
                Logger.Info("OverlayClient:SendAutoMatchEvent", data);
                _serviceClient.SendAutoMatchEvent(_processID, data);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendAutoMatchEvent");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendFileSystemEvent(InternalFileSystemEventData arg)
        {
            try {
                if (!IsConnected) return;
                _serviceClient.SendFileSystemEvent(_processID, arg);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendFileSystemEvent");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendChampionSelectEvent(ChampionSelectEventData arg)
        {
            try {
                if (!IsConnected) return;
                _serviceClient.SendChampionSelectEvent(_processID, arg);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendChampionSelectEvent");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AutoMatchUserResponse(Int64 sessionId, AutoMatchResponseChoice userChoice)
        {
            try {
                // sessionId is forwarded unchanged, paired with the user's choice.
                if (!IsConnected) return;
                _serviceClient.AutoMatchUserResponse(_processID, sessionId, userChoice);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendChampionSelectEvent");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendGameFriendsList(int gameID, GameFriendsList friendsList)
        {
            try {
                if (!IsConnected) return;
                // gameID is sent as given here, unlike SendAutoMatchEvent, which reads it from
                // ProcessConfig.
                _serviceClient.SendGameFriendsList(_processID, gameID, friendsList);
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:SendGameFriendsList");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerAutoMatchEvent(string eventName, AutoMatchData arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerEvent(string eventName, VoiceUserEventData arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerEventArray(string eventName, VoiceUserEventData[] arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerSingleEvent(string eventName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerStringEvent(string eventName, string arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerStringArrayEvent(string eventName, string[] arg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerRectEvent(string eventName, RectData rect)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerFloatEvent(string eventName, Single value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TriggerBoolEvent(string eventName, bool value)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Disconnect()
        {
            try {
                if (!IsConnected) return;
                Logger.Info("OverlayClient:Disconnect");
                // Asks the service to end the session over the open channel. When not connected,
                // nothing is sent and nothing is logged.
                _serviceClient.Disconnect();
            } catch (Exception ex) {
                Logger.Error(ex, "OverlayClient:Dispose");
            }
        }
    }
}
