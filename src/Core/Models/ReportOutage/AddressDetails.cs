namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Validated outage address split into street number, prefix, name, suffix, unit, city, state,
/// country and ZIP; it matches NewServiceAddress.ValidatedAddressDetails field for field, in Pascal
/// case.
/// </summary>
public class AddressDetails
{
    public string AddrLine1 { get; set; }
    public string CityName { get; set; }
    public string CountryCode { get; set; }
    public string StateCode { get; set; }
    public string StreetName { get; set; }
    public string StreetNumber { get; set; }
    public string StreetPrefixCode { get; set; }
    public string StreetSuffixCode { get; set; }
    public string UnitDesignator { get; set; }
    public string UnitNumber { get; set; }
    public string ZIPCode { get; set; }
}
