namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Address validation result holding AddressDetails plus a string ReturnCode.
/// </summary>
public class ValidateAddressResponse
{
    public AddressDetails AddressDetails { get; set; }
    public string ReturnCode { get; set; }
}
