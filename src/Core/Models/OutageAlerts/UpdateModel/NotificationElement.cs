namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// One element given as Label, Seq and Value strings.
/// </summary>
public class NotificationElement
{
    public string Label { get; set; }
    public string Seq { get; set; }
    public string Value { get; set; }
}
