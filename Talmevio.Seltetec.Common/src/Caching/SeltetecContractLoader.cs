/*
 * Gives every contract loader a fixed public LoadContract that forwards to
 * LoadContractFromStorage. Derived loaders implement LoadContractFromStorage to fetch the contract
 * and report its timestamp.
 */
using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// A base class which all contract loaders must derive from.  
    /// </summary>
    public abstract class SeltetecContractLoader<ContractType, IdType> : ISeltetecContractLoader<ContractType, IdType>
        where ContractType : class, ICloneable
    {
        public ContractType LoadContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, out DateTime timestamp)
        {                        
            return LoadContractFromStorage(seltetecDomainId, contractId, out timestamp);
        }

        /// <summary>
        /// Implementations must assign timestamp before returning, because it is an out parameter.
        /// </summary>
        protected abstract ContractType LoadContractFromStorage(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, out DateTime timestamp);
    }
}
