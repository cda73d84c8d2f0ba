/*
 * Event data that carries the single Message the raised event is about.
 */
using System;

namespace Dratavo.SocketInterface
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; private set; }
    }
}
