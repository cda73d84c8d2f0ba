using System;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// C# 3 event argument wrapper for custom .net triggered events 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : EventArgs
    {
        public T Value;

        /// <summary>
        /// C# 3 event argument wrapper for custom .net triggered events with a data type 
        /// </summary>
        /// <param name="value"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EventArgs(T value) : base()
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// C# 3 event argument wrapper for custom .net triggered events 
    /// </summary>
    /// <typeparam name="TA"></typeparam>
    /// <typeparam name="TB"></typeparam>
    public class EventArgs<TA,TB> : EventArgs
    {
        public TA Value1;
        public TB Value2;

        /// <summary>
        /// C# 3 event argument wrapper for custom .net triggered events with a data type 
        /// </summary>
        /// <param name="value1"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EventArgs(TA value1, TB value2) : base()
        {
            this.Value1 = value1;
            this.Value2 = value2;
        }
    }

    /// <summary>
    /// C# 3 event argument wrapper for custom .net triggered events 
    /// </summary>
    /// <typeparam name="TA"></typeparam>
    /// <typeparam name="TB"></typeparam>
    public class EventArgs<TA,TB,TC> : EventArgs
    {
        public TA Value1;
        public TB Value2;
        public TC Value3;

        /// <summary>
        /// C# 3 event argument wrapper for custom .net triggered events with a data type 
        /// </summary>
        /// <param name="value1"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EventArgs(TA value1, TB value2, TC value3) : base()
        {
            this.Value1 = value1;
            this.Value2 = value2;
            this.Value3 = value3;
        }
    }
}
