namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Phone update payload with account, person and user identifiers plus a list of PhoneInfo changes.
/// </summary>
public class ManagePhoneNumber
{
    public string AccountId { get; set; }
    public string CssUser { get; set; }
    public string EmailAddress { get; set; }
    public string PersonId { get; set; }
    public List<PhoneInfo> PhoneInfoList { get; set; }
    public string UserName { get; set; }
}
