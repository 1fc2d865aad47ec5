namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// One preference to update, with contact, delivery type, ids, a SubscriptionFlag string, and a
/// NotificationElements list that starts empty.
/// </summary>
public class NotificationTypes
{
    public string ContactId { get; set; }
    public string DeliveryType { get; set; }
    public List<NotificationElement> NotificationElements { get; set; } = new();
    public string NotificationPrefId { get; set; }
    public string NotificationType { get; set; }
    public string SubscriptionFlag { get; set; }
}
