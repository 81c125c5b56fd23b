using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Defines the behaviour required to store contracts in memory as objects.
    /// </summary>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public interface ISeltetecContractCacheInMemory<ContractType, IdType> : IDisposable
    {
        /// <summary>
        /// Matches only if the stored timestamp equals the one given.
        /// </summary>
        bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp);

        /// <summary>
        /// Returns null when the entry is absent or stale.
        /// </summary>
        ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp);

        /// <summary>
        /// The sliding expiry, priority and removal callback are passed on to the ASP.NET cache
        /// entry.
        /// </summary>
        void StoreContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp, ContractType contract,
                          TimeSpan slidingExpiration, System.Web.Caching.CacheItemPriority priority,
                          System.Web.Caching.CacheItemRemovedCallback onRemove);

        void Flush();
    }
}
