using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Linq;
using Talmevio.Seltetec.Security.Cryptography;


namespace Talmevio.Seltetec.Facade.Interface.Client
{
    /// <summary>
    /// Represents the Facade connection.
    /// </summary>
    public abstract class FacadeClient
    {
        #region Private Fields
        /// <summary>
        /// Encryption is on by default.
        /// </summary>
        bool encryptMessages = true;
        string originatingIpAddress = "";
        /// <summary>
        /// Static, so an override applies to every client in the process.
        /// </summary>
        static string keyOverrideDirectory = "";
        FacadeSession currentSession;
        #endregion

        #region Public Properties
        /// <summary>
        /// This allows you to point to a particular directory for key files, instead of the default Keys folder inside SELTETEC.
        /// </summary>
        public static string KeyOverrideDirectory
        {
            get
            {
                // Null or empty falls back to a Keys folder beside this assembly.
                if (string.IsNullOrEmpty(keyOverrideDirectory))
                {
                    string folderName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    // The trailing separator keeps the path a directory when later combined with a
                    // file name.
                    return Path.Combine(folderName, "Keys\\");
                }
                else
                {
                    return keyOverrideDirectory;
                }
            }
            set
            {
                keyOverrideDirectory = value;
            }
        }
        /// <summary>
        /// Holds information about the current session handled by the FacadeClient.  This is a fundamental piece of information as it holds the session context values 
        /// incorporated into the authenticating session token used at the Facade.
        /// </summary>
        public FacadeSession CurrentSession
        {
            get { return currentSession; }
            // Internal set lets Impersonate inject a copied session without authenticating.
            internal set { currentSession = value; }
        }
        /// <summary>
        /// Represents the IP address of the user initiating a web request.
        /// </summary>
        /// <remarks>Once a user is logged in, the Domain Controller will record their IP address upon log in.</remarks>
        public string OriginatingIpAddress
        {
            get { return originatingIpAddress; }
            set { originatingIpAddress = value; }
        }

        public bool EncryptMessages
        {
            get { return encryptMessages; }
            set { encryptMessages = value; }
        }
        #endregion

        #region Protected Constructor
        protected FacadeClient()
        {
            
        }
        #endregion

        #region Abstract Members
        /// <summary>
        /// Process a request/response pair using a specified FacadeMessage.
        /// </summary>
        /// <param name="message">Processable FacadeMessage</param>
        /// <param name="session">A FacadeSession object created using Authenticate.</param>
        public abstract Task<FacadeResponseCollection> ProcessRequestResponseAsync(FacadeMessage message, FacadeSession session);

        public abstract FacadeResponseCollection ProcessRequestResponse(FacadeMessage message, FacadeSession session);

        /// <summary>
        /// Authenticate a username/password combination for a particular SELTETEC instance.
        /// </summary>
        /// <param name="domainId">Relevant FacilitiesSource.SeltetecDomain.Id value representing a specified SELTETEC Domain.</param>
        /// <param name="username">A valid username.</param>
        /// <param name="plainTextPassword">The password in unencrypted plain text.</param>
        /// <returns>Session data for use with subsequent requests.</returns>
        public abstract FacadeSession Authenticate(int domainId, string username, string plainTextPassword);

        /// <summary>
        /// Authenticate an encrypted username/password combination for a particular SELTETEC instance.  This method is used to encrypt 
        /// credentials with the web service during authentication.
        /// </summary>
        /// <param name="userName">A valid username.</param>
        /// <param name="facadeSessionUsername">The username with which to create a session token.  This will be appended with a consumer username if ConnectionAppSettings.EncryptUserName is true.</param>
        /// <param name="facadeSessionPlainTextPassword">The password with which to crate a sessio token, in unencrypted plain text.  This will be appended with a consumer password if ConnectionAppSettings.EncryptUserName is true.</param>
        /// <param name="domainId">Relevant FacilitiesSource.SeltetecDomain.Id value representing a specified SELTETEC Domain.</param>
        /// <returns>Session data for use with subsequent requests.</returns>
        public abstract FacadeSession Authenticate(int domainId, string userName, string facadeSessionUsername, string facadeSessionPlainTextPassword);

