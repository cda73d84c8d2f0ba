/*
 * Declares a dispatcher contract that takes either a raw string or a framed message, along with
 * combinable direction flags.
 */
namespace Dratavo.SocketMessages
{
    using System;

    public interface IContractDispatcher
    {
        void Dispatch(Dratavo.SocketInterface.ISocketInterface socketInterface, string message);

        void Dispatch(Dratavo.SocketInterface.ISocketInterface socketInterface, Dratavo.SocketInterface.Message message);

        string TypeName { get; }
    }

    [Flags]
    public enum ServiceContractDirection
    {
        /// <summary>
        /// This sits on a high bit apart from the direction bits, so it can be combined with one of
        /// them: Request | Embedded = 65537.
        /// </summary>
        Embedded = 65536,
        Notification = 4,
        Request = 1,
        Response = 2,
        Unknown = 0
    }
}
