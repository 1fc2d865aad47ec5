namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Outermost phone response, holding ManagePhoneNumberResponse down to the result.
/// </summary>
public class ManagePhnNumResponse
{
    public ManagePhoneNumberResponse ManagePhoneNumberResponse { get; set; }
}
