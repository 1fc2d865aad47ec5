/*
 * One scheduled payment, with amounts and dates as strings; its BankAccountInfo property is typed
 * SavedBankAcctInfo, not the BankAccountInfo class.
 */
namespace Garmenix.Com.Models.BillPayment;

public class PaymentDetail
{
    public SavedBankAcctInfo BankAccountInfo { get; set; }
    public string PaymentAmount { get; set; }
    public string PaymentDate { get; set; }
    public string PaymentType { get; set; }
    public string ReferenceId { get; set; }
    public string Source { get; set; }
    public string WebUserId { get; set; }
}
