namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// A phone type entry holding only its name in lower case.
/// </summary>
public class PhoneType
{
    public string name { get; set; }
}
