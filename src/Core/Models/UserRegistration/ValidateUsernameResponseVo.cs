/*
 * Envelope that nests the username result under the validateUsernameResponse key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateUsernameResponseVo
{
    public ValidateUsernameResponse validateUsernameResponse { get; set; }
}
