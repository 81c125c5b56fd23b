/*
 * Stores contracts in the shared SeltetecCache.Cache store, wrapping each one in a CacheEntry with
 * the timestamp it was stored under. Each key joins this instance's prefix, the domain id and the
 * contract id. A lookup counts as present only when the stored timestamp exactly equals the
 * caller's, so a caller that passes the current timestamp gets nothing for an outdated copy.
 * GetContract returns a Clone of the cached object rather than the cached instance. Flush removes
 * only the keys with this instance's prefix that hold entries of this ContractType.
 */
using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// An in-memory cache for contracts.
    /// </summary>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public class SeltetecContractMemoryCache<ContractType, IdType> : ISeltetecContractCacheInMemory<ContractType, IdType>
        where ContractType : class, ICloneable
    {
        /// <summary>
        /// Prefix of every key this instance writes; Flush selects entries for removal by this
        /// prefix.
        /// </summary>
        private readonly string keyPrefix;

        public SeltetecContractMemoryCache(string keyPrefix)
        {
            this.keyPrefix = keyPrefix;
        }

        #region ISeltetecContractCache<ContractType, IdType> Members

        public bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp)
        {
            string key = GetKey(seltetecDomainId, contractId);
            CacheEntry<ContractType> tSchemaEntry = (CacheEntry<ContractType>) SeltetecCache.Cache.Get(key);
            return tSchemaEntry != null && tSchemaEntry.Timestamp == timestamp;
        }

        public ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp)
        {
            string key = GetKey(seltetecDomainId, contractId);
            CacheEntry<ContractType> tSchemaEntry = (CacheEntry<ContractType>) SeltetecCache.Cache.Get(key);
            if (tSchemaEntry != null && tSchemaEntry.Timestamp == timestamp)
            {
                return (ContractType) tSchemaEntry.Contract.Clone();
            }
            // An absent entry and a timestamp mismatch both give null. A mismatched entry stays in
            // the cache until it is replaced or expires.
            return default(ContractType);
        }

        public void StoreContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp,
                                  ContractType contract,
                                  TimeSpan slidingExpiration, System.Web.Caching.CacheItemPriority priority,
                                  System.Web.Caching.CacheItemRemovedCallback onRemove)
        {
            string key = GetKey(seltetecDomainId, contractId);
            // The old entry is removed before Add, because Cache.Add does not replace an item that
            // already exists under the same key.
            if (SeltetecCache.Cache[key] != null)
                SeltetecCache.Cache.Remove(key);
            // There is no dependency and no absolute expiry. The entry stays until it goes unread
            // for slidingExpiration, is evicted under memory pressure according to priority, or is
            // replaced. onRemove runs when it leaves the cache.
            SeltetecCache.Cache.Add(key, new CacheEntry<ContractType>(timestamp, contract), null,
                               System.Web.Caching.Cache.NoAbsoluteExpiration, slidingExpiration, priority, onRemove);
        }

        public void Dispose()
        {
            Flush();
        }

        public void Flush()
        {
            List<string> itemsToRemove = new List<string>();

            // Matching keys are collected first and removed only after enumeration ends, so the
            // cache is not modified while it is being enumerated.
            foreach (System.Collections.DictionaryEntry item in SeltetecCache.Cache)
            {
                // Both tests must pass: the prefix limits removal to this instance's keys, and the
                // type test limits it to entries holding this ContractType.
                if (((string) item.Key).StartsWith(keyPrefix) &&
                    item.Value is CacheEntry<ContractType>)
                    itemsToRemove.Add((string) item.Key);
            }

            foreach (string key in itemsToRemove)
            {
                SeltetecCache.Cache.Remove(key);
            }
        }

        #endregion

        private string GetKey(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
        {
            // The domain id is part of the key, so the same contract id in two domains is cached
            // under separate keys.
            return keyPrefix + "_" + seltetecDomainId + "_" + contractId;
        }
    }

    /// <summary>
    /// Immutable pair of a contract and the timestamp it was stored with. ContractExists and
    /// GetContract compare against this timestamp.
    /// </summary>
    internal class CacheEntry<ContractType> where ContractType : class, ICloneable
    {
        private readonly DateTime timestamp;
        private readonly ContractType contract;

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public ContractType Contract
        {
            get { return contract; }
        }

        public CacheEntry(DateTime timestamp, ContractType contract)
        {
            this.timestamp = timestamp;
            this.contract = contract;
        }
    }
}
