namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Outermost report request, nesting CreateSRRequest and then ServiceRequest.
/// </summary>
public class StreetLightOutageRequest
{
    public CreateSRRequest CreateSRRequest { get; set; }
}
