namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// One list item naming a service task type as a string.
/// </summary>
public class ServiceTaskTypeItem
{
    public string ServiceTaskType { get; set; }
}
