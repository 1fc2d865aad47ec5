namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Carries the ManagePhoneNumber payload as its single property.
/// </summary>
public class ManagePhoneNumberReq
{
    public ManagePhoneNumber ManagePhoneNumber { get; set; }
}
