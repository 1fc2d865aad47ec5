namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Validation result holding the ValidatedAddressDetails with a string returnCode.
/// </summary>
public class ValidateAddressResult
{
    public ValidatedAddressDetails addressDetails { get; set; }
    public string returnCode { get; set; }
}
