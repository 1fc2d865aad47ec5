namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Premise search entry with an id, an info text and a bool isSelected.
/// </summary>
public class PremiseList
{
    public bool isSelected { get; set; }
    public string PremiseID { get; set; }
    public string PremiseInfo { get; set; }
}
