/*
 * A payment to schedule on an account: who pays, the amount, date and type, and the bank account
 * in BankAccountInfo; amount, date and CmSaveBankAccount are strings, not numbers, dates or flags.
 */
namespace Garmenix.Com.Models.BillPayment;

public class AddPaymentSchedule
{
    public string AccountId { get; set; }
    public BankAccountInfo BankAccountInfo { get; set; }
    public string CmSaveBankAccount { get; set; }
    public string CssUser { get; set; }
    public string EmailAddress { get; set; }
    public string Name { get; set; }
    public string PaymentAmount { get; set; }
    public string PaymentDate { get; set; }
    public string PaymentType { get; set; }
    public string PersonId { get; set; }
    public string Phone { get; set; }
    public string UserName { get; set; }
}
