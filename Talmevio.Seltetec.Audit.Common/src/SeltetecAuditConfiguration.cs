using System;
using System.Configuration;
using System.Data.SqlClient;

namespace Talmevio.Seltetec.Audit.Common
{
	/// <summary>
	/// Singleton holding the audit service settings; every value is held in static fields, so all
	/// readers see the latest Load or Reset.
	/// </summary>
	public class SeltetecAuditConfiguration
	{
		private SeltetecAuditConfiguration()
		{
		}

		/// <summary>
		/// Volatile so the unlocked first check in Instance sees the flag written inside the lock.
		/// </summary>
		private static volatile bool intialized = false;
		private static object instanceLock = new object();

		#region private parameters
		private static int seltetecServiceId;
		private static string connectionString;
		private static string messageQueuePath;
		private static int auditServiceThreadCount;
		private static bool serviceTraceEnabled;
		private static string failedMessagePath = null;
		private static string environment;
		private static SeltetecAuditConfiguration instance = null;
		private static int auditVersion;
		private static bool allowDbUpgrades;
		private static bool skipSchemaCheck;
		private static string maintenanceMode;
		private static int reorganizeBatchSize;
		private static int codeValueRefreshMinutes;
		private static int orgReferenceRefreshMinutes;
		private static int redactCacheRefreshMinutes;
		private static bool resolveFieldsMultithreaded;
		private static int resolveFieldsBatchSize;
		private static int resolveFieldsBatchTimeoutMinutes;
		private static int upgradeScriptTimeoutMinutes;
		private static int flagRollbackBatchSize;
		private static int descriptorCleanupBatchSize;
		private static int dataAuditCleanupBatchSize;
		private static string createAssetsSkipTables;
		private static int ownerLookupCacheExpireMinutes;
		private static bool enableServiceBroker;
		private static int serviceBrokerReaders;
		private static string sqlCertTempPath;
		private static int searchResultsExpirationMinutes;
		private static int searchTimeoutMinutes;
		private static int searchResultRowLimit;
		#endregion

		/// <summary>
		/// Singleton accessor to the class's properties/references...using lazy initialization
		/// </summary>
		/// <exception cref="ApplicationException">If the singleton could not create an instance of itself.</exception>
		public static SeltetecAuditConfiguration Instance
		{
			get
			{
				if (!intialized)
				{
					lock (instanceLock)
					{
						// Second check inside the lock so only one thread constructs and loads the
						// instance.
						if (!intialized)
						{
							instance = new SeltetecAuditConfiguration();
							// The flag is set once Load has run, so no reader skips the lock while it
							// runs; if Load throws, later callers get an instance that is only partly
							// loaded rather than a retry.
							try
							{
								//allow the instance to load itself
								instance.Load();
							}
							finally
							{
								intialized = true;
							}
						}
					}
				}
				return instance;
			}
		}

		

		/// <summary>
		/// Reads every setting; each read opens its own database connection, so a load makes one
		/// query per key.
		/// </summary>
		private void Load()
		{
			//All other config items are stored in the config database, this must remain in the file
			if (System.Configuration.ConfigurationManager.AppSettings["ConnectionString"] == null)
			{
				//Do not do any logging, we have no connection string to log with!!!
				throw new ApplicationException("Unable to locate the connection string in the appSettings of the configuration file");
			}
			// The connection string must be read first, because every later GetConfigurationValue
			// call uses it.
			connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

			messageQueuePath = (string)this.GetConfigurationValue("AuditServiceMessageQueue");
			// Missing keys here are not defaulted: a null result converts to 0 or false, and a
			// non-numeric string throws.
			auditServiceThreadCount = Convert.ToInt32(this.GetConfigurationValue("AuditServiceThreadCount"));
			serviceTraceEnabled = Convert.ToBoolean(this.GetConfigurationValue("ServiceTraceEnabled"));
			failedMessagePath = this.GetConfigurationValue("FailedMessagePath", "");
			// The stored flag picks the audit version: true gives 2, false or missing gives 1.
			auditVersion = this.GetConfigurationValue("SqlServer2008Flag", false) ? 2 : 1;
			allowDbUpgrades = this.GetConfigurationValue("AllowDBUpgrades", false);
			skipSchemaCheck = this.GetConfigurationValue("SkipSchemaCheck", false);
			maintenanceMode = this.GetConfigurationValue("MaintenanceMode", "0");
			reorganizeBatchSize = this.GetConfigurationValue("IndexReorganization.BatchSize", 20000);
			codeValueRefreshMinutes = this.GetConfigurationValue("CodeValueRefreshMinutes", 60);
			orgReferenceRefreshMinutes = this.GetConfigurationValue("OrgReferenceRefreshMinutes", 60);
			redactCacheRefreshMinutes = this.GetConfigurationValue("RedactCacheRefreshMinutes", 60);
			resolveFieldsMultithreaded = this.GetConfigurationValue("ResolveFields.MultiThreaded", true);
			resolveFieldsBatchSize = this.GetConfigurationValue("ResolveFields.BatchSize", 30000);
			resolveFieldsBatchTimeoutMinutes = this.GetConfigurationValue("ResolveFields.BatchTimeoutMinutes", 30);
			upgradeScriptTimeoutMinutes = this.GetConfigurationValue("UpgradeScriptTimeoutMinutes", 30);
			flagRollbackBatchSize = this.GetConfigurationValue("FlagRollbacks.BatchSize", 1000);
			descriptorCleanupBatchSize = this.GetConfigurationValue("CleanDescriptors.BatchSize", 500000);
			dataAuditCleanupBatchSize = this.GetConfigurationValue("CleanDataAudits.BatchSize", 20000);
			createAssetsSkipTables = this.GetConfigurationValue("CreateAssetsSkipTables", "");
			ownerLookupCacheExpireMinutes = this.GetConfigurationValue("OwnerLookupCacheExpireMinutes", 60);
			enableServiceBroker = this.GetConfigurationValue("EnableServiceBroker", true);
			serviceBrokerReaders = this.GetConfigurationValue("ServiceBrokerReaders", 5);
			sqlCertTempPath = this.GetConfigurationValue("SqlCertificateTempPath", "");
			searchResultsExpirationMinutes = this.GetConfigurationValue("SearchResultsExpirationMinutes", 10);
			searchTimeoutMinutes = this.GetConfigurationValue("SearchTimeoutMinutes", 20);
			searchResultRowLimit = this.GetConfigurationValue("SearchResultsRowLimit", 50000);

			// Environment is the text after the first backslash of the queue path, for example
			// "server\\prod-audit" gives "prod-audit"; otherwise the default stays.
			environment = "unknown environment-audit";
			if (!String.IsNullOrEmpty(messageQueuePath))
			{
				int loc = messageQueuePath.IndexOf("\\");
				// A backslash at position 0 or at the end leaves the default in place.
				if (loc > 0)
				{
					if (loc != messageQueuePath.Length - 1)
					{
						environment = messageQueuePath.Substring(loc + 1);
					}
				}
			}


		}
		
