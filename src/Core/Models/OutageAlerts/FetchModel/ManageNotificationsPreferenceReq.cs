namespace Garmenix.Com.Models.OutageAlerts.FetchModel;

/// <summary>
/// Fetch wrapper whose FetchNotifications starts as a new empty instance, not null.
/// </summary>
public class ManageNotificationsPreferenceReq
{
    public FetchNotifications FetchNotifications { get; set; } = new();
}
