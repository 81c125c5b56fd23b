namespace Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.ServiceModel;

    [DebuggerStepThrough()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FacadeServiceClient : ClientBase<IFacadeService>, IFacadeService
    {
        private BeginOperationDelegate onBeginProcessMessageDelegate;
        private EndOperationDelegate onEndProcessMessageDelegate;
        private System.Threading.SendOrPostCallback onProcessMessageCompletedDelegate;
        private BeginOperationDelegate onBeginPingDelegate;
        private EndOperationDelegate onEndPingDelegate;
        private System.Threading.SendOrPostCallback onPingCompletedDelegate;

        public FacadeServiceClient() : 
                base()
        {
        }

        public FacadeServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }

        public FacadeServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public FacadeServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public FacadeServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }

        public event System.EventHandler<ProcessMessageCompletedEventArgs> ProcessMessageCompleted;

        public event System.EventHandler<PingCompletedEventArgs> PingCompleted;

        public FacadeResponseCollection ProcessMessage(FacadeMessage message)
        {
            return base.Channel.ProcessMessage(message);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginProcessMessage(FacadeMessage message, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginProcessMessage(message, callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public FacadeResponseCollection EndProcessMessage(System.IAsyncResult result)
        {
            return base.Channel.EndProcessMessage(result);
        }

        private System.IAsyncResult OnBeginProcessMessage(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            FacadeMessage message = ((FacadeMessage)(inValues[0]));
            return this.BeginProcessMessage(message, callback, asyncState);
        }

        private object[] OnEndProcessMessage(System.IAsyncResult result)
        {
            FacadeResponseCollection retVal = this.EndProcessMessage(result);
            return new object[] {
                    retVal};
        }

        private void OnProcessMessageCompleted(object state)
        {
            if ((this.ProcessMessageCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.ProcessMessageCompleted(this, new ProcessMessageCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void ProcessMessageAsync(FacadeMessage message)
        {
            this.ProcessMessageAsync(message, null);
        }

        public void ProcessMessageAsync(FacadeMessage message, object userState)
        {
            if ((this.onBeginProcessMessageDelegate == null))
            {
                this.onBeginProcessMessageDelegate = new BeginOperationDelegate(this.OnBeginProcessMessage);
            }
            if ((this.onEndProcessMessageDelegate == null))
            {
                this.onEndProcessMessageDelegate = new EndOperationDelegate(this.OnEndProcessMessage);
            }
            if ((this.onProcessMessageCompletedDelegate == null))
            {
                this.onProcessMessageCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnProcessMessageCompleted);
            }
            base.InvokeAsync(this.onBeginProcessMessageDelegate, new object[] {
                        message}, this.onEndProcessMessageDelegate, this.onProcessMessageCompletedDelegate, userState);
        }

        public string Ping()
        {
            return base.Channel.Ping();
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginPing(callback, asyncState);
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public string EndPing(System.IAsyncResult result)
        {
            return base.Channel.EndPing(result);
        }

        private System.IAsyncResult OnBeginPing(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginPing(callback, asyncState);
        }

        private object[] OnEndPing(System.IAsyncResult result)
        {
            string retVal = this.EndPing(result);
            return new object[] {
                    retVal};
        }

        private void OnPingCompleted(object state)
        {
            if ((this.PingCompleted != null))
            {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.PingCompleted(this, new PingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void PingAsync()
        {
            this.PingAsync(null);
        }

        public void PingAsync(object userState)
        {
            if ((this.onBeginPingDelegate == null))
            {
                this.onBeginPingDelegate = new BeginOperationDelegate(this.OnBeginPing);
            }
            if ((this.onEndPingDelegate == null))
            {
                this.onEndPingDelegate = new EndOperationDelegate(this.OnEndPing);
            }
            if ((this.onPingCompletedDelegate == null))
            {
                this.onPingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPingCompleted);
            }
            base.InvokeAsync(this.onBeginPingDelegate, null, this.onEndPingDelegate, this.onPingCompletedDelegate, userState);
        }
    }
}
