using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when a version compatibility issue arises
    /// </summary>
    public class VersionCompatibilityException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public VersionCompatibilityException(): base()
        {
        }
        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public VersionCompatibilityException(string message): base(message)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public VersionCompatibilityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        protected VersionCompatibilityException(SerializationInfo info, StreamingContext context) :
            base(info,context)
        {            
        }
    }
}
