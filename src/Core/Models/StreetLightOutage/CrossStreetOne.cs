namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Holds the AddressStreet for the first cross street.
/// </summary>
public class CrossStreetOne
{
    public AddressStreet AddressStreet { get; set; }
}
