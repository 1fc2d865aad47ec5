namespace Garmenix.Com.Models.OutageAlerts.FetchModel;

/// <summary>
/// Starts with a new ManageNotificationsPreferenceReq, so the chain below is ready to fill.
/// </summary>
public class ManageNotificationsPreferenceRequest
{
    public ManageNotificationsPreferenceReq ManageNotificationsPreferenceReq { get; set; } = new();
}
