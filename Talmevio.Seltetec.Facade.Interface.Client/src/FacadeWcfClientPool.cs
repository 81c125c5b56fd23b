/*
 * Keeps a queue of opened WCF clients to the facade service so callers can reuse them instead of
 * opening one per call. GetClient hands out a queued client or opens a new one of the kind chosen
 * in Initialize: integrated with an SPN identity, credentialed with a user name, or built from a
 * separate config file through ManualChannelFactory. Callers return it with ReleaseClient or drop
 * it with DiscardClient, and both keep activeConnections in step. A two-minute timer samples
 * activeConnections into a rolling history and trims idle clients using that history's mean and
 * standard deviation, closing removed clients on a thread-pool thread. The queue is guarded by
 * clientsLock, and diagnostics go to the Windows event log.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Threading;
using System.Linq;
using Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    internal class FacadeWcfClientPool
    {
        /// <summary>
        /// Target number of idle clients kept after each timer check. The FacadeWcfClientPoolSize
        /// app setting replaces it when the value parses as an integer; otherwise it stays 1.
        /// </summary>
        private int defaultSize = 1;
        /// <summary>
        /// Idle, already opened clients in FIFO order: ReleaseClient adds at the back, and
        /// DeQueueClient and ShrinkPool take from the front. It is read or changed under
        /// clientsLock, apart from the quick Count checks.
        /// </summary>
        private Queue<ICommunicationObject> clients;
        private object clientsLock;
        /// <summary>
        /// Number of clients currently handed out. GetClient increments it and ReleaseClient and
        /// DiscardClient decrement it through Interlocked, so each GetClient must be matched by
        /// exactly one of those two or the usage history drifts.
        /// </summary>
        private int activeConnections;
        /// <summary>
        /// Samples of activeConnections, one per timer tick, oldest first, capped at
        /// maxHistoryLength.
        /// </summary>
        List<int> inUseHistory;
        int maxHistoryLength;
        /// <summary>
        /// Statistics from the previous ShrinkPool evaluation. They start with a zero average, so
        /// the first evaluation that sees a positive average counts as a traffic spike and releases
        /// nothing.
        /// </summary>
        PoolStats previousPoolStats;
        private string bindingName;
        private string endpointName;
        private string remoteAddress;
        /// <summary>
        /// True only when the caller passed a non-empty SPN.
        /// </summary>
        private bool overrideSpnProvided;
        /// <summary>
        /// SPN used for integrated clients; when none is passed, the constructor derives it from
        /// remoteAddress.
        /// </summary>
        private string servicePrincipalName;
        private string configFile;
        private CertificateValidation? certificateValidation;
        private string certificateValidationValue;
        private UserNamePasswordClientCredential credentials;
        /// <summary>
        /// Fires WatchQueue every two minutes, the first time two minutes after Initialize.
        /// </summary>
        private Timer queueWatchTimer;
        /// <summary>
        /// Ticks since the last shrink to zero; reset when it reaches 120.
        /// </summary>
        private int watchCount;
        private ClientTypeEnum clientType = ClientTypeEnum.Undetermined;
        private Object clientTypeLock = new Object();
        private bool traceEnabled;

        public FacadeWcfClientPool(string bindingName, string endpointName, string remoteAddress, string servicePrincipalName, CertificateValidation? certificateValidation, string certificateValidationValue, UserNamePasswordClientCredential credentials, string configFile)
        {
            this.clientsLock = new Object();
            this.bindingName = bindingName;
            this.endpointName = endpointName;
            this.remoteAddress = remoteAddress;
            this.servicePrincipalName = servicePrincipalName;
            this.overrideSpnProvided = true;
            this.configFile = configFile;
            this.credentials = credentials;
            this.certificateValidation = certificateValidation;
            this.certificateValidationValue = certificateValidationValue;
            if (string.IsNullOrEmpty(this.servicePrincipalName))
            {
                this.overrideSpnProvided = false;
                Uri calculatedUri;
                if (Uri.TryCreate(remoteAddress, UriKind.Absolute, out calculatedUri))
                {
                    this.servicePrincipalName = string.Format("FACADE/{0}", calculatedUri.Host);
                }
            }

            this.Initialize();
        }

        /// <summary>
        /// Takes every idle client out under the lock and closes them outside it, so a slow Close
        /// blocks neither GetClient nor ReleaseClient. Clients handed out at the time are not
        /// touched here.
        /// </summary>
        public void Shutdown()
        {
            List<ICommunicationObject> clientsToClose = new List<ICommunicationObject>();
            lock (this.clientsLock)
            {
                while (this.clients.Count > 0)
                {
                    clientsToClose.Add(this.clients.Dequeue());
                }
            }

            clientsToClose.ForEach(c =>
            {
                try
                {
                    // A failed graceful Close falls back to Abort, and a failing Abort is ignored
                    // so the remaining clients still get closed.
                    c.Close();
                }
                catch
                {
                    try
                    {
                        c.Abort();
                    }
                    catch
                    {
                    }
                }
            });
        }

        private void Initialize()
        {
            lock (this.clientsLock)
            {
                this.clients = new Queue<ICommunicationObject>();
            }
            TimeSpan waitTime = new TimeSpan(0, 2, 0);
            // The timer starts here, so WatchQueue can run on a thread-pool thread as soon as two
            // minutes later.
            queueWatchTimer = new System.Threading.Timer(WatchQueue, null, waitTime, waitTime);
            watchCount = 0;
            activeConnections = 0;

            // Sets history to default of 20 minutes
            int historyToMaintainInMinutes = 20;
            if (ConfigurationManager.AppSettings["FacadeWcfClientPoolSmoothingMinutes"] != null)
            {
                // A value that fails to parse sets the minutes to 0, which the next check raises
                // to 2.
                int.TryParse(ConfigurationManager.AppSettings["FacadeWcfClientPoolSmoothingMinutes"], out historyToMaintainInMinutes);
                if (historyToMaintainInMinutes < waitTime.Minutes)
                {
                    historyToMaintainInMinutes = waitTime.Minutes;
                }
            }
            // With the two-minute period, the default of 20 minutes gives 10 samples and the
            // minimum of 2 minutes gives 1.
            maxHistoryLength = historyToMaintainInMinutes / (int)(waitTime.TotalMinutes);
            inUseHistory = new List<int>(maxHistoryLength);
            previousPoolStats = new PoolStats();

            // A config file always means channels built by ManualChannelFactory; otherwise a null
            // user name picks integrated security and any other user name picks credentials.
            if (!string.IsNullOrEmpty(this.configFile))
            {
                this.clientType = ClientTypeEnum.ManualChannel;
            }

            if (this.clientType == ClientTypeEnum.Undetermined)
            {
                if (this.credentials.UserName == null)
                {
                    this.clientType = ClientTypeEnum.Integrated;
                }
                else
                {
                    this.clientType = ClientTypeEnum.Credentialed;
                }
            }

            // If we do not have an override SPN, chances are we are using integrated security, unless we also have credentials
            if (this.clientType == ClientTypeEnum.Undetermined && !this.overrideSpnProvided)
            {
                this.clientType = ClientTypeEnum.Credentialed;
            }

            // Now lets see of the pool has been re-sized
            int configuredPoolSize;
            if (ConfigurationManager.AppSettings["FacadeWcfClientPoolSize"] != null)
            {
                if (Int32.TryParse(ConfigurationManager.AppSettings["FacadeWcfClientPoolSize"], out configuredPoolSize))
                {
                    this.defaultSize = configuredPoolSize;
                }
            }

            // Let's see if we have tracing enabled
            bool configuredTrace;
            if (ConfigurationManager.AppSettings["FacadeWcfClientPoolTrace"] != null)
            {
                // Only a value that bool.TryParse accepts changes tracing; while it is false,
                // WriteTraceLog writes nothing.
                if (bool.TryParse(ConfigurationManager.AppSettings["FacadeWcfClientPoolTrace"], out configuredTrace))
                {
                    this.traceEnabled = configuredTrace;
                }
            }

            // If the source cannot be created, later writes are still attempted and their errors
            // are swallowed.
            this.CreateEventSource();
            string message = string.Format("Creating FacadeWcfClientPool for remote address:{0}, endpoint:{1}, servicePrincipal:{2}", this.remoteAddress, this.endpointName, this.servicePrincipalName);
            this.WriteEventLog(message);
            if (this.clientType != ClientTypeEnum.Undetermined)
            {
                this.WriteTraceLog("ClientType determined: " + this.clientType.ToString());
            }
        }



        /// <summary>
        /// Reuses the oldest idle client when there is one and otherwise opens a new one. An
        /// exception from opening reaches the caller and leaves activeConnections unchanged.
        /// </summary>
        public ICommunicationObject GetClient()
        {
            ICommunicationObject client = this.DeQueueClient();
            if (client == null)
            {
                client = this.CreateClient();
            }

            Interlocked.Increment(ref this.activeConnections);
            return client;
        }

        /// <summary>
        /// Only lowers the in-use count: the client is neither closed nor returned to the queue, so
        /// disposing of it is up to the caller.
        /// </summary>
        public void DiscardClient(ICommunicationObject c)
        {
            Interlocked.Decrement(ref this.activeConnections);
        }

        /// <summary>
        /// A client still in the Opened state goes back to the queue for reuse. A client in any
        /// other state is aborted and dropped, and an abort error is only traced.
        /// </summary>
        public void ReleaseClient(ICommunicationObject c)
        {
            Interlocked.Decrement(ref this.activeConnections);

            if (c.State == CommunicationState.Opened)
            {
                lock (this.clientsLock)
                {
                    this.clients.Enqueue(c);
                }
            }
            else
            {
                try
                {
                    this.WriteTraceLog("ReleaseClient() in non-opened state. Aborting.");
                    c.Abort();
                }
                catch (Exception ex)
                {
                    this.WriteTraceLog("ReleaseClient() client abort failure. " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns null when the queue is empty. The unlocked Count check skips the lock when the
        /// queue looks empty; the count is checked again under the lock because another thread may
        /// take the last client in between.
        /// </summary>
        private ICommunicationObject DeQueueClient()
        {
            ICommunicationObject client = null;
            if (this.clients.Count > 0)
            {
                lock (this.clientsLock)
                {
                    if (this.clients.Count > 0)
                    {
                        client = this.clients.Dequeue();
                    }
                }
            }

            return client;
        }

        private bool PingClient(ICommunicationObject client)
        {
            bool returnValue = false;
            try
            {
                ((IFacadeService)client).Ping();
                returnValue = true;
            }
            catch (System.Exception ex)
            {
                try
                {
                    this.WriteTraceLog("Ping failure. Closing. " + ex.ToString());
                    client.Close();
                }
                catch (System.Exception ex1)
                {
                    this.WriteTraceLog("Ping failure. Aborting. " + ex1.ToString());
                    client.Abort();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Resolves the client kind at most once, using double-checked locking on clientTypeLock,
        /// then opens a client of that kind.
        /// </summary>
        private ICommunicationObject CreateClient()
        {
            if (this.clientType == ClientTypeEnum.Undetermined)
            {
                lock (this.clientTypeLock)
                {
                    if (this.clientType == ClientTypeEnum.Undetermined)
                    {
                        this.clientType = this.DetermineCientType();
                        this.WriteTraceLog("ClientType determined: " + this.clientType.ToString());
                    }
                }
            }

            ICommunicationObject client = null;
            switch (this.clientType)
            {
                case ClientTypeEnum.Credentialed:
                    client = this.GetCredentialedClient();
                    break;
                case ClientTypeEnum.Integrated:
                    client = this.GetIntegratedClient();
                    break;
                case ClientTypeEnum.ManualChannel:
                    client = this.GetManualChannelClient();
                    break;
            }

            return client;
        }

        /// <summary>
        /// A config file selects ManualChannel. Otherwise an integrated client is opened as a
        /// probe; if that throws for any reason, a credentialed client is opened instead, and an
        /// exception from that one reaches the caller.
        /// </summary>
        private ClientTypeEnum DetermineCientType()
        {
            if (!string.IsNullOrEmpty(this.configFile))
            {
                return ClientTypeEnum.ManualChannel;
            }

            try
            {
                this.GetIntegratedClient();
                return ClientTypeEnum.Integrated;
            }
            catch
            {
                this.GetCredentialedClient();
                return ClientTypeEnum.Credentialed;
            }
        }

        /// <summary>
        /// Uses the named endpoint from the application configuration but replaces its address with
        /// remoteAddress carrying an SPN identity. new Uri throws if remoteAddress is not a valid
        /// absolute URI, and Open connects before the client is handed out.
        /// </summary>
        private ICommunicationObject GetIntegratedClient()
        {
            FacadeServiceClient client = new FacadeServiceClient(this.endpointName);
            System.ServiceModel.EndpointIdentity identity = System.ServiceModel.EndpointIdentity.CreateSpnIdentity(this.servicePrincipalName);
            System.ServiceModel.EndpointAddress ea = new System.ServiceModel.EndpointAddress(new Uri(this.remoteAddress), identity);
            client.Endpoint.Address = ea;
            client.Open();
            this.WriteTraceLog("GetIntegratedClient() opened.");
            return client;
        }

        /// <summary>
        /// Keeps the identity from the configured endpoint, swaps in remoteAddress, and sets the
        /// user name and password before opening.
        /// </summary>
        private ICommunicationObject GetCredentialedClient()
        {
            FacadeServiceClient client = new FacadeServiceClient(this.endpointName);
            System.ServiceModel.EndpointIdentity identity = client.Endpoint.Address.Identity;
            System.ServiceModel.EndpointAddress ea = new System.ServiceModel.EndpointAddress(new Uri(this.remoteAddress), identity);
            client.Endpoint.Address = ea;
            client.ClientCredentials.UserName.UserName = this.credentials.UserName;
            client.ClientCredentials.UserName.Password = this.credentials.Password;
            client.Open();
            this.WriteTraceLog("GetCredentialedClient() opened for " + this.credentials.UserName);
            return client;
        }

        /// <summary>
        /// Builds a fresh factory for each client. With no remoteAddress, the endpoint, address and
        /// identity all come from the config file. With no user name, an integrated factory with
        /// the SPN is used; otherwise a credentialed factory uses the certificate validation
        /// settings.
        /// </summary>
        private ICommunicationObject GetManualChannelClient()
        {
            ManualChannelFactory<IFacadeService> cf = null;
            
            if (string.IsNullOrEmpty(this.remoteAddress))
            {
                cf = ManualChannelFactory<IFacadeService>.Create(this.configFile, this.bindingName, this.endpointName);
            }
            else if (this.credentials.UserName == null)
            {
                cf = ManualChannelFactory<IFacadeService>.CreateIntegratedFactory(this.configFile, this.bindingName, this.endpointName, new Uri(this.remoteAddress), this.servicePrincipalName);
            }
            else
            {
                cf = ManualChannelFactory<IFacadeService>.CreateCredentialedFactory(this.configFile, this.bindingName, this.endpointName, new Uri(this.remoteAddress), this.certificateValidation, this.certificateValidationValue);
            }

            // Sets the user name and password on the factory whenever a user name exists, which
            // also covers the config-only branch.
            if (this.credentials.UserName != null)
            {
                cf.Credentials.UserName.UserName = this.credentials.UserName;
                cf.Credentials.UserName.Password = this.credentials.Password;
            }

            // The channel proxy implements ICommunicationObject, so it can be opened, pooled and
            // closed like the generated client.
            ICommunicationObject facadeClient = cf.CreateChannel() as ICommunicationObject;
            facadeClient.Open();
            this.WriteTraceLog("GetManualChannelClient() opened.");
            return facadeClient;
        }

        /// <summary>
        /// Timer callback. It records the current in-use count, then shrinks the idle queue to
        /// defaultSize, or to zero on every 120th tick (about every four hours at two minutes
        /// each). ShrinkPool may still keep more clients than that target.
        /// </summary>
        private void WatchQueue(object state)
        {
            try
            {
                inUseHistory.Add(activeConnections);
                if (inUseHistory.Count > maxHistoryLength)
                {
                    // Drops the oldest sample, so the history covers at most maxHistoryLength
                    // ticks.
                    inUseHistory.RemoveAt(0);
                }

                // Shrink pool down to zero every 120 checks
                watchCount++;
                if (watchCount >= 120)
                {
                    this.ShrinkPool(0);
                    watchCount = 0;
                }
                else
                {
                    // This check runs without the lock; ShrinkPool checks again under it.
                    if (this.clients.Count > this.defaultSize)
                    {
                        this.ShrinkPool(this.defaultSize);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the endpoint name instead of escaping the timer
                // thread.
                string message = string.Format("{0}:{1}", this.endpointName, ex.ToString());
                this.WriteEventLog(message);
            }
        }

        /// <summary>
        /// Online variance algorithm
        /// </summary>
        public static double StandardDeviation(List<int> values)
        {
            // Computes the variance online: n is the 1-based position of the current value, mean
            // is updated in place, and sum accumulates squared deviations. For [2, 4]: after 2,
            // mean is 2 and sum is 0; after 4, mean is 3 and sum is 2; n ends at 3, so the result
            // is sqrt(2 / 2) = 1. An empty list gives 0 / 0, which is NaN.
            double mean = 0.0;
            double sum = 0.0;
            int n = 1;
            foreach (int val in values)
            {
                double oldMean = mean;
                mean += (val - mean) / n;
                sum += (val - oldMean) * (val - mean);
                n++;
            }
            // n - 1 equals the number of values, so this divides by the count (the population
            // form), not by the count minus one.
            return Math.Sqrt(sum / (n - 1));
        }

        private class PoolStats
        {
            public double AverageSize { get; set; }
            public double StandardDeviation { get; set; }
        }

        /// <summary>
        /// An empty history yields zeros instead of NaN. The average is an integer division before
        /// conversion to double, so a history of [3, 4] gives 3, not 3.5.
        /// </summary>
        private static PoolStats CalculatePoolStats(List<int> useHistory)
        {
            if (useHistory.Count == 0)
            {
                return new PoolStats();
            }

            return new PoolStats
            {
                AverageSize = useHistory.Sum() / useHistory.Count,
                StandardDeviation = FacadeWcfClientPool.StandardDeviation(useHistory)
            };
        }

        /// <summary>
        /// Trims idle clients only when idle plus busy exceeds the history's average plus one
        /// standard deviation, and never while the average has risen since the previous evaluation.
        /// The number kept is the larger of the average and (average plus deviation minus busy),
        /// but never below declaredSize.
        /// </summary>
        private void ShrinkPool(int declaredSize)
        {
            List<ICommunicationObject> clientsToRemove = new List<ICommunicationObject>();
            if (this.clients.Count > declaredSize)
            {
                lock (this.clientsLock)
                {
                    if (this.clients.Count > declaredSize)
                    {
                        // Takes one snapshot of the in-use count, so the test, the size
                        // calculation and the log message all use the same value.
                        int activeConnectionsCopy = this.activeConnections;
                        PoolStats poolStats = CalculatePoolStats(inUseHistory);

                        if (this.clients.Count + activeConnectionsCopy > poolStats.AverageSize + poolStats.StandardDeviation)
                        {
                            if (previousPoolStats.AverageSize < poolStats.AverageSize)
                            {
                                string message = string.Format("FacadeWcfClientPool has detected a spike in traffic since the last check.  Releasing no connections. Previous Average Connections: {0}; Previous Standard Deviation: {1}; Current Average: {4}; Current Standard Deviation: {5}; Current pool size: {2}; Current active: {3}", previousPoolStats.AverageSize, previousPoolStats.StandardDeviation, this.clients.Count, activeConnectionsCopy, poolStats.AverageSize, poolStats.StandardDeviation);
                                this.WriteEventLog(message);
                            }
                            else
                            {
                                // Example: average 4, deviation 2, busy 3, idle 6, declaredSize 1,
                                // and a previous average of at most 4. Since 6 + 3 = 9 exceeds 6,
                                // max(4, 6 - 3 = 3) = 4 clients are kept and 2 are removed; the
                                // cast truncates fractional results.
                                int calculatedPoolSize = (int)Math.Max(poolStats.AverageSize, Math.Max(0, poolStats.AverageSize + poolStats.StandardDeviation - activeConnectionsCopy));
                                if (calculatedPoolSize < declaredSize)
                                {
                                    calculatedPoolSize = declaredSize;
                                }

                                if (calculatedPoolSize < this.clients.Count)
                                {
                                    string message = string.Format("Client has exceeded desired pool size of {0}. Current pool size is {1}, Busy connections = {2}, Resizing pool size to {3} based on usage. Average: {4}; Standard Deviation: {5}", declaredSize.ToString(), this.clients.Count.ToString(), activeConnectionsCopy, calculatedPoolSize, poolStats.AverageSize, poolStats.StandardDeviation);
                                    // Routine shrinks to zero go to the trace log only; shrinks
                                    // above a configured size go to the event log.
                                    if (declaredSize > 0)
                                    {
                                        this.WriteEventLog(message);
                                    }
                                    else
                                    {
                                        this.WriteTraceLog(message);
                                    }

                                    // Removes clients from the front of the queue, the ones next
                                    // in line for reuse.
                                    while (this.clients.Count > calculatedPoolSize)
                                    {
                                        ICommunicationObject clientToRemove =
                                            this.clients.Dequeue();
                                        clientsToRemove.Add(clientToRemove);
                                    }
                                }
                            }
                        }

                        // Updated whenever the locked check passes, even when nothing is removed,
                        // so the next spike test compares against this evaluation.
                        previousPoolStats = poolStats;
                    }
                }
            }

            if (clientsToRemove.Count > 0)
            {
                // Closing runs on a thread-pool thread after the lock is released, so slow Close
                // calls block neither the timer nor callers of GetClient and ReleaseClient.
                ThreadPool.QueueUserWorkItem(this.BackgroundCloseClients, clientsToRemove);
            }
        }

        /// <summary>
        /// Closes each removed client the same way Shutdown does: Abort on a failed Close, and a
        /// failing Abort is ignored.
        /// </summary>
        private void BackgroundCloseClients(object state)
        {
            var clientsToRemove = state as List<ICommunicationObject>;
            if (clientsToRemove != null)
            {
                clientsToRemove.ForEach(c =>
                    {
                        try
                        {
                            this.WriteTraceLog("ShrinkPool() closing client.");
                            c.Close();
                        }
                        catch
                        {
                            try
                            {
                                c.Abort();
                            }
                            catch
                            {
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Registers the event source under its log if it is missing. Any failure, such as lacking
        /// the rights to create it, is ignored.
        /// </summary>
        private void CreateEventSource()
        {
            try
            {
                if (!EventLog.SourceExists("FacadeWcfClientPool"))
                {
                    EventLog.CreateEventSource("FacadeWcfClientPool", "Enterprise Solution Foundation");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes an entry prefixed with remoteAddress and ignores any logging error, so
        /// diagnostics cannot interrupt pool operations.
        /// </summary>
        private void WriteEventLog(string msg)
        {
            try
            {
                EventLog.WriteEntry("FacadeWcfClientPool", string.Format("{0} : {1}", this.remoteAddress, msg));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses the same entry format as WriteEventLog, but writes only when
        /// FacadeWcfClientPoolTrace is true.
        /// </summary>
        private void WriteTraceLog(string msg)
        {
            if (this.traceEnabled)
            {
                try
                {
                    EventLog.WriteEntry("FacadeWcfClientPool", string.Format("{0} : {1}", this.remoteAddress, msg));
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Undetermined is the starting value; Initialize replaces it before any client is created.
        /// </summary>
        private enum ClientTypeEnum
        {
            Undetermined,
            Integrated,
            Credentialed,
            ManualChannel
        }
    }
}
