namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Email change payload with old and new addresses and the account, user and RevisedBy identifiers,
/// all strings.
/// </summary>
public class UpdateEmailAddressRequest
{
    public string AccountId { get; set; }
    public string CssUser { get; set; }
    public string NewEmailAddress { get; set; }
    public string OldEmailAddress { get; set; }
    public string RevisedBy { get; set; }
    public string Userid { get; set; }
}
