/*
 * Result of sending a verification code: a success flag and message text.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SendVerificationCodeResponse
{
    public bool isSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
