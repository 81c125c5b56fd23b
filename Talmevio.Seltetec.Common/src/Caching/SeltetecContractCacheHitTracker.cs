/*
 * Counts cache requests and L1 misses with interlocked increments, derives the L1 hit ratio from
 * those two counts, and keeps a short, lock-guarded list of usage info for the most recent misses,
 * used for reporting.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Threading;

namespace Talmevio.Seltetec.Common.Caching
{
	public class SeltetecContractCacheHitTracker<IdType> : ISeltetecContractCacheHitTracker<IdType>
	{
		#region Public Methods

		public void RecordRequest()
		{
			Interlocked.Increment(ref this.numberOfRequests);
		}

		public void RecordCacheMiss()
		{
			Interlocked.Increment(ref this.numberOfL1Misses);
		}

		/// <summary>
		/// Null info is ignored. Past the limit, the oldest entries are dropped from the front: the
		/// eleventh miss raises the count to 11 and removes the first.
		/// </summary>
		public void RecordCacheMissContract(SeltetecContractUsageInfo<IdType>	info)
		{
			if (info != null)
			{
				lock (lastL1MissesLock)
				{
					lastL1Misses.Add(info);
					while (lastL1Misses.Count > numberOfL1MissesToTrack)
						lastL1Misses.RemoveAt(0);
				}
			}
		}

		#endregion


		#region ISeltetecContractCacheHitTracker Members

		public long NumberOfRequests
		{
			get { return this.numberOfRequests; }
		}

		/// <summary>
		/// Every request not recorded as an L1 miss counts as a hit: 200 requests with 50 misses
		/// give (200 - 50) / 200 = 0.75.
		/// </summary>
		public double HitRatio
		{
			get
			{
				return (double)(numberOfRequests - numberOfL1Misses) / (double)numberOfRequests;
			}
		}

		/// <summary>
		/// Copies the list under the lock, so the caller gets a snapshot that later misses don't
		/// change.
		/// </summary>
		public SeltetecContractUsageInfo<IdType>[] GetRecentCacheMisses()
		{
			SeltetecContractUsageInfo<IdType>[]	missedContractsArray;
			lock (lastL1MissesLock)
			{
				missedContractsArray = new SeltetecContractUsageInfo<IdType>[this.lastL1Misses.Count];
				this.lastL1Misses.CopyTo(missedContractsArray, 0);
			}
			return missedContractsArray;
		}

		public string GetUsageSummary()
		{
			StringBuilder summaryText = new StringBuilder();

			summaryText.AppendFormat("Total Cache Requests: {0}\r\n", numberOfRequests);
			summaryText.AppendFormat("L1 Hit Ratio: {0:P}\r\n\r\n", this.HitRatio);
			summaryText.AppendLine("Information on recent L1 Cache Misses");
			summaryText.AppendLine("--------------------------------------------------------");
			// The list is enumerated under the same lock, so no miss can be added mid-loop.
			lock (lastL1MissesLock)
			{
				foreach (SeltetecContractUsageInfo<IdType> usageInfo in lastL1Misses)
				{
					summaryText.AppendLine(usageInfo.ToString());
				}
			}
			return summaryText.ToString();
		}

		#endregion


		#region Private Data

		private long numberOfRequests;
		private long numberOfL1Misses;

		private readonly List<SeltetecContractUsageInfo<IdType>> lastL1Misses =
			new List<SeltetecContractUsageInfo<IdType>>(numberOfL1MissesToTrack);
		private readonly object lastL1MissesLock = new object();

		// Number of misses to store...
		private const int numberOfL1MissesToTrack = 10;

		#endregion
	}
}
