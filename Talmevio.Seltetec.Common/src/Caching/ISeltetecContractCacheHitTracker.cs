namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Defines the behaviour required to record hits and misses when accessing a Contract cache.
    /// </summary>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public interface ISeltetecContractCacheHitTracker<IdType>
    {
        void RecordRequest();
        void RecordCacheMiss();
        /// <summary>
        /// Keeps the usage details of a contract that missed, for GetRecentCacheMisses.
        /// </summary>
        void RecordCacheMissContract(SeltetecContractUsageInfo<IdType> info);
        long NumberOfRequests { get; }
        /// <summary>
        /// The share of requests that did not miss, derived from the recorded requests and misses.
        /// </summary>
        double HitRatio { get; }
        string GetUsageSummary();
        SeltetecContractUsageInfo<IdType>[] GetRecentCacheMisses();
    }
}
