namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Outermost bank check response, holding ValidateBankAccountInfoResponse.
/// </summary>
public class ValidateBankInfoResponse
{
    public ValidateBankAccountInfoResponse ValidateBankAccountInfoResponse { get; set; }
}
