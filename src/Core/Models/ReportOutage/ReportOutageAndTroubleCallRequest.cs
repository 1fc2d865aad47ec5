namespace Garmenix.Com.Models.ReportOutage;

public class ReportOutageAndTroubleCallRequest
{
    public ReportOutageAndTroubleCallReq ReportOutageAndTroubleCallReq { get; set; }
}
