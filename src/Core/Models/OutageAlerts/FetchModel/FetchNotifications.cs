namespace Garmenix.Com.Models.OutageAlerts.FetchModel;

/// <summary>
/// Fetch filter with AccountId, PersonId and SaId as strings.
/// </summary>
public class FetchNotifications
{
    public string AccountId { get; set; }
    public string PersonId { get; set; }
    public string SaId { get; set; }
}
