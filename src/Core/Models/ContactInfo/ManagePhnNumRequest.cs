namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Outermost phone request, holding ManagePhoneNumberRequest down to the payload.
/// </summary>
public class ManagePhnNumRequest
{
    public ManagePhoneNumberRequest ManagePhoneNumberRequest { get; set; }
}
