namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Wraps ValidateBankAccountInfoRes and sits under ValidateBankInfoResponse in the nesting.
/// </summary>
public class ValidateBankAccountInfoResponse
{
    public ValidateBankAccountInfoRes ValidateBankAccountInfoRes { get; set; }
}
