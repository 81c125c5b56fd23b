using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// This exception is raised when accessing a particular piece of data yields no results.
    /// </summary>
    [Serializable]
    public class DataNotFoundException : ApplicationException
    {
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        protected DataNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public DataNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public DataNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DataNotFoundException()
            : base()
        {
        }
    }
}
