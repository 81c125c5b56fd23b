namespace Talmevio.Seltetec.Common.Version
{
    using global::System;
    using global::System.Globalization;
    using global::System.ServiceModel;
    using global::System.ServiceModel.Dispatcher;

    /// <summary>
    /// This singleton is used to share information about the SELTETEC Version used by a client (or server).
    /// The <see cref="VersionedMessageReceived"/> event publishes any <see cref="IVersionedMessage"/> instances
    /// which are passed to service methods with the applied attribute. This is specifically implemented as an
    /// <see cref="IParameterInspector"/>.
    ///
    /// ENSURE ANY EventArgs EXTENSION ARE IMMUTABLE FOR THREAD SAFE PURPOSES
    /// </summary>
    public class VersionedMessageMonitor : IVersionedMessageMonitor
    {
        /// <summary>
        /// Lazily created and held for the life of the AppDomain. Handlers attached to it are never
        /// released unless they are explicitly removed.
        /// </summary>
        private static IVersionedMessageMonitor instance;
        private static readonly object instanceLock = new object();

        private readonly object versionedMessageReceivedLock = new object();
        private EventHandler<VersionedMessageEventArgs> versionedMessageReceived;

        /// <summary>
        /// For service side behaviour: the <see cref="VersionedMessageMonitor.VersionParameterInspector"/>
        /// is created and exposed by the ParameterInspector property to inspect any
        /// incoming <see cref="IVersionedMessage"/> instances passed to methods with the applied
        /// <see cref="EnsureCompatibleVersionAttribute"/> attribute.
        /// </summary>
        private VersionedMessageMonitor()
        {
            // The inspector holds this monitor so it can read the private handler field directly.
            // Using the field instead of the event lets it call handlers one at a time.
            ParameterInspector = new VersionParameterInspector(this);
        }

        /// <summary>
        /// Ensures thread-safe singleton.
        /// </summary>
        public static IVersionedMessageMonitor Instance
        {
            // Double-checked locking: only the first call takes the lock. The second null check
            // stops two threads from building separate monitors, which would split subscribers
            // from the inspector.
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = new VersionedMessageMonitor();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Events raised with any IVersionedMessage messages inspected by this assembly .
        /// </summary>
        public event EventHandler<VersionedMessageEventArgs> VersionedMessageReceived
        {
            add
            {
                // Locked so that concurrent subscriptions don't lose each other in the delegate
                // combine.
                lock (this.versionedMessageReceivedLock)
                {
                    versionedMessageReceived += value;
                }
            }
            remove
            {
                lock (this.versionedMessageReceivedLock)
                {
                    versionedMessageReceived -= value;
                }
            }
        }        

        /// <summary>
        /// A simple getter to return the <see cref="VersionParameterInspector" />.
        /// </summary>
        public IParameterInspector ParameterInspector { get; private set; }

        /// <summary>
        /// The implementation of <see cref="IParameterInspector"/> used to inspect any
        /// incoming <see cref="IVersionedMessage"/> instances passed to methods with the applied
        /// <see cref="EnsureCompatibleVersionAttribute"/>.
        /// </summary>
        private class VersionParameterInspector : IParameterInspector
        {
            public VersionedMessageMonitor Monitor { get; private set; }

            public VersionParameterInspector(VersionedMessageMonitor monitor)
            {
                if (monitor == null)
                {
                    throw new ArgumentNullException("monitor");
                }

                Monitor = monitor;
            }

            /// <summary>
            /// Runs once per call before the operation executes, and may be called concurrently for
            /// parallel requests. Returning null means AfterCall gets no correlation state.
            /// </summary>
            public object BeforeCall(string operationName, object[] inputs)
            {
                if (inputs != null)
                {
                    foreach (var input in inputs)
                    {
                        // Every input that implements the interface is checked separately. A call
                        // with two versioned arguments raises the event twice and can fail on
                        // either one.
                        if (input is IVersionedMessage message)
                        {
                            // BEFORE the calling metod, notify our event handlers, of the version used
                            // by the client
                            var createdByVersion = message.CreatedByVersion;
                            // A new args object is made for each input, so one request's verdict
                            // never leaks into another request.
                            var args = new VersionedMessageEventArgs(createdByVersion);
                            // Copying the field to a local takes a snapshot. Handlers added or
                            // removed during this call don't affect the loop, and null is checked
                            // only once.
                            var invokingList = Monitor.versionedMessageReceived;
                            if (invokingList != null)
                            {

                                // Handlers are invoked one by one rather than through a single
                                // delegate call, so the verdict is checked after each. The first
                                // handler that rejects ends the call, before later handlers can
                                // override it.
                                foreach (var function in invokingList.GetInvocationList())
                                {
                                    var typedFunction = function as EventHandler<VersionedMessageEventArgs>;
                                    typedFunction?.Invoke(this, args);
                                    if (!args.IsCompatible)
                                    {
                                        // The fault goes back to the client, and the operation
                                        // body never runs. If the version is null, the message
                                        // shows it as empty quotes.
                                        throw new FaultException(
                                            string.Format(
                                                CultureInfo.CurrentCulture,
                                                "Service does not support client version '{0}'.",
                                                createdByVersion));
                                    }
                                }
                            }
                        }
                    }
                }
                return null;
            }

            public void AfterCall(string operationName, object[] outputs, object returnValue, object correlationState)
            {
            }
        }
    }
}
