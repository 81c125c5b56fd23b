/*
 * Satisfies the preloader interface with empty methods; the contract cache calls them on
 * construction, flush and underused removal, and each returns at once.
 */
using System;


namespace Talmevio.Seltetec.Common.Caching
{
	public class SeltetecContractPreloader<ContractType, IdType> : ISeltetecContractPreloader<ContractType, IdType>
		where ContractType : class, ICloneable
	{
		#region Public Methods

		public void BeginContractPreloading(ISeltetecContractCache<ContractType, IdType> contractCache)
		{
		}

		public void RequestStopLoading()
		{
		}

		public void StopLoading()
		{
		}

		#endregion
	}
}
