namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// Update payload with account, person and user identifiers and a NotificationType list that starts
/// empty.
/// </summary>
public class UpdateBillNotifications
{
    public string AccountId { get; set; }
    public string CssUser { get; set; }
    public List<NotificationTypes> NotificationType { get; set; } = new();
    public string PersonId { get; set; }
    public string UserName { get; set; }
}
