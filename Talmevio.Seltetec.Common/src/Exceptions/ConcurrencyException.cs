using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Exception that happens when actions cause concurrency issues
    /// </summary>
    [Serializable]
    public class ConcurrencyException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConcurrencyException()
            : base()
        {
        }
        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public ConcurrencyException(string message)
            : base(message)
        {
        }
        /// <summary>
        ///  Constructor that accepts the serialization info and the context
        /// </summary>
        public ConcurrencyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public ConcurrencyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
