namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Bank details to check against an account: account and routing numbers, payment type, and the
/// account, person, user and email identifiers, all strings.
/// </summary>
public class ValidateBankAccountInfoReq
{
    public string AccountId { get; set; }
    public string BankAccountNumber { get; set; }
    public string BankRoutingNumber { get; set; }
    public string CssUser { get; set; }
    public string Email { get; set; }
    public string PaymentType { get; set; }
    public string PersonId { get; set; }
    public string UserName { get; set; }
}
