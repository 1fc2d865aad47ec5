/*
 * The AutoPay setup as returned: the fields of AutoPayInfo without card, expiry or limit.
 */
namespace Garmenix.Com.Models.AutoPay;

public class AutoPayResInfo
{
    public string AutoPayId { get; set; }
    public string AutoPaySource { get; set; }
    public string BankAccountNum { get; set; }
    public string BankRoutingNumber { get; set; }
    public string Name { get; set; }
    public string PaymentType { get; set; }
}