		/// <summary>
		/// Call this when configurations may have changed and must be refreshed.
		/// </summary>
		public void Reset()
		{
			// Reloads over the same static fields; readers may see a mix of old and new values
			// while this runs.
			this.Load();
		}

		public int AuditVersion
		{
			get { return auditVersion; }
		}
		/// <summary>
		/// Gets the connection string.
		/// </summary>
		/// <value>The connection string.</value>
		public string ConnectionString
		{
			get { return connectionString; }			
		}
		/// <summary>
		/// Gets the message queue path.
		/// </summary>
		/// <value>The message queue path.</value>
		public string MessageQueuePath
		{
			get { return messageQueuePath; }
		}
		/// <summary>
		/// Gets the audit service thread count.
		/// </summary>
		/// <value>The audit service thread count.</value>
		public int AuditServiceThreadCount
		{
			get { return auditServiceThreadCount; }
		}
		/// <summary>
		/// Indicates if tracing is enabled for this service.
		/// </summary>
		public bool ServiceTraceEnabled
		{
			get { return serviceTraceEnabled; }
		}
		/// <summary>
		/// Gets path to store unprocessable messages.
		/// </summary>
		public string FailedMessagePath 
		{
			get { return failedMessagePath; }
		}

		public string Environment
		{
			get
			{
				return environment;
			}
		}
		/// <summary>
		/// Gets whether the schema check is skipped.
		/// </summary>
		public bool SkipSchemaCheck
		{
			get { return skipSchemaCheck; }
		}

		public string MaintenanceMode
		{
			get { return maintenanceMode; }
		}

		public int ReorganizeBatchSize
		{
			get { return reorganizeBatchSize; }
		}
		public int DescriptorCleanupBatchSize
		{
			get { return descriptorCleanupBatchSize; }
		}

		public int DataAuditCleanupBatchSize
		{
			get { return dataAuditCleanupBatchSize; }
		}

		public int SearchTimeoutMinutes
		{
			get { return searchTimeoutMinutes; }
		}
		public int SearchResultRowLimit
		{
			get { return searchResultRowLimit; }
		}
		public int CodeValueRefreshMinutes
		{
			get { return codeValueRefreshMinutes; }
		}

		public int OrgReferenceRefreshMinutes
		{
			get { return orgReferenceRefreshMinutes; }
		}

		public int RedactCacheRefreshMinutes
		{
			get { return redactCacheRefreshMinutes; }
		}

		public bool ResolveFieldsMultithreaded
		{
			get { return resolveFieldsMultithreaded; }
		}

		public int ResolveFieldsBatchSize
		{
			get { return resolveFieldsBatchSize; }
		}

		public int ResolveFieldsBatchTimeoutMinutes
		{
			get { return resolveFieldsBatchTimeoutMinutes; }
		}

		public int UpgradeScriptTimeoutMinutes
		{
			get { return upgradeScriptTimeoutMinutes; }
		}

		public bool AllowDBUpgrades
		{
			get { return allowDbUpgrades; }
		}

