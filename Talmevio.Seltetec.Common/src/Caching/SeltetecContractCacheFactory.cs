/*
 * Assembles a contract cache from its parts: a timestamp key/value cache read from the given
 * table, an in-memory L1 cache, a hit tracker, and, depending on the three flags, an optional
 * file-system L2 cache, preloader and usage tracker. The named variant adds a second key/value
 * cache over the same table that maps names to ids. Each key/value cache queries every domain's
 * catalog database while it is being constructed, so these calls block on the database.
 */
using System;
using Talmevio.Seltetec.Audit.Agent;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Caching;

namespace Talmevio.Seltetec.Common.Caching
{
	public static class SeltetecContractCacheFactory
	{
		/// <summary>
		/// A null contractLoader reaches the cache constructor and raises ArgumentNullException
		/// there; when preloading is enabled, the preloader is started from that same constructor.
		/// </summary>
		public static ISeltetecContractCache<ContractType, IdType>
			CreateCache<ContractType, IdType>(
				ISeltetecCacheRefreshTimer refreshTimer,
				string localCachePath,
				string contractTable, string contractIdColumn, string timestampColumn,
				string cacheKeyPrefix,
				bool preLoadContracts, bool trackContractUsage, bool useLocalFileCache,
				ISeltetecContractLoader<ContractType, IdType> contractLoader)
			where ContractType : class, ICloneable
		{
			// Create the primary objects
			ISeltetecContractKeyValueCache<IdType, DateTime> timestampCache =
				CreateKeyValueCache<IdType, DateTime>(refreshTimer, contractTable, contractIdColumn, timestampColumn);
			ISeltetecContractCacheInMemory<ContractType, IdType> l1 =
				new SeltetecContractMemoryCache<ContractType, IdType>(cacheKeyPrefix );
			ISeltetecContractCacheHitTracker<IdType> hitracker = new SeltetecContractCacheHitTracker<IdType>();
			// The file cache creates localCachePath if it is missing and throws ArgumentException
			// when it cannot.
			ISeltetecContractCacheFileSystem<ContractType, IdType> l2 =
				useLocalFileCache ? 
				new SeltetecContractFileCache<ContractType, IdType>(localCachePath, AuditLogger.Instance) : 
				null;
			ISeltetecContractPreloader<ContractType, IdType> preloader =
				!preLoadContracts ? 
				null : 
				new SeltetecContractPreloader<ContractType, IdType>();
			// The usage tracker also receives localCachePath, whatever the value of
			// useLocalFileCache.
			ISeltetecContractUsageTracker<IdType> usageTracker =
				!trackContractUsage ? 
				null :
				new SeltetecContractUsageTracker<IdType>(localCachePath, refreshTimer);

			// Create the contract cache object
			return new SeltetecContractCache<ContractType, IdType>(timestampCache, l1,
				contractLoader, hitracker, l2, preloader, usageTracker);
		}

		public static ISeltetecNamedContractCache<ContractType, IdType>
			CreateNamedCache<ContractType, IdType>(
				ISeltetecCacheRefreshTimer refreshTimer,
				string localCachePath,
				string contractTable, string contractIdColumn, 
				string timestampColumn, string nameColumn,
				string cacheKeyPrefix,
				bool preLoadContracts, bool trackContractUsage, bool useLocalFileCache,
				ISeltetecContractLoader<ContractType, IdType> contractLoader)
			where ContractType : class, ICloneable
		{
			// Create the primary objects
			ISeltetecContractKeyValueCache<IdType, DateTime> timestampCache =
				CreateKeyValueCache<IdType, DateTime>(refreshTimer, contractTable, 
				contractIdColumn, timestampColumn);
			// The columns are swapped relative to the timestamp cache: nameColumn is the key and
			// contractIdColumn the value, so lookups go from name to id.
			ISeltetecContractKeyValueCache<string, IdType> nameCache =
				CreateKeyValueCache<string, IdType>(refreshTimer, contractTable, 
				nameColumn, contractIdColumn);
			ISeltetecContractCacheInMemory<ContractType, IdType> l1 =
				new SeltetecContractMemoryCache<ContractType, IdType>(cacheKeyPrefix);
			ISeltetecContractCacheHitTracker<IdType> hitracker =
				new SeltetecContractCacheHitTracker<IdType>();
			ISeltetecContractCacheFileSystem<ContractType, IdType> l2 =
				useLocalFileCache ?
				new SeltetecContractFileCache<ContractType, IdType>(localCachePath, AuditLogger.Instance) :
				null;
			ISeltetecContractPreloader<ContractType, IdType> preloader =
				!preLoadContracts ?
				null :
				new SeltetecContractPreloader<ContractType, IdType>();
			ISeltetecContractUsageTracker<IdType> usageTracker =
				!trackContractUsage ?
				null :
				new SeltetecContractUsageTracker<IdType>(localCachePath, refreshTimer);

			// Create the contract cache object
			return new SeltetecNamedContractCache<ContractType, IdType>(nameCache, timestampCache,
				l1, contractLoader, hitracker, l2, preloader, usageTracker);
		}

		/// <summary>
		/// The statements built here select keyColumn and then valueColumn, which matches the
		/// key-at-index-0, value-at-index-1 order in which the key/value cache reads each row.
		/// </summary>
		public static ISeltetecContractKeyValueCache<KeyType, ValueType>
			CreateKeyValueCache<KeyType, ValueType>(
				ISeltetecCacheRefreshTimer refreshTimer,
				string contractTable, string keyColumn, string valueColumn)
		{
			IKeyValueCacheStatementBuilder statementBuilder =
				new SeltetecContractKeyValueCacheGenericStatementBuilder(contractTable, keyColumn, valueColumn);

			// Construction loads every domain's values immediately and subscribes each domain to
			// refreshTimer's CacheRefresh event.
			return new SeltetecContractKeyValueCache<KeyType, ValueType>(SeltetecDomainManager.Instance, 
				refreshTimer, statementBuilder, AuditLogger.Instance);
		}
	}
}
