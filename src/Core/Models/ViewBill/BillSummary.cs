/*
 * Totals, charges, usage, temperature and cycle data for one bill, all as strings.
 * averageDailyChargeAmt starts in lower case unlike the rest, so its serialized key does too.
 */
namespace Garmenix.Com.Models.ViewBill;

public class BillSummary
{
    public string averageDailyChargeAmt { get; set; }
    public string AverageOutdoorTemperature { get; set; }
    public string BillCycleDate { get; set; }
    public string BillDate { get; set; }
    public string BillID { get; set; }
    public string BillingDays { get; set; }
    public string DemandChargeAmt { get; set; }
    public string DemandUsg { get; set; }
    public string TotalChargeAmt { get; set; }
    public string TotalKWHUsg { get; set; }
}
