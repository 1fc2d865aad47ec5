namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Outage report payload: a PremiseId, an address split into street and unit parts, an
/// AddressValidationRequired string flag, and TroubleTickets holding the caller's FirstName and
/// LocalNumber. ReportOutageAndTroubleCallRequest holds an instance of this from construction.
/// </summary>
public class ReportOutageAndTroubleCallReq
{
    public string AddressLine1 { get; set; }
    public string AddressValidationRequired { get; set; }
    public string CityName { get; set; }
    public string CountryCode { get; set; }
    public string PremiseId { get; set; }
    public string StateCode { get; set; }
    public string StreetName { get; set; }
    public string StreetNumber { get; set; }
    public string StreetPrefixCode { get; set; }
    public string StreetSuffixCode { get; set; }
    public TroubleTickets TroubleTickets { get; set; }
    public string UnitDesignator { get; set; }
    public string UnitNumber { get; set; }
    public string ZipCode { get; set; }
}
