namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Wraps ValidateBankAccountInfoReq one level under ValidateBankInfoRequest.
/// </summary>
public class ValidateBankAccountInfoRequest
{
    public ValidateBankAccountInfoReq ValidateBankAccountInfoReq { get; set; }
}
