/*
 * Wrapper that nests AuthenticateResCustomerForRegistrationRequest under a key of the same name.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class SSNRequest
{
    public AuthenticateResCustomerForRegistrationRequest AuthenticateResCustomerForRegistrationRequest { get; set; }
}
