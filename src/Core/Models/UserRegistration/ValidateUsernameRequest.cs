/*
 * Single username sent for validation.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateUsernameRequest
{
    public string Username { get; set; }
}
