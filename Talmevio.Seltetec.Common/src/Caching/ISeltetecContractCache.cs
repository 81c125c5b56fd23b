using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// A multilevel Contract cache.
    /// </summary>
    /// <remarks>
    /// The cache implements two levels of storage.  An in-memory cache (L1) and a file-system cache (L2).
    /// In L1 contracts are stored as objects.
    /// </remarks>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public interface ISeltetecContractCache<ContractType, IdType> : IDisposable
        where ContractType : class, ICloneable
    {
        /// <summary>
        /// Returns the contract for an id, taking it from the fastest level that holds a current
        /// copy.
        /// </summary>
        ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId);

        /// <summary>
        /// Warms the cache without returning anything; the preloader uses it and ignores any
        /// failure.
        /// </summary>
        void LoadContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId);

        bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId);

        /// <summary>
        /// May be null, in which case no preloading takes place.
        /// </summary>
        ISeltetecContractUsageTracker<IdType> UsageTracker { get; }

        void Flush();
    }
}
