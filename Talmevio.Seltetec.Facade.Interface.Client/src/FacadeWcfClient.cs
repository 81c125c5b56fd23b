using System;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Threading.Tasks;
using Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference;
using FacadeSession = Talmevio.Seltetec.Facade.Interface.Client.FacadeSession;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    /// <summary>
    /// WCF client for the FacadeService
    /// </summary>
    public class FacadeWcfClient : FacadeClient
    {
        /// <summary>
        /// The current number of times the client tries to connect before throwing an exception
        /// </summary>
        private static int maxRequestRetries = 100;

        /// <summary>
        /// Static constructor
        /// </summary>
        static FacadeWcfClient()
        {
            // The setting is used only when it parses as an integer greater than zero. A missing,
            // non-numeric, zero or negative value leaves the default of 100.
            int retries;
            if (ConfigurationManager.AppSettings["FacadeWcfClientMaxRetries"] != null && int.TryParse(ConfigurationManager.AppSettings["FacadeWcfClientMaxRetries"], out retries) && retries > 0)
            {
                maxRequestRetries = retries;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeWcfClient" /> class.
        /// </summary>
        public FacadeWcfClient() { }

        /// <summary>
        /// Constructor of the FacadeWcfClient
        /// </summary>
        /// <param name="bindingName"></param>
        /// <param name="endPointName"></param>
        /// <param name="remoteAddress">uri ex:(http://localhost:8080/FacadeService/wsHttp </param>
        /// <param name="servicePrincipalName">SPN used for Windows authentication ex:(FACADE/[your_facade_host_name]).
        /// This value is required to be set to a full SPN and must match what the Facade server registered its SPN as.</param>
        /// <param name="overrideConfigFile">override for the WCF client configuration used for integration services over the internet</param>
        /// <param name="certificateValidation">Defines the validation of the certificates</param>
        /// <param name="certificateValidationValue">the value to validate against</param>
        public FacadeWcfClient(string bindingName, string endPointName, string remoteAddress, string servicePrincipalName, string overrideConfigFile, CertificateValidation? certificateValidation, string certificateValidationValue)
        {
            this.configFile = overrideConfigFile;
            this.remoteAddress = remoteAddress;
            this.bindingName = bindingName;
            this.endPointName = endPointName;
            this.servicePrincipalName = servicePrincipalName;
            this.certificateValidation = certificateValidation;
            this.certificateValidationValue = certificateValidationValue;
            // This runs after the fields are set because BuildSpn reads both remoteAddress and
            // servicePrincipalName.
            this.BuildSpn();
        }

        /// <summary>
        /// Constructor of the FacadeWcfClient
        /// </summary>
        /// <param name="bindingName"></param>
        /// <param name="endPointName"></param>
        /// <param name="remoteAddress">uri ex:(http://localhost:8080/FacadeService/wsHttp </param>
        /// <param name="servicePrincipalName">SPN used for Windows authentication ex:(FACADE/[your_facade_host_name]).
        /// This value is required to be set to a full SPN and must match what the Facade server registered its SPN as.</param>
        /// <param name="overrideConfigFile">override for the WCF client configuration used for integration services over the internet</param>
        public FacadeWcfClient(string bindingName, string endPointName, string remoteAddress, string servicePrincipalName, string overrideConfigFile) :
            this(bindingName, endPointName, remoteAddress, servicePrincipalName, overrideConfigFile, null, null)
        {
        }

        /// <summary>
        /// Constructor of the FacadeWcfClient
        /// </summary>
        /// <param name="bindingName"></param>
        /// <param name="endPointName"></param>
        /// <param name="remoteAddress">uri ex:(http://localhost:8080/FacadeService/wsHttp </param>
        /// <param name="servicePrincipalName">SPN used for Windows authentication ex:(FACADE/[your_facade_host_name]).
        /// This value is required to be set to a full SPN and must match what the Facade server registered its SPN as.</param>
        public FacadeWcfClient(string bindingName, string endPointName, string remoteAddress, string servicePrincipalName) :
            this(bindingName, endPointName, remoteAddress, servicePrincipalName, null)
        {
        }

        /// <summary>
        /// Constructs a valid SPN
        /// </summary>
        private void BuildSpn()
        {
            if (string.IsNullOrEmpty(servicePrincipalName))
            {
                Uri remoteServer;
                if (Uri.TryCreate(remoteAddress, UriKind.Absolute, out remoteServer))
                {
                    servicePrincipalName = $"FACADE/{remoteServer.Host}";
                }
            }
        }

        /// <summary>
        /// Authenticates the specified domain with the given user name and password.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="username">The username.</param>
        /// <param name="plainTextPassword">The plain text password.</param>
        /// <returns></returns>
        public override FacadeSession Authenticate(int domainId, string username, string plainTextPassword)
        {
            // The channel is opened and pinged so that bad credentials or an unreachable endpoint
            // throw here. If that happens, CurrentSession is never set and no credentials are
            // saved.
            var client = CreateClient(domainId, username, plainTextPassword) as ICommunicationObject; //ICommunicationObject enables us to Open, Close, Dispose, Abort
            try
            {
                client.Open();
                (client as IFacadeService).Ping();
                SaveCredentials(client);
            }
            finally
            {
                // The probe channel is always closed. Later requests use pooled clients built from
                // the saved credentials, not this channel.
                CloseClient(client);
            }
            CurrentSession = new FacadeWcfSession(domainId, username, username);
            return CurrentSession;
        }

        public override FacadeSession Authenticate(int domainId, string userName, string facadeSessionUsername, string facadeSessionPlainTextPassword)
        {
            // The password is checked as facadeSessionUsername, while the session is recorded
            // under userName as the user to act for.
            var client = CreateClient(domainId, facadeSessionUsername, facadeSessionPlainTextPassword) as ICommunicationObject; //ICommunicationObject enables us to Open, Close, Dispose, Abort
            try
            {
                client.Open();
                (client as IFacadeService).Ping();
                SaveCredentials(client);
            }
            finally
            {
                CloseClient(client);
            }
            CurrentSession = new FacadeWcfSession(domainId, userName, facadeSessionUsername);
            return CurrentSession;
        }

        /// <summary>
        /// Authenticates the specified domain using windows integrated authentication
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        public override FacadeSession Authenticate(int domainId)
        {
            // Null credentials make CreateClient use the SPN identity and the caller's Windows
            // account.
            var client = CreateClient(domainId, null, null) as ICommunicationObject; //ICommunicationObject enables us to Open, Close, Dispose, Abort
            try
            {
                client.Open();
                (client as IFacadeService).Ping();
                SaveCredentials(client);
            }
            finally
            {
                CloseClient(client);
            }
            string username;
            var identity = WindowsIdentity.GetCurrent();
            // The domain prefix is dropped, so "DOMAIN\alice" becomes "alice". A name without a
            // backslash is used unchanged.
            if (identity.Name.Contains('\\'))
            {
                username = identity.Name.Substring(identity.Name.IndexOf('\\') + 1);
            }
            else
            {
                username = identity.Name;
            }
            CurrentSession = new FacadeWcfSession(domainId, username, username);
            return CurrentSession;
        }

        /// <summary>
        /// Authenticates the specified domain.
        /// This will create a session under the service user
        /// and all requests will be run under the given windows identity
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="identity">The user to run requests as.</param>
        /// <returns></returns>
        public override FacadeSession Authenticate(int domainId, WindowsIdentity identity)
        {
            // The channel authenticates as the process account, which is the service user.
            var client = CreateClient(domainId, null, null) as ICommunicationObject; //ICommunicationObject enables us to Open, Close, Dispose, Abort
            try
            {
                client.Open();
                (client as IFacadeService).Ping();
                SaveCredentials(client);
            }
            finally
            {
                CloseClient(client);
            }
            string userToken;
            // The token is the process account, with the domain prefix removed.
            var myIdentity = WindowsIdentity.GetCurrent();
            if (myIdentity.Name.Contains('\\'))
            {
                userToken = myIdentity.Name.Substring(myIdentity.Name.IndexOf('\\') + 1);
            }
            else
            {
                userToken = myIdentity.Name;
            }
            string userName;
            // The requests run as the given identity, with the domain prefix removed, for example
            // "DOMAIN\bob" becomes "bob".
            if (identity.Name.Contains('\\'))
            {
                userName = identity.Name.Substring(identity.Name.IndexOf('\\') + 1);
            }
            else
            {
                userName = identity.Name;
            }
            CurrentSession = new FacadeWcfSession(domainId, userName, userToken);
            return CurrentSession;
        }


        /// <summary>
        /// The service logic that is passed through to the Facade Service
        /// </summary>
        /// <param name="message">The message to process</param>
        /// <param name="session"></param>
        public override FacadeResponseCollection ProcessRequestResponse(FacadeMessage message, FacadeSession session)
        {
            CheckSession(session);
            if (clientPool == null)
            {
                InitializeClientPool();
            }
            // The session id and context are stamped onto the message before the retry loop, so
            // every attempt sends the same message.
            message.SessionID = session.ID;
            message.AddContext(session.ContextProperties);
            if (!string.IsNullOrEmpty(OriginatingIpAddress))
            {
                message.OriginatingHost = OriginatingIpAddress;
            }
            return ProcessRequestResponseWithRetry(message, maxRequestRetries);
        }

        public override Task<FacadeResponseCollection> ProcessRequestResponseAsync(FacadeMessage message, FacadeSession session)
        {
            this.CheckSession(session);
            if (clientPool == null)
            {
                InitializeClientPool();
            }
            message.SessionID = session.ID;
            message.AddContext(session.ContextProperties);
            if (!string.IsNullOrEmpty(OriginatingIpAddress))
            {
                message.OriginatingHost = OriginatingIpAddress;
            }

            return ProcessRequestResponseWithRetryAsync(message, maxRequestRetries);
        }

        /// <summary>
        /// The initial response is retried for the maxNumberOfRetries
        /// This includes creating a new channel
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="retries">The number of retries to attempt</param>
        /// <exception cref="System.Exception"></exception>
        private async Task<FacadeResponseCollection> ProcessRequestResponseWithRetryAsync(FacadeMessage message, int retries)
        {
            var originalRetries = retries;
            // The post-decrement test allows retries + 1 attempts. A value of 100 gives one first
            // call plus 100 retries, which is 101 calls before the exception below.
            while (retries-- >= 0)
            {
                var client = clientPool.GetClient();
                var success = false;
                try
                {
                    var c = client as IFacadeService;
                    // FromAsync wraps the Begin/End pair. Exceptions raised in EndProcessMessage
                    // surface at the await and reach the retry handling below.
                    var response = await Task<FacadeResponseCollection>.Factory.FromAsync(c.BeginProcessMessage(message, null, null),
                        ar => c.EndProcessMessage(ar), TaskCreationOptions.None);
                    success = true;
                    return response;
                }
                catch (Exception ex)
                {
                    // A failed channel is aborted and discarded before the error is classified. It
                    // is never handed back to the pool, so the next pass always draws a different
                    // client from GetClient.
                    client.Abort();
                    clientPool.DiscardClient(client);
                    var retryable = false;
                    // Only an aborted or faulted channel, or an expired security context, is worth
                    // another attempt on a new channel. Any other error is rethrown at once and
                    // keeps its original stack.
                    if (ex is CommunicationObjectAbortedException || ex is CommunicationObjectFaultedException)
                    {
                        retryable = true;
                    }
                    if (ex is MessageSecurityException)
                    {
                        if (ex.InnerException != null)
                        {
                            if (ex.InnerException is FaultException innerFaultException)
                            {
                                // The BadContextToken subcode arrives wrapped in a
                                // MessageSecurityException. It means the server no longer knows
                                // the secure conversation context, so a new channel, which
                                // negotiates a fresh context, can succeed.
                                if (innerFaultException.Code != null && innerFaultException.Code.SubCode != null && string.Compare(innerFaultException.Code.SubCode.Name, "BadContextToken", true) == 0)
                                {
                                    retryable = true;
                                }
                            }
                        }
                    }
                    if (!retryable)
                    {
                        throw;
                    }
                }
                finally
                {
                    // The finally block runs after the return above, so a successful client goes
                    // back to the pool. The success flag keeps a client that has already been
                    // discarded from also being released.
                    if (success)
                    {
                        clientPool.ReleaseClient(client);
                    }
                }
            }
            // The loop only ends here after every attempt has failed with a retryable error.
            throw new Exception($"Unable to successfully execute the request within {originalRetries} retries");
        }

        /// <summary>
        /// The initial response is retried for the maxNumberOfRetries
        /// This includes creating a new channel
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="retries">The number of retries to attempt</param>
        /// <exception cref="System.Exception"></exception>
        private FacadeResponseCollection ProcessRequestResponseWithRetry(FacadeMessage message, int retries)
        {
            var originalRetries = retries;
            // The post-decrement test allows retries + 1 attempts, so the default of 100 gives up
            // to 101 calls.
            while (retries-- >= 0)
            {
                var client = clientPool.GetClient();
                var success = false;
                try
                {
                    var response = (client as IFacadeService).ProcessMessage(message);
                    success = true;
                    return response;
                }
                catch (Exception ex)
                {
                    // A failed channel is aborted and discarded before the error is classified. It
                    // is never handed back to the pool, so the next pass always draws a different
                    // client from GetClient.
                    client.Abort();
                    clientPool.DiscardClient(client);
                    var retryable = false;
                    // Only an aborted or faulted channel, or an expired security context, is worth
                    // another attempt on a new channel. Any other error is rethrown at once and
                    // keeps its original stack.
                    if (ex is CommunicationObjectAbortedException || ex is CommunicationObjectFaultedException)
                    {
                        retryable = true;
                    }
                    if (ex is MessageSecurityException)
                    {
                        if (ex.InnerException != null)
                        {
                            if (ex.InnerException is FaultException innerFaultException)
                            {
                                if (innerFaultException.Code != null && innerFaultException.Code.SubCode != null && string.Compare(innerFaultException.Code.SubCode.Name, "BadContextToken", true) == 0)
                                {
                                    retryable = true;
                                }
                            }
                        }
                    }
                    if (!retryable)
                    {
                        throw;
                    }
                }
                finally
                {
                    // The finally block runs after the return above, so a successful client goes
                    // back to the pool. The success flag keeps a client that has already been
                    // discarded from also being released.
                    if (success)
                    {
                        clientPool.ReleaseClient(client);
                    }
                }
            }
            throw new Exception($"Unable to successfully execute the request within {originalRetries} retries" );
        }

        /// <summary>
        /// Empties the client pool
        /// </summary>
        public static void Reset()
        {
            lock (clientPoolLock)
            {
                if (clientPool != null)
                {
                    // The pool is shut down before the field is cleared. The next request then
                    // builds a new pool with the current settings and credentials.
                    clientPool.Shutdown();
                    clientPool = null;
                }
            }
        }

        /// <summary>
        /// Checks to make sure the user is authenticated
        /// </summary>
        private void CheckSession(FacadeSession session)
        {
            if (session == null)
            {
                throw new InvalidOperationException("User must be authenticated before executing ProcessRequestResponse");
            }
        }

        /// <summary>
        /// Initializes the client pool
        /// </summary>
        private void InitializeClientPool()
        {
            // This is double-checked locking, so a pool is built only once even when several
            // threads send their first request together.
            if (clientPool == null)
            {
                lock (clientPoolLock)
                {
                    if (clientPool == null)
                    {
                        // Credentials come from the static field filled by SaveCredentials.
                        // Authentication therefore has to happen before the first request builds
                        // the pool, because the pool keeps whatever credentials exist at that
                        // moment.
                        clientPool = new FacadeWcfClientPool(bindingName, endPointName, remoteAddress, servicePrincipalName, certificateValidation, certificateValidationValue, credentials, configFile);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the client.
        /// </summary>
        /// <param name="domainId">The domain id.</param>
        /// <param name="username">The username.</param>
        /// <param name="plainTextPassword">The plain text password.</param>
        /// <returns></returns>
        private IFacadeService CreateClient(int domainId, string username, string plainTextPassword)
        {
            IFacadeService client = null;
            // An override config file sends all channel creation through the manual factory. The
            // generated proxy and app.config are then not used.
            if (!string.IsNullOrEmpty(configFile))
            {
                // The factory is static and replaced on every authentication. The old factory is
                // closed first by ResetManualChannelFactory.
                channelFactory = ResetManualChannelFactory(domainId, username, plainTextPassword);
                client = channelFactory.CreateChannel();
            }
            else
            {
                FacadeServiceClient c;
                // Without a remote address, or without an endpoint name, the proxy uses the
                // endpoint address and identity from configuration as they are.
                if (string.IsNullOrEmpty(remoteAddress))
                {
                    if (!string.IsNullOrEmpty(endPointName))
                    {
                        c = new FacadeServiceClient(endPointName);
                    }
                    else
                    {
                        c = new FacadeServiceClient();
                    }
                }
                else if (string.IsNullOrEmpty(endPointName))
                {
                    c = new FacadeServiceClient();
                }
                else
                {
                    c = new FacadeServiceClient(endPointName);
                    EndpointIdentity identity;
                    // Username logins check the server by certificate, using either a DNS name or
                    // a base64-encoded certificate. With no setting, the configured identity is
                    // kept. Windows logins check the server by SPN instead.
                    if (username != null)
                    {
                        switch (certificateValidation)
                        {
                            case CertificateValidation.Dns:
                                identity = EndpointIdentity.CreateDnsIdentity(certificateValidationValue);
                                break;
                            case CertificateValidation.EncodedCertificate:
                                // certificateValidationValue must be base64 text for this case, or
                                // Convert.FromBase64String throws.
                                identity = EndpointIdentity.CreateX509CertificateIdentity(new X509Certificate2(Convert.FromBase64String(certificateValidationValue)));
                                break;
                            case null:
                                identity = c.Endpoint.Address.Identity;
                                break;
                            default:
                                throw new NotImplementedException($"CertificateValidation of {certificateValidation.Value.ToString()} is not supported by FacadeWcfClient");
                        }
                    }
                    else
                    {
                        identity = EndpointIdentity.CreateSpnIdentity(servicePrincipalName);
                    }
                    var endpoint = new EndpointAddress(new Uri(remoteAddress), identity);
                    c.Endpoint.Address = endpoint;
                }

                if (username != null)
                {
                    // The user name is sent with the domain id as a prefix, so domain 42 and user
                    // "alice" become "42\alice". The password is sent as returned by Encrypt, not
                    // as plain text.
                    c.ClientCredentials.UserName.UserName = $"{domainId}\\{username}";
                    c.ClientCredentials.UserName.Password = Encrypt(plainTextPassword);
                }
                client = c;

            }
            return client;
        }

        /// <summary>
        /// We need to be able to create new factories after we already authenticate
        /// </summary>
        private ManualChannelFactory<IFacadeService> ResetManualChannelFactory(int domainId, string username, string plainTextPassword)
        {
            // Only an opened factory is closed. If closing throws, the factory is aborted so the
            // replacement can still proceed.
            if (channelFactory != null && channelFactory.State == CommunicationState.Opened)
            {
                try
                {
                    channelFactory.Close();
                }
                catch
                {
                    channelFactory.Abort();
                }
            }
            // No remote address means everything comes from the config file. A null username
            // selects Windows (SPN) authentication. Otherwise certificate-checked username
            // authentication is used.
            if (string.IsNullOrEmpty(remoteAddress))
            {
                channelFactory = ManualChannelFactory<IFacadeService>.Create(configFile, bindingName, endPointName);
            }
            else if (username == null)
            {
                channelFactory = ManualChannelFactory<IFacadeService>.CreateIntegratedFactory(configFile, bindingName, endPointName, new Uri(remoteAddress), servicePrincipalName);
            }
            else
            {
                channelFactory = ManualChannelFactory<IFacadeService>.CreateCredentialedFactory(configFile, bindingName, endPointName, new Uri(remoteAddress), certificateValidation, certificateValidationValue);
            }
            if (username != null)
            {
                channelFactory.Credentials.UserName.UserName = $"{domainId}\\{username}";
                channelFactory.Credentials.UserName.Password = Encrypt(plainTextPassword);
            }
            return channelFactory;
        }

        /// <summary>
        /// Closes the client if not faulted else aborts
        /// </summary>
        private void CloseClient(ICommunicationObject client)
        {
            // A faulted channel cannot be closed, so it is aborted. A close that throws is also
            // followed by an abort, so the channel's resources are always released.
            if (client.State != CommunicationState.Faulted)
            {
                try
                {
                    client.Close();
                }
                catch
                {
                    client.Abort();
                }
            }
            else
            {
                client.Abort();
            }
        }

        /// <summary>
        /// Saves the credentials.
        /// </summary>
        /// <param name="communicationObject">The client.</param>
        private void SaveCredentials(ICommunicationObject communicationObject)
        {
            // The credentials field is static and read by InitializeClientPool under the same
            // lock, so it is written here under that lock as well.
            lock (clientPoolLock)
            {
                // A generated proxy carries its own credentials. A channel from the manual factory
                // takes them from the static factory created during this authentication.
                if (communicationObject is FacadeServiceClient c)
                {
                    credentials = c.ClientCredentials.UserName;
                }
                else if (channelFactory != null)
                {
                    credentials = channelFactory.Credentials.UserName;
                }
            }
        }

        private string remoteAddress;
        private string bindingName;
        private string endPointName;
        private string configFile;
        private string servicePrincipalName;
        private CertificateValidation? certificateValidation;
        private string certificateValidationValue;
        private static ManualChannelFactory<IFacadeService> channelFactory;
        /// <summary>
        /// The pool is static and shared by every instance. The first instance that sends a request
        /// builds it with its own binding, address, SPN, certificate settings and the saved
        /// credentials. Later instances reuse it until Reset is called.
        /// </summary>
        private static FacadeWcfClientPool clientPool;
        private static readonly object clientPoolLock = new object();
        private static UserNamePasswordClientCredential credentials;
    }
}
