/*
 * Covers signing in and what follows: form checks, quick-login options, a server marked down, the
 * seeded account's dashboard, switching account or address, and logging out. Most tests start from
 * AppHost.Restarted or AppHost.SignedIn. The server-status test changes shared state on
 * UtilityApiServer.Data and puts it back in a finally block.
 */
using Garmenix.UtilityApi;

namespace Garmenix.Tests;

public class SignInTests
{
    [Fact]
    public void SignInChecksTheFormThenOffersQuickLogin()
    {
        var app = AppHost.Restarted();
        app.Execute("tap btnLogin");

        // An empty form gets the same message as wrong credentials.
        var empty = app.Execute("tap btn_login");
        Assert.Contains("The username or password is incorrect. Please try again.", empty);

        app.Execute("type etxt_username jsmith");
        app.Execute("type etxt_password Sunny#2025");
        var wrong = app.Execute("tap btn_login");
        Assert.Contains("#tvErrorMessage \"The username or password is incorrect. Please try again.\"", wrong);
        // A wrong password keeps the user off the quick-login activity.
        Assert.DoesNotContain("IdamLoginIntentDataActivity", wrong);

        app.Execute("type etxt_password Sunny#2024");
        var options = app.Execute("tap btn_login");
        Assert.Contains("activity: IdamLoginIntentDataActivity", options);
        // After a correct sign-in, the quick-login options are offered.
        Assert.Contains("Create passcode | Use biometrics | Skip", options);
    }

    [Fact]
    public void ServerMarkedDownStopsTheSignIn()
    {
        var app = AppHost.Restarted();
        // The status is static server data shared with other tests, so the finally block restores
        // Enabled and status 200 even if an assert fails.
        UtilityApiServer.Data.ServerStatus.Enabled = false;
        try
        {
            var alert = app.Execute("tap btnLogin");
            Assert.Contains("We're having trouble connecting to our servers right now. Please try again later.", alert);
            Assert.DoesNotContain("#etxt_username", alert);

            UtilityApiServer.Data.ServerStatus.Enabled = true;
            // Once enabled again, an HTTP status of 503 still stops the sign-in with the same
            // alert.
            UtilityApiServer.Data.ServerStatus.HttpStatus = 503;
            app.Execute("dialog Ok");
            Assert.Contains("We're having trouble connecting to our servers right now. Please try again later.", app.Execute("tap btnLogin"));
        }
        finally
        {
            UtilityApiServer.Data.ServerStatus.Enabled = true;
            UtilityApiServer.Data.ServerStatus.HttpStatus = 200;
        }
    }

    [Fact]
    public void DashboardShowsTheSeededAccount()
    {
        var dashboard = AppHost.SignedIn(out var app);

        Assert.Contains("activity: HomePageDummyActivity", dashboard);
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", dashboard);
        Assert.Contains("#paymentTotal \"$171.27\"", dashboard);
        Assert.Contains("#tvBalanceDue \"Amount due \"", dashboard);
        Assert.Matches("#dueDate \"[A-Z][a-z]{2} \\d{2}, \\d{4}\"", dashboard);
        Assert.Contains("#row1PositiveLayoutAmount \"$111.38\"", dashboard);
        Assert.Contains("#row2PositiveLayoutAmount \"$99.60\"", dashboard);
        Assert.Contains("#tvEnrollinBB \"Enroll in budget billing\"", dashboard);
        Assert.Contains("#tv_PageTitle \"Enroll in budget billing\"", app.Execute("tap tvEnrollinBB"));
        app.Execute("back");
        // The back-reference requires the TextView to sit two spaces deeper than #llContactUs,
        // that is, as its child.
        Assert.Matches("( +)LinearLayout #llContactUs\n\\1  TextView \"Contact us\"", dashboard);
        Assert.DoesNotContain("#llContactUs", app.Execute("tap llContactUs"));
        Assert.Contains("#llContactUs", app.Execute("back"));
        // Back from the dashboard leaves the app, so no activity line remains.
        Assert.DoesNotContain("activity:", app.Execute("back"));
    }

    [Fact]
    public void SwitchingAccountOrAddressReloadsTheDashboard()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap llAddressSelector");
        // Choosing address row 1 changes the plan shown both on the dashboard and on the usage
        // tab.
        Assert.Contains("#tvPlanName \"Basic Residential Plan\"", app.Execute("tap rvAddressesList 1"));
        Assert.Contains("#txtServicePlanId \"Basic Residential Plan\"", app.Execute("tap nav_usage"));

        app.Execute("tap nav_home");
        app.Execute("tap llAccountSelector");
        var second = app.Execute("tap rvAccountsList 1");

        Assert.Contains("#currentAccountNum \"Account: 1000000002\"", second);
        Assert.Contains("#tvNickname \" - 4410 N 7th St \"", second);
        Assert.Contains("#paymentTotal \"$206.70\"", second);
        // The second account has no scheduled payment, so the pay tab and back show no schedule
        // link.
        Assert.DoesNotContain("Your next scheduled payment", second);
        app.Execute("tap nav_pay");
        Assert.DoesNotContain("#llScheduledPayment", app.Execute("back"));

        app.Execute("tap nav_settings");
        Assert.Contains("#rvsettingsList", app.Execute("tap llChooseAcct"));
        Assert.Contains("#accountName \"1000000001 - 1234 W Camelback Rd\"", app.Execute("tap changeAccounts"));
        // A search with no match shows the no-data text. A search for "1000" keeps row 0 as
        // account 1000000001.
        Assert.Contains("#tvNoData \"No matches found\"", app.Execute("type searchText zzz"));
        app.Execute("type searchText 1000");
        app.Execute("tap rvsettingsList 0");
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", app.Execute("tap nav_home"));

        // One account at one address has nothing to choose.
        AppHost.SignedIn(out app, "mlee", "Desert!99");
        app.Execute("tap nav_settings");
        // mlee has one account at one address, so no list is shown.
        Assert.DoesNotContain("#rvsettingsList", app.Execute("tap llChooseAcct"));
    }

    [Fact]
    public void LogOutReturnsToTheLandingScreen()
    {
        AppHost.SignedIn(out var app);
        Assert.Matches("#btnLogOut\n +TextView \"Log out\"", app.Execute("tap nav_settings"));

        var landing = app.Execute("tap btnLogOut");

        Assert.Contains("activity: SplashActivity", landing);
        Assert.Contains("#btnLogin \"Log in\"", landing);
        // After logout, settings offers no log-out button, and back goes to the landing screen and
        // then out of the app.
        Assert.DoesNotContain("#btnLogOut", app.Execute("tap nav_settings"));
        Assert.Contains("#btnLogin \"Log in\"", app.Execute("back"));
        Assert.DoesNotContain("activity:", app.Execute("back"));
    }
}
