using System.IO;
using ProtoBuf.Meta;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Serialization settings for all incoming contracts.
    /// 
    /// This is how to prepare contracts in advance (before calling FromMessage statically)
    /// Serializer.PrepareSerializer&lt;YourContract&gt;();
    /// </summary>
    public sealed class ContractSerializer
    {
        /// <summary>
        /// Prepares a serializer/deserializer for the type. This is for when you are using
        /// multi threaded code that uses the same type - multiple threads can block on
        /// the same building of a serializer type.
        /// 
        /// Preparing one thread before you start multi-threading is the best method
        /// </summary>
        /// <typeparam name="T"></typeparam>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void PrepareSerializer<T>()
        {
            ProtoBuf.Serializer.PrepareSerializer<T>();
        }

        /// <summary>
        /// Serialize/writes a contract to a stream.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="destination"></param>
        /// <param name="instance"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Serialize<T>(Stream destination, T instance)
        {
            if(instance != null)
            {
                ContractSerializer.Model.Serialize(destination, instance);
            }
        }

        /// <summary>
        /// Deserializes/reads a contract from a stream.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Deserialize<T>(Stream source)
        {
            return (T) ContractSerializer.Model.Deserialize(source, null, typeof(T));
        }

        static TypeModel model;

        /// <summary>
        /// Get the  serializer/deserializer for contracts.
        /// </summary>
        public static TypeModel Model
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return model ?? RuntimeTypeModel.Default; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { model = value; }
        }
    }
}
