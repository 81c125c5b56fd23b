using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when an exception occurs while performing a file translation
    /// operation.
    /// </summary>
    public class FileTranslationException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public FileTranslationException()
            : base()
        {
        }
        /// <summary>
        /// Message constructor
        /// </summary>
        public FileTranslationException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Constructor that accepts a message and inner exception
        /// </summary>
        public FileTranslationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Constructor that accepts the serialization info and the context
        /// </summary>
        protected FileTranslationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
