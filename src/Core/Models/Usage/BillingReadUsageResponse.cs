/*
 * Peak interval demand and its timeline, both as unparsed strings.
 */
namespace Garmenix.Com.Models.Usage;

public class BillingReadUsageResponse
{
    public string PeakIntervalDemand { get; set; }
    public string PeakIntervalTimeLine { get; set; }
}
