/*
 * LoadIdamCommand drives sign-in from a stored refresh token: it finds the token, trades it for
 * new tokens, stores them and then loads the user details, which pick the account in use and mark
 * the session active. The public async void methods each fetch one part of that account's data,
 * write it to Session, set its loaded flag and show it in their own collection. They query with
 * whatever Session.AccountId and Session.SAID hold when called, so they give the intended account
 * only after the user details and a dashboard answer have set those.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Account;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.ManualLogin;
using Garmenix.Com.Models.ServerStatus;
using Garmenix.Com.Models.ViewBill;
using Garmenix.Com.Services;
using Garmenix.Com.ViewModels.Dashboard;

namespace Garmenix.Com.ViewModels;

/// <summary>
/// The signed-in user's session data: tokens from a stored refresh token, the user's details and accounts,
/// and the bill, estimated charges, scheduled payments and service agreements of the account in use.
/// </summary>
public class IdamLoginViewModel
{
    /// <summary>Text the screens match for a failed transport (no answer from the server).</summary>
    private const string NoConnection = "No internet connection\n Please check your connection to use GARMENIX app";

    public ObservableCollection<string> RetrieveTokenErrorResponse { get; } = new();
    public ObservableCollection<string> ServerStatusErrorResponse { get; } = new();
    public ObservableCollection<UserDetailsResponse> UserDetailsResponse { get; } = new();
    public ObservableCollection<string> UserDetailsErrorResponse { get; } = new();
    public ObservableCollection<BillDetailsResponse> IDAMLoginBillDetailsResponse { get; } = new();
    public ObservableCollection<string> IDAMLoginBillDetailsErrorResponse { get; } = new();
    public ObservableCollection<EstimatedChargesDetails> IDAMLoginEstimatedChargesResponse { get; } = new();
    public ObservableCollection<string> IDAMLoginEstimatedChargesErrorResponse { get; } = new();
    public ObservableCollection<PaymentScheduleResponse> IDAMLoginPaymentScheduleResponse { get; } = new();
    public ObservableCollection<string> IDAMLoginPaymentScheduleErrorResponse { get; } = new();
    public ObservableCollection<AccountDashboardResponse> IDAMLoginAccountChangeResponse { get; } = new();
    public ObservableCollection<string> AccountDetailsError { get; } = new();

    /// <summary>Trades the stored refresh token for new tokens (keeping the new one), then loads the user's details.</summary>
    public ICommand LoadIdamCommand { get; }

    public IdamLoginViewModel()
    {
        // The parameter is ignored; Command awaits LoadIdam, so its steps run in order on each
        // execution.
        LoadIdamCommand = new Command(_ => LoadIdam());
    }

    private async Task LoadIdam()
    {
        // The in-memory token is preferred, and secure storage is read only when that token is
        // empty.
        var refreshToken = Session.RefreshToken;
        if (string.IsNullOrEmpty(refreshToken))
        {
            // The stored value is read back from Session.SecureStorageTokenVal after this call
            // rather than taken as a return value.
            await Session.GetSecureStorageAsync("refresh_token");
            refreshToken = Session.SecureStorageTokenVal;
        }
        if (string.IsNullOrEmpty(refreshToken))
        {
            // With no token in memory or in storage, no request is sent and the fixed text
            // login_expired is shown.
            Results.Show(RetrieveTokenErrorResponse, "login_expired");
            return;
        }
        LoginResponse tokens;
        try
        {
            // Only ApiException is caught here, and its StatusCode decides which message, if any,
            // is shown.
            tokens = await ApiClient.PostAsync<LoginResponse>(Routes.RefreshToken, new RefreshTokenRequest { RefreshToken = refreshToken });
        }
        catch (ApiException ex)
        {
            // On a 5xx answer the status route is asked first. If the status call fails or reports
            // the server disabled, ServerIsUp has already shown its message and nothing goes to
            // RetrieveTokenErrorResponse. If the server is up, the original error is shown below.
            if (ex.StatusCode >= 500 && !await ServerIsUp())
            {
                return;
            }
            // A status code of 0 shows the fixed NoConnection text; any other code, for example
            // 401, shows the exception's own message.
            Results.Show(RetrieveTokenErrorResponse, ex.StatusCode == 0 ? NoConnection : ex.Message);
            return;
        }
        // A successful call that returns no access token is treated the same way as a missing
        // refresh token.
        if (tokens == null || string.IsNullOrEmpty(tokens.AccessToken))
        {
            Results.Show(RetrieveTokenErrorResponse, "login_expired");
            return;
        }
        // The token error collection is reset only after every check has passed and before
        // anything is stored.
        Results.Reset(RetrieveTokenErrorResponse);
        Session.AccessToken = tokens.AccessToken;
        Session.RefreshToken = tokens.RefreshToken;
        // The new refresh token is kept both in memory and in storage, so the next LoadIdam can
        // use it even when the in-memory value is empty.
        await Session.SetRefreshTokenValue(tokens.RefreshToken);
        // User details are loaded only after Session.AccessToken holds the new token, which
        // LoadUserDetails checks first.
        await LoadUserDetails();
    }

    /// <summary>After a server error, asks the status route; a failed or disabled status goes to ServerStatusErrorResponse.</summary>
    private async Task<bool> ServerIsUp()
    {
        try
        {
            var status = await ApiClient.GetAsync<ServerStatusResponse>(Routes.Status);
            // A null answer counts as down, the same as Enabled being false, and both show the
            // fixed text.
            if (status != null && status.Enabled)
            {
                return true;
            }
            Results.Show(ServerStatusErrorResponse, "Server is disabled");
        }
        catch (ApiException ex)
        {
            // If the status call itself fails, its message is shown and false is returned, so
            // LoadIdam stops.
            Results.Show(ServerStatusErrorResponse, ex.Message);
        }
        return false;
    }

    /// <summary>Loads the signed-in user's details and accounts into the session and marks the session active.</summary>
    public async void UpdateUserDetails()
    {
        // Lets callers start the load without a task to await; the result arrives only through
        // UserDetailsResponse or UserDetailsErrorResponse.
        await LoadUserDetails();
    }

    private Task LoadUserDetails()
    {
        // Without an access token no request is sent; the fixed text AccessTokenMissing is shown
        // and a completed task is returned, so an awaiting caller continues at once.
        if (string.IsNullOrEmpty(Session.AccessToken))
        {
            Results.Show(UserDetailsErrorResponse, "AccessTokenMissing");
            return Task.CompletedTask;
        }
        return Results.Call(
            () => ApiClient.GetAsync<UserDetailsResponse>(Routes.UserDetails),
            user =>
            {
                Session.userId = user.UserId;
                Session.UserName = user.UserName;
                Session.FirstName = user.FirstName;
                Session.emailId = user.EmailAddress;
                Session.PersonId = user.PersonId;
                Session.Phone = user.Phone;
                Session.Role = user.Role;
                Session.UserType = user.UserType;
                // A missing account list becomes empty, so the lookups below return null instead
                // of failing.
                Session.accountLists = user.Accounts ?? new List<UserAccount>();
                // The default account is chosen if it is in the list, otherwise the first account;
                // for example, accounts A and B with default B give B, and with default C give A.
                var account = Session.accountLists.FirstOrDefault(a => a.AccountId == user.DefaultAccountId) ?? Session.accountLists.FirstOrDefault();
                // With no accounts at all, AccountId falls back to DefaultAccountId and
                // FriendlyName becomes null.
                Session.AccountId = account?.AccountId ?? user.DefaultAccountId;
                Session.FriendlyName = account?.FriendlyName;
                // The session is marked active only after every user field and the account in use
                // have been set.
                Session.IsSessionActive = true;
                Results.Show(UserDetailsResponse, user);
            },
            UserDetailsErrorResponse);
    }

    /// <summary>Loads the latest, previous and last year's bill of the account in use.</summary>
    public async void GetBillDetail()
    {
        // The query sends Session.SAID as it stands, which the dashboard loads set from the
        // service agreement in their answer.
        await Results.Call(
            () => ApiClient.GetAsync<BillDetailsResponse>(Results.Query(Routes.BillDetails, ("accountId", Session.AccountId), ("saId", Session.SAID))),
            bills =>
            {
                // LatestBillDetails is also written by the dashboard load, so whichever answer
                // arrives last wins.
                Session.LatestBillDetails = bills.LatestBillDetails;
                Session.LatestBill = bills.LatestBill;
                Session.PreviousBill = bills.PreviousBill;
                Session.PreviousYearSameMonthBill = bills.PreviousYearSameMonthBill;
                Session.IsBillDetailsApiLoaded = true;
                Results.Show(IDAMLoginBillDetailsResponse, bills);
            },
            IDAMLoginBillDetailsErrorResponse);
    }

    /// <summary>Loads the charges so far in the open bill cycle.</summary>
    public async void GetEstimatedCharges()
    {
        await Results.Call(
            () => ApiClient.GetAsync<EstimatedChargesDetails>(Results.Query(Routes.EstimatedCharges, ("accountId", Session.AccountId), ("saId", Session.SAID))),
            charges =>
            {
                // A missing IneligibleReasons list becomes empty before the answer is stored and
                // shown, so readers need no null check.
                charges.IneligibleReasons ??= new List<string>();
                Session.EstimatedChargesDetails = charges;
                Session.IsEstimatedChargesApiLoaded = true;
                Results.Show(IDAMLoginEstimatedChargesResponse, charges);
            },
            IDAMLoginEstimatedChargesErrorResponse);
    }

    /// <summary>Loads the account's scheduled payments into Session.PaymentScheduleResponseCache.</summary>
    public async void GetPaymentScheduleDetails()
    {
        await Results.Call(
            () => ApiClient.GetAsync<PaymentScheduleResponse>(Results.Query(Routes.PaymentSchedule, ("accountId", Session.AccountId))),
            schedule =>
            {
                // The schedule is cached, then flagged, then shown, so observers of the shown
                // schedule find the cache already filled.
                Results.Cache(Session.PaymentScheduleResponseCache, schedule);
                Session.IsReadPaymentScheduleApiLoaded = true;
                Results.Show(IDAMLoginPaymentScheduleResponse, schedule);
            },
            IDAMLoginPaymentScheduleErrorResponse);
    }

    /// <summary>Loads the service agreements and premises of the account in use.</summary>
    public async void GetSASPDetailsDashboard()
    {
        // Uses the dashboard read only for its service details: the balance, due date and other
        // fields set by Apply stay as they were, and IsAccountDetailsDashboardApiLoaded is not
        // changed.
        await Results.Call(
            () => AccountDashboardViewModel.Load(),
            dashboard =>
            {
                // ApplyServiceDetails replaces Session.SAID with the SaId from the answer, so
                // later bill and charge reads use that agreement.
                AccountDashboardViewModel.ApplyServiceDetails(dashboard);
                Session.IsCompleteAccountDetailsApiLoaded = true;
                Results.Show(IDAMLoginAccountChangeResponse, dashboard);
            },
            AccountDetailsError);
    }
}
