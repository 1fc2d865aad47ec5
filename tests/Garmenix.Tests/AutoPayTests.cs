namespace Garmenix.Tests;

public class AutoPayTests
{
    [Fact]
    public void PastDueAccountSetsUpAnArrangementAndThenSeesItActive()
    {
        AppHost.SignedIn(out var app);
        // Switching to the second account in the list gives one with a past-due balance; the
        // default account has none, as the next test shows.
        app.Execute("tap llAccountSelector");
        app.Execute("tap rvAccountsList 1");

        var form = app.Execute("tap llPaymentArrangement");
        Assert.Contains("#tv_payment_amount \"$85.20\"", form);
        Assert.Contains("#textView1 \"2 installments of $42.60\"", form);
        Assert.Contains("Button #btn_confirm \"Confirm\" [disabled]", form);

        // The form opens on 2 installments ($85.20 / 2 = $42.60), and the test expects index 1 to
        // pick 3, which gives $85.20 / 3 = $28.40.
        app.Execute("select spinner_installment 1");
        app.Execute("check cb_agreement");
        var confirmation = app.Execute("tap btn_confirm");
        Assert.Contains("#tvInstallmentDescription \"Your balance has been split into 3 monthly installments.\"", confirmation);
        Assert.DoesNotContain("#tv_payment_amount", confirmation);
        // The regex needs the dollar sign in its own TextView directly above an amount without a
        // sign, so "$28.40" in a single view would not match.
        Assert.Matches("TextView \"\\$\"\n +TextView #tvInstallmentAmount \"28.40\"", confirmation);

        app.Execute("tap ivCancelPrint");
        Assert.Contains("#tvPaymentArrangement \"View your payment arrangement\"", app.Execute("tap nav_home"));
        var active = app.Execute("tap llPaymentArrangement");
        Assert.Contains("#tv_confirm_extension \"Your current payment arrangement\"", active);
        Assert.Contains("#tv_arrangement_amount \"$85.20\"", active);
        Assert.Contains("#tv_rem_installments \"3\"", active);
        Assert.Contains("#tv_curr_small_inst_amt \"$28.40\"", active);
        // The active arrangement shows only its summary; the split form with its confirm button
        // must not appear again.
        Assert.DoesNotContain("#confirm_extension_split", active);
        var tip = app.Execute("tap ic_download_info");
        Assert.Contains("#payInstallmentAmtDesc \"Amount due with each monthly bill.\"", tip);
        // The tip screen replaces the arrangement details rather than sitting beside them.
        Assert.DoesNotContain("#tv_arrangement_amount", tip);
        var pay = app.Execute("tap nav_pay");
        Assert.Contains("#nav_pay \"Pay\" [selected]", pay);
        // Both checks together prove the selection moved from the Home tab to the Pay tab.
        Assert.DoesNotContain("#nav_home \"Home\" [selected]", pay);
    }

    [Fact]
    public void AccountWithoutPastDueBalanceIsNotEligibleForAnArrangement()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_pay");

        var screen = app.Execute("tap llPayArrng");

