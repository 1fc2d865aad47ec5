/*
 * Interval usage result: a per-slot rate-plan usage list, a per-date usage list and a nullable
 * running total.
 */
namespace Garmenix.Com.Models.Usage;

public class IntervalUsageModelResponseData
{
    public decimal? CurrentTotalUsage { get; set; }
    public IList<DailyRatePlansUsage> DailyRatePlansUsage { get; set; }
    public List<UsageByToDate> UsageByDate { get; set; }
}
