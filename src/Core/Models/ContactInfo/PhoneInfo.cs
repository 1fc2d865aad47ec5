namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// One phone change carrying both the old and new number, type and extension, with an Action and a
/// PrimaryFlag, all as strings.
/// </summary>
public class PhoneInfo
{
    public string Action { get; set; }
    public string NewExtn { get; set; }
    public string NewPhoneNumber { get; set; }
    public string NewPhoneType { get; set; }
    public string OldExtn { get; set; }
    public string OldPhoneNumber { get; set; }
    public string OldPhoneType { get; set; }
    public string PrimaryFlag { get; set; }
}
