namespace Talmevio.Seltetec.Common.Version
{
    using global::System;

    /// <summary>
    /// This class is used to pass an SELTETEC version to subscribing event handlers; it is also a return type,
    /// which the publising <see cref="VersionedMessageMonitor"/> uses to determine whether the message
    /// sender implements a version which is compatible with this subscriber's SELTETEC version.
    ///
    /// For an example subscriber see <see cref="EnsureCompatibleVersionAttribute"/>.
    /// </summary>
    public class VersionedMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance with the specified SELTETEC version.
        /// <see cref="IsCompatible"/> is initialised to <c>true</c>.
        /// Setting <see cref="IsCompatible"/> to false will cause the monitor
        /// to raise a <see cref="FaultException"/> back to the client.
        /// </summary>
        /// <param name="createdByVersion">The version of the request message.</param>
        public VersionedMessageEventArgs(string createdByVersion)
        {
            // The version is stored exactly as the client sent it, which may be null. A handler
            // that passes it to IsVersionCompatible gets false for null.
            CreatedByVersion = createdByVersion;
            // Requests are accepted by default. A subscribed handler must set this to false to
            // reject one, and if no handler is subscribed no fault is ever raised.
            IsCompatible = true;
        }

        /// <summary>
        /// Read-only to handlers, so each handler in the chain sees the same version.
        /// </summary>
        public string CreatedByVersion { get; private set; }

        /// <summary>
        /// Settable by any handler. Once a handler sets it to false, the monitor throws straight
        /// away, and later handlers don't run.
        /// </summary>
        public bool IsCompatible { get; set; }
    }
}
