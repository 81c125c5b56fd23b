using System;

namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Interface for a contract cache preloader
	/// </summary>
	public interface ISeltetecContractPreloader<ContractType, IdType> where ContractType : class, ICloneable
	{
		/// <summary>
		/// Load all contracts into the cache
		/// </summary>
		void BeginContractPreloading(ISeltetecContractCache<ContractType, IdType> cache);

		/// <summary>
		/// Tell the preloader to stop loading as soon as
		/// possible
		/// </summary>
		void RequestStopLoading();

		/// <summary>
		/// Tell the preloader to stop and ignore all the results
		/// of its work.
		/// </summary>
		void StopLoading();

		/// <summary>
		/// Is the preloader loading data right now
		/// </summary>
		bool IsLoading { get; }
	}
}
