/*
 * The command reads the dashboard for the current account and service agreement, copies it field
 * by field into Session, sets IsAccountDetailsDashboardApiLoaded and shows the answer. Load and
 * ApplyServiceDetails are internal so IdamLoginViewModel can refresh only the service agreements
 * and premises with the same query. Apply uses ApplyServiceDetails for that part and adds the
 * account, balance, billing and status fields. Both read Session.AccountId and Session.SAID at
 * call time, so those should hold the intended account before the command runs.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.Dashboard;

/// <summary>Loads the account overview (balance, due date, service agreements) into <see cref="Session"/>.</summary>
public class AccountDashboardViewModel
{
    public ObservableCollection<AccountDashboardResponse> SuccessResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetAccountDashboardDataCommand { get; }

    public AccountDashboardViewModel()
    {
        GetAccountDashboardDataCommand = new Command(_ => Results.Call(
            () => Load(),
            dashboard =>
            {
                Apply(dashboard);
                Session.IsAccountDetailsDashboardApiLoaded = true;
                Results.Show(SuccessResponse, dashboard);
            },
            ErrorResponse));
    }

    /// <summary>Reads the dashboard of the account and service agreement in use.</summary>
    internal static Task<AccountDashboardResponse> Load() =>
        ApiClient.GetAsync<AccountDashboardResponse>(Results.Query(Routes.AccountDashboard, ("accountId", Session.AccountId), ("saId", Session.SAID)));

    /// <summary>Copies the service agreements and premises of a dashboard answer into the session.</summary>
    internal static void ApplyServiceDetails(AccountDashboardResponse dashboard)
    {
        // A missing premise list becomes empty, so the flattening below and later readers never
        // see null.
        Session.premiseDetailsLists = dashboard.PremiseDetailsList ?? new List<PremiseDetails>();
        // Flattens every premise's agreement list in premise order and treats a missing list as
        // empty; for example, premises with 2 and 1 entries give 3 entries.
        Session.SASpDetails = Session.premiseDetailsLists.SelectMany(p => p.SASPDetailList ?? new List<SASPDetails>()).ToList();
        // The query went out with the old Session.SAID, which is now replaced by the agreement the
        // answer names; later Load calls and bill reads will use it.
        Session.SAID = dashboard.SaId;
        Session.PremiseID = dashboard.PremiseId;
        Session.SPID = dashboard.SpId;
        Session.saStartDate = dashboard.SaStartDate;
    }

    private static void Apply(AccountDashboardResponse dashboard)
    {
        // The account id comes from the answer and overwrites the one that was sent in the query.
        Session.AccountId = dashboard.AccountId;
        Session.FriendlyName = dashboard.FriendlyName;
        Session.Address = dashboard.Address;
        // An empty PersonId leaves the earlier session value in place instead of clearing it.
        if (!string.IsNullOrEmpty(dashboard.PersonId))
        {
            Session.PersonId = dashboard.PersonId;
        }
        ApplyServiceDetails(dashboard);
        Session.CustomerClass = dashboard.CustomerClass;
        Session.CurrentBalance = dashboard.CurrentBalance;
        Session.DueDate = dashboard.DueDate;
        Session.LatestBillDetails = dashboard.LatestBillDetails;
        Session.CashOnly = dashboard.CashOnly;
        Session.DelinquentDebit = dashboard.DelinquentDebit;
        Session.LastpaymentDate = dashboard.LastPaymentDate;
        Session.IsOnSeasHold = dashboard.IsOnSeasHold;
        Session.IsAccountDisconnected = dashboard.IsAccountDisconnected;
        Session.IsAutoPayEligibleAndEnabled = dashboard.IsAutoPayEligibleAndEnabled;
        Session.IsAutoPaySetupAndEnabled = dashboard.IsAutoPaySetupAndEnabled;
        Session.IsEnrolledInBudget = dashboard.IsEnrolledInBudget;
        Session.IsSeveranceActive = dashboard.IsSeveranceActive;
        Session.SeveranceStartDate = dashboard.SeveranceStartDate;
        Session.BarcodeStr = dashboard.BarcodeStr;
        Session.BillPdfUrl = dashboard.BillPdfUrl;
    }
}
