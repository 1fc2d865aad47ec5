namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Street part of a cross street; StreetNumber here is a string.
/// </summary>
public class AddressStreet
{
    public string StreetName { get; set; }
    public string StreetNumber { get; set; }
    public string StreetPostfix { get; set; }
    public string StreetPrefix { get; set; }
}
