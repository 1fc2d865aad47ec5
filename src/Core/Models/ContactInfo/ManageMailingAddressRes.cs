namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Mailing address result with the address lines, city, state, postal code and country, plus a
/// returnMessage, all under lower-case property names.
/// </summary>
public class ManageMailingAddressRes
{
    public string addressLine1 { get; set; }
    public string addressLine2 { get; set; }
    public string city { get; set; }
    public string country { get; set; }
    public string postal { get; set; }
    public string state { get; set; }
    public string returnMessage { get; set; }
}
