/*
 * Files street light reports through two commands that differ only in their route, signed-in or
 * anonymous. Both go through Report, so their answers and errors share one pair of collections.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.StreetLightOutage;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.StreetLightOutage;

/// <summary>Files a street light repair ticket, signed in or not.</summary>
public class StreetLightOutageViewModel
{
    public ObservableCollection<StreetLightOutageResponse> StreetLightOutageResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand ReportStreetLightCommand { get; }
    public ICommand AnonymousReportStreetLightCommand { get; }

    public StreetLightOutageViewModel()
    {
        ReportStreetLightCommand = new Command(request => Report(Routes.ReportStreetLight, request));
        AnonymousReportStreetLightCommand = new Command(request => Report(Routes.ReportStreetLightAnonymous, request));
    }

    /// <summary>
    /// The argument is cast inside the call delegate, when Results.Call runs it. Each returned
    /// ticket replaces whatever StreetLightOutageResponse held before.
    /// </summary>
    private Task Report(string route, object request) => Results.Call(
        () => ApiClient.PostAsync<StreetLightOutageResponse>(route, (StreetLightOutageRequest)request),
        ticket => Results.Show(StreetLightOutageResponse, ticket),
        ErrorResponse);
}
