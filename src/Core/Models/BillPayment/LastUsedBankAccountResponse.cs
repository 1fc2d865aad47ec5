/*
 * Outer wrapper around ReturnLastUsedBankAccountDetailsResponse, which leads down to
 * SavedBankAcctInfo.
 */
namespace Garmenix.Com.Models.BillPayment;

public class LastUsedBankAccountResponse
{
    public ReturnLastUsedBankAccountDetailsResponse ReturnLastUsedBankAccountDetailsResponse { get; set; }
}
