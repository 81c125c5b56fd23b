namespace Talmevio.Seltetec.Facade.Interface.Client
{
    using Talmevio.Seltetec.Client;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Net;
    using System.Threading.Tasks;
    using System.Linq;
    using System.ServiceModel.Security;
	using System.Threading;
	using System.Security.Cryptography.X509Certificates;
	using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;

    public class FacadeUtility
    {
        private static FacadeUtility instance;
        private string statusText;
        private string statusDetail;
        private Exception statusException;
        private SeltetecUser user;
        private ConnectionState connectionState;
        public event EventHandler<EventArgs> ConnectionStateChanged;
        public event EventHandler<GetOptionsEventArgs> GetOptions;

        public ConnectionState FacadeConnectionState
        {
            get
            {
                return this.connectionState;
            }

            private set
            {
                if (this.connectionState != value)
                {
                    this.connectionState = value;
                    if (this.ConnectionStateChanged != null)
                    {
                        // Fires only when the state actually changes, and on the thread that
                        // changed it, which can be a worker thread from AsynchronousConnect or
                        // ConnectAsync.
                        this.ConnectionStateChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        private Dictionary<string, object> Options
        {
            get
            {
                // The options are filled lazily from the GetOptions handler, and only while the
                // dictionary is empty. After ResetOptions clears it, the next read asks the
                // handler again. With no handler attached the dictionary stays empty and key
                // lookups such as "Domain" throw.
                if (this.GetOptions != null && this.options.Count == 0)
                {
                    GetOptionsEventArgs args = new GetOptionsEventArgs(this.options);
                    this.GetOptions(this, args);
                }

                return this.options;
            }
        }

        public static FacadeUtility Instance
        {
            get
            {
                // This lazy singleton has no lock, so concurrent first access can create two
                // instances.
                if (instance == null)
                {
                    instance = new FacadeUtility();
                }

                return instance;
            }
        }
        private Dictionary<string, object> options = new Dictionary<string, object>();
        private object synchronizationRoot = new object();
        private object statusSyncRoot = new object();

        /// <summary>
        /// Prevents a default instance of the <see cref="FacadeUtility"/> class from being created.
        /// </summary>
        protected FacadeUtility()
        {
        }

        public void ResetOptions()
        {
            this.options.Clear();
            FacadeWcfClient.Reset();
        }

        /// <summary>
        /// Creates a new instance of a Facade Message.
        /// The SeltetecDomain and OriginatingHost will be set,
        /// but the User will have to still be set.
        /// </summary>
        /// <returns></returns>
        public FacadeMessage CreateMessage()
        {
            var message = new FacadeMessage();
            message.SeltetecDomain = this.SeltetecDomainID;
            message.OriginatingHost = this.OriginatingHost;
            message.MessageID = Guid.NewGuid();

            return message;
        }

        /// <summary>
        /// Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message)
        {
            return this.SendMessage(message, this.CurrentSeltetecUser);
        }

        /// <summary>
        /// Asynchronously Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message)
        {
            return this.SendMessageAsync(message, this.CurrentSeltetecUser);
        }

        /// <summary>
        /// Send a message to the Facade while specifying a specific errorHandler to handle 
        /// errors returned from the services.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, FacadeErrorHandler errorHandler)
        {
            return this.SendMessage(message, "", this.CurrentSeltetecUser, true, errorHandler);
        }

        /// <summary>
        /// Asynchronously Send a message to the Facade while specifying a specific errorHandler to handle 
        /// errors returned from the services.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message, FacadeErrorHandler errorHandler)
        {
            return this.SendMessageAsync(message, "", this.CurrentSeltetecUser, true, errorHandler);
        }

        /// <summary>
        /// Sends a message to the Facade and waits for a response. Specify whether HandleErrors is called automatically.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors"></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, bool raiseErrors)
        {
            return this.SendMessage(message, this.CurrentSeltetecUser, raiseErrors);
        }

        /// <summary>
        ///  Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="seltetecUser"></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, SeltetecUser seltetecUser)
        {
            return this.SendMessage(message, "", seltetecUser);
        }

        /// <summary>
        ///  Asynchronously sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="seltetecUser"></param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message, SeltetecUser seltetecUser)
        {
            return this.SendMessageAsync(message, "", seltetecUser);
        }

        /// <summary>
        /// Sends a message to the Facade and waits for a response with a specified Seltetec User.
        /// If there are any errors in the response, it throws an exception
        /// after looking up the error key and resolving it into the actual
        /// error string.
        /// </summary>
        /// <param name="message"></param>
        /// /// <param name="seltetecUser"></param>
        /// /// <param name="errorHandler"></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, SeltetecUser seltetecUser, FacadeErrorHandler errorHandler)
        {
            return this.SendMessage(message, "", seltetecUser, true, errorHandler);
        }


        /// <summary>
        /// Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors">Specifies whether HandleErrors 
        /// is automatically invoked."/></param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, SeltetecUser seltetecUser, bool raiseErrors)
        {
            return this.SendMessage(message, "", seltetecUser, raiseErrors);
        }


        /// <summary>
        /// Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, string description, SeltetecUser seltetecUser)
        {
            return this.SendMessage(message, description, seltetecUser, true);
        }

        /// <summary>
        /// Asynchronously sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message, string description, SeltetecUser seltetecUser)
        {
            return this.SendMessageAsync(message, description, seltetecUser, true);
        }

        /// <summary>
        /// Sends a message to the Facade and waits for a response with a specified Seltetec User and FacadeErrorHandler.
        /// If there are any errors in the response, it throws an exception
        /// after looking up the error key and resolving it into the actual
        /// error string.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <param name="errorHandler">An error handler for the message.</param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, string description, SeltetecUser seltetecUser, FacadeErrorHandler errorHandler)
        {
            return this.SendMessage(message, description, seltetecUser, true, errorHandler);
        }

        /// <summary>
        /// Sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors">Specifies whether HandleErrors is handled.</param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, string description, SeltetecUser seltetecUser, bool raiseErrors)
        {
            FacadeErrorHandler errorHandler = raiseErrors ? FacadeErrorHandler.Basic : null;

            return this.SendMessage(message, description, seltetecUser, raiseErrors, errorHandler);
        }


        /// <summary>
        /// Asynchronously sends a message to the Facade and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors">Specifies whether HandleErrors is handled.</param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <returns></returns>
        public Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message, string description, SeltetecUser seltetecUser, bool raiseErrors)
        {
			var errorHandler = raiseErrors ? FacadeErrorHandler.Basic : null;

			return this.SendMessageAsync(message, description, seltetecUser, raiseErrors, errorHandler);
        }

        /// <summary>
        /// Sends a message to the Facade with a specified errorHandler and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors">Specifies whether HandleErrors is handled.</param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <param name="errorHandler">An error handler for the message.</param>
        /// <returns></returns>
        public FacadeResponseCollection SendMessage(FacadeMessage message, string description, SeltetecUser seltetecUser, bool raiseErrors, FacadeErrorHandler errorHandler)
        {
            if (seltetecUser == null)
            {
                throw new ArgumentNullException("User");
            }

            FacadeClient soapClient = new FacadeWcfClient(
                seltetecUser.BindingName, seltetecUser.EndpointName, seltetecUser.FacadeUri, this.FacadeServicePrincipalName, OverrideConfigFile);

            try
            {
                return InternalSendMessage(message, seltetecUser, soapClient, raiseErrors, errorHandler);
            }
            catch (MessageSecurityException)
            {
                // Retry path for an expired or rejected session. Only one retry is made: a second
                // MessageSecurityException from the retry is not caught here and reaches the
                // caller.
                if (Options.ContainsKey("WindowsAuth") && (bool)Options["WindowsAuth"])
                {
					// The cached user is replaced, and the retry sends with its new session through
					// the soapClient built from the seltetecUser argument.
					user = SeltetecUser.Authenticate(this.FacadeUri.ToString(), this.FacadeServicePrincipalName, this.SeltetecDomainID, OverrideConfigFile);
                }
                else
                {
                    // Options must hold "User" and "Password" when WindowsAuth is absent or false,
                    // otherwise the indexer throws KeyNotFoundException instead of the original
                    // security error.
                    this.user = SeltetecUser.Authenticate(
						this.Options["User"].ToString(), 
						this.Options["Password"].ToString(), 
						this.FacadeUri.ToString(), 
						this.SeltetecDomainID,
						OverrideConfigFile);
                }

                return InternalSendMessage(message, this.user, soapClient, raiseErrors, errorHandler);
            }
        }

        /// <summary>
        /// Asynchronously sends a message to the Facade with a specified errorHandler and waits for a response.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="raiseErrors">Specifies whether HandleErrors is handled.</param>
        /// <param name="description">A description of the message, stored in the clients message logs.</param>
        /// <param name="seltetecUser">A user context used when sending the message.</param>
        /// <param name="errorHandler">An error handler for the message.</param>
        /// <returns></returns>
        public async Task<FacadeResponseCollection> SendMessageAsync(FacadeMessage message, string description, SeltetecUser seltetecUser, bool raiseErrors, FacadeErrorHandler errorHandler)
        {
            if (seltetecUser == null)
            {
                throw new ArgumentNullException("User");
            }

            FacadeClient soapClient = new FacadeWcfClient(
                seltetecUser.BindingName, seltetecUser.EndpointName, seltetecUser.FacadeUri, this.FacadeServicePrincipalName, OverrideConfigFile);

            try
            {
                return await InternalSendMessageAsync(message, seltetecUser, soapClient, raiseErrors, errorHandler);
            }
            catch (MessageSecurityException)
            {
                // Same single re-authentication as the synchronous overload. The await inside the
                // catch means the retry's own faults surface through the returned task.
                if (Options.ContainsKey("WindowsAuth") && (bool)Options["WindowsAuth"])
                {
					user = SeltetecUser.Authenticate(this.FacadeUri.ToString(), this.FacadeServicePrincipalName, this.SeltetecDomainID, OverrideConfigFile);
                }
                else
                {
                    this.user = SeltetecUser.Authenticate(
						this.Options["User"].ToString(), 
						this.Options["Password"].ToString(), 
						this.FacadeUri.ToString(), 
						this.SeltetecDomainID, 
						OverrideConfigFile);
                }

				return await InternalSendMessageAsync(message, this.user, soapClient, raiseErrors, errorHandler);
            }
        }

        private FacadeResponseCollection InternalSendMessage(FacadeMessage message, SeltetecUser seltetecUser, FacadeClient soapClient, bool raiseErrors, FacadeErrorHandler errorHandler)
        {
            // If the user is null, nothing is sent and null is returned. The public overloads
            // reject a null user before this point.
            if (seltetecUser != null)
            {
                message.SeltetecUser = seltetecUser.UserID;

				PreProcessMessage(message);
                FacadeResponseCollection responses = soapClient.ProcessRequestResponse(message, seltetecUser.Session);

				// Errors are raised only when both the flag is set and a handler is given. The
				// bool overloads pass the Basic handler when the flag is true and null when it is
				// false.
				if (raiseErrors && errorHandler != null)
				{
					errorHandler.RaiseErrors(message, message.Requests, responses);
				}

				return responses;
            }

            return null;
        }

		private async Task<FacadeResponseCollection> InternalSendMessageAsync(FacadeMessage message, SeltetecUser seltetecUser, FacadeClient soapClient, bool raiseErrors, FacadeErrorHandler errorHandler)
		{
			if (seltetecUser != null)
			{
				message.SeltetecUser = seltetecUser.UserID;

				PreProcessMessage(message);
				FacadeResponseCollection responses = await soapClient.ProcessRequestResponseAsync(message, seltetecUser.Session);

				if (raiseErrors && errorHandler != null)
				{
					errorHandler.RaiseErrors(message, message.Requests, responses);
				}

				return responses;
			}

			return null;
		}

		private void PreProcessMessage(FacadeMessage message)
		{
			PreProcessRequests(message.Requests);
		}

		private void PreProcessRequests(FacadeRequestCollection facadeRequestCollection)
		{
			foreach (FacadeRequest request in facadeRequestCollection)
			{
				foreach (FacadeRequestParameter p in request.Parameters)
				{
					// List item parameters can carry a "$" suffix so that several share one base
					// name. Everything from the first "$" onward is removed before sending. For
					// example, "Item$2" becomes "Item". This changes the caller's message in
					// place.
					if (p.IsListItem && p.Name.Contains("$"))
					{
						p.Name = p.Name.Substring(0, p.Name.IndexOf('$'));
					}
				}

				if (request.Requests != null && request.Requests.Count > 0)
				{
					// Recurses into nested request collections so that their parameters get the
					// same cleanup.
					PreProcessRequests(request.Requests);
				}
			}
		}

		/// <summary>
		/// Checks a FacadeResponse Body for error tables or error columns.
		/// </summary>
		/// <param name="response"></param>
		/// <returns>bool -- True if the response contains errors.</returns>
		/// <remarks>No explicit exception handling on this method.</remarks>
		public bool CheckResponseForErrors(FacadeResponse response)
        {
            // Body must not be null here, or the loop throws NullReferenceException.
            foreach (DataTable bodyTable in response.Body.Tables)
            {
                //if this is an SELTETEC error Table, return true.
                if (bodyTable.TableName == "SeltetecErrorTable")
                {
                    return true;
                }
                //PG can have a User table with a column that tells us whether the call was successful or not. If an error is found, return true.
                if (bodyTable.TableName == "seltetec:User" && bodyTable.Columns.Contains("success"))
                {
                    foreach (DataRow dr in bodyTable.Rows)
                    {
                        if (dr["success"].ToString().ToLower() == "false")
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public string OverrideConfigFile
        {
            get
            {
                if (this.Options.ContainsKey("OverrideConfigFile"))
                {
                    return this.Options["OverrideConfigFile"] as string;
                }
                else
                {
                    return null;
                }
            }
        }

        public string FacadeServicePrincipalName
        {
            get
            {
                if (this.Options.ContainsKey("FacadeServicePrincipalName"))
                {
                    // A key that is present with a null value gives an empty string, while a
                    // missing key gives null, so callers can tell "set but blank" from "not set".
                    if (this.Options["FacadeServicePrincipalName"] == null)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        return this.Options["FacadeServicePrincipalName"].ToString();
                    }
                }
                else
                {
					return null;
                }
			}
        }

		public string CertificateValidationValue
		{
			get
			{
				if(this.Options.ContainsKey("CertificateValidationValue"))
				{
					return this.Options["CertificateValidationValue"] as string;
				}
				else
				{
					return null;
				}
			}
		}

		public CertificateValidation? CertificateValidation
		{
			get
			{
				if (this.Options.ContainsKey("CertificateValidation"))
				{
					var value = this.Options["CertificateValidation"];
					// The value may be stored either as an enum name string or as an enum or
					// number. Any value that does not parse or is not a defined member yields
					// null.
					if (value is string)
					{
						if (Enum.TryParse<CertificateValidation>(this.Options["CertificateValidation"] as string, out var result))
						{
							return result;
						}
					}
					else
					{
						if (Enum.IsDefined(typeof(CertificateValidation), value))
						{
							return (CertificateValidation)value;
						}
					}
				}

				return null;
			}
		}

		public Uri FacadeUri
        {
            get
            {
                // This is the default when the "FacadeUri" option is absent or empty.
                Uri result = new Uri("http://localhost");

                if (this.Options.ContainsKey("FacadeUri"))
                {
                    var facadeUriString = this.Options["FacadeUri"] as string;

                    if (this.Options.TryGetValue("WindowsAuth", out var windowsAuth) && (bool)windowsAuth)
                    {
                        var integratedAuthExtension = FacadeConfig.GetIntegratedAuthAddressExtension(OverrideConfigFile);
                        // A FacadeUri option whose value is null or not a string throws here when
                        // WindowsAuth is true; otherwise it falls back to the localhost default
                        // below.
                        if (facadeUriString.EndsWith("/"))
                        {
                            facadeUriString = facadeUriString + integratedAuthExtension;
                        }
                        else
                        {
                            facadeUriString = facadeUriString + "/" + integratedAuthExtension;
                        }
                    }

                    if (!string.IsNullOrEmpty(facadeUriString))
                    {
                        result = new Uri(facadeUriString);
                    }
                }

                return result;
            }
        }

        public int SeltetecDomainID
        {
            get
            {
                // Throws if "Domain" is missing or not an integer string. CreateMessage and each
                // authentication depend on it.
                return Convert.ToInt32(this.Options["Domain"].ToString());
            }
        }

        public async Task<bool> ConnectAsync()
        {
            return await Task.Run(() =>
            {
                return this.SynchronousConnect();
            });
        }

        public void AsynchronousConnect()
        {
            // This is a fire-and-forget foreground thread. The result is seen only through the
            // status properties and ConnectionStateChanged.
            Thread workerThread;
            ThreadStart threadDelegate = delegate()
            {
                this.SynchronousConnect();
            };

            workerThread = new Thread(threadDelegate);
            workerThread.Start();
        }

        public string Status
        {
            get
            {
                lock (this.statusSyncRoot)
                {
                    return this.statusText;
                }
            }

            private set
            {
                this.statusText = value;
            }
        }

        public string StatusDetail
        {
            get
            {
                lock (this.statusSyncRoot)
                {
                    return this.statusDetail;
                }
            }

            private set
            {
                this.statusDetail = value;
            }
        }

        public Exception StatusException
        {
            get
            {
                lock (this.statusSyncRoot)
                {
                    return this.statusException;
                }
            }

            private set
            {
                this.statusException = value;
            }
        }

        public bool SynchronousConnect()
        {
            // Serializes connect attempts from ConnectAsync, AsynchronousConnect and direct calls.
            // A second caller waits and then returns true at once if the first succeeded.
            lock (this.synchronizationRoot)
            {
                if (this.IsConnected)
                {
                    return true;
                }

                var facadeUri = string.Empty;
                // SetStatus already moves the state to Connecting, so the assignment below does
                // not change the value and raises no second ConnectionStateChanged event.
                this.SetStatus("Connecting", "", null, ConnectionState.Connecting);
                try
                {
                    this.FacadeConnectionState = ConnectionState.Connecting;
                    // Clearing the options here forces the next Options read to ask GetOptions
                    // again, so a reconnect picks up changed settings. This must run before
                    // FacadeUri and the credentials are read below.
                    this.ResetOptions();
                    facadeUri = this.FacadeUri.ToString();

                    if (Options.ContainsKey("WindowsAuth") && (bool)Options["WindowsAuth"])
                    {
						user = SeltetecUser.Authenticate(facadeUri, this.FacadeServicePrincipalName, this.SeltetecDomainID, OverrideConfigFile);
                    }
                    else
                    {
                        this.user = SeltetecUser.Authenticate(this.Options["User"].ToString(), this.Options["Password"].ToString(), facadeUri, this.SeltetecDomainID, OverrideConfigFile);
                    }

                    // RetrieveFacadeName sends a message with CurrentSeltetecUser, so this.user must
                    // already be set by Authenticate above. It runs twice, once for each status
                    // string, which means two round trips.
                    this.SetStatus(
                        string.Format("Connected to {0}", this.RetrieveFacadeName()), 
                        string.Format("Connected to {0} : as {1}", this.RetrieveFacadeName(), this.CurrentSeltetecUser.DisplayName),
                        null,
                        ConnectionState.Open);

                    return true;
                }
                catch (Exception e)
                {
                    // Any failure, including a missing option key or a bad URI, is reported
                    // through the status properties with state Closed, and the method returns
                    // false instead of throwing.
                    this.SetStatus("Not Connected", string.Format("Connection to server {0} failed with error: {1}", facadeUri, e.ToString()), e, ConnectionState.Closed);
                    return false;
                }
            }
        }

        /// <summary>
        /// The four values are written under statusSyncRoot so that readers of Status, StatusDetail
        /// and StatusException see a consistent set. ConnectionStateChanged handlers run while the
        /// lock is still held.
        /// </summary>
        private void SetStatus(string statusText, string statusDetail, Exception statusException, ConnectionState connectionState)
        {
            lock (this.statusSyncRoot)
            {
                this.Status = statusText;
                this.StatusDetail = statusDetail;
                this.StatusException = statusException;
                this.FacadeConnectionState = connectionState;
            }
        }

        public string RetrieveFacadeName()
        {
            string result = string.Empty;
            FacadeMessage facadeMessage = FacadeUtility.Instance.CreateMessage();
            facadeMessage.Requests.Add(new FacadeRequest("ServiceName"));
            facadeMessage.Requests[0].ActionType = "Retrieve";
            facadeMessage.Requests[0].Parameters.AddWithValue("Service", "Facade");

            try
            {
                FacadeResponseCollection facadeResponses = FacadeUtility.Instance.SendMessage(facadeMessage);
                // Tables["ServiceName"] returns null if the reply has no such table, and the
                // resulting NullReferenceException falls into the general catch, which uses the
                // URI as the name.
                if (facadeResponses[0].Body != null && facadeResponses[0].Body.Tables["ServiceName"].Rows.Count > 0)
                {
                    result = facadeResponses[0].Body.Tables["ServiceName"].Rows[0]["Service"] as string;
                }
                else
                {
                    result = this.FacadeUri.ToString();
                }
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception)
            {
                result = this.FacadeUri.ToString();
            }

            return result;
        }

        public bool IsConnected
        {
            get
            {
                return connectionState == ConnectionState.Open;
            }
        }

        public void Disconnect()
        {
            this.SetStatus("Not Connected", "", null, ConnectionState.Closed);

            // Clearing the user makes the convenience SendMessage overloads throw
            // ArgumentNullException until the next connect.
            this.user = null;
            this.ResetOptions();
        }

        public SeltetecUser CurrentSeltetecUser
        {
            get
            {
                return this.user;
            }
        }

        public string OriginatingHost
        {
            get
            {
                return this.GetLocalIPAddress();
            }
        }

        private string GetLocalIPAddress()
        {
            IPAddress[] hostIPAddresses = Dns.GetHostAddresses(Dns.GetHostName());

            foreach (var ip in hostIPAddresses)
            {
                // Takes the first address whose text contains "10." anywhere, not only at the
                // start. If none matches, the first address is used, which throws when the host
                // resolves to no addresses.
                if (ip.ToString().Contains("10."))
                {
                    return ip.ToString();
                }
            }
            return hostIPAddresses[0].ToString();
        }

		private static string[] seltetecSystemTables = new[]  
		{
			"Action",
			"ActionParam",
			"Interface",
			"seltetec:TraceTable",
			"SeltetecDataSetInfo",
			"SeltetecErrorTable"
		};
		/// <summary>
		/// Determines if the datatable name matches one of the system name spaces.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public static bool IsSeltetecSystemTable(DataTable table)
		{
            // This is an exact, case-sensitive name match against the fixed list above.
            return Array.IndexOf(FacadeUtility.seltetecSystemTables, table.TableName) != -1;
		}

		public static DataTable GetErrorTable(DataSet dataset)
        {
            return dataset.Tables["SeltetecErrorTable"];
        }

		public static DataTable GetInfoTable(DataSet dataSet)
		{
			return dataSet.Tables["SeltetecNotificationTable"];
		}

		/// <summary>
		/// Converts the errors in the error table to a single consolidated error
		/// string. Make sure the 'success' column is set to false when using 
		/// data from such a table
		/// </summary>
		/// <param name="errors">DataTable consisting of SELTETEC system level
		/// specific errors.</param>
		/// <returns>A formatted error string that is easier to parse and 
		/// is more readable by the client.</returns>
		public static string FormatSingleSystemError(DataTable errors)
		{
			return BasicErrorHandler.FormatSingleSystemError(errors);
		}

		/// <summary>
		/// Converts the errors in the error table to a single consolidated error
		/// string. Make sure the 'success' column is set to false when using 
		/// data from such a table
		/// </summary>
		/// <param name="errors">DataTable consisting of SELTETEC system level
		/// specific errors.</param>
		/// <returns>A formatted error string that is easier to parse and 
		/// is more readable by the client.</returns>
		public static string FormatSeltetecSystemError(DataTable errors)
		{
			return FacadeErrorHandler.FormatSeltetecSystemError(errors);
		}

		public DataSet GetCodeTableDataSet(int codeGroupKey)
        {
            FacadeMessage facadeMessage = this.CreateMessage();
            facadeMessage.Requests.Add(new FacadeRequest("CodeValues"));
            facadeMessage.Requests[0].ActionType = "Retrieve";
            facadeMessage.Requests[0].Parameters.AddWithValue("CodeGroupKey", codeGroupKey);
            
            var facadeResponses = this.SendMessage(facadeMessage);
            // Only the first response body is returned. If the error handler does not throw, error
            // tables come back inside it.
            return facadeResponses[0].Body;
        }
        
		/// <summary>
		/// Get the list of contracts from Facade
		/// </summary>
		/// <returns>A dataset with three tables - one containing the list of contracts, 
		/// and two being look-up tables describing the grouping of contracts</returns>
		public DataSet GetFacadeContractList()
		{

			string facadeContractName = "FacadeContractListByGroup";

			FacadeResponseCollection responses = null;
			FacadeMessage facadeMessage = CreateMessage();FacadeRequest facadeRequest = new FacadeRequest();
			facadeRequest.ContractName = facadeContractName;
			facadeRequest.ActionType = "Retrieve";
			facadeMessage.Requests.Add(facadeRequest);
			responses = SendMessage(facadeMessage);

			// Without this check, an empty response collection would fail on the index below with
			// a less useful error.
			if (responses == null ||(responses.Count == 0))
				throw new System.Exception("Failed retrieving contract list from PensionGold Facade Sevice.");

			return responses[0].Body;

		}


		/// <summary>
		/// Request the details for a particular contract from the Facade
		/// </summary>
		/// <param name="contractName">Name of contract to retrieve details for</param>
		/// <returns>DataView containing the details of the contract</returns>
		/// <remarks>This method assumes you require input parameters from Discovery, 
		/// so it invokes 'seltetec:SingleContractDiscovery'. If you don't require parameters
		/// from Discovery, you should not use this method</remarks>
		public DataView GetContractDetails(string contractName)
		{
			DataView dataView = null;

			FacadeMessage message = CreateMessage();
			FacadeRequest discovery = new FacadeRequest("seltetec:SingleContractDiscovery");
			discovery.ActionType = "Retrieve";
			discovery.Parameters.AddWithValue("ContractName", contractName);
			message.Requests.Add(discovery);

			FacadeResponseCollection response = SendMessage(message);
			// When the discovery reply has no ContractOutputs table, the result is null instead of
			// an empty view.
			if (response[0].Body.Tables.Contains("ContractOutputs"))
			{
				DataTable contractOutputs = response[0].Body.Tables["ContractOutputs"];
				// Keeps only outputs for the Retrieve, Execute and Default actions whose type is
				// DataTable or unset, sorted by Name.
				dataView = new DataView(contractOutputs, "Action in ('Retrieve', 'Execute', 'Default') and (DataType='System.Data.DataTable' or DataType is NULL)",
					"Name", DataViewRowState.CurrentRows);
			}

			return dataView;
		}
    }
}
