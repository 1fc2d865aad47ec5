namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Holds the UpdateMailingAddress payload in the updateMailigAddress property.
/// </summary>
public class ManageMailingAddressReq
{
    public UpdateMailingAddress updateMailigAddress { get; set; }
}
