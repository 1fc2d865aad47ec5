namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// Outermost update request; each level below starts built, not null.
/// </summary>
public class OutageAlertsUpdate
{
    public ManageNotificationsPreferenceRequest ManageNotificationsPreferenceRequest { get; set; } = new();
}
