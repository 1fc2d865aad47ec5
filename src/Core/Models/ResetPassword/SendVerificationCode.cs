namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Verification code target, with EmailAddress and PersonID as strings.
/// </summary>
public class SendVerificationCode
{
    public string EmailAddress { get; set; }
    public string PersonID { get; set; }
}
