namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps ManagePhoneNumberRes one level under ManagePhnNumResponse.
/// </summary>
public class ManagePhoneNumberResponse
{
    public ManagePhoneNumberRes ManagePhoneNumberRes { get; set; }
}
