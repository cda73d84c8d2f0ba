/*
 * Declares a bit-flag enum for message direction and two dispatcher contracts, one taking a socket
 * interface with a string or Message, the other a JObject; warning 1591 stays off until the
 * closing restore.
 */
#pragma warning disable 1591

namespace Dratavo.SocketMessages
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;

    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;
    using ProtoBuf;
    using Dratavo.SocketInterface;
    using Dratavo.Logging;
    using System.Diagnostics.Contracts;








#region Enums

    /// <summary>
    /// Aliases share bits: ServerBound and ClientToHost equal Request (1), while ClientBound and
    /// HostToClient equal Response|Notification (2|4 = 6).
    /// </summary>
    [Flags]
    public enum ServiceContractDirection : int
    {
        Unknown = 0,
        Request = 1,
        Response = 2,
        Notification = 4,
        ServerBound = Request,
        ClientToHost = Request,
        ClientBound = Response | Notification,
        HostToClient = Response | Notification,
        /// <summary>
        /// Embedded sits at bit 16, apart from the direction bits, so it can be OR'd with any of
        /// them.
        /// </summary>
        Embedded = 65536
    }













#endregion

#region Contracts

    public interface IContractDispatcher
    {
        void Dispatch(ISocketInterface socketInterface, string message);
        void Dispatch(ISocketInterface socketInterface, Message message);

        string TypeName { get; }
    }

    #endregion
    public interface IWebSocketContractDispatcher
    {
        void Dispatch(JObject message);

        string TypeName { get; }
    }















}












#pragma warning restore 1591
