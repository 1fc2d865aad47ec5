namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Wraps ReportOutgEligibilityChkRes one level under ReportOutageResponse.
/// </summary>
public class ReportOutgEligibilityChkResponse
{
    public ReportOutgEligibilityChkRes ReportOutgEligibilityChkRes { get; set; }
}
