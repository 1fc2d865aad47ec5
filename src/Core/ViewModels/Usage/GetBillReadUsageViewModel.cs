/*
 * Fetches the bill-cycle read usage for the session's account and service agreement. It copies the
 * peak demand and time line into Session, sets the loaded flag and then shows the reading in
 * Readings. On failure Session is left untouched and the message goes to ErrorResponse.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.Usage;

/// <summary>Reads the peak interval demand of the current bill cycle into the session.</summary>
public class GetBillReadUsageViewModel
{
    public ObservableCollection<BillingReadUsageResponse> Readings { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetBillingReadUsageCommand { get; }

    public GetBillReadUsageViewModel()
    {
        GetBillingReadUsageCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<BillingReadUsageResponse>(Results.Query(Routes.BillingReadUsage, ("accountId", Session.AccountId), ("saId", Session.SAID))),
            reading =>
            {
                // Session is written before Readings changes, so code reacting to the collection
                // already sees the new values.
                Session.PeakIntervalDemand = reading.PeakIntervalDemand;
                Session.PeakIntervelTimeLine = reading.PeakIntervalTimeLine;
                Session.IsBillingReadUsageApiLoaded = true;
                Results.Show(Readings, reading);
            },
            ErrorResponse));
    }
}
