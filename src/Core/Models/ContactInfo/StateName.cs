namespace Garmenix.Com.Models.ContactInfo;

/// <summary>
/// A state's name and code, as listed under CountryStates.stateNames.
/// </summary>
public class StateName
{
    public string stateName { get; set; }
    public string stateCode { get; set; }
}
