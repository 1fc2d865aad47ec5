namespace Garmenix.Com.Models.OutageAlerts.FetchModel;

/// <summary>
/// Outermost fetch request; every level below starts built, so callers can set fields directly.
/// </summary>
public class OutageAlertsFetch
{
    public ManageNotificationsPreferenceRequest ManageNotificationsPreferenceRequest { get; set; } = new();
}
