namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// Starts with a new ManageNotificationsPreferenceReq, so the update chain is ready to fill.
/// </summary>
public class ManageNotificationsPreferenceRequest
{
    public ManageNotificationsPreferenceReq ManageNotificationsPreferenceReq { get; set; } = new();
}
