using System;
using System.Collections.Generic;
using System.Threading;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// A service that preloads contracts into a contract cache in the background.
    /// </summary>
    /// <remarks>
    /// The preloader takes the most used and the slowest loading contracts, as recorded by the cache's usage tracker,
    /// and loads them into the cache so that they are available for quick loading.
    /// </remarks>
    /// <typeparam name="ContractType">The type of Contract being stored in the cache.</typeparam>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public class SeltetecContractPreloader<ContractType, IdType> : ISeltetecContractPreloader<ContractType, IdType>
        where ContractType : class, ICloneable
    {
        private ISeltetecContractCache<ContractType, IdType> cache;
        private volatile bool stopLoading;
        private volatile bool isLoading;

        public void BeginContractPreloading(ISeltetecContractCache<ContractType, IdType> cache)
        {
            this.cache = cache;

            // Preloading runs on its own thread at below-normal priority so it does not hold up
            // the caller.
            new Thread(PreloadContracts) {Priority = ThreadPriority.BelowNormal}.Start();
        }

        private void PreloadContracts()
        {
            // Without a usage tracker there is nothing to rank, so the thread ends at once and
            // isLoading stays false.
            if (cache.UsageTracker == null)
            {
                //we don't have any usage information: nothing we can do!
                return;
            }

            try
            {
                isLoading = true;

                //gather list of most used schema (max to min)
                List<SeltetecContractUsageInfo<IdType>> mostUsedSchema = cache.UsageTracker.GetUsageInfo();
                // The sort is ascending, so the most used entries sit at the end of the list and
                // are taken from the back.
                mostUsedSchema.Sort(SeltetecContractUsageInfo<IdType>.GetComparer(
                                               SeltetecContractUsageInfoCompareType.UsageCount));

                //gather services list of those in cache that took the longest to load (max to min)
                List<SeltetecContractUsageInfo<IdType>> longestLoadingSchema = cache.UsageTracker.GetUsageInfo();
                longestLoadingSchema.Sort(
                        SeltetecContractUsageInfo<IdType>.GetComparer(SeltetecContractUsageInfoCompareType.LoadTime));

                // Both indexes start at the last, highest-ranked element and count down to -1 once
                // a list is used up.
                int curMostUsedInddex = mostUsedSchema.Count - 1;
                int curLongestLoadingIndex = longestLoadingSchema.Count - 1;

                while (!stopLoading && (curMostUsedInddex >= 0 || curLongestLoadingIndex >= 0))
                {
                    // Each round loads up to ten of the most used contracts for every two of the
                    // slowest, until both lists are done or a stop is requested.
                    LoadSchema(10, mostUsedSchema, ref curMostUsedInddex);
                    LoadSchema(2, longestLoadingSchema, ref curLongestLoadingIndex);
                }
            }
            finally
            {
                isLoading = false;
            }
        }

        /// <summary>
        /// Loads up to numberOfSchema entries downward from curListIndex, leaving the index on the
        /// next entry to load; example, index 9 with 2 loads entries 9 and 8 and leaves 7.
        /// </summary>
        private void LoadSchema(int numberOfSchema, IList<SeltetecContractUsageInfo<IdType>> schemaInfo,
                                       ref int curListIndex)
        {
            for (int i = curListIndex, lastIndex = curListIndex - (numberOfSchema - 1);
                 i >= 0 && i >= lastIndex;
                 i--)
            {
                if (stopLoading) break;

                SeltetecContractUsageInfo<IdType> usageInfo = schemaInfo[i];
                try
                {

                    // A contract found in both lists is loaded twice; the second call goes to the
                    // cache.
                    cache.LoadContract(usageInfo.SeltetecDomainId, usageInfo.ContractId);
                }
                catch
                {
                    //ignore errors. Just don't pre-load this one!
                }

                curListIndex--;
            }
        }

        #region IServicePreloader Members

        public void RequestStopLoading()
        {
            stopLoading = true;
        }

        /// <summary>
        /// Unlike RequestStopLoading, this blocks, polling every 100 ms until the preload thread
        /// has left its loop.
        /// </summary>
        public void StopLoading()
        {
            stopLoading = true;

            //wait until we've stopped preloading schema!
            while (isLoading)
            {
                Thread.Sleep(100);
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
        }

        #endregion
    }
}
