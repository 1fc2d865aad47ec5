namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Adds OutageResponse to the inherited eligibility check response.
/// </summary>
public class ReportOutageTrueResponse : ReportOutageResponse
{
    public OutageResponse OutageResponse { get; set; }
}
