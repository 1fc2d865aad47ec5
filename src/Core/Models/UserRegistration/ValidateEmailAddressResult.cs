/*
 * Outcome of the email check: a success flag and message text.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateEmailAddressResult
{
    public bool isSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