        /// <summary>
        /// Authenticate the user requesting access as specified in the command line or calling user interface.  In  a web-based applications   scenario, the username is typically replaced by the username in the HTTP request.
        /// </summary>
        /// <param name="domainId">Relevant FacilitiesSource.SeltetecDomain.Id value representing a specified SELTETEC Domain.</param>
        /// <returns>Session data for use with subsequent requests.</returns>
        public abstract FacadeSession Authenticate(int domainId);

        /// <summary>
        /// Authenticate a Windows Identity.
        /// </summary>
        /// <param name="identity">Identity to authenticate</param>
        /// <param name="domainId">Relevant FacilitiesSource.SeltetecDomain.Id value representing a specified SELTETEC Domain.</param>
        /// <returns></returns>
        public abstract FacadeSession Authenticate(int domainId, WindowsIdentity identity);
        #endregion
        
        #region Public Member Methods

        /// <summary>
        /// A convenient way to talk to the async Send with the default Session that's saved in the client.
        /// </summary>
        /// <param name="message">A message with the appropriate parameters</param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> ProcessRequestResponseAsync(FacadeMessage message)
        {
            return ProcessRequestResponseAsync(message, CurrentSession);
        }
        
        /// <summary>
        /// A convenient way to talk to the default Send with the default Session that's saved in the client.
        /// </summary>
        /// <param name="message">A message with the appropriate parameters</param>
        /// <returns></returns>
        public FacadeResponseCollection ProcessRequestResponse(FacadeMessage message)
        {
            return ProcessRequestResponse(message, currentSession);
        }
        
        /// <summary>
        /// This performs a lookup of the user in the Facade, which designates whether or not they are allowed to log in.
        /// </summary>
        /// <param name="session">The FacadeSession of the current FacadeClient object.</param>
        /// <returns></returns>
        public Dictionary<string, object> GetUserData(FacadeSession session)
        {
            // -1 is passed as the second argument on every lookup.
            var message = new FacadeMessage(session.SeltetecDomainId, -1);
            message.MessageID = Guid.NewGuid();
            // The session ID reuses the message ID for this lookup.
            message.SessionID = message.MessageID;

            // OriginatingHost is sent only when a client IP was set; otherwise the message default
            // stays.
            if (!string.IsNullOrEmpty(originatingIpAddress))
            {
                message.OriginatingHost = originatingIpAddress;
            }
            var request = new FacadeRequest("seltetec:GetSeltetecUserID");
            request.Parameters.AddWithValue("AuthorizedUserID", session.Username);
            message.Requests.Add(request);
            var response = ProcessRequestResponse(message, session);
            // Keys are matched case-insensitively, so SeltetecUser can read "displayname" and
            // "DisplayName" alike.
            var result = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            if (response.Count > 0)
            {
                var ds = response[0].Body;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains("Authentication") && ds.Tables["Authentication"] != null && ds.Tables["Authentication"].Rows.Count > 0)
                {
                    // Only the first row is read; column 0 must be an int, or the cast throws. An
                    // empty table is skipped.
                    result.Add("SeltetecUserId", (int)ds.Tables["Authentication"].Rows[0].ItemArray[0]);
                    // Starts at column 1 because column 0 is already stored as SeltetecUserId. A later
                    // column named "SeltetecUserId" in any case would make Add throw for a duplicate
                    // key.
                    for (int i = ds.Tables["Authentication"].Columns.Count, k = 1; k < i; k++)
                    {
                        string columnName = ds.Tables["Authentication"].Columns[k].ColumnName;
                        result.Add(columnName, ds.Tables["Authentication"].Rows[0].ItemArray[k]);
                    }
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains("FacadeSession") && ds.Tables["FacadeSession"] != null)
                {
                    // The server's session ID replaces the local one, so later calls carry it.
                    session.ID = (Guid)ds.Tables["FacadeSession"].Rows[0]["SessionID"];
                }

                // Groups are added after any response, even one without an Authentication table;
                // SeltetecUser depends on this in its count check.
                result.Add("UserGroups", GetUserGroups(session, session.Username));
            }
            return result;
        }

