using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when attempting to access an SELTETEC environment that has been disabled.
    /// </summary>
    public class EnvironmentDisabledException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public EnvironmentDisabledException(): base()
        {
        }
        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public EnvironmentDisabledException(string message): base(message)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public EnvironmentDisabledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        public EnvironmentDisabledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
