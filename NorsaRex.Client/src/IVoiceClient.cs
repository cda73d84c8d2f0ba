using System;
using Dratavo.SocketInterface;

namespace NorsaRex.Client
{
    /// <summary>
    /// A voice connection as its owner sees it.
    /// </summary>
    public interface IVoiceClient
    {
        bool IsConnected { get; }

        int Port { get; }

        void Disconnect(SocketDisconnectReason reason);

        event EventHandler<SocketDisconnectEventArgs> Disconnected;
    }
}
