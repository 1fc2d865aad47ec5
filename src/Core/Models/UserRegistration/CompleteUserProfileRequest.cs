/*
 * Wrapper that nests the profile-creation payload under the createGarmenixCustomerProfileRequest
 * key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class CompleteUserProfileRequest
{
    public CreateGarmenixCustomerProfileRequest createGarmenixCustomerProfileRequest { get; set; }
}
