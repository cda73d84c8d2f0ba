using System;

namespace Dratavo.CloudServices.Client
{
    public enum ServiceResultStatus
    {
        Successful = 1,

        /// <summary>
        /// Service call resulted in a managed exception on the server end.
        /// </summary>
        Fault = 2,

        /// <summary>
        /// General error has occured on the communication channel.
        /// </summary>
        Communication = 3,

        /// <summary>
        /// Generic exception occurred. Anything that isn't spoken for already.
        /// </summary>
        Exception = 4,

        /// <summary>
        /// A security issue has come up during communication.
        /// </summary>
        Security = 5,
    }
}
