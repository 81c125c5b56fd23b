/*
 * Extends the contract cache with a name-to-id lookup backed by a separate key/value cache, and
 * flushes and disposes that cache after the base caches.
 */
using System;
using System.Web.Caching;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
	public class SeltetecNamedContractCache<ContractType, IdType>
		: SeltetecContractCache<ContractType, IdType> , ISeltetecNamedContractCache<ContractType, IdType>
		where ContractType : class, ICloneable
	{
		#region Constructor
		public SeltetecNamedContractCache(
			ISeltetecContractKeyValueCache<string, IdType> nameCache,
			ISeltetecContractKeyValueCache<IdType, DateTime> timestampCache,
			ISeltetecContractCacheInMemory<ContractType, IdType> L1,
			ISeltetecContractLoader<ContractType, IdType> loader,
			ISeltetecContractCacheHitTracker<IdType> hitTracker,
			ISeltetecContractCacheFileSystem<ContractType, IdType> L2,
			ISeltetecContractPreloader<ContractType, IdType> preLoader,
			ISeltetecContractUsageTracker<IdType> usageTracker
			)
			: base (timestampCache, L1, loader, hitTracker, L2, preLoader, usageTracker)
		{
			// This check runs after the base constructor, so the base's own null checks and its
			// preloader start have already happened.
			if (nameCache == null)
				throw new ArgumentNullException();
			
			this.nameCache = nameCache;
		}
		#endregion


		#region ISeltetecNamedContractCache Members

		/// <summary>
		/// Throws SeltetecContractDoesNotExist instead of ArgumentException, unlike GetContract.
		/// </summary>
		public IdType GetContractId(SeltetecId<int> seltetecDomainId, string contractName)
		{
			IdType contractId;
			if (TryGetContractId(seltetecDomainId, contractName, out contractId))
				return contractId;
			throw new SeltetecContractDoesNotExist();
		}

		public bool TryGetContractId(SeltetecId<int> seltetecDomainId, string contractName, out IdType contractId)
		{
			// A name absent from the in-memory map is looked up in the database and cached if
			// found; an unknown domain id throws from the underlying dictionary instead of
			// returning false.
			return nameCache.TryGetContractValue(seltetecDomainId, contractName, out contractId);
		}

		#endregion


		#region Overridden virtual functions

		public override void Flush()
		{
			// The base flush restarts preloading before the name cache is reloaded.
			base.Flush();
			this.nameCache.Flush();
		}

		public override void Dispose()
		{
			base.Dispose();
			this.nameCache.Dispose();
		}

		#endregion

		private readonly ISeltetecContractKeyValueCache<string, IdType> nameCache;
	}
}
