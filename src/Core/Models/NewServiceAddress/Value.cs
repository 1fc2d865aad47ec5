namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Address suggestion entry with country, locality, region, subregion, postal code and street
/// address, plus a Text field, all as strings.
/// </summary>
public class Value
{
    public string AddressCountry { get; set; }
    public string AddressLocality { get; set; }
    public string AddressRegion { get; set; }
    public string AddressSubregion { get; set; }
    public string PostalCode { get; set; }
    public string StreetAddress { get; set; }
    public string Text { get; set; }
}
