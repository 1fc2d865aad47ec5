namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps ManageMailingAddressRes one level under ManageMailingAddrResponse.
/// </summary>
public class ManageMailingAddressResponse
{
    public ManageMailingAddressRes manageMailingAddressRes { get; set; }
}
