/*
 * Holds the list of bill and payment history rows.
 */
namespace Garmenix.Com.Models.ViewBill;

public class GetPaymentHistoryRes
{
    public List<BillPaymentHistoryList> billPaymentHistoryList { get; set; }
}
