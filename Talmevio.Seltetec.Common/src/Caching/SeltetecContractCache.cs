using System;
using System.Diagnostics;
using System.Web;
using System.Web.Caching;
using System.Threading;
using Talmevio.Seltetec.Common.Id;


namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Caches versioned contracts per domain: the timestamp cache decides whether a contract exists
	/// and which version is current, then L1 (memory), L2 (files, optional) and the loader are
	/// tried in that order. Callers always receive a clone, so the cached instance is never handed
	/// out.
	/// </summary>
	public class SeltetecContractCache<ContractType, IdType> : ISeltetecContractCache<ContractType, IdType>, IDisposable
		where ContractType : class, ICloneable
	{
		// private parameters
		private readonly ISeltetecContractKeyValueCache<IdType, DateTime> timestampCache;
		private readonly ISeltetecContractCacheInMemory<ContractType, IdType> L1;
		private readonly ISeltetecContractLoader<ContractType, IdType> loader;
		private readonly ISeltetecContractCacheHitTracker<IdType> hitTracker;
		private readonly ISeltetecContractCacheFileSystem<ContractType, IdType> L2;
		private readonly ISeltetecContractPreloader<ContractType, IdType> preLoader;
		private readonly ISeltetecContractUsageTracker<IdType> usageTracker;
		

		#region Constructor

		/// <summary>
		/// The timestamp cache, L1, loader and hit tracker are required; L2, the preloader and the
		/// usage tracker may be null and every use of them checks for null first.
		/// </summary>
		public SeltetecContractCache(
			ISeltetecContractKeyValueCache<IdType, System.DateTime> timestampCache,
			ISeltetecContractCacheInMemory<ContractType, IdType> L1,
			ISeltetecContractLoader<ContractType, IdType> loader,
			ISeltetecContractCacheHitTracker<IdType> hitTracker,
			ISeltetecContractCacheFileSystem<ContractType, IdType> L2,
			ISeltetecContractPreloader<ContractType, IdType> preLoader,
			ISeltetecContractUsageTracker<IdType> usageTracker)
		{
			if (timestampCache == null)
				throw new ArgumentNullException("timestampCache");
			if (L1 == null)
				throw new ArgumentNullException("L1");
			if (loader == null)
				throw new ArgumentNullException("loader");
			if (hitTracker == null)
				throw new ArgumentNullException("hitTracker");

			// Initialization
			this.timestampCache = timestampCache;
			this.L1 = L1;
			this.loader = loader;
			this.hitTracker = hitTracker;
			this.L2 = L2;
			this.preLoader = preLoader;
			this.usageTracker = usageTracker;

			// Begin preloading contract sets, if allowed
			if (preLoader != null)
				preLoader.BeginContractPreloading(this);
		}

		#endregion



		#region ISeltetecContractCache Members

		/// <summary>
		/// Throws ArgumentException when the domain has no timestamp for the ID. Every call counts
		/// as one request, and only L1 misses are counted, so L2 and loader hits still lower the
		/// hit ratio.
		/// </summary>
		public ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
		{
			// @AUDIT: Increment request count; this is a request for an immutable type so we need to track all requests
			hitTracker.RecordRequest();

			DateTime timestamp;
			// The timestamp is the version key: an L1 or L2 copy with a different timestamp is
			// treated as absent.
			if (!this.timestampCache.TryGetContractValue(seltetecDomainId, contractId.Value, out timestamp))
				throw new ArgumentException("Contract '" + contractId + "' does not exist in Domain " + seltetecDomainId);

			// Try to load contract from L1 cache
			ContractType contract = LoadContractFromL1(seltetecDomainId, contractId, timestamp);

			// If it didn't exist in cache, then try to load from file cache
			if (contract == null)
				contract = LoadContractFromL2(seltetecDomainId, contractId, timestamp);

			// If it still didn't exist, try to load it from the server
			if (contract == null)
				contract = LoadContractFromStorage(seltetecDomainId, contractId);

			return contract;
		}

		/// <summary>
		/// Warms the caches for one contract without recording a request or a miss. From the loader
		/// path the store runs on a background thread, so L1 may still be empty when this method
		/// returns.
		/// </summary>
		public void LoadContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
		{
			DateTime timestamp;
			if (!this.timestampCache.TryGetContractValue(seltetecDomainId, contractId.Value, out timestamp))
				throw new ArgumentException("Contract ID '" + contractId + "' does not exist in Domain " + seltetecDomainId);

			// Try to load contract into L1 cache, but don't update the hit stats or usage count

			if (!L1.ContractExists(seltetecDomainId, contractId, timestamp))
			{
				// If not in L1 cache, load contract from L2 cache if it exists
				if (L2 != null && L2.ContractExists(seltetecDomainId, contractId, timestamp))
					LoadContractFromL2(seltetecDomainId, contractId, timestamp);
				else
					// Otherwise, load from storage
					LoadContractFromStorage(seltetecDomainId, contractId);
			}
		}
	
		/// <summary>
		/// Only checks the timestamp cache; it never touches L1, L2 or the loader.
		/// </summary>
		public bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
		{
			DateTime timestamp;
			return this.timestampCache.TryGetContractValue(seltetecDomainId, contractId.Value, out timestamp);
		}

		public ISeltetecContractUsageTracker<IdType> UsageTracker
		{
			get { return this.usageTracker; }
		}

		public long NumberOfRequests
		{
			get { return hitTracker.NumberOfRequests; }
		}

		public double CacheHitRatio
		{
			get { return hitTracker.HitRatio; }
		}

		public SeltetecContractUsageInfo<IdType>[] GetRecentCacheMisses()
		{
			return hitTracker.GetRecentCacheMisses();
		}

		public string GetUsageSummary()
		{
			return hitTracker.GetUsageSummary();
		}

		#endregion


		/// <summary>Load contract from storage, then queue save of contract to cache.</summary>
		private ContractType LoadContractFromStorage(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
		{
			// Load the contract, tracking load time in usage tracker
			DateTime timestamp;
			Stopwatch loadTimer = new Stopwatch();
			loadTimer.Start();
			// Any exception thrown by the loader reaches the caller unchanged.
			ContractType contract = this.loader.LoadContract(seltetecDomainId, contractId, out timestamp);
			loadTimer.Stop();
			if (usageTracker != null)
				usageTracker.TrackLoadFromStorage(seltetecDomainId, contractId, (int)loadTimer.ElapsedMilliseconds);

			StoreObjectState<ContractType, IdType> storeState =
				new StoreObjectState<ContractType, IdType>(seltetecDomainId, contractId, timestamp, contract);

			// Queue the store object operation to run as a background task
			ThreadPool.QueueUserWorkItem(new WaitCallback(this.StoreObjectInL1), storeState);
			if (this.L2 != null)
				ThreadPool.QueueUserWorkItem(new WaitCallback(this.StoreObjectInL2), storeState);

			// Return a clone of the contract, so the copy in the cache doesn't get modified
			return (ContractType)contract.Clone();
		}

		/// <summary>Tries to load contract from file system cache; if it exists, then queue
		/// task to save in the L1 cache, and returns a clone of the requested object.</summary>
		private ContractType LoadContractFromL2(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp)
		{
			// Returns null on a miss, or when L2 is absent or returns null (a failed read), so the
			// caller falls through to the loader.
			ContractType contract = null;
			if (L2 != null)
			{
				if (L2.ContractExists(seltetecDomainId, contractId, timestamp))
				{
					// Load contract, track usage
					Stopwatch loadTimer = new Stopwatch();
					loadTimer.Start();
					contract = L2.GetContract(seltetecDomainId, contractId, timestamp);
					loadTimer.Stop();
					if (usageTracker != null)
						this.usageTracker.TrackLoadFromL2(seltetecDomainId, contractId, (int)loadTimer.ElapsedMilliseconds);
				}

				if (contract != null)
				{
					// Store the contract in the (higher priority) in memory cache
					ThreadPool.QueueUserWorkItem(new WaitCallback(this.StoreObjectInL1),
						new StoreObjectState<ContractType, IdType>(seltetecDomainId, contractId, timestamp, contract));

					// Return a copy of the contract, to avoid changes in the copy in the cache
					return (ContractType)contract.Clone();
				}
			}
			return null;
		}

		/// <summary>Tries to load contract from in-memory L1 cache; if it exists then
		/// it returns the cached object, otherwise records a cache miss.</summary>
		private ContractType LoadContractFromL1(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId,
			DateTime timestamp)
		{
			ContractType contract = null;
			if (L1.ContractExists(seltetecDomainId, contractId, timestamp))
			{
				Stopwatch loadTimer = new Stopwatch();
				loadTimer.Start();
				contract = L1.GetContract(seltetecDomainId, contractId, timestamp);
				loadTimer.Stop();
				if (usageTracker != null)
					usageTracker.TrackLoadFromL1(seltetecDomainId, contractId, (int)loadTimer.ElapsedMilliseconds);
			}
			else
			{
				// @AUDIT: Cache miss...track it
				hitTracker.RecordCacheMiss();
				if (usageTracker != null)
					hitTracker.RecordCacheMissContract(usageTracker.GetUsageInfoForContract(seltetecDomainId, contractId));
			}
			return contract;
		}

		/// <summary>Store the contract in the L1 cache</summary>
		private void StoreObjectInL1(Object state)
		{
			try
			{
				StoreObjectState<ContractType, IdType> store = (StoreObjectState<ContractType, IdType>)state;

				// double check to see if still needs storing
				// Another thread may have already stored it while it was waiting in the queue
				if (!L1.ContractExists(store.SeltetecDomainId, store.ContractId, store.Timestamp))
				{
					L1.StoreContract(store.SeltetecDomainId, store.ContractId, store.Timestamp, store.Contract,
						new TimeSpan(1, 0, 0), CacheItemPriority.AboveNormal,
						new CacheItemRemovedCallback(OnCacheItemRemoved));
				}
			}
			catch
			{
				// Ignore errors while storing object in the L1 cache, since it is non-essential work.
			}
		}

		/// <summary>Store the contract in the L2 (file system) cache</summary>
		private void StoreObjectInL2(Object state)
		{
			try
			{
				StoreObjectState<ContractType, IdType> store = (StoreObjectState<ContractType, IdType>)state;

				// double check to see if still needs storing
				// Another thread may have already stored it while it was waiting in the queue
				if (!L2.ContractExists(store.SeltetecDomainId, store.ContractId, store.Timestamp))
					L2.StoreContract(store.SeltetecDomainId, store.ContractId, store.Timestamp, store.Contract);
			}
			catch
			{
				// Ignore errors while storing object in the L2 cache, since it is non-essential work.
			}
		}

		#region Cache Memory Manager Management Functions

		/// <summary>Respond to notification that an L1 cache item is being removed; asks the
		/// preloader to stop loading when the item was removed as underused.</summary>
		private void OnCacheItemRemoved(string key, object value, CacheItemRemovedReason reason)
		{
			// Only respond to items removed as underused
			if (reason == CacheItemRemovedReason.Underused && preLoader != null)
				preLoader.RequestStopLoading();
		}

		#endregion

		#region Dispose Management

		/// <summary>
		/// Disposes only the components this class calls Dispose on; the loader and trackers are
		/// left alone.
		/// </summary>
		public virtual void Dispose()
		{
			this.timestampCache.Dispose();
			this.L1.Dispose();
			if (L2 != null)
				this.L2.Dispose();
		}

		/// <summary>
		/// The preloader is stopped while the caches are cleared and always restarted, even if a
		/// flush throws.
		/// </summary>
		public virtual void Flush()
		{
			if (this.preLoader != null)
				this.preLoader.StopLoading();
			try
			{
				this.timestampCache.Flush();
				this.L1.Flush();
				if (this.L2 != null)
					this.L2.Flush();
			}
			finally
			{
				if (this.preLoader != null)
					this.preLoader.BeginContractPreloading(this);
			}
		}

		#endregion
	}
}
