namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Saved bank details, with account number, routing number and payment type as text.
/// </summary>
public class SavedBankAcctInfo
{
    public string AccountNumber { get; set; }
    public string PaymentType { get; set; }
    public string RoutingNumber { get; set; }
}
