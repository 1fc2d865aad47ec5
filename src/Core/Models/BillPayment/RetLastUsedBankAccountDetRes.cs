namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Holds the SavedBankAcctInfo returned for the last used bank account.
/// </summary>
public class RetLastUsedBankAccountDetRes
{
    public SavedBankAcctInfo SavedBankAcctInfo { get; set; }
}
