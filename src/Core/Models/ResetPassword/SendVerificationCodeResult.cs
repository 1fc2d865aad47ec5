namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Send result with a bool IsSuccess plus a ReturnMessage.
/// </summary>
public class SendVerificationCodeResult
{
    public bool IsSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
