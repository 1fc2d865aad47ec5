/*
 * Fetches interval usage using the options in the command's dictionary, which are passed on
 * unchanged as query values next to the session's account and service agreement. The same options
 * decide which of six session caches receives the answer and which loaded flag is set. Keep does
 * that before the answer is shown in IntervalUsageData. Errors and empty answers only reach
 * ErrorResponse and touch no cache.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.Usage;

/// <summary>
/// Reads interval usage. The argument's keys: DisplayType ("D" hourly for BillDate, "M" daily for a bill cycle),
/// BillDate (yyyy-MM-dd), IsEnergyFrom ("true" = energy sent to the grid), IsBillAvailable, IsCurrentCycle ("true" = open cycle).
/// The answer lands in the matching Session.*IntervalUsage*ResponseCache and its Is*ApiLoaded flag.
/// </summary>
public class IntervalUsageViewModelDetails
{
    public ObservableCollection<IntervalUsageModelResponse> IntervalUsageData { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetIntervalUsageDetailsnCommand { get; }

    public IntervalUsageViewModelDetails()
    {
        GetIntervalUsageDetailsnCommand = new Command(argument =>
        {
            var options = (Dictionary<string, string>)argument;
            // A missing key becomes an empty string, so it is sent as an empty query value and
            // never matches "D" or "true".
            string Option(string key) => options.TryGetValue(key, out var value) ? value : "";
            // Only the exact value "D" selects the daily caches in Keep; any other value, "d"
            // included, goes to the monthly ones. The two flags below compare without regard to
            // case, so "True" counts.
            var daily = Option("DisplayType") == "D";
            var energyFrom = string.Equals(Option("IsEnergyFrom"), "true", StringComparison.OrdinalIgnoreCase);
            var currentCycle = string.Equals(Option("IsCurrentCycle"), "true", StringComparison.OrdinalIgnoreCase);
            var route = Results.Query(Routes.IntervalUsage,
                ("accountId", Session.AccountId),
                ("saId", Session.SAID),
                ("displayType", Option("DisplayType")),
                ("billDate", Option("BillDate")),
                ("isEnergyFrom", Option("IsEnergyFrom")),
                ("isBillAvailable", Option("IsBillAvailable")),
                ("isCurrentCycle", Option("IsCurrentCycle")));
            return Results.Call(
                () => ApiClient.GetAsync<IntervalUsageModelResponse>(route),
                usage =>
                {
                    // The answer is cached first, so the cache and its flag are current by the
                    // time IntervalUsageData changes.
                    Keep(usage, daily, energyFrom, currentCycle);
                    Results.Show(IntervalUsageData, usage);
                },
                ErrorResponse);
        });
    }

    /// <summary>
    /// Routes one answer to a cache using three flags. With daily set, only energyFrom matters and
    /// currentCycle is ignored. Otherwise currentCycle picks Latest over Previous, and energyFrom
    /// picks From over To. Example: DisplayType "M", IsCurrentCycle "false" and IsEnergyFrom "TRUE"
    /// end in MonthlyIntervalUsagePreviousFromResponseCache.
    /// </summary>
    private static void Keep(IntervalUsageModelResponse usage, bool daily, bool energyFrom, bool currentCycle)
    {
        if (daily)
        {
            if (energyFrom)
            {
                Results.Cache(Session.DailyIntervalUsageFromResponseCache, usage);
                Session.IsDailyIntervalUsageFromApiLoaded = true;
            }
            else
            {
                Results.Cache(Session.DailyIntervalUsageToResponseCache, usage);
                Session.IsDailyIntervalUsageToApiLoaded = true;
            }
        }
        else if (currentCycle)
        {
            if (energyFrom)
            {
                Results.Cache(Session.MonthlyIntervalUsageLatestFromResponseCache, usage);
                Session.IsMonthlyIntervalUsageLatestFromApiLoaded = true;
            }
            else
            {
                Results.Cache(Session.MonthlyIntervalUsageLatestToResponseCache, usage);
                Session.IsMonthlyIntervalUsageLatestToApiLoaded = true;
            }
        }
        else if (energyFrom)
        {
            Results.Cache(Session.MonthlyIntervalUsagePreviousFromResponseCache, usage);
            Session.IsMonthlyIntervalUsagePreviousFromApiLoaded = true;
        }
        else
        {
            Results.Cache(Session.MonthlyIntervalUsagePreviousToResponseCache, usage);
            Session.IsMonthlyIntervalUsagePreviousToApiLoaded = true;
        }
    }
}
