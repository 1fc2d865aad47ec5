/*
 * Envelope that nests the email check result under the validateEmailAddressResponse key.
 */
namespace Garmenix.Com.Models.UserRegistration;

public class ValidateEmailAddressResponse
{
    public ValidateEmailAddressResult validateEmailAddressResponse { get; set; }
}
