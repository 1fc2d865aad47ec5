namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Holds the list of TroubleTicketResult entries, each with an IncidentRecord.
/// </summary>
public class OutageResponse
{
    public List<TroubleTicketResult> TroubleTickets { get; set; }
}
