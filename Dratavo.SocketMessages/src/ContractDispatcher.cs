using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dratavo.Logging;
using Dratavo.SocketInterface;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Dispatch a Json message object by mapping the TypeID to a ContractDispatcher. The dispatcher is a class 
    /// that contains a lambda function that takes the parsed Json string and tries to convert it to a Contract.
    /// 
    /// Before dispatching a message, a dispatcher handler is added to this class which lets the user supply the 
    /// lambda function to execute. The lambda function will convert the json string into a contract type and call
    /// user code with that contract. It will always be a Contract subclass.
    /// </summary>
    public static class ContractDispatcher
    {

        private static readonly Dictionary<int, IContractDispatcher> HandlersByType = new Dictionary<int, IContractDispatcher>();

        /// <summary>
        /// Add dispatcher that calls the given callback when a message is received.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="handler"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddContractDispatcher<T>(Action<ISocketInterface, T> handler)
            where T : Contract<T>, new()
        {
            int msgType = Contract<T>.MessageType;
            IContractDispatcher dispatcher = new ContractDispatcher<T>(handler);

            // Check if exist before adding it
            if (HandlersByType.ContainsKey(msgType))
            {
                Logger.Info("Dispatch to old message? Type changed? " + typeof(T).Name);
            }

            HandlersByType[msgType] = dispatcher;
        }

        /// <summary>
        /// Try to dispatch a contract message.
        /// </summary>
        /// <param name="message"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void TryDispatch(ISocketInterface socketInterface, Message message)
        {
            IContractDispatcher dispatcher = null;
            if (HandlersByType.TryGetValue(message.Header.MessageType, out dispatcher))
            {
                dispatcher.Dispatch(socketInterface, message);
            }
        }

        /// <summary>
        /// Try to dispatch json message by first converting it to a JsonMessage and then invoking the lambda.
        /// 
        /// This method is used by the contracts that receive Json messages.
        /// </summary>
        /// <param name="json"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void TryDispatch(ISocketInterface socketInterface, string json)
        {
            JsonMessage jsonMessage;
            try
            {
                jsonMessage = JsonConvert.DeserializeObject<JsonMessage>(json);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Could not dispatch json message", new { json });
                return;
            }

            try
            {
                IContractDispatcher dispatcher = null; 
                if (HandlersByType.TryGetValue(jsonMessage.TypeID, out dispatcher))
                {
                    dispatcher.Dispatch(socketInterface, json);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Could not dispatch json message", new { json });
            }
        }
    }

    
    /// <summary>
    /// Dispatcher intended to be implemented by generic class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ContractDispatcher<T> : IContractDispatcher where T : Contract<T>, new()
    {
        private readonly Action<ISocketInterface, T> handler;

        private readonly string typeName;
        public string TypeName { get { return typeName; } }
        

        public ContractDispatcher(Action<ISocketInterface, T> callback)
        {
            this.handler = callback;
            this.typeName = typeof(T).Name;
        }

        public void Dispatch(ISocketInterface socketInterface, string jsonMessage)
        {
            JsonMessage<T> jsonObject = JsonConvert.DeserializeObject<JsonMessage<T>>(jsonMessage);

            // verify instance
            if (jsonObject.Body == null || !jsonObject.Body.Validate())
            {
                Logger.Debug("Got bad message  [" + typeName + "]", null);
                return;
            }

            handler(socketInterface, jsonObject.Body);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispatch(ISocketInterface socketInterface, Message message)
        {
            T instance = null;

            try
            {

                if (Contract<T>.IsSerialized != message.Header.IsSerialized)
                {
                    Logger.Debug("Got bad message, not deserializing", null);
                    return;
                }

                // create instance
                if (message.Header.IsSerialized)
                {
                    instance = Contract<T>.FromMessage(message, socketInterface.EncryptionAlgorithm);
                }
                else
                {
                    instance = new T();
                    instance.ParseMessage(message);
                }
                

                // verify instance
                if (!instance.Validate())
                {
                    Logger.Debug("Got bad message  [" + typeName + "]", null);
                    return;
                }

            }
            catch (ContractParserException ex)
            {
                Logger.Debug(ex, "Got bad message [" + typeName + "]", null);
                return;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex,"Got bad message [" + typeName + "]", null);
                return;
            }

            // send message
            if (instance != null)
            {
                handler.Invoke(socketInterface, instance);
            }
        }
    }
}
