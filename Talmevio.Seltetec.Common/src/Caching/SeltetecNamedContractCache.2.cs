/*
 * Adds lookup by name to the base contract cache. A name cache maps a contract name within a
 * domain to its id, and the id is then passed to the base cache's GetContract. GetContract and
 * GetContractId throw ArgumentException when the name does not resolve, while ContractExists
 * returns false instead. Flush and Dispose run the base version first and then flush or dispose
 * the name cache.
 */
using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// A multilevel Contract cache that can also look contracts up by name.
    /// </summary>
    /// <remarks>
    /// The cache implements three levels of storage.  An in-memory cache (L1), a file-system cache (L2) and the storage itself.
    /// </remarks>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public class SeltetecNamedContractCache<ContractType, IdType> : SeltetecContractCache<ContractType, IdType>, ISeltetecNamedContractCache<ContractType, IdType> where ContractType : class, ICloneable
    {
        /// <summary>
        /// Maps a contract name to its id within a domain. The constructor rejects null.
        /// </summary>
        protected readonly ISeltetecContractKeyValueCache<string, IdType> nameCache;

        public SeltetecNamedContractCache(ISeltetecContractKeyValueCache<string, IdType> nameCache,
                                     ISeltetecContractKeyValueCache<IdType, DateTime> timestampCache,
                                     ISeltetecContractCacheInMemory<ContractType, IdType> L1,
                                     ISeltetecContractLoader<ContractType, IdType> loader,
                                     ISeltetecContractCacheHitTracker<IdType> hitTracker,
                                     ISeltetecContractCacheFileSystem<ContractType, IdType> L2,
                                     ISeltetecContractPreloader<ContractType, IdType> preLoader,
                                     ISeltetecContractUsageTracker<IdType> usageTracker)
            : base(timestampCache, L1, loader, hitTracker, L2, preLoader, usageTracker)
        {
            // Only the name cache is checked here; the other dependencies are passed to the base
            // constructor, which runs first.
            if (nameCache == null) throw new ArgumentNullException("nameCache");
            this.nameCache = nameCache;
        }

        public ContractType GetContract(SeltetecId<int> seltetecDomainId, string contractName)
        {
            IdType contractId;
            if (!nameCache.TryGetContractValue(seltetecDomainId, contractName, out contractId))
            {
                throw new ArgumentException("Contract with name '" + contractName + "' does not exist in Domain " +
                                            seltetecDomainId);
            }

            // Wraps the resolved id in a new SeltetecId before delegating to the base cache.
            return base.GetContract(seltetecDomainId, new SeltetecId<IdType>(contractId));
        }

        public SeltetecId<IdType> GetContractId(SeltetecId<int> seltetecDomainId, string contractName)
        {
            IdType contractId;
            if (!nameCache.TryGetContractValue(seltetecDomainId, contractName, out contractId))
            {
                throw new ArgumentException("Contract with name '" + contractName + "' does not exist in Domain " +
                                            seltetecDomainId);
            }

            // Builds a new SeltetecId on every call.
            return new SeltetecId<IdType>(contractId);
        }

        public bool ContractExists(SeltetecId<int> seltetecDomainId, string contractName)
        {
            IdType contractId;
            // Checks only the name mapping, not whether the contract itself can be loaded.
            return nameCache.TryGetContractValue(seltetecDomainId, contractName, out contractId);
        }

        public override void Flush()
        {
            base.Flush();
            nameCache.Flush();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The constructor rejects a null nameCache, so this check only matters if Dispose runs
            // on an object whose construction did not complete.
            if (nameCache != null)
                nameCache.Dispose();
        }
    }
}
