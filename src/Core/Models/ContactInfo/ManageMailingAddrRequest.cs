namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps the mailing address request type from the NewServiceAddress namespace.
/// </summary>
public class ManageMailingAddrRequest
{
    public Garmenix.Com.Models.NewServiceAddress.ManageMailingAddressRequest manageMailingAddressRequest { get; set; }
}
