namespace Garmenix.Com.Models.OutageAlerts.UpdateModel;

/// <summary>
/// Update wrapper that shares its name with the FetchModel class but holds UpdateBillNotifications.
/// </summary>
public class ManageNotificationsPreferenceReq
{
    public UpdateBillNotifications UpdateBillNotifications { get; set; } = new();
}
