namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Holds the eligibility check result in ReportOutgEligibilityChkResponse.
/// </summary>
public class ReportOutageResponse
{
    public ReportOutgEligibilityChkResponse ReportOutgEligibilityChkResponse { get; set; }
}
