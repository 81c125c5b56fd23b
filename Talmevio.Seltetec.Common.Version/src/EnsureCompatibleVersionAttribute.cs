namespace Talmevio.Seltetec.Common.Version
{
    using global::System;
    using global::System.ServiceModel.Channels;
    using global::System.ServiceModel.Description;
    using global::System.ServiceModel.Dispatcher;

    /// <summary>
    /// Applied to WCF service methods to ensure that the client version supports the service;
    /// throws a <see cref="FaultException" /> if the client version doesn't support this service's version.
    ///
    /// The contracts signatures for  methods that apply this attribute MUST implement <see cref="IVersionedMessage"/>.
    /// On the service side this attribute adds the parameter inspector of the <see cref="VersionedMessageMonitor"/>,
    /// which inspects the message for that interface and lets subscribers confirm whether the message
    /// received is from a compatible client.
    /// </summary>
    /// <remarks>
    /// Code sample for enabling this behaviour on the service side:
    /// <code>
    /// class Program
    /// {
    ///     private static IVersionedMessageMonitor monitor;
    ///
    ///     static void Main(string[] args)
    ///     {
    ///         // subscribe (before host.Open()) - e.g. this host only supports SELTETEC versions 10.2.*.*
    ///         monitor = VersionedMessageMonitor.Instance;
    ///         monitor.VersionedMessageReceived += Monitor_VersionedMessageReceived;
    ///
    ///         var host = new ServiceHost(typeof(HelloWorldService));
    ///         host.Open();
    ///
    ///         // maybe read output
    ///         Console.ReadLine();
    ///     }
    ///
    ///     private static void Monitor_VersionedMessageReceived(object sender, VersionedMessageEventArgs e)
    ///     {
    ///         Console.WriteLine("Monitor_VersionedMessageReceived(CreatedByVersion={0})", e.CreatedByVersion);
    ///         e.IsCompatible = VersionInfo.Instance.IsVersionCompatible(e.CreatedByVersion, "10.2.*.*");
    ///     }
    /// }
    /// </code>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnsureCompatibleVersionAttribute : Attribute, IOperationBehavior
    {
        /// <summary>
        /// Adds the one shared inspector from the singleton monitor, so every operation carrying
        /// this attribute raises the same event. Handlers subscribed after the host opens still
        /// run, because the inspector reads the handler list on each call.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // WCF passes a dispatch operation only on the service side. The null check keeps the
            // attribute harmless if the behaviour is applied where no dispatch operation exists.
            if (dispatchOperation != null)
            {
                dispatchOperation.ParameterInspectors.Add(VersionedMessageMonitor.Instance.ParameterInspector);
            }
        }

        /// <summary>
        /// Nothing is added on the client side. Clients only have to fill CreatedByVersion in their
        /// requests; the check runs entirely on the service side.
        /// </summary>
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        /// <summary>
        /// No binding parameters are needed, because the check works on the deserialised operation
        /// inputs, not on the channel.
        /// </summary>
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// No contract check is made here. An operation whose parameters don't implement
        /// IVersionedMessage is never checked, and no error says so.
        /// </summary>
        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
