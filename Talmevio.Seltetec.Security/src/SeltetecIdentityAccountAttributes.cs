namespace Talmevio.Seltetec.Security {
    /// <summary>
    /// This class defines the names of all of the supported
    /// account attributes in the SeltetecIdentity objects that are
    /// returned from various methods in the service.
    ///
    /// Account attributes cannot be changed at runtime.
    /// </summary>
    public class SeltetecIdentityAccountAttributes {
        /// <summary>
        /// The SID for this identity.
        /// </summary>
        public const string Sid = "sid";

        /// <summary>
        /// The object class for this identity.
        /// Use the AuthenticatedIdentityTypes class to reference supported values.
        /// </summary>
        public const string ObjectClass = "objectClass";

        /// <summary>
        /// A list of Groups to which this identity belongs.
        /// </summary>
        public const string Groups = "Groups";
    }
}
