/*
 * Wrapper that nests the code check under the verifyCodeForResetRequest key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class VerifyCodeRequest
{
    public VerifyCodeForResetRequest verifyCodeForResetRequest { get; set; }
}
