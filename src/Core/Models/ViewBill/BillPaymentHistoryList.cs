/*
 * One history row: bill id, date, amount and PDF link, all as strings.
 */
namespace Garmenix.Com.Models.ViewBill;

public class BillPaymentHistoryList
{
    public string Amount { get; set; }
    public string BillId { get; set; }
    public string BillPdfUrl { get; set; }
    public string Date { get; set; }
}
