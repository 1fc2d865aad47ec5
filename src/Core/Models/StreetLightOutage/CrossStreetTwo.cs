namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Holds the AddressStreet for the second cross street.
/// </summary>
public class CrossStreetTwo
{
    public AddressStreet AddressStreet { get; set; }
}
