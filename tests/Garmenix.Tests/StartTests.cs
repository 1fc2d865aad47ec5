/*
 * Checks that the landing screen shows its texts and buttons and opens the sign-in form. It also
 * checks that, after "offline", tapping register shows a no-connection message instead of a form.
 */
namespace Garmenix.Tests;

public class StartTests
{
    [Fact]
    public void LandingScreenOpensSignInFormAndWarnsOffline()
    {
        var app = AppHost.Restarted();

        var landing = app.Execute("screen");
        Assert.Contains("Get the most out of your account", landing);
        Assert.Contains("Sign in or create an account to pay your bill, view usage and report outages.", landing);
        Assert.Contains("#btnLogin \"Log in\"", landing);
        Assert.Contains("#register \"Register\"", landing);

        var form = app.Execute("tap btnLogin");
        Assert.Contains("#etxt_username", form);
        Assert.Contains("#etxt_password", form);
        Assert.Contains("#chk_rememberme", form);
        Assert.Contains("#btn_login", form);

        app.Execute("back");
        // The "offline" command makes the next tap that needs the network fail.
        app.Execute("offline");
        var offline = app.Execute("tap register");
        Assert.Contains("No internet connection.", offline);
        Assert.DoesNotContain("#etxt_username", offline);
    }
}
