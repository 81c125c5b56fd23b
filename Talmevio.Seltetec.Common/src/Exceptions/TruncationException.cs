using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when a truncation error is expected to occur during the processing of a data transfer business object transformation.
    /// </summary>
    [Serializable]
    public class TruncationException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public TruncationException()
            : base()
        {
        }
        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public TruncationException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public TruncationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        public TruncationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
