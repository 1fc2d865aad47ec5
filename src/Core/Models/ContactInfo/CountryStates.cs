namespace Garmenix.Com.Models.ContactInfo;

/// <summary>A country and its states, as listed in the country_states.json asset.</summary>
public class CountryStates
{
    public string CountryName { get; set; }
    public string CountryCode { get; set; }
    public List<StateName> stateNames { get; set; }
}
