/*
 * Connects a UDP voice client to a voice server, joins a session, keeps the link alive, and
 * carries voice as RTP packets alongside framed contract messages. The static Connect tries ports
 * in turn. Each attempt builds a client whose TryConnect opens the socket, installs
 * HandleUdpPacket for raw datagrams and runs Join, which sends a JoinSessionRequest, waits for
 * OnJoinSession, then repeats handshakes until OnHandshake sets ConnectionState to Connected. Join
 * and the receive handlers pass that signal across threads through _joinSync and two
 * ManualResetEvents. After a successful join a background thread resends handshakes to refresh
 * Ping. Framed messages are routed by type to the On* handlers registered in the constructor,
 * which re-raise them as public events, and Transmit wraps each outgoing frame in a 12-byte RTP
 * header.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;

using Dratavo.SocketInterface;
using Dratavo.SocketMessages;
using NorsaRex.Contracts;
using Dratavo.Logging;
using System.Runtime.Serialization.Json;

namespace NorsaRex.Client
{
    /// <summary>
    /// Instances are created only inside this class, by the static Connect, because the constructor
    /// is private; one instance covers one server address and port.
    /// </summary>
    public class VoiceClient : ClientSocketInterface, IVoiceClient
    {
        /// <summary>
        /// These explicit IVoiceClient members forward to the like-named inherited members, so
        /// callers through the interface see the same state as callers of the class.
        /// </summary>
        bool IVoiceClient.IsConnected
        {
            get { return this.IsConnected; }
        }

        int IVoiceClient.Port
        {
            get { return this.Port; }
        }

        void IVoiceClient.Disconnect(SocketDisconnectReason reason)
        {
            this.Disconnect(reason);
        }

        /// <summary>
        /// Handlers added through the interface are attached directly to the inherited Disconnected
        /// event, not to DisconnectedSession.
        /// </summary>
        event EventHandler<SocketDisconnectEventArgs> IVoiceClient.Disconnected
        {
            add { this.Disconnected += value; }
            remove { this.Disconnected -= value; }
        }

        private static readonly LogCategory Logger = new LogCategory("VoiceClient");
        /*-----------------------------Functions--------------------------------*/
        #region Functions
        public static VoiceClient Connect(int[] ports, VoiceConnectionInfo connectionInfo, bool loopbackEnabled, string clientVersion, out JoinSessionResponse joinSessionResponse, bool localLoopbackEnabled = false)
        {
            // Starts as GeneralError so an empty ports array yields that status together with a
            // null client.
            joinSessionResponse = new JoinSessionResponse()
            {
                Status = JoinSessionStatus.GeneralError,
            };

            // Ports are tried in array order with a fresh client each time, because TryConnect
            // disposes a client whose join did not succeed. Only Timeout and GeneralError move on
            // to the next port; any other status stops the search and returns that client, so the
            // caller must check the out status before using it.
            foreach (var port in ports)
            {
                Logger.Info("Attempting voice server connection on port " + port);
                var voiceClient = new VoiceClient(connectionInfo, port, loopbackEnabled, localLoopbackEnabled, clientVersion);
                joinSessionResponse = voiceClient.TryConnect();
                if (joinSessionResponse.Status == JoinSessionStatus.Timeout 
                    || joinSessionResponse.Status == JoinSessionStatus.GeneralError)
                {
                    Logger.Info("Attempt on port " + port + " failed");
                    continue;
                }
                return voiceClient;
            }

            // Reached only when every port gave Timeout or GeneralError. The ping is a diagnostic:
            // its outcome is only logged, and null is returned whatever it shows.
            try
            {
                using (var ping = new Ping())
                {
                    var options = new PingOptions()
                        {
                            DontFragment = true
                        };
                    byte[] buffer = Encoding.ASCII.GetBytes("NorsaRexPingTest");
                    // Waits at most 500 ms for an ICMP echo reply, with the DontFragment flag set
                    // on the request.
                    PingReply reply = ping.Send(connectionInfo.IPAddress, 500, buffer, options);

                    if (reply != null)
                    {
                        Logger.Info("Ping test analysis of connectivity to " + connectionInfo.IPAddress,
                            new { Status = reply.Status, RoundtripTime = reply.RoundtripTime }
                        );
                    }
                    else
                    {
                        Logger.Warn("Ping test failed to return a reply.");
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from the ping is logged and swallowed so that the method still
                // returns null for the failed connection.
                Logger.Warn(e, "Ping test failed with an unhandled exception!");
            }

            return null;
        }
        #endregion
        /*----------------------------------------------------------------------*/
        #region Private Members
        #region Contract Dispatcher Collection

        private readonly Dictionary<int, IContractDispatcher> _contractDispatchers = new Dictionary<int, IContractDispatcher>();

        #endregion

        /// <summary>
        /// Last RTP sequence number handed out by GetNextSequenceNumber; it starts at 0, so the
        /// first packet carries 1.
        /// </summary>
        uint _currentSequenceNumber;

        /// <summary>
        /// Keep-alive thread started by TryConnect after a successful join and stopped in Dispose
        /// through _stopHandshakeThread.
        /// </summary>
        Thread _handshakeThread;
        /// <summary>
        /// Time the last handshake was sent; OnHandshake resets it to default once a reply is
        /// timed, so default means no timed reply is pending.
        /// </summary>
        DateTime _lastHandshakeSent;
        /// <summary>
        /// Guards the two reset-event fields so a receive handler never calls Set on an event that
        /// Join has already cleared.
        /// </summary>
        readonly object _joinSync = new object();
        /// <summary>
        /// Non-null only while Join waits for a JoinSessionResponse.
        /// </summary>
        ManualResetEvent _joinResetEvent;
        /// <summary>
        /// Non-null only while Join runs its handshake attempts.
        /// </summary>
        ManualResetEvent _handshakeResetEvent;
        /// <summary>
        /// Latest JoinSessionResponse stored by OnJoinSession; Join clears it before sending so an
        /// earlier reply is never taken for the new one.
        /// </summary>
        JoinSessionResponse _joinResponse;
        /// <summary>
        /// volatile so the handshake thread sees the stop request from Dispose on its next loop
        /// without a lock.
        /// </summary>
        volatile bool _stopHandshakeThread;

        #endregion
        /*-----------------------Public Members---------------------------------*/
        #region Public Members

        #region Events

        public event EventHandler<SocketDisconnectEventArgs> DisconnectedSession;
        /// <summary>
        /// Each event below is raised synchronously from the matching On* handler with the received
        /// contract wrapped in EventArgs.
        /// </summary>
        public event EventHandler<EventArgs<UserLeftNotification>> UserLeft;
        public event EventHandler<EventArgs<UserJoinedNotification>> UserJoined;
        public event EventHandler<EventArgs<UserUpdatedNotification>> UserUpdated;
        public event EventHandler<EventArgs<TransmitStartNotification>> UserStartTransmission;
        public event EventHandler<EventArgs<TransmitEndNotification>> UserEndTransmission;
        public event EventHandler<EventArgs<TransmitNotification>> VoiceTransmission;
        public event EventHandler<EventArgs<FailoverNotification>> Failover;
        public event EventHandler<EventArgs<ChatMessageNotification>> ChatMessageReceived;
        public event EventHandler<EventArgs<ChatMessageResponse>> ChatMessageResponse;
        public event EventHandler<EventArgs<GetUsersResponse>> UserListUpdated;
        public event EventHandler<EventArgs<TimeSpan>> PingUpdated;
        public event EventHandler<EventArgs<UserDisconnectNotification>> UserDisconnected;
        public event EventHandler<EventArgs<AddPendingUsersNotification>> AddPendingUsers;
        public event EventHandler<EventArgs<RemovePendingUserNotification>> RemovePendingUsers;
        public event EventHandler<EventArgs<VoiceInstanceChangedNotification>> VoiceInstanceChanged;

        #endregion

        /// <summary>
        /// Copied from the VoiceConnectionInfo in the constructor and sent in the
        /// JoinSessionRequest built by Join. Setting them afterwards does not notify the server;
        /// UpdateUser sends its own arguments instead.
        /// </summary>
        public string SessionID { get; set; }
        public string DisplayName { get; set; }
        public string AvatarUrl { get; set; }
        public bool LoopbackEnabled { get; private set; }
        public bool LocalLoopbackEnabled { get; private set; }
        public int? UserID { get; set; }
        public string InGameName { get; set; }
        public string InGameRegion { get; set; }
        public string ClientVersion { get; set; }
        public long? AccessToken { get; set; }
        public string AuthToken { get; set; }
        public CodecInfo CodecInfo { get; set; }
        /// <summary>
        /// Join moves this from Disconnected through Joining, Connecting and Handshaking to
        /// Connected, and OnDisconnected sets it back to Disconnected; OnHandshake and
        /// OnDisconnected test it to decide whether to signal or raise events.
        /// </summary>
        public ConnectionState ConnectionState { get; set; }
        /// <summary>
        /// Round trip of the last timed handshake, set only in OnHandshake.
        /// </summary>
        public TimeSpan Ping { get; private set; }

        #endregion
        /*------------------------Constructor-----------------------------------*/
        #region Constructor
        readonly TimeSpan _handshakeInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Takes the address from connectionInfo and forces UDP-only sockets, copies the identity
        /// and codec fields, then registers one dispatcher per incoming contract type and
        /// subscribes to the socket events; the table is complete before TryConnect opens the
        /// socket.
        /// </summary>
        private VoiceClient(VoiceConnectionInfo connectionInfo, int port, bool loopbackEnabled, bool localLoopbackEnabled, string clientVersion)
            : base(connectionInfo.IPAddress, port, ClientSocketOptions.UdpOnly)
        {
            ConnectionState = ConnectionState.Disconnected;
            this.SessionID = connectionInfo.InstanceID;
            this.DisplayName = connectionInfo.DisplayName;
            this.AvatarUrl = connectionInfo.AvatarUrl;
            this.UserID = connectionInfo.UserID;
            this.InGameName = connectionInfo.InGameName;
            this.InGameRegion = connectionInfo.InGameRegion;
            this.LoopbackEnabled = loopbackEnabled;
            this.LocalLoopbackEnabled = localLoopbackEnabled;
            this.ClientVersion = clientVersion;
            this.AccessToken = connectionInfo.AccessToken;
            this.AuthToken = connectionInfo.AuthToken;
            this.CodecInfo = connectionInfo.CodecInfo;

            // Each contract type can be registered once; a second AddContractDispatcher for any of
            // these types throws, because the table is a Dictionary keyed by message type.
            AddContractDispatcher<JoinSessionResponse>(OnJoinSession);
            AddContractDispatcher<Handshake>(OnHandshake);
            AddContractDispatcher<UserLeftNotification>(OnUserLeft);
            AddContractDispatcher<UserJoinedNotification>(OnUserJoined);
            AddContractDispatcher<UserUpdatedNotification>(OnUserUpdated);
            AddContractDispatcher<TransmitNotification>(OnVoiceTransmission);
            AddContractDispatcher<TransmitStartNotification>(OnTransmitStart);
            AddContractDispatcher<TransmitEndNotification>(OnTransmitEnd);
            AddContractDispatcher<FailoverNotification>(OnFailover);
            AddContractDispatcher<ChatMessageResponse>(OnChatMessageResponse);
            AddContractDispatcher<ChatMessageNotification>(OnChatMessageNotification);
            AddContractDispatcher<GetUsersResponse>(OnGetUsersResponse);
            AddContractDispatcher<UserDisconnectNotification>(OnUserDisconnected);
            AddContractDispatcher<VoiceInstanceChangedNotification>(OnVoiceInstanceChanged);
            AddContractDispatcher<AddPendingUsersNotification>(OnAddPendingUsersNotification);
            AddContractDispatcher<RemovePendingUserNotification>(OnRemovePendingUsersNotification);

            this.Disconnected += OnDisconnected;
            this.MessageReceived += OnMessageReceived;
        }
        #endregion
        /*---------------------Contract Handlers--------------------------------*/
        #region Contract Handlers

        void SendHandshake()
        {
            // The send time is stored before sending so that a reply arriving while SendPacket is
            // still running already finds the stamp.
            _lastHandshakeSent = DateTime.UtcNow;
            this.SendPacket(new Handshake());
        }

        void OnHandshake(ISocketInterface socket, Handshake handshake)
        {
            // Only a reply to an outstanding timed handshake updates Ping; clearing the stamp
            // keeps a duplicate reply from being measured again. Example: a send at T and a reply
            // at T + 45 ms give a Ping of 45 ms.
            if (_lastHandshakeSent != default(DateTime))
            {
                Ping = DateTime.UtcNow - _lastHandshakeSent;
                _lastHandshakeSent = default(DateTime);
                // The delegate is copied to a local so an unsubscribe on another thread between
                // the null check and the call cannot leave a null invocation; the other handlers
                // follow the same pattern.
                var pingUpdatedHandler = this.PingUpdated;

                if (pingUpdatedHandler != null)
                {
                    pingUpdatedHandler.Invoke(this, new EventArgs<TimeSpan>(Ping));
                }
            }

            // Any handshake reply while Join is in its handshake loop completes the connection;
            // replies at other times only update Ping.
            if (this.ConnectionState == ConnectionState.Handshaking)
            {
                this.ConnectionState = ConnectionState.Connected;
                // Set under _joinSync because Join nulls the field under the same lock before its
                // using block disposes the event.
                lock (_joinSync)
                {
                    if (_handshakeResetEvent != null)
                    {
                        _handshakeResetEvent.Set();
                    }

                }
            }
        }

        void OnChatMessageNotification(ISocketInterface socket, ChatMessageNotification chatMessageNotification)
        {
            var chatMessageReceived = this.ChatMessageReceived;
            if (null != chatMessageReceived)
            {
                chatMessageReceived.Invoke(this,
                    new EventArgs<ChatMessageNotification>(chatMessageNotification));
            }

        }

        void OnChatMessageResponse(ISocketInterface socket, ChatMessageResponse chatMessageResponse)
        {
            var chatMessageResponseHandler = this.ChatMessageResponse;
            if (null != chatMessageResponseHandler)
            {
                chatMessageResponseHandler.Invoke(this,
                    new EventArgs<ChatMessageResponse>(chatMessageResponse));
            }

        }

        void OnFailover(ISocketInterface socket, FailoverNotification failoverNotification)
        {
            // The notification is only logged and forwarded; acting on the new host is left to
            // Failover subscribers.
            Logger.Info("Received failover command from voice host. Failover to host '" + failoverNotification.HostName + "' with IP address '" + failoverNotification.IPAddress + "' and port '" + failoverNotification.Port + "'");

            var failoverHandler = this.Failover;
            if (null != failoverHandler)
            {
                failoverHandler.Invoke(this,
                    new EventArgs<FailoverNotification>(failoverNotification));
            }

        }

        void OnTransmitStart(ISocketInterface socket, TransmitStartNotification notification)
        {
            var startHandler = this.UserStartTransmission;
            if (null != startHandler)
            {
                startHandler(this, new EventArgs<TransmitStartNotification>(notification));
            }
        }

        void OnTransmitEnd(ISocketInterface socket, TransmitEndNotification notification)
        {
            var endHandler = this.UserEndTransmission;
            if (null != endHandler)
            {
                endHandler(this, new EventArgs<TransmitEndNotification>(notification));
            }
        }

        void OnUserUpdated(ISocketInterface socket, UserUpdatedNotification userUpdatedNotification)
        {
            var userUpdatedHandler = this.UserUpdated;
            if (null != userUpdatedHandler)
            {
                userUpdatedHandler.Invoke(this,
                    new EventArgs<UserUpdatedNotification>(userUpdatedNotification));
            }
        }

        void OnUserJoined(ISocketInterface socket, UserJoinedNotification userJoinedNotification)
        {
            var userJoinedHandler = this.UserJoined;
            if (null != userJoinedHandler)
            {
                userJoinedHandler.Invoke(this,
                    new EventArgs<UserJoinedNotification>(userJoinedNotification));
            }

        }

        /// <summary>
        /// Also called directly by HandleUdpPacket for RTP datagrams and by Transmit for local
        /// loopback, so VoiceTransmission carries both parsed RTP and dispatched
        /// TransmitNotification contracts; socket is null in the loopback case.
        /// </summary>
        void OnVoiceTransmission(ISocketInterface socket, TransmitNotification voiceTransmissionResponse)
        {
            var voiceTransmissionHandler = this.VoiceTransmission;

            if (null != voiceTransmissionHandler)
            {
                voiceTransmissionHandler.Invoke(this,
                    new EventArgs<TransmitNotification>(voiceTransmissionResponse));
            }
        }

        void OnJoinSession(ISocketInterface socket, JoinSessionResponse joinSessionResponse)
        {
            // The response is stored before the lock, so one that arrives after Join stops waiting
            // is still kept, and Join's exception path can return a non-success status from it.
            _joinResponse = joinSessionResponse;
            lock (_joinSync)
            {
                // Null once Join has stopped waiting; the response is then only recorded, not
                // signalled.
                if (_joinResetEvent != null)
                {
                    _joinResetEvent.Set();
                }
            }
        }

        void OnUserLeft(ISocketInterface socket, UserLeftNotification userLeftNotification)
        {
            var userLeftHandler = this.UserLeft;

            if (null != userLeftHandler)
            {
                userLeftHandler.Invoke(this,
                    new EventArgs<UserLeftNotification>(userLeftNotification));
            }
        }

        /// <summary>
        /// Declares object instead of ISocketInterface for the first parameter; the method group
        /// still converts to Action&lt;ISocketInterface, T&gt; through parameter contravariance.
        /// </summary>
        void OnUserDisconnected(object sender, UserDisconnectNotification notification)
        {
            var userDisconnectedHandler = this.UserDisconnected;

            if (null != userDisconnectedHandler)
            {
                userDisconnectedHandler.Invoke(this,
                    new EventArgs<UserDisconnectNotification>(notification));
            }
        }

        void OnVoiceInstanceChanged(ISocketInterface socket, VoiceInstanceChangedNotification notification)
        {
            var handler = this.VoiceInstanceChanged;
            if (null != handler)
            {
                handler(this, new EventArgs<VoiceInstanceChangedNotification>(notification));
            }
        }

        void OnGetUsersResponse(ISocketInterface socket, GetUsersResponse getUsersResponse)
        {
            var userListHandler = this.UserListUpdated;
            if (null != userListHandler)
            {
                userListHandler.Invoke(this,
                    new EventArgs<GetUsersResponse>(getUsersResponse));
            }
        }

        void OnAddPendingUsersNotification(ISocketInterface socket, AddPendingUsersNotification notification)
        {
            var addPendingUserHandler = this.AddPendingUsers;
            if (null != addPendingUserHandler)
            {
                addPendingUserHandler.Invoke(this, new EventArgs<AddPendingUsersNotification>(notification));
            }
        }

        void OnRemovePendingUsersNotification(ISocketInterface socket, RemovePendingUserNotification notification)
        {
            var removePendingUserHandler = this.RemovePendingUsers;
            if (null != removePendingUserHandler)
            {
                removePendingUserHandler.Invoke(this, new EventArgs<RemovePendingUserNotification>(notification));
            }
        }

        #endregion
        /*---------------------Contract Dispatcher Support----------------------*/
        #region Contract Dispatcher Support

        /// <remarks>Provide to allow AddContractDispatcher to be public. Return type disallowed by contract type constraint was not provided on delegate due to constraint conflict.</remarks>
        public void AddContractDispatcher<T>(Action<ISocketInterface, T> handler) where T : Contract<T>, new()
        {
            // The message type number comes from the contract type's static MessageType, the same
            // number OnMessageReceived reads from a received header. Dictionary.Add throws
            // ArgumentException when that number already has a dispatcher, so handlers cannot be
            // replaced or stacked this way.
            var contractMessageType = Contract<T>.MessageType;
            IContractDispatcher contractDispatcher = new ContractDispatcher<T>(handler);
            _contractDispatchers.Add(contractMessageType, contractDispatcher);
        }

        #endregion
        /*-------------------BaseSocketInterface Events-----------------------------*/
        #region BaseSocketInterface Events

        #region Connect

        public JoinSessionResponse TryConnect(int millisecondsTimeout = 2000)
        {
            // Defaults to Timeout, which the caller gets if the socket fails to connect within
            // millisecondsTimeout or an exception is thrown before Join returns.
            var ret = new JoinSessionResponse()
                {
                    Status = JoinSessionStatus.Timeout,
                };

            try
            {
                if (this.Connect(millisecondsTimeout))
                {
                    // Installed before Join so the datagram processor started during the handshake
                    // already routes raw datagrams through HandleUdpPacket.
                    this.IncomingDataChannelProcessor.HandlePacket = HandleUdpPacket;

                    ret = Join();
                    if (ret.Status == JoinSessionStatus.Success)
                    {
                        // A background thread does not keep the process alive; it ends when
                        // Dispose sets _stopHandshakeThread.
                        _handshakeThread = new Thread(HandshakeThread)
                        {
                            IsBackground = true,
                            Name = "VoiceClientHandshake"
                        };
                        _handshakeThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unhandled exception occurred while connecting to a voice server.");
            }
            finally
            {
                // Any non-success result, including the exception path, disposes this client;
                // Connect relies on this before trying the next port.
                if (ret.Status != JoinSessionStatus.Success)
                {
                    this.Dispose();
                }
            }

            return ret;
        }
        /// <summary>
        /// Parses a raw datagram as RTP and raises it as a TransmitNotification. Returns false when
        /// the datagram matches a framed Handshake or TransmitRequest, is shorter than the 12-byte
        /// fixed header, has the wrong version bits, or its header fields point past its end.
        /// </summary>
        bool HandleUdpPacket(BaseSocketInterface socketInterface, byte[] incomingData)
        {
            if (MessageFilter(incomingData))
            {
                return false;
            }

            if (incomingData.Length < 12)
            {
                // length not enough
                return false;
            }

            // The top two bits must be 10: first bytes 0x80 to 0xBF pass, 0x40 or 0xC0 fail.
            var header = incomingData[0];
            // check the version number
            if ((header & 0xc0) != 0x80)
            {
                return false;
            }

            // Drops datagrams whose second byte has bit 0x40 set and bit 0x20 clear, such as 0xC8;
            // that band includes the RTCP packet type values 200 to 204.
            if ((incomingData[1] & 0x60) == 0x40)
            {
                return false;
            }

            // With the padding bit set, the last byte gives the number of padding bytes to drop
            // from the end. The fixed header is 12 bytes, then 4 per CSRC, then a 4-byte extension
            // header; a first byte of 0x92 gives 12 + 2 * 4 + 4 = 24 before the extension body.
            var padding = (header & 0x20) != 0 ? incomingData[incomingData.Length - 1] : 0;
            var hasExtensions = (header & 0x10) != 0;
            var csrcCount = header & 0x0f;
            var dataOffset = 12 + csrcCount * 4 + (hasExtensions ? 4 : 0);

            if (dataOffset > incomingData.Length)
            {
                Logger.Warn("Not enough data in RTP packet");
                return false;
            }

            // The two bytes just before dataOffset give the extension body length in 32-bit words,
            // big-endian; a length of 3 moves the offset from 24 to 36.
            if (hasExtensions)
            {
                // skip over the extension data
                dataOffset += incomingData.ToUInt16BE(dataOffset - 2) * 4;
            }

            // Checked again because the extension body length is known only now; without it the
            // payload length below could go negative.
            if (dataOffset + padding > incomingData.Length)
            {
                Logger.Warn("Not enough data in RTP packet");
                return false;
            }

            // Header fields are big-endian: sequence at bytes 2 to 3, timestamp at 4 to 7, and the
            // source identifier at 8 to 11, which becomes the sender ID.
            ushort sequence = incomingData.ToUInt16BE(2);
            uint timestamp = incomingData.ToUInt32BE(4);
            uint senderId = incomingData.ToUInt32BE(8);

            // The payload is copied into its own array so the notification holds only payload
            // bytes, without header or padding.
            var data = new byte[incomingData.Length - dataOffset - padding];
            incomingData.BlockCopy(dataOffset, data, 0, data.Length);

            OnVoiceTransmission(socketInterface, new TransmitNotification()
            {
                SenderID = (int)senderId,
                SequenceNumber = sequence,
                Timestamp = timestamp,
                VoiceDataLength = data.Length,
                VoiceData = data
            });

            return true;
        }

        /// <summary>
        /// Recognizes framed contract messages arriving on the datagram path: a little-endian
        /// header whose length field at offset 4 plus MessageHeader.HeaderSize equals the datagram
        /// size, a type at offset 8 and a serialized flag at offset 12. Only a Handshake with a
        /// 2-byte body, or a TransmitRequest whose sample length fits exactly, match; everything
        /// else goes on to RTP parsing.
        /// </summary>
        bool MessageFilter(byte[] incomingData)
        {
            if (incomingData.Length >= MessageHeader.HeaderSize)
            {
                // A negative length fails here before the size comparison.
                int length = incomingData.ToInt32LE(4);
                if (length >= 0 && MessageHeader.HeaderSize + length == incomingData.Length)
                {
                    int messageType = incomingData.ToInt32LE(8);
                    bool isSerialized = incomingData.ToBooleanLE(12);
                    if (messageType == Contract<Handshake>.MessageType
                        && isSerialized == Contract<Handshake>.IsSerialized
                        && length == 2
                        )
                    {
                        return true;
                    }
                    if (messageType == Contract<TransmitRequest>.MessageType
                        && isSerialized == Contract<TransmitRequest>.IsSerialized)
                    {
                        int sampleLength = incomingData.ToInt32LE(18);
                        // The sample length at offset 18 plus 22 must equal the datagram size: a
                        // sample length of 100 matches only a 122-byte datagram.
                        if (sampleLength >= 0 && 22 + sampleLength == incomingData.Length)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs on the caller's thread and blocks: up to 2 s for the join reply, then up to 5
        /// handshake attempts of 1 s each, so a join that fails at the handshake takes about 7 s.
        /// </summary>
        JoinSessionResponse Join()
        {
            this.ConnectionState = ConnectionState.Joining;
            _joinResponse = null;

            JoinSessionRequest joinSessionRequest = new JoinSessionRequest()
                {
                    SessionID = SessionID,
                    DisplayName = DisplayName,
                    AvatarUrl = AvatarUrl,
                    UserID = UserID,
                    InGameName = InGameName,
                    InGameRegion = InGameRegion,
                    ClientVersion = ClientVersion,
                    AuthToken = AuthToken,
                    AccessToken = AccessToken,
                    CodecInfo = CodecInfo,
                    WebRTCType = MultiStreamType.None,
                };

            try
            {
                using (_joinResetEvent = new ManualResetEvent(false))
                {
                    // Send the join session request.
                    ConnectionState = ConnectionState.Connecting;
                    Logger.Info("Sending join session request...", new
                    {
                        joinSessionRequest.SessionID,
                        joinSessionRequest.DisplayName,
                        joinSessionRequest.AvatarUrl,
                        joinSessionRequest.ClientVersion,
                        joinSessionRequest.InGameName,
                        joinSessionRequest.InGameRegion
                    });
                    SendContract(joinSessionRequest);

                    // The wait result is ignored; _joinResponse decides between reply and timeout,
                    // so a reply arriving just after 2 s but before the read is still used.
                    _joinResetEvent.WaitOne(2000);
                    // Cleared under the lock before the using block disposes the event, so
                    // OnJoinSession skips Set instead of touching a disposed handle.
                    lock (_joinSync)
                    {
                        _joinResetEvent = null;
                    }
                }

                var joinResponse = _joinResponse;
                if (joinResponse == null)
                {
                    Logger.Warn("Join session request timed out.");
                    return new JoinSessionResponse()
                    {
                        Status = JoinSessionStatus.Timeout,
                    };
                }

                // A server refusal is returned with its own status; TryConnect then disposes the
                // client.
                if (joinResponse.Status != JoinSessionStatus.Success)
                {
                    Logger.Warn("Join session request failed.", new
                    {
                        joinResponse.Status
                    });
                    return _joinResponse;
                }

                // Record our client ID (as given by the voice server)
                ClientID = joinResponse.ClientID;

                // Handshake!
                this.ConnectionState = ConnectionState.Handshaking;
                using (_handshakeResetEvent = new ManualResetEvent(false))
                {
                    // Send the first few udp packets - if we don't get the response, just keep trying.
                    for (int i = 0; i < 5; i++)
                    {
                        // Reset before each attempt so a Set from an earlier attempt cannot end
                        // this wait early.
                        _handshakeResetEvent.Reset();
                        Logger.Info("Sending handshake packet...", new
                        {
                            Attempt = i + 1
                        });

                        SendHandshake();
                        if (0 == i)
                        {
                            // The incoming datagram processor is started once, right after the
                            // first handshake is sent; later attempts reuse it.
                            this.IncomingDataChannelProcessor.Start();
                        }
                        _handshakeResetEvent.WaitOne(1000);
                        // The state set by OnHandshake, not the wait result, ends the loop, so a
                        // reply that lands just after the 1 s wait still counts.
                        if (this.ConnectionState == ConnectionState.Connected)
                        {
                            break;
                        }
                    }
                }

                if (this.ConnectionState != ConnectionState.Connected)
                {
                    Logger.Warn("Handshake timed out!");
                    return new JoinSessionResponse()
                    {
                        Status = JoinSessionStatus.Timeout,
                    };
                }


                return joinResponse;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; the finally block clears both events and
                // the code after it picks the result.
                Logger.Error(ex);
            }
            finally
            {
                // Runs on every path, including the early returns, so no handler later signals an
                // event left over from this call.
                lock (_joinSync)
                {
                    _joinResetEvent = null;
                    _handshakeResetEvent = null;
                }
            }

            // After an exception, a stored non-success reply is reported as is; otherwise,
            // including a success reply followed by a failed handshake, the result is Timeout.
            var failedResponse = _joinResponse;
            return failedResponse != null && failedResponse.Status != JoinSessionStatus.Success
                   ? failedResponse
                   : new JoinSessionResponse
                   {
                       Status = JoinSessionStatus.Timeout
                   };
        }


        public void StartTransmit()
        {
            // Sends the request and returns without waiting for any answer.
            TransmitStartRequest transmitRequest = new TransmitStartRequest();
            this.SendContract(transmitRequest);
        }

        public void EndTransmit()
        {
            TransmitEndRequest transmitRequest = new TransmitEndRequest();
            this.SendContract(transmitRequest);
        }

        public void UpdateUser(string displayName, string avatarUrl, string ingameName, string ingameRegion)
        {
            // Sends the given values only; the client's own DisplayName and related properties
            // keep their old values.
            UpdateUserRequest updateUserRequest = new UpdateUserRequest()
            {
                DisplayName = displayName,
                AvatarUrl = avatarUrl,
                InGameName = ingameName,
                InGameRegion = ingameRegion,
            };

            this.SendContract(updateUserRequest);
        }

        uint GetNextSequenceNumber()
        {
            // Increments first, so the first value is 1. Once the counter exceeds uint.MaxValue −
            // 1000, both the counter and the returned value restart at 1, so the increment never
            // overflows.
            var next = ++_currentSequenceNumber;
            if (_currentSequenceNumber > (uint.MaxValue - 1000))
            {
                _currentSequenceNumber = next = 1;
            }

            return next;
        }

        /// <summary>
        /// Wraps one encoded frame in a 12-byte RTP header and sends it raw: first byte 0x80 means
        /// version 2 with no padding, extension or CSRC, then the payload type byte, the big-endian
        /// sequence and timestamp, and ClientID as the source identifier.
        /// </summary>
        public void Transmit(byte[] data)
        {
            var sequence = GetNextSequenceNumber();
            var rtpPacket = new byte[data.Length + 12];
            // Samples per packet: a 48000 Hz rate with 20 ms packets gives 960, so sequence 3 gets
            // timestamp 2880; the product wraps modulo 2^32 under unchecked.
            var sampleCount = CodecInfo.SampleRate * CodecInfo.PacketMilliseconds / 1000;
            rtpPacket[0] = 0x80;
            rtpPacket[1] = 0x6f; // opus not assigned payload type
            // Only the low 16 bits go into the header: counter value 65537 is sent as 1.
            rtpPacket.SetBytesBE(unchecked((ushort)(sequence & 0xffff)), 2);
            rtpPacket.SetBytesBE(unchecked(sequence * sampleCount), 4);
            rtpPacket.SetBytesBE(unchecked((uint)ClientID), 8);

            Buffer.BlockCopy(data, 0, rtpPacket, 12, data.Length);

            SendPacket(Message.FromRawOutgoing(rtpPacket));

            // Local loopback hands the frame straight to VoiceTransmission with SenderID 1 and
            // Timestamp 0, without going through the server; VoiceData is the caller's own array,
            // not a copy.
            if (LocalLoopbackEnabled)
            {
                OnVoiceTransmission(null,
                    new TransmitNotification()
                    {
                        SenderID = 1,
                        SequenceNumber = sequence,
                        Timestamp = 0,
                        VoiceData = data,
                        VoiceDataLength = data.Length

                    });
            }
        }

        #endregion

        void OnMessageReceived(object sender, MessageEventArgs messageEventArgs)
        {
            // Framed messages are ignored until IsConnected is true, and message types without a
            // registered dispatcher are dropped silently.
            if (!IsConnected)
            {
                return;
            }

            IContractDispatcher contractDispatcher = null;
            var contractType = messageEventArgs.Message.Header.MessageType;
            if (_contractDispatchers.TryGetValue(contractType, out contractDispatcher))
            {
                contractDispatcher.Dispatch(this, messageEventArgs.Message);
            }
        }
        #endregion
        /*----------------------API----------------------------------------------*/
        #region API

        public void SendChatMessage(string body)
        {
            var request = new ChatMessageRequest()
                {
                    Body = body
                };

            this.SendContract(request);
        }

        public void GetUserList()
        {
            // The reply, if any, arrives later through OnGetUsersResponse and the UserListUpdated
            // event.
            this.SendContract(new GetUsersRequest());
        }

        public void LeaveSession()
        {
            // Only sends the request; the socket stays open until Disconnect or Dispose.
            LeaveSessionRequest leaveSessionRequest = new LeaveSessionRequest();
            SendContract(leaveSessionRequest);
        }

        #endregion
        /*------------------------Event Handlers----------------------------------*/
        #region Event Handlers
        void OnDisconnected(object sender, SocketDisconnectEventArgs e)
        {
            // DisconnectedSession is raised only if the session had reached Connected, so a drop
            // during join or handshake does not raise it; the state becomes Disconnected either
            // way, after the handlers run.
            if (this.ConnectionState == ConnectionState.Connected && this.DisconnectedSession != null)
            {
                DisconnectedSession(this, e);
            }

            this.ConnectionState = ConnectionState.Disconnected;
        }
        #endregion
        /*----------------------Cleanup-------------------------------------------*/
        #region Cleanup

        public override void Dispose()
        {
            // _isDisposing is inherited; when it is set, repeat calls return at once.
            if(_isDisposing)
            {
                return;
            }

            try
            {
                if (null != _handshakeThread)
                {
                    try
                    {
                        // The thread sleeps 100 ms per loop, so a 200 ms join normally covers a
                        // full pass; if it has not ended by then, it is aborted.
                        _stopHandshakeThread = true;
                        if (!_handshakeThread.Join(200))
                        {
                            Logger.Warn("Handshake thread failed to exit cleanly, aborting...");
                            _handshakeThread.Abort();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Failed to abort handshake thread!");
                    }
                }

                // The base socket is disposed after the keep-alive thread is stopped. Errors from
                // either step are logged and not rethrown.
                base.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to cleanly dispose NorsaRexClient!");
            }
        }

        #endregion
        /*--------------------Handshake Thread------------------------------------*/
        #region Handshake Thread

        [DebuggerStepThrough]
        void HandshakeThread()
        {
            // The first keep-alive is due 15 s after start, since the loop waits until 10 s have
            // passed since nextHandshake, which begins 5 s ahead; afterwards it fires every 10 s,
            // checked every 100 ms. While IsConnected is false, nextHandshake is left unchanged,
            // so a send follows on the first tick after the connection returns.
            var nextHandshake = DateTime.UtcNow.AddSeconds(5);

            while (!_stopHandshakeThread)
            {
                try
                {
                    Thread.Sleep(100);
                    if(DateTime.UtcNow - nextHandshake < _handshakeInterval)
                    {
                        continue;
                    }

                    if (!IsConnected)
                    {
                        continue;
                    }

                    nextHandshake = DateTime.UtcNow;
                    DoHandshake();
                }
                catch (ThreadAbortException)
                {
                    // Intentional - fired when thread is being aborted
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "[VoiceClient] Handshake thread error");
                }
            }
        }

        void DoHandshake()
        {
            try
            {
                // Sends a timed handshake and a one-byte TestContract. If either send throws, the
                // client disconnects with FailedKeepAlive instead of letting the thread keep
                // retrying.
                SendHandshake();
                SendContract(new TestContract()
                    {
                        Message = new byte[1],
                    });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to send handshake! Disconnecting...");
                Disconnect(SocketDisconnectReason.FailedKeepAlive);
            }
        }
        #endregion
    }
}
