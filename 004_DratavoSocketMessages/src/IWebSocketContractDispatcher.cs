/*
 * Declares a dispatcher contract for web-socket messages that arrive already parsed into a
 * JObject.
 */
namespace Dratavo.SocketMessages
{
    using Newtonsoft.Json.Linq;

    public interface IWebSocketContractDispatcher
    {
        void Dispatch(JObject message);

        string TypeName { get; }
    }
}
