namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Caller contact on an outage report, given as FirstName and LocalNumber.
/// </summary>
public class TroubleTickets
{
    public string FirstName { get; set; }
    public string LocalNumber { get; set; }
}
