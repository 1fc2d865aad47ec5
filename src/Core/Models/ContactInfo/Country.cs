namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// A country entry holding only its name, in a lower-case property.
/// </summary>
public class Country
{
    public string name { get; set; }
}