        Assert.Contains("#tv_arrangement_not_eligible_label \"Not eligible for a payment arrangement\"", screen);
        Assert.Contains("#tv_arrangement_not_eligible_desc \"There is no past due balance on this account.\"", screen);
        Assert.DoesNotContain("#btn_confirm", screen);
    }

    [Fact]
    public void CheckingAccountEnrolmentNeedsTheTermsAndEndsOnTheConfirmation()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap tvSetUpAutoPay");
        // The terms cover the form, so its routing field is not on screen until tv_cancel closes
        // them.
        Assert.DoesNotContain("#AutoPay_Routing", app.Execute("tap AutoPay_Download"));
        Assert.Contains("#AutoPay_Routing", app.Execute("tap tv_cancel"));
        // The Savings tab's terms lie over its form too.
        app.Execute("select tab_layout 1");
        Assert.DoesNotContain("#agreeBtn", app.Execute("tap tvDownload"));
        Assert.Contains("#agreeBtn", app.Execute("back"));
        app.Execute("select tab_layout 0");
        // Back past a later Savings and Checking pair returns to an earlier Checking form, which still enrols.
        app.Execute("select tab_layout 1");
        app.Execute("select tab_layout 0");
        app.Execute("back");
        Assert.Contains("#AutoPay_Routing", app.Execute("back"));
        // The confirmation masks the account number to its last four digits: 3216549870 shows as
        // ****9870.
        app.Execute("type AutoPay_Routing 122100024");
        app.Execute("type AutoPay_AccNumber 3216549870");

        // Both bank fields are filled but the terms box is not checked, so continuing stops on the
        // terms error.
        Assert.Contains("#tvTandCError \"Please accept the terms and conditions.\"", app.Execute("tap AutoPay_continue"));

        app.Execute("check AutoPay_checkbox");
        var confirmation = app.Execute("tap AutoPay_continue");
        Assert.Contains("#success_label \"You are enrolled in AutoPay\"", confirmation);
        Assert.Contains("#route_number \"122100024\"", confirmation);
        Assert.Contains("#bank_no \"****9870\"", confirmation);
        Assert.Contains("#outstanding_amount \"$171.27\"", confirmation);
        Assert.DoesNotContain("#success_label", app.Execute("tap print_message_text 0"));
        Assert.Contains("#success_label", app.Execute("tap tv_cancel"));
        // Once the account is enrolled, the home screen no longer offers the set-up link.
        Assert.DoesNotContain("#tvSetUpAutoPay", app.Execute("tap nav_home"));

        // AutoPay set up today can't be cancelled in the same session; after a new sign-in it can, which puts the account back.
        app.Execute("tap nav_pay");
        app.Execute("tap llUpdateAutoPay");
        Assert.Contains("#tv_cancel_autopay_error \"We could not cancel AutoPay. Please try again later.\"", app.Execute("tap ll_cancel_autopay"));
        // SignedIn restarts the app and signs in again, which starts a new session, and it
        // replaces app with the restarted host.
        AppHost.SignedIn(out app);
        app.Execute("tap nav_pay");
        app.Execute("tap llUpdateAutoPay");
        app.Execute("tap ll_cancel_autopay");
        Assert.Contains("#tv_cancel_need_to_pay \"You will need to pay your bills another way.\"", app.Execute("tap img_toggle_off"));
        // The set-up link comes back, so the default account ends this test unenrolled again.
        Assert.Contains("#tvSetUpAutoPay", app.Execute("tap nav_home"));
    }

    [Fact]
    public void EnrolledAccountPausesTheNextPaymentThenCancelsAutoPay()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap llAccountSelector");
        app.Execute("tap rvAccountsList 1");
        app.Execute("tap llEnrolledAutoPay");

        app.Execute("tap ll_pause_autopay");
        var paused = app.Execute("tap btn_pause_autopay");
        Assert.Contains("#tv_pause_confirm_title \"AutoPay paused\"", paused);
        // The due date is matched by pattern because the seed's dates are moved to today when it
        // loads, so the date differs from run to run.
        Assert.Matches("#tv_pause_autopay_balance \"Your balance of \\$206\\.70 is still due on \\d{2}/\\d{2}/\\d{4}\\.\"", paused);

        app.Execute("tap ll_cancel_autopay");
        var cancelled = app.Execute("tap img_toggle_off");
        Assert.Matches("#tv_cancel_autopay_due \"Your balance of \\$206\\.70 is due on \\d{2}/\\d{2}/\\d{4}\\.\"", cancelled);
        Assert.Contains("#tv_cancel_need_to_pay \"You will need to pay your bills another way.\"", cancelled);
        Assert.Contains(Garmenix.UtilityApi.UtilityApiServer.Log, l => l.Contains("AutoPay was cancelled for account 1000000002"));
    }
}
