using System;

namespace Dratavo.SocketMessages
{

    /// <summary>
    /// Annotates a contract for a service as a "ServiceContract" - used to let other contract users know what the contract intention is.
    /// </summary>
    public class ServiceContractAttribute : Attribute
    {
        ServiceContractDirection direction;
        public ServiceContractDirection Direction { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return direction; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { direction = value; } }

        string name;
        public string Name { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return name; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { name = value; } }

        /// <summary>
        /// Default constructor - default to full service for backwards compatibility.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServiceContractAttribute()
            : base()
        {
        }

        /// <summary>
        /// Overwrite the service contract name - useful for versioning (ProtobufTestClient1212)...
        /// </summary>
        /// <param name="name"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServiceContractAttribute(string name)
            : base()
        {
            this.Name = name;
        }

        /// <summary>
        /// Setup direction etc, default to full service for backwards compatibility.
        /// </summary>
        /// <param name="direction"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ServiceContractAttribute(ServiceContractDirection direction, string name = null)
            : base()
        {
            this.Name = name;
            this.Direction = direction;
        }
    }
}
