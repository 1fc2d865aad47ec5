namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Holds the ActiveIncidentCallReply as its only property.
/// </summary>
public class OutageStatusResponse
{
    public ActiveIncidentCallReply ActiveIncidentCallReply { get; set; }
}
