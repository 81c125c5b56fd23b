using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Defines the behaviour required to store contracts on the file-system.
    /// </summary>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public interface ISeltetecContractCacheFileSystem<ContractType, IdType> : IDisposable
        where ContractType : class, ICloneable
    {
        /// <summary>
        /// An entry only counts if its timestamp matches, so stale files are treated as missing.
        /// </summary>
        bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp);

        ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp);

        /// <summary>
        /// Stores under the timestamp reported by the loader, which later reads must supply.
        /// </summary>
        void StoreContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp, ContractType contract);

        void Flush();
    }
}
