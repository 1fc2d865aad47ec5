namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Holds the PremiseList entries returned by the premise search.
/// </summary>
public class SearchResult
{
    public List<PremiseList> PremiseList { get; set; }
}
