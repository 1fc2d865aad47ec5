/*
 * Bill comparison data: details of the latest bill plus summaries of the latest, previous and
 * same-month-prior-year bills. Any of these may be null when absent from the JSON.
 */
namespace Garmenix.Com.Models.ViewBill;

public class BillDetailsResponse
{
    public BillDetails LatestBillDetails { get; set; }
    public BillSummary LatestBill { get; set; }
    public BillSummary PreviousBill { get; set; }
    public BillSummary PreviousYearSameMonthBill { get; set; }
}
