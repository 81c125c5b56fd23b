namespace Talmevio.Seltetec.Common.Version
{
    using System;
    using global::System.ServiceModel.Dispatcher;

    /// <summary>
    /// Shares information about the SELTETEC Version used by a client (or server).
    /// The <see cref="VersionedMessageReceived"/> event publishes any <see cref="IVersionedMessage"/> instances
    /// which are passed to service methods with the applied attribute. This is specifically implemented as an
    /// <see cref="IParameterInspector"/>.
    ///
    /// ENSURE ANY EventArgs EXTENSION ARE IMMUTABLE FOR THREAD SAFE PURPOSES
    /// </summary>
    public interface IVersionedMessageMonitor
    {
        /// <summary>
        /// Events raised with any IVersionedMessage messages inspected by this assembly .
        /// </summary>
        event EventHandler<VersionedMessageEventArgs> VersionedMessageReceived;

        /// <summary>
        /// A simple getter to return the parameter inspector of the monitor.
        /// </summary>
        IParameterInspector ParameterInspector { get; }
    }
}
