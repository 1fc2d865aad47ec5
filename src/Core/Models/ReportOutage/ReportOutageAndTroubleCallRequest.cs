namespace Garmenix.Com.Models.ReportOutage;

public class ReportOutageAndTroubleCallRequest
{
    /// <summary>Starts empty, not null: screens set its fields on a new request.</summary>
    public ReportOutageAndTroubleCallReq ReportOutageAndTroubleCallReq { get; set; } = new();
}
