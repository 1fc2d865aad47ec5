/*
 * A single read command that builds the active-arrangement query from Session.AccountId and
 * fetches it through Results.Call. It shows the answer in GetActivePaymentArrangementResponses,
 * and unlike the other reads it neither caches the answer nor sets a session flag.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Reads the account's active payment arrangement.</summary>
public class BillPaymentArrangementViewModel
{
    public ObservableCollection<GetActivePaymentArrngResponse> GetActivePaymentArrangementResponses { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand GetActivePaymentArrangementCommand { get; }

    public BillPaymentArrangementViewModel()
    {
        // The parameter is ignored, and Session.AccountId is read on every run, so changing the
        // account first changes which arrangement comes back.
        GetActivePaymentArrangementCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<GetActivePaymentArrngResponse>(Results.Query(Routes.ActivePaymentArrangement, ("accountId", Session.AccountId))),
            response => Results.Show(GetActivePaymentArrangementResponses, response),
            errorResponse));
    }
}
