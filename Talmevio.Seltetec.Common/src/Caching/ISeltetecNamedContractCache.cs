using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// A contract cache that can store contracts by name
	/// </summary>
	public interface ISeltetecNamedContractCache<ContractType, IdType> : ISeltetecContractCache<ContractType, IdType>, IDisposable where ContractType : class, ICloneable
	{
		/// <summary>
		/// Get a contract from the cache by name
		/// </summary>
		ContractType GetContract(SeltetecId<int> seltetecDomainId, string contractName);

		/// <summary>
		/// Get the id of a specific contract
		/// </summary>
		/// <param name="contractName">The name of the contract to find</param>
		SeltetecId<IdType> GetContractId(SeltetecId<int> seltetecDomainId, string contractName);

		/// <summary>
		/// Does the contract exist in the cache
		/// </summary>
		/// <param name="contractName">The name of the contract to find</param>
		/// <returns>True if the contract exists in the cache</returns>
		bool ContractExists(SeltetecId<int> seltetecDomainId, string contractName);
	}
}
