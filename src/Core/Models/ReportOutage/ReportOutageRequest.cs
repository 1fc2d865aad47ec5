namespace Garmenix.Com.Models.ReportOutage;

public class ReportOutageRequest
{
    public ReportOutageAndTroubleCallRequest ReportOutageAndTroubleCallRequest { get; set; }
}
