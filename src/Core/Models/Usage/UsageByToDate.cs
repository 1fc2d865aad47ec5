/*
 * Usage for one date, split by rate period with actual and estimated values, plus the average
 * temperature. Every number is nullable, so missing data deserializes as null and not as zero.
 */
namespace Garmenix.Com.Models.Usage;

public class UsageByToDate
{
    public decimal? AvgTemp { get; set; }
    public string Date { get; set; }
    public bool IsMissing { get; set; }
    public decimal? OffPeakEstimated { get; set; }
    public decimal? OffPeakUsage { get; set; }
    public decimal? OnPeakEstimated { get; set; }
    public decimal? OnPeakUsage { get; set; }
    public decimal? OtherPeakEstimated { get; set; }
    public decimal? OtherPeakUsage { get; set; }
    public decimal? OvernightPeakEstimated { get; set; }
    public decimal? OvernightPeakUsage { get; set; }
    public decimal? ProdMeterTotalUsage { get; set; }
    public decimal? TotalUsage { get; set; }
}
