/*
 * One PasaList entry carrying a single agreed installment amount as text.
 */
namespace Garmenix.Com.Models.BillPayment;

public class PasaList
{
    public string AgreedInstalmntAmnt { get; set; }
}
