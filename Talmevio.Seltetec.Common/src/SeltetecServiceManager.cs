/*
 * Caches every SELTETEC service defined in the metadata catalog, keyed by name, along with a
 * shared dictionary of global configuration values. The cache fills lazily on first use through
 * ServiceCache, or eagerly through Reset. SetCurrentService picks the service this process runs
 * as, points event logging at it and records its VersionCompatibilityMask. The message handler
 * registered in the static constructor uses that mask to flag incoming versioned messages whose
 * creating version is incompatible. Configuration writes go through SetServiceConfiguration on a
 * fresh connection.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Data.SqlClient;

using Talmevio.Seltetec.Common.Services;
using Talmevio.Seltetec.Common.Version;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Internal manager class to keep track of services
    /// </summary>
    public static class SeltetecServiceManager
    {
        private static Dictionary<string, SeltetecService> serviceCache;
        private static SeltetecService currentService;

        private static string versionCompatibilityMask;
        private static Dictionary<string, string> globalConfiguration;

        static SeltetecServiceManager()
        {
            // Any exception during setup is swallowed, so the class always initializes, but the
            // message version check may then not be registered.
            try
            {
                globalConfiguration = new Dictionary<string, string>();
                VersionedMessageMonitor.Instance.VersionedMessageReceived += delegate (object obj, VersionedMessageEventArgs e)
                    {
                        // Runs for each versioned message and reads the mask current at that
                        // moment, so messages received before SetCurrentService are checked
                        // against a null mask; it only ever sets IsCompatible to false.
                        string createdByVersion = e.CreatedByVersion;
                        //checking client version against the service version which created the message
                        if (!VersionInfo.Instance.IsVersionCompatible(createdByVersion, versionCompatibilityMask))
                            e.IsCompatible = false;
                    };
            }
            catch { }
        }

        /// <summary>
        /// Filled as a side effect of LoadServices; values are merged by key and never removed, so
        /// a key from an earlier load survives a Reset.
        /// </summary>
        public static Dictionary<string, string> GlobalConfiguration
        {
            get { return globalConfiguration; }
        }

        public static int CurrentServiceID
        {
            get
            {
                if (currentService != null)
                    return currentService.SeltetecServiceId;
                else
                    return -1;
            }
        }

        public static SeltetecService CurrentService
        {
            get { return currentService; }
        }

        public static int Count
        {
            get
            {
                return ServiceCache.Count;
            }
        }

        public static IEnumerable<SeltetecService> Services
        {
            get { return ServiceCache.Values; }
        }

        /// <summary>
        /// Loads on first read, so whichever of Count, Services or the lookups is called first
        /// triggers the database read.
        /// </summary>
        private static Dictionary<string, SeltetecService> ServiceCache
        {
            get
            {
                if (serviceCache == null)
                {
                    serviceCache = LoadServices();
                }
                return serviceCache;
            }
        }

        /// <summary>
        /// Reloads at once and forgets the current service and mask, so SetCurrentService has to be
        /// called again afterwards.
        /// </summary>
        public static void Reset()
        {
            serviceCache = LoadServices();
            currentService = null;
            versionCompatibilityMask = null;
        }

        private static Dictionary<string, SeltetecService> LoadServices()
        {
            string mcConnectionString = GetMetacatalogConnectionString();
            List<SeltetecService> services = new List<SeltetecService>();
            Dictionary<String, SeltetecService> serviceDict = new Dictionary<string, SeltetecService>();
            try
            {
                using (SqlConnection conn = new SqlConnection(mcConnectionString))
                {
                    conn.Open();

                    using (SqlCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT esfsvcid FROM mc_seltetec_service";
                        cmd.CommandType = System.Data.CommandType.Text;
                        // The ids are gathered into a list and this reader is disposed before the
                        // services load, because each svc.Load runs its own commands on the same
                        // connection. SqlClient does not allow that while a reader is still open,
                        // unless multiple active result sets are enabled.
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    SeltetecService svc = new SeltetecService();
                                    svc.SeltetecServiceId = reader.GetInt32(0);
                                    services.Add(svc);
                                }
                            }
                        }
                    }

                    foreach (SeltetecService svc in services)
                    {
                        svc.Load(svc.SeltetecServiceId, conn);
                        // Two services with the same Name make Dictionary.Add throw, and the catch
                        // turns that into an ApplicationException that fails the whole load.
                        serviceDict.Add(svc.Name, svc);
                    }

                    SeltetecService globalConfig = new SeltetecService();
                    // Global values are read through a throwaway SeltetecService with id 0 and
                    // copied into GlobalConfiguration key by key.
                    globalConfig.LoadConfiguration(conn, 0);
                    foreach (string globalConfigName in globalConfig.Configuration.Keys)
                    {
                        globalConfiguration[globalConfigName] = globalConfig.Configuration[globalConfigName];
                    }

                    return serviceDict;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error Reading Metacatalog Database", e);
            }
        }

        private static string GetMetacatalogConnectionString()
        {
            return Talmevio.Seltetec.Common.Configuration.BootstrapSettings.Instance.ConnectionString;
        }

        public static SeltetecService SetCurrentService(string serviceName, bool verifySeltetecVersion)
        {
            // The event log's service name changes before the lookup, so it changes even when the
            // name is unknown and GetService throws.
            Talmevio.Seltetec.Audit.Common.EventLogHelper.SetServiceName(serviceName);
            currentService = GetService(serviceName);
            Talmevio.Seltetec.Audit.Common.EventLogHelper.SetApplicationName(currentService.NTServiceName);

            // The mask is cleared first so that a service without a VersionCompatibilityMask entry
            // does not inherit the previous service's mask.
            versionCompatibilityMask = null;
            if ( CurrentService.Configuration.ContainsKey("VersionCompatibilityMask") )
            {
                versionCompatibilityMask = CurrentService.Configuration["VersionCompatibilityMask"];
            }
            // currentService is already assigned when this check throws, so a version failure
            // still leaves the service selected.
            if (verifySeltetecVersion)
            {
                string versionNumber = VersionInfo.Instance.FileVersion;
                if ( ! VersionInfo.Instance.IsVersionCompatible(versionNumber, versionCompatibilityMask) )
                {
                    throw new Exceptions.VersionCompatibilityException(string.Format("Service does not support version '{0}'.", versionNumber));
                }
            }
            return currentService;
        }

        public static SeltetecService SetCurrentService(string serviceName)
        {
            return SetCurrentService(serviceName, true);
        }

        public static SeltetecService GetService(string name)
        {
            if (!ServiceCache.ContainsKey(name))
            {
                throw new ArgumentOutOfRangeException("name", string.Format("Invalid SELTETEC Service Name, \"{0}\".", name));
            }
            return ServiceCache[name];
        }
        /// <summary>
        /// Non-throwing form of GetService(string), for names that may be absent.
        /// </summary>
        public static bool TryGetService(string name, out SeltetecService service)
        {
            if (!ServiceCache.ContainsKey(name))
            {
                service = null;
                return false;
            }
            service = ServiceCache[name];
            return true;
        }

        public static SeltetecService GetService(int id)
        {
            foreach (SeltetecService svc in ServiceCache.Values)
            {
                if (svc.SeltetecServiceId == id)
                {
                    return svc;
                }
            }
            throw new ArgumentOutOfRangeException("id", string.Format("Invalid SELTETEC Service ID, \"{0}\".", id));
        }

        public static int GetServiceId(string name)
        {
            return GetService(name).SeltetecServiceId;
        }

        /// <summary>
        /// Opens its own catalog connection for the write, separate from any connection the caller
        /// holds, and reports every failure as an ApplicationException.
        /// </summary>
        internal static void SetServiceConfiguration(SeltetecService service, string configName, string configValue)
        {
            string mcConnectionString = GetMetacatalogConnectionString();
            try
            {
                using (SqlConnection conn = new SqlConnection(mcConnectionString))
                {
                    conn.Open();
                    service.SetConfiguration(conn, configName, configValue);
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Error writing to the Metadata Catalog", e);
            }
        }
    }
}
