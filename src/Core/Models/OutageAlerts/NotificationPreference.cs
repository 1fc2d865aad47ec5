namespace Garmenix.Com.Models.OutageAlerts;

/// <summary>
/// One notification type's settings: eligible delivery types, an IsNotifyActive string, the saved
/// preference entries and the required elements.
/// </summary>
public class NotificationPreference
{
    public ElligNtfcDelvryType ElligNtfcDelvryType { get; set; }
    public string IsNotifyActive { get; set; }
    public List<NotificationPrefList> NotificationPrefList { get; set; }
    public string NotificationType { get; set; }
    public RequiredNotfcElements RequiredNotfcElements { get; set; }
}
