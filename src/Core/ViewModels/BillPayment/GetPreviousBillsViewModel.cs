/*
 * The command fetches the bill and payment history for Session.AccountId and ignores its
 * parameter. On success it caches the history, raises Session.IsBillHistoryApiLoaded and shows it
 * in BillHistorySuccessResponse. BillHistoryErrorResponse is the error collection passed to
 * Results.Call.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ViewBill;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Reads the account's bill and payment history into Session.BillHistoryResponseCache.</summary>
public class GetPreviousBillsViewModel
{
    public ObservableCollection<BillHistoryResponse> BillHistorySuccessResponse { get; } = new();
    public ObservableCollection<string> BillHistoryErrorResponse { get; } = new();
    public ICommand GetBillHistoryDetailsCommand { get; }

    public GetPreviousBillsViewModel()
    {
        GetBillHistoryDetailsCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<BillHistoryResponse>(Results.Query(Routes.BillHistory, ("accountId", Session.AccountId))),
            history =>
            {
                // The cache and the loaded flag come before Results.Show, so anything reacting to
                // the shown history finds the session already updated.
                Results.Cache(Session.BillHistoryResponseCache, history);
                Session.IsBillHistoryApiLoaded = true;
                Results.Show(BillHistorySuccessResponse, history);
            },
            BillHistoryErrorResponse));
    }
}
