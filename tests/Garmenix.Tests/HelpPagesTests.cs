/*
 * Checks the pages reached from the signed-out start screen and its settings, and then from a
 * signed-in session. Web pages appear either as a webView url or as an "opened:" line. The license
 * shows inline text. With the device offline, the same links yield the no-internet message and no
 * url.
 */
namespace Garmenix.Tests;

/// <summary>Help, contact us, legal and web pages.</summary>
public class HelpPagesTests
{
    /// <summary>
    /// The full offline message that every no-internet assertion in this file expects.
    /// </summary>
    const string NoInternet = "#tvErrorMessage \"No internet connection. Please check your connection and try again.\"";

    [Fact]
    public void WebAndLegalPagesOpenFromTheirLinksAndNeedTheInternet()
    {
        var app = AppHost.Restarted();
        Assert.Contains("#webView1 url=https://www.utility.example/articlelist", app.Execute("tap garmeNixArticles"));
        // Links to a PDF or a tel: URI inside the web view show up as "opened:" lines and don't
        // load in the view.
        Assert.Contains("opened: https://www.utility.example/guide.pdf", app.Execute("link webView1 https://www.utility.example/guide.pdf"));
        Assert.Contains("opened: tel:8005550102", app.Execute("link webView1 tel:8005550102"));
        app.Execute("back");

        var settings = app.Execute("tap va_login_button_settings");
        // Signed out, settings shows neither the contact nor the login-security row.
        Assert.DoesNotContain("#tvUpdateContact", settings);
        Assert.DoesNotContain("#llLoginSecurity", settings);
        // Each tuple holds a row id, its label and the page path that tapping it loads.
        foreach (var (row, text, page) in new[] { ("llHelpSupport", "Help and support", "help-and-support"), ("llContactus", "Contact us", "contact-us"), ("llPrivacyPolicy", "Privacy policy", "privacy-policy"), ("llTermsConditions", "Terms and conditions", "terms-of-use") })
        {
            Assert.Matches($"#{row}\n +TextView[^\n]*\"{text}\"", settings);
            var opened = app.Execute("tap " + row);
            Assert.Contains("url=https://www.utility.example/" + page, opened);
            // The page replaces the settings list; back must bring back the row and leave no url
            // on screen.
            Assert.DoesNotContain("#" + row, opened);
            var back = app.Execute("back");
            Assert.DoesNotContain("url=", back);
            Assert.Contains("#" + row, back);
        }
        Assert.Matches("#llEndUserLicense\n +TextView \"End user license agreement\"", settings);
        var licence = app.Execute("tap llEndUserLicense");
        Assert.Contains("#TxtTitle \"End user license agreement\"", licence);
        Assert.Contains("#txtContentNew \"The Garmenix mobile app is licensed, not sold,", licence);
        Assert.DoesNotContain("#llEndUserLicense", licence);
        Assert.DoesNotContain("#TxtTitle", app.Execute("back"));
        app.Execute("offline");
        var offline = app.Execute("tap llHelpSupport");
        Assert.Contains(NoInternet, offline);
        Assert.DoesNotContain("url=", offline);

        // A new signed-in session replaces the signed-out one for the remaining checks.
        AppHost.SignedIn(out app);
        app.Execute("tap llContactUs");
        Assert.Contains("#alertMessage \"Go paperless and get your bill by email.\"", app.Execute("tap img_back"));
        // The plan comparison URL carries a hex access token and the signed-in account's id.
        Assert.Matches(@"#webView1 url=https://www\.utility\.example/api/Mobile/Headless/PlanComparison\?accessToken=[0-9a-f]+&accountId=1000000001", app.Execute("tap llCompareAndChangePlan"));
        app.Execute("back");
        app.Execute("offline");
        Assert.Contains(NoInternet, app.Execute("tap llCompareAndChangePlan"));
        Assert.Contains(NoInternet, app.Execute("tap llGARMENIXNews"));
    }
}
