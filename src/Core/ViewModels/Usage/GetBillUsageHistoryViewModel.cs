using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.Usage;

/// <summary>Reads the billed usage per bill cycle into Session.BilledUsageHistoryResponseCache.</summary>
public class GetBillUsageHistoryViewModel
{
    public ObservableCollection<Bill> Bills { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetBilledUsageHistoryCommand { get; }

    public GetBillUsageHistoryViewModel()
    {
        GetBilledUsageHistoryCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<List<Bill>>(Results.Query(Routes.BilledUsageHistory, ("accountId", Session.AccountId), ("saId", Session.SAID))),
            bills =>
            {
                // The screens redraw on every change of Bills, so the answer arrives as one change:
                // the cache is filled first and Bills gets only the latest bill.
                Results.Reset(Bills);
                Session.BilledUsageHistoryResponseCache.Clear();
                foreach (var bill in bills)
                {
                    Session.BilledUsageHistoryResponseCache.Add(bill);
                }
                Session.IsBilledUsageHistoryApiLoaded = true;
                Bills.Add(bills.FirstOrDefault() ?? new Bill());
            },
            ErrorResponse));
    }
}
