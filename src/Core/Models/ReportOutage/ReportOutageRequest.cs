namespace Garmenix.Com.Models.ReportOutage;

public class ReportOutageRequest
{
    /// <summary>Starts empty, not null: screens set its fields on a new request.</summary>
    public ReportOutageAndTroubleCallRequest ReportOutageAndTroubleCallRequest { get; set; } = new();
}
