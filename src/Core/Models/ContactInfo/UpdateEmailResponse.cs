namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps UpdateEmailAddressResponse as its single property.
/// </summary>
public class UpdateEmailResponse
{
    public UpdateEmailAddressResponse UpdateEmailAddressResponse { get; set; }
}
