/*
 * Envelope that nests the code check result under the verifyCodeForResetResponse key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class VerifyCodeResponse
{
    public VerifyCodeForResetResponse verifyCodeForResetResponse { get; set; }
}
