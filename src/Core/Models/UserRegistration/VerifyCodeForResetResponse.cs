/*
 * Outcome of the code check: an isVerified flag and message text.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class VerifyCodeForResetResponse
{
    public bool isVerified { get; set; }
    public string ReturnMessage { get; set; }
}
