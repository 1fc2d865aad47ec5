/*
 * The command fetches alerts for Session.AccountId and splits the answer into four session lists
 * before showing it. Each list is replaced rather than merged, so a second run reflects only the
 * latest answer. IsCcbAlertsApiLoaded is set only after all four lists are written.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Reads the account's alerts into the session lists the dashboard draws.</summary>
public class CcbAlertsViewModel
{
    public ObservableCollection<CcbAlertsResponse> CcbAlertsResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetCcbAlertsCommand { get; }

    public CcbAlertsViewModel()
    {
        GetCcbAlertsCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<CcbAlertsResponse>(Results.Query(Routes.CcbAlerts, ("accountId", Session.AccountId))),
            alerts =>
            {
                // Missing lists become empty lists, so readers of Session.Alerts, PaAlerts and
                // BudgetBillingAlerts can enumerate them without a null check.
                Session.Alerts = alerts.Alerts ?? new List<string>();
                Session.PaAlerts = alerts.PaAlerts ?? new List<string>();
                Session.BudgetBillingAlerts = alerts.BudgetBillingAlerts ?? new List<string>();
                // Usage alerts become (Code, Message) tuples in answer order; for example, two
                // alerts give a two-item list whose Item1 values are their codes.
                Session.UsageAlerts = (alerts.UsageAlerts ?? new List<CcbUsageAlert>()).Select(a => Tuple.Create(a.Code, a.Message)).ToList();
                Session.IsCcbAlertsApiLoaded = true;
                Results.Show(CcbAlertsResponse, alerts);
            },
            ErrorResponse));
    }
}
