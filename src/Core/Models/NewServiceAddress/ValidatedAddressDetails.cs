namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Parsed address from validation, split into street number, prefix, name and suffix, unit
/// designator and number, city, state, country and ZIP; ReportOutage.AddressDetails has the same
/// fields in Pascal case.
/// </summary>
public class ValidatedAddressDetails
{
    public string addrLine1 { get; set; }
    public string cityName { get; set; }
    public string countryCode { get; set; }
    public string stateCode { get; set; }
    public string streetName { get; set; }
    public string streetNumber { get; set; }
    public string streetPrefixCode { get; set; }
    public string streetSuffixCode { get; set; }
    public string unitDesignator { get; set; }
    public string unitNumber { get; set; }
    public string zIPCode { get; set; }
}
