namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Incident summary with cause, restoration time, power-off time and extended outage flag, as
/// strings.
/// </summary>
public class IncidentRecord
{
    public string CauseCode { get; set; }
    public string EstimatedRestorationTime { get; set; }
    public string ExtendedOutageFlag { get; set; }
    public string PowerWentOffTime { get; set; }
}
