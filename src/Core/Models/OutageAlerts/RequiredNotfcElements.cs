namespace Garmenix.Com.Models.OutageAlerts;

/// <summary>
/// Lists the UpdateModel NotificationElement entries required for a notification.
/// </summary>
public class RequiredNotfcElements
{
    public List<Garmenix.Com.Models.OutageAlerts.UpdateModel.NotificationElement> NotificationElements { get; set; }
}
