using System;

namespace Dratavo.SocketMessages
{
    /// <summary>
    /// Thrown when a contract cannot be parsed from a message.
    /// </summary>
    public class ContractParserException : Exception
    {
        /// <param name="message"></param>
        public ContractParserException(String message) :
            base(message)
        {
        }
    }
}
