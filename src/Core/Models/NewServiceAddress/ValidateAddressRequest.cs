namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Address to validate for an account, using lower-case property names and a zipcode field.
/// </summary>
public class ValidateAddressRequest
{
    public string accountID { get; set; }
    public string addressLine1 { get; set; }
    public string city { get; set; }
    public string countrycode { get; set; }
    public string statecode { get; set; }
    public string zipcode { get; set; }
}
