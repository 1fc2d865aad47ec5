namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Outer wrapper around ManageMailingAddressResponse and its address result.
/// </summary>
public class ManageMailingAddrResponse
{
    public ManageMailingAddressResponse manageMailingAddressResponse { get; set; }
}
