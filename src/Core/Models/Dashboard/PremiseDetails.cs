namespace Garmenix.Com.Models.Dashboard;

/// <summary>
/// One premise and the list of SASPDetails under it.
/// </summary>
public class PremiseDetails
{
    public string PremiseId { get; set; }
    public List<SASPDetails> SASPDetailList { get; set; }
}
