namespace Garmenix.Com.Models.OutageAlerts;

/// <summary>
/// One delivery option, given as contact detail, contact id and delivery type.
/// </summary>
public class DeliveryTypeDetail
{
    public string ContactDetail { get; set; }
    public string ContactId { get; set; }
    public string DeliveryType { get; set; }
}