		public int SearchResultsExpirationMinutes
		{
			get { return searchResultsExpirationMinutes; }
		}

		public int FlagRollbackBatchSize
		{
			get { return flagRollbackBatchSize; }
		}

		public bool EnableServiceBroker
		{
			get { return enableServiceBroker; }
		}

		public int ServiceBrokerReaders
		{
			get { return serviceBrokerReaders; }
		}

		public int OwnerLookupCacheExpireMinutes
		{
			get { return ownerLookupCacheExpireMinutes; }
		}

		public string CreateAssetsSkipTables
		{
			get { return createAssetsSkipTables; }
		}

		public string SqlCertificateTempPath
		{
			get { return sqlCertTempPath; }
		}

		/// <summary>
		/// A missing, empty or unparseable value gives the default; "true" and "false" parse
		/// without regard to case.
		/// </summary>
		public bool GetConfigurationValue(string keyName, bool defaultValue)
		{
			string sqlValue = this.GetConfigurationValue(keyName) as string;
			
			if (String.IsNullOrEmpty(sqlValue))
				return defaultValue;

			bool value = defaultValue;
			Boolean.TryParse(sqlValue, out value);

			return value;
		}

		/// <summary>
		/// Only a null or non-string result falls back to the default; an empty stored string is
		/// returned as is.
		/// </summary>
		public string GetConfigurationValue(string keyName, string defaultValue)
		{
			return (this.GetConfigurationValue(keyName) as string ?? defaultValue);
		}

		/// <summary>
		/// A missing or empty value gives the default; for a non-numeric value TryParse sets the
		/// result to 0, not the default.
		/// </summary>
		public int GetConfigurationValue(string keyName, int defaultValue)
		{
			string sqlValue = this.GetConfigurationValue(keyName) as string;

			if (String.IsNullOrEmpty(sqlValue))
				return defaultValue;

			int value = defaultValue;
			Int32.TryParse(sqlValue, out value);

			return value;
		}

		/// <summary>
		/// Fetches the keyvalue from mc_seltetec_service_config which corresponds to the supplied keyname
		/// </summary>
		/// <param name="keyName">The name of the configuration value to retrieve</param>
		/// <returns>keyvalue for keyname</returns>
		public object GetConfigurationValue(string keyName)
		{
			// The service id is looked up once and cached; 0 means it has not been fetched yet.
			if (seltetecServiceId == 0)
				GetSeltetecServiceId();

			// Create the connection
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				//open it
				connection.Open();

				//Create the command
				using (SqlCommand command = connection.CreateCommand())
				{
					//Set the command text
					string keyString = "SELECT keyvalue FROM mc_seltetec_service_config where esfsvcid=@esfsvcid and keyname=@keyname";
					command.CommandText = keyString;
					//Add parameters
					command.Parameters.AddWithValue("@esfsvcid", seltetecServiceId);
					// A null key name is sent as DBNull, which matches no row, so the result is
					// null.
					command.Parameters.AddWithValue("@keyname", (object)keyName ?? DBNull.Value);
					//execute
					object value = command.ExecuteScalar();
					//return
					return value;
				}
			}
		}

		/// <summary>
		/// Returns false when no row matched; it does not insert a missing key.
		/// </summary>
		private bool SetConfigurationValue(string name, string value)
		{
			if (seltetecServiceId == 0)
				GetSeltetecServiceId();

			// Create the connection
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				// Open it
				connection.Open();

				// Create the command
				using (SqlCommand command = connection.CreateCommand())
				{
					//Set the command text
					command.CommandText =
						"UPDATE mc_seltetec_service_config " +
						"SET keyvalue = @value " +
						"WHERE keyname = @keyname and esfsvcid = @esfsvcid";
					//Add parameters
					command.Parameters.AddWithValue("@value", value);
					command.Parameters.AddWithValue("@keyname", name);
					command.Parameters.AddWithValue("@esfsvcid", seltetecServiceId);
					//execute
					return (command.ExecuteNonQuery() == 0 ? false : true);
				}
			}
		}

		private void GetSeltetecServiceId()
		{
			//Create the connection
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				//Open it
				connection.Open();
				//Create the command
				using (SqlCommand command = connection.CreateCommand())
				{
					//Set the command text
					command.CommandText = "SELECT esfsvcid FROM mc_seltetec_service WHERE name='Audit'";

					//execute command to get.
					object svcId = command.ExecuteScalar();
					// The check covers only a NULL column; if no row exists ExecuteScalar returns
					// null and Convert.ToInt32 gives 0, so the lookup is repeated on each call.
					if (svcId == DBNull.Value)
						throw new ApplicationException("esfsvcid is not defined for Audit in the catalog");

					seltetecServiceId = Convert.ToInt32(svcId);
				}
			}

		}

		/// <summary>
		/// Updates the cached value before the database, so the cache changes even when the update
		/// hits no row.
		/// </summary>
		public void UpdateMaintenanceMode(int newValue)
		{
			maintenanceMode = newValue.ToString();
			this.SetConfigurationValue("MaintenanceMode", newValue.ToString());
		}
	}
}
