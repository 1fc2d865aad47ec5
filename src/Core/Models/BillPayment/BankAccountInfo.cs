/*
 * Bank account and routing numbers plus an EcrAccountNumber, all held as strings.
 */
namespace Garmenix.Com.Models.BillPayment;

public class BankAccountInfo
{
    public string BankAccountNumber { get; set; }
    public string BankRoutingNumber { get; set; }
    public string EcrAccountNumber { get; set; }
}
