/*
 * Wrapper that nests SendVerificationCodeRequest under the sendVerificationCodeRequest key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SendVerificationCodetRequest
{
    public SendVerificationCodeRequest sendVerificationCodeRequest { get; set; }
}
