namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Active incident details: cause, crew status, estimated restoration and power-off times, incident
/// type and extended outage flag, all strings.
/// </summary>
public class ActiveIncidentCallReply
{
    public string CauseCode { get; set; }
    public string CrewStatus { get; set; }
    public string EstimatedRestorationTime { get; set; }
    public string ExtendedOutageFlag { get; set; }
    public string IncidentType { get; set; }
    public string PowerWentOffTime { get; set; }
}
