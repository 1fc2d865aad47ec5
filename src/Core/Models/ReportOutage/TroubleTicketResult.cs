namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// One ticket result carrying its IncidentRecord.
/// </summary>
public class TroubleTicketResult
{
    public IncidentRecord IncidentRecord { get; set; }
}
