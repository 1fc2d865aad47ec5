/*
 * Wrapper that nests AuthenticateResidentialCustomerRequest under the
 * authenticateResidentialCustomerRequest key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class UserAuthenticationRequest
{
    public AuthenticateResidentialCustomerRequest authenticateResidentialCustomerRequest { get; set; }
}
