namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Carries the ServiceRequest as its only property.
/// </summary>
public class CreateSRRequest
{
    public ServiceRequest ServiceRequest { get; set; }
}
