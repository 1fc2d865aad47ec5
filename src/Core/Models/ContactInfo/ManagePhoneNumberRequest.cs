namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps ManagePhoneNumberReq one level under ManagePhnNumRequest.
/// </summary>
public class ManagePhoneNumberRequest
{
    public ManagePhoneNumberReq ManagePhoneNumberReq { get; set; }
}
