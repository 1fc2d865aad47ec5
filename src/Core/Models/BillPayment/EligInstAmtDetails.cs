/*
 * One installment option, with an amount and a count, both kept as text.
 */
namespace Garmenix.Com.Models.BillPayment;

public class EligInstAmtDetails
{
    public string InstallmentAmount { get; set; }
    public string InstallmentCount { get; set; }
}
