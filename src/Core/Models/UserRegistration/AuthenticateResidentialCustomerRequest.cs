/*
 * Account id plus first and last name, wrapped by UserAuthenticationRequest.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class AuthenticateResidentialCustomerRequest
{
    public string AccountId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
}
