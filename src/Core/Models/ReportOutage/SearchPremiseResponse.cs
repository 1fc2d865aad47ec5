namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Holds the SearchResult with its list of premises.
/// </summary>
public class SearchPremiseResponse
{
    public SearchResult SearchResult { get; set; }
}
