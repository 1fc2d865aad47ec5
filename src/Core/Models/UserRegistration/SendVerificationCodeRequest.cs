/*
 * Verification-code request fields. EmailVerificationRequired is a string rather than a bool, so
 * it carries whatever text the caller sets.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SendVerificationCodeRequest
{
    public string CSSUser { get; set; }
    public string EmailAddress { get; set; }
    public string EmailVerificationRequired { get; set; }
    public string OperationType { get; set; }
    public string PersonID { get; set; }
}
