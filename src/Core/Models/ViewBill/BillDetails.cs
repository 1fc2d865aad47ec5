/*
 * Identity and dates of the latest bill, all as unparsed strings, including the billing-days
 * count.
 */
namespace Garmenix.Com.Models.ViewBill;

public class BillDetails
{
    public string BillDate { get; set; }
    public string BillDueDate { get; set; }
    public string BillId { get; set; }
    public string BillPeriodBillingDays { get; set; }
}
