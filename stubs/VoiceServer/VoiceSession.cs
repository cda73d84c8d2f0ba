/*
 * Stand-in for the voice server program's session handling (not in the repo): one voice session kept in
 * memory. Answers JoinSessionRequest (the connection's id is the client id), echoes the UDP Handshake,
 * relays RTP voice packets to the other members as they arrived, answers GetUsersRequest, relays chat,
 * applies UpdateUserRequest and tells the others, and tells the others when a member leaves or drops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Dratavo.SocketInterface;
using Dratavo.SocketMessages;
using NorsaRex.Contracts;

namespace VoiceServer
{
    public class VoiceSession
    {
        private class Member
        {
            public ServerSocketInterface Connection;
            public VoiceSessionMember Info;
        }

        private readonly Dictionary<int, IContractDispatcher> dispatchers = new Dictionary<int, IContractDispatcher>();
        private readonly ConcurrentDictionary<int, Member> members = new ConcurrentDictionary<int, Member>();

        public VoiceSession(SocketServer server)
        {
            Add<JoinSessionRequest>(OnJoin);
            Add<Handshake>((c, m) => c.SendPacket(new Handshake()));
            Add<GetUsersRequest>(OnGetUsers);
            Add<ChatMessageRequest>(OnChat);
            Add<UpdateUserRequest>(OnUpdateUser);
            Add<LeaveSessionRequest>((c, m) => Remove(c));

            server.ClientAccepted += client =>
            {
                client.MessageReceived += OnMessageReceived;
                client.Disconnected += (s, e) => Remove(client);
            };
            server.PacketReceived += OnVoice;
        }

        private void Add<T>(Action<ServerSocketInterface, T> handler) where T : Contract<T>, new()
        {
            dispatchers.Add(Contract<T>.MessageType, new ContractDispatcher<T>((s, m) => handler((ServerSocketInterface)s, m)));
        }

        private void OnMessageReceived(object sender, MessageEventArgs e)
        {
            IContractDispatcher dispatcher;
            if (dispatchers.TryGetValue(e.Message.Header.MessageType, out dispatcher))
            {
                dispatcher.Dispatch((ServerSocketInterface)sender, e.Message);
            }
        }

        private IEnumerable<Member> Others(ServerSocketInterface client)
        {
            return members.Values.Where(m => m.Connection != client).ToList();
        }

        private void OnJoin(ServerSocketInterface client, JoinSessionRequest request)
        {
            var info = new VoiceSessionMember
            {
                ID = client.ClientID,
                DisplayName = request.DisplayName,
                AvatarUrl = request.AvatarUrl,
                InGameName = request.InGameName,
                InGameRegion = request.InGameRegion,
            };
            members[client.ClientID] = new Member { Connection = client, Info = info };

            client.SendContract(new JoinSessionResponse
            {
                Status = JoinSessionStatus.Success,
                ClientID = client.ClientID,
                Users = members.Values.Select(m => m.Info).ToArray(),
                Type = VoiceInstanceType.AdHoc,
                Timestamp = DateTime.UtcNow,
            });

            foreach (var other in Others(client))
            {
                other.Connection.SendContract(new UserJoinedNotification { User = info, Timestamp = DateTime.UtcNow });
            }
        }

        private void OnGetUsers(ServerSocketInterface client, GetUsersRequest request)
        {
            client.SendContract(new GetUsersResponse
            {
                Users = members.Values.Select(m => m.Info).ToArray(),
                SessionType = VoiceInstanceType.AdHoc,
                Timestamp = DateTime.UtcNow,
            });
        }

        private void OnChat(ServerSocketInterface client, ChatMessageRequest request)
        {
            if (!members.ContainsKey(client.ClientID))
            {
                return;
            }

            foreach (var other in Others(client))
            {
                other.Connection.SendContract(new ChatMessageNotification { SenderID = client.ClientID, Body = request.Body, Timestamp = DateTime.UtcNow });
            }

            client.SendContract(new ChatMessageResponse { Status = ChatMessageStatus.Successful, ClientID = request.ClientID, Timestamp = DateTime.UtcNow });
        }

        private void OnUpdateUser(ServerSocketInterface client, UpdateUserRequest request)
        {
            Member member;
            if (!members.TryGetValue(client.ClientID, out member))
            {
                return;
            }

            var info = member.Info;
            info.DisplayName = request.DisplayName ?? info.DisplayName;
            info.AvatarUrl = request.AvatarUrl ?? info.AvatarUrl;
            info.InGameName = request.InGameName ?? info.InGameName;
            info.InGameRegion = request.InGameRegion ?? info.InGameRegion;

            var notification = new UserUpdatedNotification
            {
                ID = info.ID,
                DisplayName = info.DisplayName,
                AvatarUrl = info.AvatarUrl,
                InGameName = info.InGameName,
                InGameRegion = info.InGameRegion,
            };
            foreach (var other in Others(client))
            {
                other.Connection.SendContract(notification);
            }
        }

        /// <summary>
        /// RTP: 12-byte header (sequence and timestamp big-endian, the sender's id as SSRC), payload after it;
        /// relayed as it arrived, the raw voice packet the clients read.
        /// </summary>
        private void OnVoice(ServerSocketInterface client, byte[] packet)
        {
            if ((packet[0] & 0xc0) != 0x80 || !members.ContainsKey(client.ClientID))
            {
                return;
            }

            foreach (var other in Others(client))
            {
                var eventArgs = other.Connection.OutgoingDataChannelProcessor.EventArgs;
                if (eventArgs != null && eventArgs.RemoteEndPoint != null)
                {
                    other.Connection.SendPacket(Message.FromRawOutgoing(packet));
                }
            }
        }

        private void Remove(ServerSocketInterface client)
        {
            Member member;
            if (!members.TryRemove(client.ClientID, out member))
            {
                return;
            }

            foreach (var other in Others(client))
            {
                other.Connection.SendContract(new UserLeftNotification { UserID = client.ClientID, Timestamp = DateTime.UtcNow });
            }
        }
    }
}
