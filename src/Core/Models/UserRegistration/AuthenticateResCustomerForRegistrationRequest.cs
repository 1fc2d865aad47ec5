/*
 * Identity-check payload for registration: the account, the person, the name and the last digits
 * of an id, sent wrapped in SSNRequest.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class AuthenticateResCustomerForRegistrationRequest
{
    public string AccountId { get; set; }
    public string CANumber { get; set; }
    public string FirstName { get; set; }
    public string LastDigitsOfId { get; set; }
    public string LastName { get; set; }
    public string PersonId { get; set; }
}
