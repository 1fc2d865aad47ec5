namespace Garmenix.Com.Models.OutageAlerts;

/// <summary>
/// Holds a list of DeliveryTypeDetail entries as its only member.
/// </summary>
public class ElligNtfcDelvryType
{
    public List<DeliveryTypeDetail> DeliveryTypeDetails { get; set; }
}
