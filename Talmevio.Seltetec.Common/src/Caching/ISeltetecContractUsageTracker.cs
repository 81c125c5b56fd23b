using System.Collections.Generic;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// An interface for keeping track of the cache effectiveness of a contract
	/// </summary>
	public interface ISeltetecContractUsageTracker<IdType>
	{
		/// <summary>
		/// Tell the cache that a contract was loaded from the local cache
		/// </summary>
		/// <param name="loadMilliseconds">How long did the loading take</param>
		void TrackLoadFromL1(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds);

		/// <summary>
		/// Tell the cache that a contract was loaded from the global cache
		/// </summary>
		/// <param name="loadMilliseconds">How long did the loading take</param>
		void TrackLoadFromL2(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds);

		/// <summary>
		/// Tell the cache that a contract was loaded from the persistent store
		/// </summary>
		/// <param name="loadMilliseconds">How long did the loading take</param>
		void TrackLoadFromStorage(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds);

		/// <summary>
		/// Get all the cache statistics
		/// </summary>
		List<SeltetecContractUsageInfo<IdType>> GetUsageInfo();

		/// <summary>
		/// Get the cache statistics for a specific contract
		/// </summary>
		SeltetecContractUsageInfo<IdType> GetUsageInfoForContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId);
	}
}
