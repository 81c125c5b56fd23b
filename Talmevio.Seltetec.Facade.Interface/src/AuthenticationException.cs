using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
    /// <summary>
    /// Thrown for authentication failures in the facade contract. Only the four standard exception
    /// constructors are declared, so the serialization constructor lets the type cross remoting or
    /// binary-serialization boundaries; any field added later would also need GetObjectData to
    /// survive that trip.
    /// </summary>
    [Serializable]
    public class AuthenticationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationException"/> class.
        /// </summary>
        public AuthenticationException() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error. </param>
        public AuthenticationException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception. If the <i>inner</i> parameter is not null, the current exception is raised in a catch block that handles the inner exception. </param>
        public AuthenticationException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        public AuthenticationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
