/*
 * Covers the outage center, the outage and streetlight reports, and the outage and payment-due
 * alerts, for signed-in and signed-out users. Each test drives the app through Execute and checks
 * the returned screen text. Server effects are checked in UtilityApiServer.Log, for example one
 * logged report per submit or an alert turned on or off. Where a phone number is invalid, the
 * AppHost.Execute overload counts server requests, so the test can show that no request was sent.
 * Steps depend on the screen the previous step left, so their order matters.
 */
using Garmenix.UtilityApi;

namespace Garmenix.Tests;

public class OutageTests
{
    [Fact]
    public void OutageCenterShowsTheSeededOutageOnlyOnItsPremise()
    {
        AppHost.SignedIn(out var app);

        // The default premise has no outage, so neither the banner nor a cause line appears.
        var camelback = app.Execute("tap nav_outages");
        Assert.DoesNotContain("There is an outage at", camelback);
        Assert.DoesNotContain("#tvOutageCtrCause", camelback);

        app.Execute("tap nav_home");
        app.Execute("tap llAddressSelector");
        // Row 1 of the address selector moves the outage center to the premise that has the seeded
        // outage.
        app.Execute("tap rvAddressesList 1");
        var mill = app.Execute("tap nav_outages");

        Assert.Contains("#tvOutageCtrAddress \"There is an outage at 77 E Mill Ave Apt 4, Tempe, AZ 85281", mill);
        Assert.Contains("#tvOutageCtrCause \"Cause Equipment failure\"", mill);
        Assert.Contains("#tvOutageCrew \"Crew status On site\"", mill);
        // Only the time is fixed; the date is matched only by its shape, two digits, two digits,
        // four digits.
        Assert.Matches("#tvOutageCtrEtrTime \"\\d{2}/\\d{2}/\\d{4} 01:30 PM\"", mill);

        // Contact info opened from a card lies over the cards; back returns to them.
        var contact = app.Execute("tap updateContactInfo");
        Assert.Contains("#tvLabel \"Contact information\"", contact);
        Assert.DoesNotContain("#llOutageMap", contact);
        // Back removes the contact overlay and shows the cards with their cause line again.
        var back = app.Execute("back");
        Assert.Contains("#tvOutageCtrCause", back);
        Assert.DoesNotContain("#tvLabel", back);
    }

