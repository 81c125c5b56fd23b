using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Exception that happens when the a feature attempts to reach out to an oustide server
    /// resource and the communication could not be established.
    /// </summary>
    [Serializable]
    public class ExternalServiceConnectionException : ApplicationException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExternalServiceConnectionException()
            : base()
        {
        }

        /// <summary>
        /// Message constructor
        /// </summary>
        public ExternalServiceConnectionException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public ExternalServiceConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        public ExternalServiceConnectionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }    

        /// <summary>
        /// Constructor - accepting service name
        /// </summary>
        public ExternalServiceConnectionException(string extServiceName, string message) : base(message)
        {
            // The extServiceName comes first, ahead of the message, which tells this overload
            // apart from (message, innerException).
            this.serviceName = extServiceName;
        }


        /// <summary>
        /// Constructor that accepts the service name, a message and the inner exception.
        /// </summary>
        public ExternalServiceConnectionException(string extServiceName, string message, Exception innerException)
            : base(message, innerException)
        {
            this.serviceName = extServiceName;
        }

        /// <summary>
        /// Set only by the constructors that take a service name; otherwise empty. It is not
        /// written by the serialization constructor, so it is lost in a serialization round trip.
        /// </summary>
        private readonly string serviceName = string.Empty;
 
    }
}
