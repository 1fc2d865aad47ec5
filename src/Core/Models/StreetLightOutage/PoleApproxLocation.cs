namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Holds the pole's approximate Address, whose StreetNumber is an int.
/// </summary>
public class PoleApproxLocation
{
    public Address Address { get; set; }
}
