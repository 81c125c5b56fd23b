/*
 * Selects which measure comes first when comparing contract usage statistics.
 */
namespace Talmevio.Seltetec.Common.Caching
{
    public enum SeltetecContractUsageInfoCompareType
    {
        UsageCount = 1,
        LoadTime = 2
    }
}
