/*
 * Binds two outage-alert commands to the API. Each posts its request and, through Results.Call,
 * shows either the returned preferences as the single item of NotificationResponse or an API error
 * message in ErrorResponse. Fetch and update share these two collections, so the screen shows
 * whichever call finished last.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.OutageAlerts;
using Garmenix.Com.Models.OutageAlerts.FetchModel;
using Garmenix.Com.Models.OutageAlerts.UpdateModel;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.OutageAlerts;

/// <summary>Outage notification settings: read them and store changes.</summary>
public class OutageAlertsViewModel
{
    public ObservableCollection<NotificationPreference> NotificationResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand FetchNotficationCommand { get; }
    public ICommand UpdateNotificationCommand { get; }

    /// <param name="notificationType">The alert type the screen manages; the preferences are read for it.</param>
    public OutageAlertsViewModel(string notificationType)
    {
        // The notification type from the constructor is URL-escaped into the query string. A
        // non-null argument that is not an OutageAlertsFetch makes the cast throw.
        FetchNotficationCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<NotificationPreference>($"{Routes.FetchOutageAlerts}?notificationType={Uri.EscapeDataString(notificationType)}", (OutageAlertsFetch)request),
            settings => Results.Show(NotificationResponse, settings),
            ErrorResponse));
        UpdateNotificationCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<NotificationPreference>(Routes.UpdateOutageAlerts, (OutageAlertsUpdate)request),
            settings => Results.Show(NotificationResponse, settings),
            ErrorResponse));
    }
}
