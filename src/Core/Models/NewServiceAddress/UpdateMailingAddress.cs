namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Mailing address update payload with account and user identifiers, two address lines, city,
/// state, postal code and country, all as strings.
/// </summary>
public class UpdateMailingAddress
{
    public string AccountId { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string City { get; set; }
    public string Country { get; set; }
    public string CssUser { get; set; }
    public string Postal { get; set; }
    public string State { get; set; }
}
