namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// One phone entry; TempId is a nullable int and the only non-string member here.
/// </summary>
public class PhoneItem
{
    public string Extention { get; set; }
    public string PhoneNumber { get; set; }
    public string PhoneType { get; set; }
    public string PrimaryFlag { get; set; }
    public int? TempId { get; set; }
}
