/*
 * Single email address sent for validation.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateEmailAddressRequest
{
    public string EmailAddress { get; set; }
}
