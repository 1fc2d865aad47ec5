namespace Garmenix.Com.Models.StreetLightOutage;

/// <summary>
/// Pole address in which StreetNumber is a non-nullable int, so it reads 0 when unset, unlike the
/// string StreetNumber in AddressStreet.
/// </summary>
public class Address
{
    public string AptNumber { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string StreetName { get; set; }
    public int StreetNumber { get; set; }
    public string StreetPostfix { get; set; }
    public string StreetPrefix { get; set; }
    public string Zip4 { get; set; }
    public string ZipCode { get; set; }
}
