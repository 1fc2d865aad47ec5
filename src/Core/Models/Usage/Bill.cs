/*
 * Billed usage for one bill cycle, with every value kept as a string exactly as the API sends it,
 * so callers must parse numbers and dates themselves before comparing or summing.
 */
namespace Garmenix.Com.Models.Usage;

public class Bill
{
    public string BillCycleDate { get; set; }
    public string BillCycleEndDate { get; set; }
    public string BillCycleStartDate { get; set; }
    public string BillID { get; set; }
    public string BillingDays { get; set; }
    public string DemandUsg { get; set; }
    public string OffPeakCreditkWh { get; set; }
    public string OffPeakUsg { get; set; }
    public string OnPeakCreditkWh { get; set; }
    public string OnPeakUsg { get; set; }
    public string OvernightPeakUsg { get; set; }
    public string SuperOffPeakUsg { get; set; }
    public string TotalCreditkWh { get; set; }
    public string TotalUsg { get; set; }
}
