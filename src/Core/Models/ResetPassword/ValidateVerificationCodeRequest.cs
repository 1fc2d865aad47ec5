namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Wraps ValidateVerificationCode in the validateVerificationCode property.
/// </summary>
public class ValidateVerificationCodeRequest
{
    public ValidateVerificationCode validateVerificationCode { get; set; }
}
