using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Exception that happens when aysnchronous processing has been terminated due to
    /// the cessation of a concurrent processing thread.
    /// </summary>
    public class AsyncTerminatedException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AsyncTerminatedException()
            : base()
        {
        }

        /// <summary>
        /// Message constructor
        /// </summary>
        public AsyncTerminatedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor that accepts a stream and the context associated with this exception.
        /// </summary>
        public AsyncTerminatedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>            
        public AsyncTerminatedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