    [Fact]
    public void ReportAtMyAddressEndsReportedAndTheCenterShowsIt()
    {
        AppHost.SignedIn(out var app, "mlee", "Desert!99");
        Assert.DoesNotContain("There is an outage at", app.Execute("tap nav_outages"));
        // The report form first offers "Enter a new address"; that link and the next one switch
        // between typing a new address and the account's address.
        Assert.Contains("#tvRptOtgEnterNewAddress \"Enter a new address\"", app.Execute("tap llReportOutage"));
        Assert.Contains("#use_address_on_account \"Use the address on my account\"", app.Execute("tap tvRptOtgEnterNewAddress"));
        Assert.Contains("#tvRptOtgAddress \"900 S Ash Ave", app.Execute("tap use_address_on_account"));

        // A type command with no text leaves the phone field empty, so Submit is disabled.
        app.Execute("type etPhoneNum");
        Assert.Contains("#btnRptOtgSubmit \"Submit\" [disabled]", app.Execute("screen"));
        // A number of 7 digits is refused on the phone: no request reaches the servers.
        app.Execute("type etPhoneNum 6235551");
        // The out value is the number of server requests the tap made, which backs the check
        // below.
        Assert.Contains("Please enter a valid 10-digit phone number.", AppHost.Execute(app, "tap btnRptOtgSubmit", out var requests));
        Assert.Equal(0, requests);

        app.Execute("type etPhoneNum 6235550142");
        var reported = app.Execute("tap btnRptOtgSubmit");
        // Exactly one match means a single confirmation view, not two stacked ones.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(reported, "#rlOutageReportedMainview"));
        // Exactly one logged report carries this call-back number.
        Assert.Single(UtilityApiServer.Log, l => l.Contains("call back 6235550142"));
        Assert.Contains("#tvOutageConfirmation \"Outage reported\"", reported);
        Assert.Contains("#tvPowerOut \"Power off since\"", reported);
        Assert.DoesNotContain("#tvExtOutage", reported);

        // Closing the confirmation shows the center, which now lists the reported outage at this
        // premise with the crew assigned.
        var center = app.Execute("tap btnCloseOutageConfirmation");
        Assert.Contains("#tvOutageCtrAddress \"There is an outage at 900 S Ash Ave, Tempe, AZ 85281", center);
        Assert.Contains("#tvOutageCrew \"Crew status Assigned\"", center);

        app.Execute("tap updateContactInfo");
        // Closing contact info with its X returns to the center: the X is gone, the report card
        // appears once, and the Outages tab stays selected.
        var closed = app.Execute("tap closeImgVw");
        Assert.DoesNotContain("#closeImgVw", closed);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(closed, "#llReportOutage"));
        Assert.Contains("#nav_outages \"Outages\" [selected]", closed);
        // The outage center is the tab's own screen again: back leaves it for Home.
        Assert.Contains("#nav_home \"Home\" [selected]", app.Execute("back"));
    }

    [Fact]
    public void SignedOutReportAtAnotherAddressGoesThroughTheSuggestions()
    {
        var app = AppHost.Restarted();
        app.Execute("tap nav_outages");
        Assert.DoesNotContain("#btn_transparent", app.Execute("tap llReportOutage"));
        // With only the address typed and no phone yet, the submit button is disabled.
        Assert.Contains("[disabled]", app.Execute("type et_address_new 77 E Mill Ave"));

        app.Execute("type et_phone_new 4805550199");
        // An address that matches several premises brings up a list of suggestions, each with an
        // Edit link and a select checkbox.
        var choices = app.Execute("tap btn_submit_address_outage_data");
        Assert.Contains("#tvSugAddress \"77 E Mill Ave Apt 4, Tempe, AZ 85281\"", choices);
        Assert.Contains("#tvSugAddress \"77 E Mill Ave Apt 5, Tempe, AZ 85281\"", choices);
        Assert.Contains("#tvEditAddress \"Edit\"", choices);
        Assert.Contains("#cbSelectedAddress \"Select this address\"", choices);

        // Row 2 is the suggestion that the log line checked below records as the reported premise.
        app.Execute("tap rv_muti_addr_sugg 2");
        app.Execute("tap btn_submit_new_address");
        app.Execute("type etPhone 4805550199");
        var reported = app.Execute("tap btnSubmit");

        Assert.Contains("#tvOutageConfirmation \"Outage reported\"", reported);
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("at 77 E Mill Ave Apt 5, Tempe, AZ 85281, call back 4805550199"));

        // An address with no suggestion is typed into the address form; the phone is asked for last.
        app.Execute("tap nav_outages");
        app.Execute("tap llReportOutage");
        app.Execute("type et_address_new 120 E University");
        // Picking the place suggestion leads to the address form, which is filled field by field
        // below.
        app.Execute("tap rv_placeSuggestions 0");
        app.Execute("type et_house_number 120");
        app.Execute("select spn_address_prefix 3");
        app.Execute("type et_street_name University");
        app.Execute("select spn_address_suffix 4");
        app.Execute("type et_city Tempe");
        app.Execute("type et_zip_code 85281");
        // The address comes back as a suggestion in upper case with a street suffix added.
        Assert.Contains("#tvSuggestedAddress \"120 E UNIVERSITY DR", app.Execute("tap btn_submit_new_address"));
        // Edit goes back to the form with the typed fields kept; submitting it again returns to
        // the suggestions.
        Assert.Contains("#et_zip_code \"85281\"", app.Execute("tap tvEditAddress"));
        Assert.Contains("#tvEditAddress \"Edit\"", app.Execute("tap btn_submit_new_address"));
        // Checking the entered address keeps the typed address and not the suggestion, as the
        // final log line shows.
        app.Execute("check cbEnteredAddress");
        app.Execute("tap btnSubmit");
        app.Execute("tap rv_muti_addr_sugg 1");
        app.Execute("tap btn_submit_new_address");
        app.Execute("type etPhone 4805551");
        // Seven digits are refused with the error shown, and the request count proves the check
        // ran without the server.
        Assert.Contains("#tvErrorMessage \"Please enter a valid 10-digit phone number.\"", AppHost.Execute(app, "tap btnSubmit", out var requests));
        Assert.Equal(0, requests);
        app.Execute("type etPhone 4805550123");
        Assert.Contains("#tvOutageConfirmation \"Outage reported\"", app.Execute("tap btnSubmit"));
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("at 120 E University DR, Tempe, AZ 85281, call back 4805550123"));
    }

    [Fact]
    public void StreetlightReportEndsWithItsTicketId()
    {
        var app = AppHost.Restarted();
        app.Execute("tap nav_outages");
        var form = app.Execute("tap llReportStreetLightOutage");
        Assert.Contains("#sl_street_name hint=\"Street name\"", form);

        app.Execute("type sl_street_number 1200");
        app.Execute("type sl_street_name W Main St");
        app.Execute("type sl_city Mesa");
        app.Execute("check sl_public");
        app.Execute("type sl_problem Light is out");
        // Next goes from the location page to the contact page.
        app.Execute("tap sl_next");
        app.Execute("type et_firstname Ana");
        app.Execute("type et_phone 4805550123");
        var done = app.Execute("tap btn_confirm");

        // Captures the ticket as SL followed by digits from the success text; with no match the
        // group is empty and NotEmpty fails.
        var ticket = System.Text.RegularExpressions.Regex.Match(done, "#success_response \"(SL\\d+)\"").Groups[1].Value;
        Assert.NotEmpty(ticket);
        Assert.Contains("TextView \"Streetlight outage reported\"", done);
        // The confirmation lies over the form: its Confirm can't be tapped again.
        Assert.DoesNotContain("#btn_confirm", done);
        // Execute throws InvalidOperationException when the tapped view is not on the screen.
        Assert.Throws<InvalidOperationException>(() => app.Execute("tap btn_confirm"));
        // Exactly one streetlight line with this call-back number means exactly one submission.
        Assert.Single(UtilityApiServer.Log, l => l.Contains("Streetlight: ticket") && l.Contains("call back 4805550123"));
        Assert.Contains(UtilityApiServer.Log, l => l.Contains($"Streetlight: ticket {ticket} at 1200 W Main St, Mesa (Light is out)"));
        // Back removes the confirmation and shows the form with Confirm again.
        Assert.Contains("#btn_confirm \"Confirm\"", app.Execute("back"));
    }

    [Fact]
    public void AlertsFromSettingsTurnOnAndOffAndCloseToSettings()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_settings");
        var outage = app.Execute("tap llOutageAlerts");
        Assert.Contains("#tv_Header \"Outage alerts\"", outage);
        Assert.Contains("•  Power restored in your area\"", outage);
        Assert.Contains("#tv_EmailId \"jane.smith@example.com\"", outage);
        // Checking the box turns email outage alerts on, and the server logs the new state for the
        // account.
        app.Execute("check cb_Email");
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("Alerts: 12 EMAI on for account 1000000001"));
        app.Execute("tap ivClose");
        // After closing and reopening, the box is still checked, so the next check turns it off.
        Assert.Contains("#cb_Email \"Email\" [checked]", app.Execute("tap llOutageAlerts"));
        app.Execute("check cb_Email");
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("Alerts: 12 EMAI off for account 1000000001"));
        // Back leaves the alerts screen.
        Assert.DoesNotContain("#tv_Header", app.Execute("back"));

        var due = app.Execute("tap llPaymentDueAlerts");
        Assert.Contains("#tv_ScreenTitle \"Notify me 3 days before my payment is due\"", due);
        // Checking text alerts logs SMS on together with the account's primary phone.
        Assert.Contains("#cbOption \"Send text alerts\" [checked]", app.Execute("check cbOption"));
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("SMS on for account 1000000001 (P-6025550101)"));
        app.Execute("check cbOption");
        Assert.Contains(UtilityApiServer.Log, l => l.Contains("SMS off for account 1000000001 (P-6025550101)"));
        // Close returns to settings, where the payment-due row is listed again.
        Assert.Contains("#llPaymentDueAlerts", app.Execute("tap ivClose"));
    }

    [Fact]
    public void AlertsOpenedOfflineShowNoInternetAndLoadOnceOnline()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_settings");
        app.Execute("offline");
        var offline = app.Execute("tap llOutageAlerts");
        Assert.Contains("#tvErrorMessage \"No internet connection. Please check your connection and try again.\"", offline);
        // Adds the text from going online to the offline text, so the final check for "error:"
        // covers it too.
        offline += app.Execute("online");
        var settings = app.Execute("tap ivClose");
        Assert.Contains("#llOutageAlerts", settings);
        var reopened = app.Execute("tap llOutageAlerts");
        Assert.Contains("#tv_EmailId \"jane.smith@example.com\"", reopened);
        Assert.Contains("#tv_MobileNumber \"6025550101\"", reopened);
        // None of the three screens may contain an "error:" line.
        Assert.DoesNotContain("error:", offline + settings + reopened);
    }

    [Fact]
    public void MapShowsItsUrlAndTipsListTheirHeadings()
    {
        var app = AppHost.Restarted();
        var center = app.Execute("tap nav_outages");
        // Each card must be followed by its label text.
        Assert.Matches("#llReportOutage\\s+TextView \"Report outage\"", center);
        Assert.Matches("#llReportStreetLightOutage\\s+TextView \"Report streetlight outage\"", center);
        Assert.Matches("#updateContactInfo\\s+TextView \"Update contact information\"", center);
        Assert.Matches("#llOutageMap\\s+TextView \"Outage map\"", center);
        Assert.Matches("#llOutageTips\\s+TextView \"Tips while you wait\"", center);

        var map = app.Execute("tap llOutageMap");
        // The outage map appears as an "opened:" line and not as a web view.
        Assert.Contains("opened: https://outagemap.utility.example/outageviewer/?from=nativeapp", map);

        app.Execute("back");
        var tips = app.Execute("tap llOutageTips");
        Assert.Contains("#tvEditTitle \"Stay away from downed lines\"", tips);
        Assert.Contains("#tvEditTitle \"Keep a flashlight handy\"", tips);
        // The tips are listed as headings with no web view on screen.
        Assert.DoesNotContain("#webview", tips);
    }
}
