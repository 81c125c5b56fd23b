using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    [Serializable]
    public class FacadeWcfSession : FacadeSession, ISerializable
    {
        /// <summary>
        /// domainId, userName and facadeSessionUsername are all passed through unchanged to
        /// FacadeSession.
        /// </summary>
        internal FacadeWcfSession(int domainId, string userName, string facadeSessionUsername) : base(domainId, userName, facadeSessionUsername)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeWcfSession"/> class. This constructor is used when the session is being deserialized.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">An object containing the source and destination of the serialized stream that is associated with this object.</param>
        protected FacadeWcfSession(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Used by the serializer to convert the type to its serialized form
        /// </summary>
        /// <param name="info">SerializationInfo</param>
        /// <param name="context">StreamingContext</param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The explicit interface member forwards to the GetObjectData method that
            // FacadeSession exposes.
            this.GetObjectData(info, context);
        }
    }
}
