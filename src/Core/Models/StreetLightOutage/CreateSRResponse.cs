namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Result carrying the created TicketId string.
/// </summary>
public class CreateSRResponse
{
    public string TicketId { get; set; }
}
