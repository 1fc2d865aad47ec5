namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Carries the autosuggest query text in a single Q property.
/// </summary>
public class AutoSuggest
{
    public string Q { get; set; }
}
