namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Wraps UpdateEmailAddressRequest as its single property.
/// </summary>
public class UpdateEmailRequest
{
    public UpdateEmailAddressRequest UpdateEmailAddressRequest { get; set; }
}
