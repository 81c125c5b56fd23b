using System;
using System.Collections.Generic;
using System.Security.Principal;

using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    /// <summary>
    /// Serializable so a signed-in user can be kept in session state; the Session it holds is
    /// ISerializable for the same reason.
    /// </summary>
    [Serializable]
    public class SeltetecUser
    {
        #region Private Constructor
        /// <summary>
        /// Loads everything through the client's current session, so the client must already be
        /// authenticated or carry a session copied from a sponsor.
        /// </summary>
        private SeltetecUser(FacadeClient client, string userName)
        {
            var load = client.GetUserData(userName);
            // GetUserData adds "UserGroups" whenever the service returns any response, so fewer
            // than two entries means no Authentication row came back and the user is unknown.
            if (load.Count < 2)
                throw new ApplicationException("Could not load user data for user '" + client.CurrentSession.Username + "'.");
            Username = userName;
            // Missing keys fall back to these defaults, so -1 for UserID means the column was
            // absent, not a real id.
            this.UserID = load.Get("SeltetecUserId", -1);
            this.DisplayName = load.Get("displayname", string.Empty);
            this.DomainUserName = load.Get<string>("domainusername", null);
            EmailAddress = load.Get<string>("emailaddress1", string.Empty);
            IsUserProxy = load.Get<bool>("isUserProxy", false);
            AccountDisabled = load.Get<bool>("accountdisabled", false);
            AccountLocked = load.Get<bool>("accountlocked", false);
            PasswordExpired = load.Get<bool>("passwordexpired", false);
            DontExpirePassword = load.Get<bool>("dontexpirepassword", false);
            Groups = load.Get("UserGroups", new List<string>());
            Session = client.CurrentSession;
            // Standard unless the caller's object initializer overrides it, which runs after this
            // constructor.
            LoginType = LoginTypeEnum.Standard;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Used for standard authentication.  Authenticates a user using a standard username/password combination.
        /// </summary>
        /// <param name="userName">Username to log in with</param>
        /// <param name="password">Password</param>
        /// <param name="facadeUri">URI to standard Facade instance</param>
        /// <param name="domainId">Domain ID</param>
        /// <param name="configFile">(optional - will use Web.Config if not found) Config file to use when setting connection information</param>
        /// <returns>SeltetecUser Object containing information about the authenticated user</returns>
        public static SeltetecUser Authenticate(string userName, string password, string facadeUri, int domainId, string configFile)
        {
            //Configure URI-specific information
            var bindingName = FacadeConfig.GetStandardAuthBindingName(configFile);
            var endpointName = FacadeConfig.GetStandardAuthEndpointName(configFile);

            // An https address needs the TLS variant of both binding and endpoint, e.g.
            // "ActiveBinding" becomes "ActiveBindingTLS". The EndsWith test stops a name already
            // configured as TLS from becoming "...TLSTLS".
            if (Uri.TryCreate(facadeUri, UriKind.Absolute, out Uri facadeAddress) &&
                facadeAddress.Scheme.StartsWith("https", StringComparison.InvariantCultureIgnoreCase) &&
                !bindingName.EndsWith("TLS", StringComparison.InvariantCultureIgnoreCase))
            {
                bindingName += "TLS";
                endpointName += "TLS";
            }

            FacadeWcfClient client = new FacadeWcfClient(bindingName, endpointName, facadeUri, FacadeUtility.Instance.FacadeServicePrincipalName, configFile,
                    FacadeUtility.Instance.CertificateValidation, FacadeUtility.Instance.CertificateValidationValue);
            try
            {
                // Authentication failures and user-data failures are wrapped separately so callers
                // can tell a bad login from a missing user record.
                client.Authenticate(domainId, userName, password);
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to authenticate user '" + userName + "'.", ex);
            }
            try
            {
                return new SeltetecUser(client, userName)
                {
                    BindingName = bindingName,
                    EndpointName = endpointName,
                    FacadeUri = facadeUri
                };
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to retrieve User Data for user '" + userName + "'.", ex);
            }
        }

        /// <summary>
        /// Used when using Windows Integrated Authentication.  That is, a password is retrieved from Active Directory before being passed to the Facade.
        /// </summary>
        /// <param name="facadeUri">URI to Facade instance</param>
        /// <param name="servicePrincipalName">Service Principal Name for the website - used by .NET to determine user identity</param>
        /// <param name="domainId">Domain ID</param>
        /// <param name="configFile">(optional - will use Web.Config if not found) Config file to use when setting connection information</param>
        /// <returns>SeltetecUser Object containing information about the authenticated user</returns> 
        public static SeltetecUser Authenticate(string facadeUri, string servicePrincipalName, int domainId, string configFile)
        {
            //Configure URI-specific information
            var bindingName = FacadeConfig.GetIntegratedAuthBindingName(configFile);
            var endpointName = FacadeConfig.GetIntegratedAuthEndpointName(configFile);

            //Adjust binding name to allow for TLS
            if (Uri.TryCreate(facadeUri, UriKind.Absolute, out Uri facadeAddress) &&
                facadeAddress.Scheme.StartsWith("https", StringComparison.InvariantCultureIgnoreCase) &&
                !bindingName.EndsWith("TLS", StringComparison.InvariantCultureIgnoreCase))
            {
                bindingName += "TLS";
                endpointName += "TLS";
            }

            FacadeClient client = new FacadeWcfClient(bindingName, endpointName, facadeUri, servicePrincipalName, configFile);

            try
            {
                client.Authenticate(domainId);
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to authenticate logged in Windows user.", ex);
            }
            try
            {
                // Integrated login has no username argument; the name comes from the session the
                // service created.
                return new SeltetecUser(client, client.CurrentSession.Username)
                {
                    LoginType = LoginTypeEnum.Integrated,
                    BindingName = FacadeConfig.GetIntegratedAuthBindingName(configFile),
                    EndpointName = FacadeConfig.GetIntegratedAuthEndpointName(configFile),
                    FacadeUri = facadeUri
                };
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to retrieve User Data for user '" + client.CurrentSession.Username + "'.", ex);
            }
        }

        /// <summary>
        /// Used when authenticating as a facade client impersonating a particular user.
        /// </summary>
        /// <param name="userName">Username to log in with</param>
        /// <param name="resourceUsername">Username of the user you are impersonating</param>
        /// <param name="resourcePassword">Password of the user you are impersonating</param>
        /// <param name="facadeUri">URI to Facade instance</param>
        /// <param name="domainId">Domain ID</param>
        /// <param name="configFile">(optional - will use Web.Config if not found) Config file to use when setting connection information</param>
        /// <returns>SeltetecUser Object containing information about the authenticated user</returns>
        public static SeltetecUser Authenticate(string userName, string resourceUsername, string resourcePassword, string facadeUri, int domainId, string configFile)
        {
            // This overload never adds the TLS suffix, even for an https address.
            FacadeClient client = new FacadeWcfClient(FacadeConfig.GetStandardAuthBindingName(configFile), FacadeConfig.GetStandardAuthEndpointName(configFile), facadeUri,
                FacadeUtility.Instance.FacadeServicePrincipalName, configFile);
            try
            {
                client.Authenticate(domainId, userName, resourceUsername, resourcePassword);
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to authenticate user '" + userName + "'.", ex);
            }
            try
            {
                return new SeltetecUser(client, userName)
                {
                    BindingName = FacadeConfig.GetStandardAuthBindingName(configFile),
                    EndpointName = FacadeConfig.GetStandardAuthEndpointName(configFile),
                    FacadeUri = facadeUri
                };
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to retrieve User Data for user '" + userName + "'.", ex);
            }
        }

        public static SeltetecUser Authenticate(string facadeUri, string overrideServicePrincipalName, int domainId, string configFile, WindowsIdentity identity)
        {
            FacadeClient client = new FacadeWcfClient(FacadeConfig.GetIntegratedAuthBindingName(configFile), FacadeConfig.GetIntegratedAuthEndpointName(configFile), facadeUri,
                overrideServicePrincipalName, configFile);
            try
            {
                // Authenticates the given identity rather than the process or request user.
                client.Authenticate(domainId, identity);
            }
            catch (Exception ex)
            {
                // identity is dereferenced here, so a null identity surfaces as a
                // NullReferenceException inside the catch.
                throw new UnauthorizedAccessException("Unable to authenticate logged in Windows user: " + identity.Name, ex);
            }
            try
            {
                return new SeltetecUser(client, client.CurrentSession.Username)
                {
                    LoginType = LoginTypeEnum.Integrated,
                    BindingName = FacadeConfig.GetIntegratedAuthBindingName(configFile),
                    EndpointName = FacadeConfig.GetIntegratedAuthEndpointName(configFile),
                    FacadeUri = facadeUri
                };
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to retrieve User Data for user '" + client.CurrentSession.Username + "'.", ex);
            }
        }

        /// <summary>
        /// Used by Integrated Login applications where the user's credentials should NOT be available.  Event's like account lock status, password expired status, etc. must be maintained by
        /// the application itself.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="sponsor"></param>
        /// <param name="configFile"></param>
        /// <returns></returns>
        public static SeltetecUser Impersonate(string username, SeltetecUser sponsor, string configFile)
        {
            // No facade URI is passed, so the address comes from the named endpoint in
            // configuration.
            FacadeWcfClient client = new FacadeWcfClient(sponsor.BindingName, sponsor.EndpointName, FacadeUtility.Instance.FacadeServicePrincipalName, configFile);
            // Copies the sponsor's domain and usernames into a fresh session, so data is fetched
            // with the sponsor's rights without a new login. The session ID and context are not
            // copied.
            client.CurrentSession = new FacadeWcfSession(sponsor.Session.SeltetecDomainId, sponsor.Session.Username, sponsor.Session.FacadeSessionUsername);
            try
            {
                // username is the impersonated user, but Session keeps the sponsor's username.
                return new SeltetecUser(client, username)
                {
                    LoginType = sponsor.LoginType,
                    BindingName = sponsor.BindingName,
                    EndpointName = sponsor.EndpointName,
                    FacadeUri = sponsor.FacadeUri
                };
            }
            catch (Exception ex)
            {
                throw new UnauthorizedAccessException("Unable to retrieve User Data for user '" + client.CurrentSession.Username + "'.", ex);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Session used on instantiating this object.
        /// </summary>
        public FacadeSession Session { get; private set; }
        public int UserID { get; private set; }
        public string Username { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>
        /// The user's 'downlevel logon name', which is their domain name in the form of DOMAIN\user.  As the domain name may
        /// vary across user's in some scenarios, rather than using Environment.UserDomainName, the value is retrieved from Active Directory
        /// through the Facade.
        /// </summary>
        public string DomainUserName { get; private set; }
        public string EmailAddress { get; private set; }
        public bool IsUserProxy { get; private set; }
        /// <summary>
        /// Lock and expiry flags are settable because integrated-login applications must keep these
        /// states themselves.
        /// </summary>
        public bool AccountDisabled
        {
            get;
            set;
        }
        public bool AccountLocked { get; set; }
        public bool PasswordExpired { get; set; }
        public bool DontExpirePassword { get; set; }
        public List<string> Groups
        {
            get;
            private set;
        }
        public string BindingName { get; private set; }
        public string EndpointName { get; private set; }
        public string FacadeUri { get; private set; }
        public LoginTypeEnum LoginType { get; private set; }
        /// <summary>
        /// Never assigned in this class, so it stays null unless set elsewhere.
        /// </summary>
        public WindowsIdentity Identity { get; private set; }

        #endregion

        #region Public Member Methods
        /// <summary>
        /// Renames the user represented by this object.
        /// </summary>
        /// <param name="newUsername">The new username for the user.</param>
        /// <param name="sendAsUser">An SeltetecUser object of the user who is performing the rename (and has permission to do so).</param>
        public void Rename(string newUsername, SeltetecUser sendAsUser)
        {
            FacadeMessage message = new FacadeMessage();
            message.SeltetecDomain = sendAsUser.Session.SeltetecDomainId;
            message.OriginatingHost = FacadeUtility.Instance.OriginatingHost;
            message.MessageID = Guid.NewGuid();
            // The rename is sent as sendAsUser, who needs the permission; this user's own session
            // is not used.
            FacadeRequest request = new FacadeRequest("seltetec:RenameUser");
            request.ActionType = "Process";
            request.Parameters.AddWithValue("Username", this.Username);
            request.Parameters.AddWithValue("NewUsername", newUsername);
            message.Requests.Add(request);
            // Local properties change only after SendMessage returns, so a failed rename that
            // throws leaves this object unchanged.
            FacadeUtility.Instance.SendMessage(message, sendAsUser, FacadeErrorHandler.WithDescriptiveText);
            // Modify the public properties
            this.Username = newUsername;
            // Session may be shared with the FacadeClient that created it, so this also renames
            // that client's current session.
            this.Session.Username = newUsername;
        }
        #endregion
    }
}
