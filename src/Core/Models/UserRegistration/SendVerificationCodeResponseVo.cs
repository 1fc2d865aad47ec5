/*
 * Envelope that nests the send result under the sendVerificationCodeResponse key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SendVerificationCodeResponseVo
{
    public SendVerificationCodeResponse sendVerificationCodeResponse { get; set; }
}
