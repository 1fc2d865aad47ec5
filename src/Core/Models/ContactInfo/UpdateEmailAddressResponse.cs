namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Email change result in which IsSuccess is a string, alongside a ReturnMessage.
/// </summary>
public class UpdateEmailAddressResponse
{
    public string IsSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
