namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// Phone result holding the PhoneItem list with a string return category and code.
/// </summary>
public class ManagePhoneNumberRes
{
    public List<PhoneItem> PhoneList { get; set; }
    public string ReturnCategory { get; set; }
    public string ReturnCode { get; set; }
}
