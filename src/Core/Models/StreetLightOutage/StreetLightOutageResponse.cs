namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Outermost report response, holding CreateSRResponse and its TicketId.
/// </summary>
public class StreetLightOutageResponse
{
    public CreateSRResponse CreateSRResponse { get; set; }
}
