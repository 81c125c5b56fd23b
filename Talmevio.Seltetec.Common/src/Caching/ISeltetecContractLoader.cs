using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Defines the basic behaviour required to load contracts.
    /// </summary>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public interface ISeltetecContractLoader<ContractType, IdType>
        where ContractType : class, ICloneable
    {
        /// <summary>
        /// Loads from storage and returns the timestamp that the cache levels use to check whether
        /// a copy is current.
        /// </summary>
        ContractType LoadContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, out DateTime timestamp);
    }
}
