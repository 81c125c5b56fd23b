using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common.Exceptions
{
    /// <summary>
    /// Raised when a request is made to perform an action we are not allowed to perform.
    /// </summary>
    [Serializable]
    public class SecurityException : ApplicationException
    {
        /// <summary>
        /// These default to empty strings, and only the rightName and location constructor sets
        /// them.
        /// </summary>
        private string rightName = "";
        private string location = "";
        /// <summary>
        /// Constructor that accepts serialization info and context
        /// </summary>
        protected SecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructor that accepts a right name, location and a message
        /// </summary>
        public SecurityException(string rightName, string location, string message)
            : base(message)
        {
            // Values are stored as given, so null is kept if passed.
            this.rightName = rightName;
            this.location = location;
        }

        /// <summary>
        /// Constructor that accepts a message and the inner exception
        /// </summary>
        public SecurityException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Constructor that accepts a message
        /// </summary>
        public SecurityException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SecurityException()
            : base()
        {
        }
    }
}
