namespace Garmenix.Com.Models.OutageAlerts;

/// <summary>
/// One saved preference with contact and delivery details, its id, and NotificationElements of the
/// UpdateModel element type.
/// </summary>
public class NotificationPrefList
{
    public string ContactDetail { get; set; }
    public string ContactID { get; set; }
    public string DeliveryType { get; set; }
    public List<Garmenix.Com.Models.OutageAlerts.UpdateModel.NotificationElement> NotificationElements { get; set; }
    public string NotificationPrefID { get; set; }
}
