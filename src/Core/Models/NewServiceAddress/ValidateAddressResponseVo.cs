namespace Garmenix.Com.Models.NewServiceAddress;

/// <summary>
/// Holds the validation result in its validateAddressResponse property.
/// </summary>
public class ValidateAddressResponseVo
{
    public ValidateAddressResult validateAddressResponse { get; set; }
}
