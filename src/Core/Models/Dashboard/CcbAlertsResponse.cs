/*
 * Groups alert messages as plain string lists, with usage alerts carried as code and message
 * pairs.
 */
namespace Garmenix.Com.Models.Dashboard;

public class CcbAlertsResponse
{
    public List<string> Alerts { get; set; }
    public List<string> PaAlerts { get; set; }
    public List<string> BudgetBillingAlerts { get; set; }
    public List<CcbUsageAlert> UsageAlerts { get; set; }
}
