namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Wraps SendVerificationCode in the sendVerificationCodeRequest property.
/// </summary>
public class SendVerificationCodeRequestResetPassword
{
    public SendVerificationCode sendVerificationCodeRequest { get; set; }
}
