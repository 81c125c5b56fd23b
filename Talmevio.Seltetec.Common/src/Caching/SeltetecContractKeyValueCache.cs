using System;
using System.Data;
using System.Collections.Generic;
using Talmevio.Seltetec.Audit.Agent;
using System.Threading;
using Talmevio.Seltetec.Common.Id;


namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Holds one key/value table per domain, each loaded in full and then refreshed by the timer.
	/// The outer lock protects the domain map; each domain has its own inner lock for its entries.
	/// </summary>
	public class SeltetecContractKeyValueCache<KeyType, ValueType>
		: ISeltetecContractKeyValueCache<KeyType, ValueType>, IDisposable
	{
		#region Constructors

		public SeltetecContractKeyValueCache(ISeltetecDomainManager catalogConnectionProvider,
			ISeltetecCacheRefreshTimer refreshTimer, IKeyValueCacheStatementBuilder statementBuilder,
			IAuditLogger auditLogger)
		{
			this.catalogConnectionProvider = catalogConnectionProvider;
			this.refreshTimer = refreshTimer;
			this.statementBuilder = statementBuilder;
			this.auditLogger = auditLogger;

			InitializeCache();
		}

		#endregion

		#region ISeltetecContractKeyValueCache Members

		public bool TryGetContractValue(SeltetecId<int> seltetecDomainId, KeyType key, out ValueType value)
		{
			// Multiple read threads allowed at once
			this.cacheLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// Throws KeyNotFoundException for a domain that was not present at the last
				// initialization.
				return cache[seltetecDomainId].TryGetValue(key, out value);
			}
			finally
			{
				this.cacheLock.ReleaseReaderLock();
			}
		}

		#endregion


		#region Cache Management

		private void ClearCache()
		{
			foreach (DomainKeyValueCache domainCache in cache.Values)
				domainCache.Dispose();
			cache.Clear();
		}

		#endregion

		#region IDisposable Methods

		public void Dispose()
		{
			// Only want one reader or writer at a time
			this.cacheLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				ClearCache();
			}
			finally
			{
				this.cacheLock.ReleaseWriterLock();
			}
		}

		#endregion


		#region ISeltetecContractKeyValueCache Members

		public void Flush()
		{
			// Only want one reader or writer at a time
			this.cacheLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				ClearCache();
				// Domain IDs are read again here, so domains added since construction are picked
				// up. Each new domain is loaded synchronously while the writer lock is held, which
				// blocks all readers until every domain has loaded.
				InitializeCache();
			}
			finally
			{
				this.cacheLock.ReleaseWriterLock();
			}
		}

		#endregion

		#region Private Management Functions

		private void InitializeCache()
		{
			// Cache the valid timestamps for all catalog databases, for quick validation
			foreach (SeltetecId<int> seltetecDomainId in catalogConnectionProvider.DomainIds)
			{
				DomainKeyValueCache domainCache = new DomainKeyValueCache(seltetecDomainId.Copy(), this);
				cache.Add(seltetecDomainId.Copy(), domainCache);
			}
		}

		#endregion


		#region Private Data
		// Connection manager object; maintained in case the cache is re-initialized (to
		// use new connect strings)
		private readonly ISeltetecDomainManager catalogConnectionProvider;

		// Refresh timer object; maintained in case the cache is re-initialized (to
		// register the event again)
		private readonly ISeltetecCacheRefreshTimer refreshTimer;

		// Statement builder object; maintained in case the cache is re-initialized
		private readonly IKeyValueCacheStatementBuilder statementBuilder;

		// Logger object used to record errors during refresh.
		private readonly IAuditLogger auditLogger;

		// Per-domain caches, guarded by the cache lock below.
		private readonly Dictionary<SeltetecId<int>, DomainKeyValueCache> cache =
			new Dictionary<SeltetecId<int>, DomainKeyValueCache>();

		// "Reader/writer" lock that allows us to implement thread-safe shared-read, 
		// but exclusive-write locking.  Note that flushing the cache also requires a writer lock.
		private readonly ReaderWriterLock cacheLock = new ReaderWriterLock();

		#endregion


		#region DomainKeyValueCache Subclass 


		/// <summary>
		/// Cache for a single domain. Keys not yet loaded are fetched on demand, and a refresh
		/// later replaces the whole contents.
		/// </summary>
		private class DomainKeyValueCache : IDisposable
		{
			#region Constructor

			public DomainKeyValueCache(SeltetecId<int> seltetecDomainId,
				SeltetecContractKeyValueCache<KeyType, ValueType> parent)
			{
				this.seltetecDomainId = seltetecDomainId;
				this.parent = parent;

				// Call the refresh function to initialize the cache for the first time
				RefreshCache(null);

				// Cache's refresh event is triggered at the appropriate interval by the
				// Refresh timer object
				parent.refreshTimer.CacheRefresh += new TimerCallback(RefreshCache);
			}

			#endregion

			#region Public Methods

			/// <summary>
			/// Performs the equivalent behavior of Dictionary.TryGetValue, but fetches/adds
			/// the values as required so the user doesn't have to know how to do this.
			/// </summary>
			public bool TryGetValue(KeyType key, out ValueType value)
			{
				// first, check there's a valid entry in the cache
				cacheLock.AcquireReaderLock(Timeout.Infinite);
				try
				{
					// Only keys that exist are cached; a key that is missing or null is queried
					// again on every call.
					if (cache.ContainsKey(key))
					{
						value = cache[key];
						return true;
					}

					// If not, try to fetch it from the database
					if (!TryFetchValueFromStore(key, out value))
					{
						value = default(ValueType);
						return false;
					}

					// Upgrade the reader lock to a writer lock so we can safely modify the cache
					LockCookie lockCookie = cacheLock.UpgradeToWriterLock(Timeout.Infinite);
					try
					{
						// Make sure another write didn't already cache it
						if (!cache.ContainsKey(key))
							cache.Add(key, value);
					}
					finally
					{
						// Downgrad back to a reader lock
						this.cacheLock.DowngradeFromWriterLock(ref lockCookie);
					}

					// Return the newly cached value
					return true;
				}
				finally
				{
					this.cacheLock.ReleaseReaderLock();
				}
			}

			#endregion


			#region Private functions

			/// <summary>
			/// This is a callback function for fetching the initial cache or refreshing the cache
			/// values on a regular schedule
			/// </summary>
			private void RefreshCache(object state)
			{
				try
				{
					// Kept outside the try so the error message can include the statement.
					string statement = "";
					try
					{
						// Get the data to cache as a table
						DataTable table;
						using (IDbConnection connection = parent.catalogConnectionProvider.GetCatalogConnection(this.seltetecDomainId))
						using (IDbCommand command = connection.CreateCommand())
						{
							statement = parent.statementBuilder.GetAllValuesStatement();
							command.CommandType = CommandType.Text;
							command.CommandText = statement;
							using (IDataReader reader = command.ExecuteReader())
							{
								table = new DataTable();
								table.Load(reader);
							}
						}

						// Got the data, make this cache all entries
						cacheLock.AcquireWriterLock(Timeout.Infinite);
						try
						{
							// Wipe out previous contents
							cache.Clear();

							// If there are any duplicate keys, we will discard the duplicate, and log
							// the duplicate key value.
							foreach (DataRow row in table.Rows)
							{
								KeyValuePair<KeyType, ValueType> entry;
								if (TryGetEntryFromDataRow(row, out entry))
								{
									if (cache.ContainsKey(entry.Key))
									{
										// Log all duplicates, only once per cache init
										if (!loggedDuplicates.ContainsKey(entry.Key))
										{
											parent.auditLogger.LogException(Guid.NewGuid(),
												new Exception("Duplicate key value '" + entry.Key + "' found for key value cache refresh '" + statement + "'"),
												seltetecDomainId.Value, 0);
											loggedDuplicates.Add(entry.Key, 0);
										}

									}
									else
										cache.Add(entry.Key, entry.Value);
								}
							}
						}
						finally
						{
							cacheLock.ReleaseWriterLock();
						}
					}
					catch (Exception ex)
					{
						// Never raise errors to the caller, since this is a callback method from the
						// the refresh timer.  Log the exception, using the audit logger object, and ignore it.
						parent.auditLogger.LogException(Guid.NewGuid(),
							new Exception("Unexpected error while refreshing cache with statement '" + statement + "'.  " + ex.Message, ex));
					}
				}
				catch { }
			}

			/// <summary>
			/// Tries to enter a KeyValuePair entry from a data row object; skips the entry if either
			/// of the columns are null (rather than throwing an error).
			/// </summary>
			/// <returns>True if the key value pair was obtained, false otherwise (with the
			/// output being an empty KeyValuePair struct)</returns>
			private static bool TryGetEntryFromDataRow(DataRow row, out KeyValuePair<KeyType, ValueType> entry)
			{
				// Column 0 is the key and column 1 is the value. The casts are unboxing casts, so
				// the database types must match KeyType and ValueType exactly or an
				// InvalidCastException is thrown.
				object key = row[0], value = row[1];
				if (!(key is DBNull) && !(value is DBNull))
				{
					entry = new KeyValuePair<KeyType,ValueType>((KeyType)key, (ValueType)value);
					return true;
				}

				entry = new KeyValuePair<KeyType, ValueType>();
				return false;
			}

			/// <summary>
			/// Attempts to fetch the value for a given contract key; only called from TryGetValue when the
			/// in-memory cache does not have the value.  Does not read or write the in-memory cache,
			/// so it doesn't lock it.
			/// </summary>
			private bool TryFetchValueFromStore(KeyType key, out ValueType value)
			{
				// If the required contract ID is not in the cached value, look it up in the catalog database
				value = default(ValueType);

				// Need to get the timestamp from the store for this contract
				using (IDbConnection connection = parent.catalogConnectionProvider.GetCatalogConnection(seltetecDomainId))
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = parent.statementBuilder.GetSingleValueStatement();

					IDataParameter parameter = command.CreateParameter();
					parameter.ParameterName = "@key";
					parameter.Value = key;
					command.Parameters.Add(parameter);

					using (IDataReader reader = command.ExecuteReader())
					{
						// Only the first row is used; if the key is not unique, the row chosen
						// depends on the database.
						if (!reader.Read())
							return false;

						if (reader[0] == DBNull.Value)
							return false;

						// Get the retrieved value
						value = (ValueType)reader[0];

						return true;
					}
				}
			}
			#endregion


			#region Dispose methods

			protected virtual void Dispose(bool disposing)
			{
				// Removes the timer handler only once. The delegate being removed is a new one,
				// which still works because delegate equality compares the target and the method.
				if (!this.disposed)
				{
					if (disposing)
						parent.refreshTimer.CacheRefresh -= new TimerCallback(RefreshCache);
				}
				this.disposed = true;
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			#endregion

			#region Private Data

			// Has the object been disposed yet?  Used so the refresh event is only
			// unregistered once
			private bool disposed;

			// Each cache instance is tied to a specific catalog database and the setting of that 
			// catalog DB connection string is controled by the parent cache object.
			private readonly SeltetecId<int> seltetecDomainId;

			// Parent cached object; used for refresh, since we don't want to maintain a copy
			// of any of its refresh variables
			private readonly SeltetecContractKeyValueCache<KeyType, ValueType> parent;

			// "Reader/writer" lock that allows us to implement thread-safe shared-read, 
			// but exclusive-write locking (using the upgrade/downgrade capabilities).
			private readonly ReaderWriterLock cacheLock = new ReaderWriterLock();

			private readonly Dictionary<KeyType, ValueType> cache = new Dictionary<KeyType, ValueType>();
			private readonly Dictionary<KeyType, int> loggedDuplicates = new Dictionary<KeyType, int>();

			#endregion
		}

		#endregion
	}
}
