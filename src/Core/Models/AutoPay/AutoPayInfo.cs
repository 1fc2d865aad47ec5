/*
 * AutoPay setup details carried in UpdateAutoPayDtls; the bank fields, card fields, expiry month
 * and year and the withdrawal limit are all strings.
 */
namespace Garmenix.Com.Models.AutoPay;

public class AutoPayInfo
{
    public string AutoPayId { get; set; }
    public string AutoPaySource { get; set; }
    public string BankAccountNum { get; set; }
    public string BankRoutingNumber { get; set; }
    public string CardType { get; set; }
    public string EncrExternalAccountID { get; set; }
    public string ExpMonth { get; set; }
    public string ExpYear { get; set; }
    public string MaxWithdrawAmount { get; set; }
    public string Name { get; set; }
    public string PaymentType { get; set; }
    /// <summary>
    /// Held as text, not as a bool.
    /// </summary>
    public string ShouldCancelAutoPay { get; set; }
}
