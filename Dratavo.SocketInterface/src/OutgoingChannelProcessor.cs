/*
 * Send-only channel processor. All sending behaviour comes from the base class, and any attempt to
 * process a receive throws NotSupportedException.
 */
using System;
using System.Net.Sockets;
using Dratavo.Logging;
using System.Runtime.Remoting.Messaging;

namespace Dratavo.SocketInterface
{
	public class OutgoingChannelProcessor : BaseChannelProcessor
	{
		public OutgoingChannelProcessor(BaseSocketInterface socketInterface, ISocketEventArgsPool socketEventArgsPool, SocketAsyncEventArgs e, ChannelType type, Socket socket) 
			: base(socketInterface, socketEventArgsPool, e, type, socket)
		{
		}

        public override void ProcessReceive(SocketAsyncEventArgs e)
        {
            throw new NotSupportedException();
        }

	}
}
