/*
 * Wraps three autopay calls as commands, each run through Results.Call with its own success and
 * error collections. The read command queries by Session.AccountId, caches the answer, sets
 * Session.IsReadAutoPayApiLoaded and then shows it. The enroll/change and pause commands post the
 * command parameter and only show the answer, leaving the session untouched.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.AutoPay;

/// <summary>Autopay: read the setup (kept in Session.ReadAutoPayResponseCache), enroll or change it, skip one payment.</summary>
public class AutoPayViewModel
{
    public ObservableCollection<UpdateAutoPayResponse> ReadAutoPayResponse { get; } = new();
    public ObservableCollection<string> ReadAutoPayErrorResponse { get; } = new();
    public ObservableCollection<UpdateAutoPayResponse> EnrollAutoPayResponse { get; } = new();
    public ObservableCollection<string> EnrollAutoPayErrorResponse { get; } = new();
    public ObservableCollection<PauseAutoPayResponse> PauseAutoPayResponse { get; } = new();
    public ObservableCollection<string> PauseAutoPayErrorResponse { get; } = new();
    public ICommand ReadAutoPayCommand { get; }
    public ICommand EnrollAutoPayCommand { get; }
    public ICommand PauseAutoPayCommand { get; }

    public AutoPayViewModel()
    {
        ReadAutoPayCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<UpdateAutoPayResponse>(Results.Query(Routes.ReadAutoPay, ("accountId", Session.AccountId))),
            setup =>
            {
                // The cache and the loaded flag are set before Results.Show, so a screen that
                // reacts to the shown answer and reads the session already finds both.
                Results.Cache(Session.ReadAutoPayResponseCache, setup);
                Session.IsReadAutoPayApiLoaded = true;
                Results.Show(ReadAutoPayResponse, setup);
            },
            ReadAutoPayErrorResponse));
        // The parameter must be an UpdateAutoPayRequest; the cast runs only when Results.Call
        // invokes the request function. The answer is not cached, so
        // Session.ReadAutoPayResponseCache keeps the last read until ReadAutoPayCommand runs
        // again.
        EnrollAutoPayCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<UpdateAutoPayResponse>(Routes.EnrollAutoPay, (UpdateAutoPayRequest)request),
            setup => Results.Show(EnrollAutoPayResponse, setup),
            EnrollAutoPayErrorResponse));
        // Same shape as enrolling, with a PauseAutoPayRequest parameter and a PauseAutoPayResponse
        // answer; nothing in the session changes.
        PauseAutoPayCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<PauseAutoPayResponse>(Routes.PauseAutoPay, (PauseAutoPayRequest)request),
            response => Results.Show(PauseAutoPayResponse, response),
            PauseAutoPayErrorResponse));
    }
}
