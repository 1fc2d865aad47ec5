namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Code check payload holding EmailAddress and VerificationCode as strings.
/// </summary>
public class ValidateVerificationCode
{
    public string EmailAddress { get; set; }
    public string VerificationCode { get; set; }
}
