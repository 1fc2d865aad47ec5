/*
 * Edits the signed-in user's email, phone numbers and mailing address from settings, and then
 * checks them in a fresh session. OpenSummary signs in and opens the contact summary. ChangeEmail
 * runs the code check, taking the six-digit code from the newest matching line of
 * UtilityApiServer.Log. The email is changed and then set back within the test. The phone and
 * address edits stay in place, so the later reread depends on them.
 */
using System.Text.RegularExpressions;
using Garmenix.Device;
using Garmenix.UtilityApi;

namespace Garmenix.Tests;

/// <summary>Contact information on jsmith, whose email the test puts back.</summary>
public class ContactInfoTests
{
    [Fact]
    public void EmailPhoneAndMailingAddressAreChangedAndReadBack()
    {
        var app = OpenSummary();
        // The backreference \1 requires the Cancel text to be indented two spaces more than its
        // layout, so it must sit directly inside it.
        Assert.Matches("( +)LinearLayout #cancelLink\n\\1  TextView #tvEmlCancelLink \"Cancel\"", app.Execute("tap emailLayout"));
        app.Execute("type etEmail abc");
        // "abc" has no email form, so sending is refused with the inline error.
        Assert.Contains("#tvInlineErrText \"Please enter a valid email address.\"", app.Execute("tap sendCodeBtn"));
        app.Execute("type etEmail jane.new@example.com");
        app.Execute("tap sendCodeBtn");
        // Cancelling the code screen removes the code boxes and leaves the email unchanged;
        // ChangeEmail then starts the flow again.
        Assert.DoesNotContain("#ov_otp1", app.Execute("tap ov_cancelLink"));
        Assert.Contains("#tvEmail \"jane.new@example.com\"", ChangeEmail(app, "jane.new@example.com"));

        Assert.Matches("( +)LinearLayout #ll_addPhn\n\\1  TextView #tv_addPhnNum \"Add phone number\"", app.Execute("tap phoneLayout"));
        app.Execute("tap ll_addPhn");
        app.Execute("select spn_phn_type 3");
        app.Execute("type et_mobile 6025550199");
        app.Execute("tap btnSave");
        Assert.Contains("#et_mobile \"6025550199\"", app.Execute("tap phoneLayout"));
        // Removing entry 1 takes the added number off the form before the save.
        Assert.DoesNotContain("6025550199", app.Execute("tap link_phn_remove 1"));
        app.Execute("tap btnSave");
        app.Execute("tap phoneLayout");
        // While offline, saving an edited primary number fails with the error shown; going online
        // and cancelling then discards that edit.
        app.Execute("offline");
        app.Execute("type etPrimaryPhoneNumber 6025550444");
        Assert.Contains("#tvErrorMessage \"Could not add or update phone number(s)\"", app.Execute("tap btnSave"));
        app.Execute("online");
        app.Execute("tap tvCancel");
        // The server's newest log line for this user lists the numbers left after the removal,
        // which shows the offline edit never reached it.
        Assert.EndsWith("Contact: phone numbers of jsmith are now 6025550101 (preferred), 4805550177", UtilityApiServer.Log.Last(l => l.Contains("phone numbers of jsmith")));

        app.Execute("tap addressLayout");
        app.Execute("type etAddress 4410 N 7th");
        // The first place suggestion supplies the full address that the summary shows after Save.
        app.Execute("tap rvPlaceSuggestions 0");
        Assert.Contains("#tvAddress \"4410 N 7th St, Phoenix, AZ, 85014\"", app.Execute("tap btnSave"));
        app.Execute("tap addressLayout");
        app.Execute("tap tvAddNewAddress");
        app.Execute("type etStreet 500 N Central Ave");
        app.Execute("type etFloorSuit Unit 12");
        app.Execute("type etNewCity Phoenix");
        app.Execute("type etNewState Arizona");
        // A four-digit ZIP is refused. The five-digit one typed next is accepted, and the summary
        // shows the address in upper case.
        app.Execute("type etNewZipCode 8500");
        Assert.Contains("#tvNewError \"ZIP code you entered is invalid\"", app.Execute("tap btnNewSave"));
        app.Execute("type etNewZipCode 85004");
        Assert.Contains("#tvAddress \"500 N CENTRAL AVE UNIT 12, PHOENIX, AZ, 85004\"", app.Execute("tap btnNewSave"));

        // A new sign-in rereads the values, so these checks don't rely on the screen that was
        // edited.
        var reread = OpenSummary();
        var summary = reread.Execute("screen");
        Assert.Contains("#tvEmail \"jane.new@example.com\"", summary);
        Assert.Contains("#tvPhone \"Mobile 6025550101\"", summary);
        Assert.Contains("#tvAddress \"500 N CENTRAL AVE UNIT 12, PHOENIX, AZ, 85004\"", summary);
        // The email is put back from contact info opened on the Outages tab; back returns to the outage center.
        reread.Execute("tap nav_outages");
        reread.Execute("tap updateContactInfo");
        Assert.Contains("#tvEmail \"jane.smith@example.com\"", ChangeEmail(reread, "jane.smith@example.com"));
        Assert.Contains("#llReportOutage", reread.Execute("back"));

        // A guest on the account gets only the email; no phone or address is asked for.
        var guest = OpenSummary("dsmith", "Garden#2025").Execute("screen");
        Assert.Contains("#tvEmail \"dan.smith@example.com\"", guest);
        Assert.DoesNotContain("#tvPhone \"", guest);
    }

    static DeviceHost OpenSummary(string username = "jsmith", string password = "Sunny#2024")
    {
        // The default credentials are those of the account this test edits; the guest step passes
        // its own.
        AppHost.SignedIn(out var app, username, password);
        app.Execute("tap nav_settings");
        app.Execute("tap tvUpdateContact");
        return app;
    }

    /// <summary>Sends a code to the new email, types the logged code and confirms; returns the summary.</summary>
    static string ChangeEmail(DeviceHost app, string email)
    {
        app.Execute("tap emailLayout");
        app.Execute($"type etEmail {email}");
        // After the code is sent, the screen must show the code-box Cancel link and no longer show
        // the email row.
        var verify = app.Execute("tap sendCodeBtn");
        Assert.Matches("( +)LinearLayout #ov_cancelLink\n\\1  TextView #cancelTextLink \"Cancel\"", verify);
        Assert.DoesNotContain("#emailLayout", verify);
        // Uses the newest log line for this address, so a code sent earlier to the same address is
        // not reused; \d{6}$ takes the six digits at the line's end.
        var code = Regex.Match(UtilityApiServer.Log.Last(l => l.Contains($"EMAIL to {email}: your Garmenix verification code")), @"\d{6}$").Value;
        var confirm = "";
        // Types one digit into each box, ov_otp1 to ov_otp6, and keeps the screen returned after
        // the sixth.
        for (var i = 0; i < 6; i++)
        {
            confirm = app.Execute($"type ov_otp{i + 1} {code[i]}");
        }
        // After the last digit, the email form's Cancel link is shown again in place of the code
        // screen's link.
        Assert.Matches("( +)LinearLayout #cancelLink\n\\1  TextView #tvEmlCancelLink \"Cancel\"", confirm);
        // Confirm applies the email and returns the summary text that callers check.
        return app.Execute("tap confirmBtn");
    }
}