        /// <summary>
        /// Same as the public overload but looks up userName while sending as the session user, and
        /// does not set message or session IDs or the originating host.
        /// </summary>
        Dictionary<string, object> GetUserData(FacadeSession session, string userName)
        {
            var message = new FacadeMessage(session.SeltetecDomainId, -1);
            var request = new FacadeRequest("seltetec:GetSeltetecUserID");
            request.Parameters.AddWithValue("AuthorizedUserID", userName);
            message.Requests.Add(request);
            var response = ProcessRequestResponse(message, session);
            var result = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            if (response.Count > 0)
            {
                var ds = response[0].Body;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains("Authentication") && ds.Tables["Authentication"] != null)
                {
                    result.Add("SeltetecUserId", (int)ds.Tables["Authentication"].Rows[0].ItemArray[0]);
                    for (int i = ds.Tables["Authentication"].Columns.Count, k = 1; k < i; k++)
                    {
                        string columnName = ds.Tables["Authentication"].Columns[k].ColumnName;
                        result.Add(columnName, ds.Tables["Authentication"].Rows[0].ItemArray[k]);
                    }
                }

                if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains("FacadeSession") && ds.Tables["FacadeSession"] != null)
                {
                    session.ID = (Guid)ds.Tables["FacadeSession"].Rows[0]["SessionID"];
                }

                result.Add("UserGroups", GetUserGroups(session, userName));
            }
            return result;
        }

        private List<string> GetUserGroups(FacadeSession session, string userName)
        {
            List<string> groups = new List<string>();

            // Retrieve all of the groups this user is in, for permissions
            FacadeMessage message = new FacadeMessage(session.SeltetecDomainId, -1);
            FacadeRequest request = new FacadeRequest("seltetec:Group");
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("UserName", userName);
            // IncludeNested asks for groups gained through other groups as well.
            request.Parameters.AddWithValue("IncludeNested", true);
            message.Requests.Add(request);
            FacadeResponseCollection response = ProcessRequestResponse(message, session);
            if (response.Count > 0)
            {
                DataSet ds = response[0].Body;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables.Contains("seltetec:Group"))
                {
                    DataTable dt = ds.Tables["seltetec:Group"];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Rows with a null GroupName are skipped; duplicates are kept.
                            if (row["GroupName"] != DBNull.Value)
                            {
                                groups.Add(row["GroupName"].ToString());
                            }
                        }
                    }
                }
            }

            return groups;
        }

        /// <summary>
        /// Returns user's Seltetec registration based on the logged in user.
        /// </summary>
        /// <returns>Confirmation of registration in SELTETEC (HTTP 200, OK) as well as Seltetec UserID if found</returns>
        public Dictionary<string, object> GetUserData()
        {
            return GetUserData(CurrentSession);
        }

        /// <summary>
        /// Returns a user's registration based on a different user, presumably used to authenticate a stand
        /// alone set of user credentials.
        /// </summary>
        /// <param name="userName">A different username to retrieve user data for.</param>
        /// <returns>Confirmation of registration in SELTETEC (HTTP 200, OK) as well as Seltetec UserID if found</returns>
        public Dictionary<string, object> GetUserData(string userName)
        {
            return GetUserData(CurrentSession, userName);
        }

        static public string Encrypt(string plainText)
        {
            Encryptor encryptor = new Encryptor(GetPasswordKey());
            return encryptor.Encrypt(plainText);
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Returns null when the file is missing; only read errors throw, wrapped with the path.
        /// </summary>
        protected static string GetOverrideKey(string keyFile)
        {
            string path = KeyOverrideDirectory;
            path = Path.Combine(path, keyFile);
            try
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path);
                }
                return null;
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Unable to load override key from {0}.", path), e);
            }
        }

        private static string GetPasswordKey()
        {
            // A key file in the override directory takes precedence over the embedded key; an
            // empty file counts as missing.
            var key = GetOverrideKey("AuthenticationKey.xml");
            if (string.IsNullOrEmpty(key))
            {
                using (Stream resource = typeof(FacadeClient).Assembly.GetManifestResourceStream("Talmevio.Seltetec.Facade.Interface.Client.Keys.AuthenticationKey.xml"))
                {
                    if (resource != null)
                    {
                        using (StreamReader reader = new StreamReader(resource))
                        {
                            key = reader.ReadToEnd();
                        }
                    }
                    else
                    {
                        // Thrown only when neither the override file nor the embedded resource
                        // exists.
                        throw new Exception("Unable to locate key for password encryption");
                    }
                }
            }

            return key;
        }
        #endregion
    }
}
