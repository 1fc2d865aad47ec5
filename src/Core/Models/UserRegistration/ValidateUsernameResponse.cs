/*
 * Outcome of the username check: a success flag and message text.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateUsernameResponse
{
    public bool isSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
