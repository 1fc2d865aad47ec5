/*
 * Result of profile creation: a success flag plus the returned message text.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class CreateGARMENIXCustomerProfileResponse3
{
    public bool isSuccess { get; set; }
    public string returnMessage { get; set; }
}
