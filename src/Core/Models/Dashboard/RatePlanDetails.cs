namespace Garmenix.Com.Models.Dashboard;

/// <summary>
/// Rate plan entry with start and end dates held as strings.
/// </summary>
public class RatePlanDetails
{
    public string endDate { get; set; }
    public string servicePlan { get; set; }
    public string startDate { get; set; }
}
