using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when a problem occurs loading the configuration data
    /// </summary>
    public class ConfigurationLoadException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfigurationLoadException(): base()
        {
        }

        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public ConfigurationLoadException(string message): base(message)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public ConfigurationLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        protected ConfigurationLoadException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}
