namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Wraps ManageMailingAddressReq; ContactInfo.ManageMailingAddrRequest holds this type.
/// </summary>
public class ManageMailingAddressRequest
{
    public ManageMailingAddressReq manageMailingAddressReq { get; set; }
}
