/*
 * Email address paired with the verification code to check.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class VerifyCodeForResetRequest
{
    public string EmailAddress { get; set; }
    public string VerificationCode { get; set; }
}
