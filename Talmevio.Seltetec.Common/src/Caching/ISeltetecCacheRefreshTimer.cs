/*
 * Declares two TimerCallback events, one for cache refresh and one for usage statistics, plus
 * Flush.
 */
using System.Threading;

namespace Talmevio.Seltetec.Common.Caching
{
    public interface ISeltetecCacheRefreshTimer
    {
        event TimerCallback CacheRefresh;
        event TimerCallback UsageStatsRefresh;
        void Flush();
    }
}
