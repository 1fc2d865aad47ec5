/*
 * Checks the status route with a GET and keeps the latest ServerStatusResponse as the only item of
 * StatusResponse. A failure or an empty answer puts one message into ErrorResponse instead, and a
 * success clears it.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.ServerStatus;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ServerStatus;

/// <summary>Asks whether the mobile API is up.</summary>
public class ServerStatusViewModel
{
    public ObservableCollection<ServerStatusResponse> StatusResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetServerStatusCommand { get; }

    public ServerStatusViewModel()
    {
        GetServerStatusCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<ServerStatusResponse>(Routes.Status),
            status => Results.Show(StatusResponse, status),
            ErrorResponse));
    }
}
