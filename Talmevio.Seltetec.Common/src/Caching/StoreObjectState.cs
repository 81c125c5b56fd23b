/*
 * Carries the domain id, contract id, timestamp and contract to the thread-pool tasks that write a
 * loaded contract into the L1 and L2 caches; both tasks may share one instance.
 */
using System;
using Talmevio.Seltetec.Common.Id;


namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>State passed to the background tasks that store a contract in a cache.</summary>
	internal class StoreObjectState<ContractType, IdType>
		where ContractType : class, ICloneable
	{
		public readonly SeltetecId<int> SeltetecDomainId;
		public readonly SeltetecId<IdType> ContractId;
		public readonly DateTime Timestamp;
		public readonly ContractType Contract;

		public StoreObjectState(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp,
			ContractType contract)
		{
			this.SeltetecDomainId = seltetecDomainId.Copy();
			this.ContractId = contractId.Copy();
			this.Timestamp = timestamp;
			// The contract is held by reference, not cloned; callers of the cache receive clones
			// instead.
			this.Contract = contract;
		}
	}
}
