/*
 * Converts a parsed JSON object into a contract of type T and hands it to the callback only when
 * conversion succeeds and Validate returns true. Conversion errors are logged and the message is
 * dropped rather than rethrown.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Dratavo.Logging;
using Dratavo.SocketInterface;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Dispatcher intended to be implemented by generic class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class WebSocketContractDispatcher<T> : IWebSocketContractDispatcher where T : Contract<T>, new()
    {
        private readonly Action<T> callback;

        private readonly string typeName;
        public string TypeName { get { return typeName; } }

        public WebSocketContractDispatcher(Action<T> callback)
        {
            this.callback = callback;
            this.typeName = typeof(T).Name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispatch(JObject obj)
        {
            // Stays null if ToObject throws, so the check below skips the callback.
            T instance = default(T);
            try
            {
                instance = obj.ToObject<T>();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex,"Got bad message [" + typeName + "]", null);
            }

            // Drops the message when conversion failed or Validate rejects it; only a conversion
            // failure is logged.
            if (instance != null && instance.Validate())
            {
                callback.Invoke(instance);
            }
        }
    }
}
