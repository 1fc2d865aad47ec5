namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Wraps RetLastUsedBankAccountDetRes and sits under LastUsedBankAccountResponse in the nesting.
/// </summary>
public class ReturnLastUsedBankAccountDetailsResponse
{
    public RetLastUsedBankAccountDetRes RetLastUsedBankAccountDetRes { get; set; }
}
