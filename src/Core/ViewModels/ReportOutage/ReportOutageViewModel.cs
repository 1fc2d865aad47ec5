/*
 * Sends outage reports to either the signed-in or the anonymous route, and reads the outage status
 * for the session's account and premise. Both report commands go through Report, so their answers
 * and errors land in the same collections. A status answer is copied into the session cache and
 * flagged as loaded before it is shown, so code reacting to OutageStatusResponse already finds the
 * new answer in Session.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ReportOutage;

/// <summary>Reports an outage (signed in or not) and reads the open incident at the premise (Session.ActiveIncidentsResponseCache).</summary>
public class ReportOutageViewModel
{
    /// <summary>Always holds <see cref="ReportOutageTrueResponse"/> items.</summary>
    public ObservableCollection<ReportOutageResponse> AddressVerificationResponse { get; } = new();
    public ObservableCollection<OutageStatusResponse> OutageStatusResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand AddressVerificationCommand { get; }
    public ICommand AnonymousAdressVerificationCommand { get; }
    public ICommand CheckOutageStatusCommand { get; }

    public ReportOutageViewModel()
    {
        AddressVerificationCommand = new Command(request => Report(Routes.ReportOutage, (ReportOutageRequest)request));
        AnonymousAdressVerificationCommand = new Command(request => Report(Routes.ReportOutageAnonymous, (ReportOutageRequest)request));
        CheckOutageStatusCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<OutageStatusResponse>(Results.Query(Routes.OutageStatus, ("accountId", Session.AccountId), ("premiseId", Session.PremiseID))),
            status =>
            {
                // Results.Cache skips a null cache, but the loaded flag below is set either way.
                Results.Cache(Session.ActiveIncidentsResponseCache, status);
                Session.IsGetActiveIncidentsApiLoaded = true;
                Results.Show(OutageStatusResponse, status);
            },
            ErrorResponse));
    }

    /// <summary>
    /// The answer is posted as ReportOutageTrueResponse and shown through its base type, which is
    /// why the collection only ever receives that subtype.
    /// </summary>
    private Task Report(string route, ReportOutageRequest request) => Results.Call(
        () => ApiClient.PostAsync<ReportOutageTrueResponse>(route, request),
        answer => Results.Show<ReportOutageResponse>(AddressVerificationResponse, answer),
        ErrorResponse);
}
