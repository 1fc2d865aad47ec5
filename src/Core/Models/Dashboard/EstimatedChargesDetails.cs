namespace Garmenix.Com.Models.Dashboard;

/// <summary>
/// Estimated charges, with average daily and total amounts and billing days as strings, plus a list
/// of ineligibility reasons.
/// </summary>
public class EstimatedChargesDetails
{
    public string AvgDailyChargeAmt { get; set; }
    public string BillingDays { get; set; }
    public List<string> IneligibleReasons { get; set; }
    public string TotalChargeAmt { get; set; }
}
