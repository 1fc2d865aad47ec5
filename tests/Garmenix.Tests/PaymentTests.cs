/*
 * Drives the signed-in app through text commands such as "tap", "type", "screen", "back" and
 * "dialog", and checks the screen text each command returns, where a view shows as its id after
 * "#" followed by its quoted text. The tests pay from a new bank account, check the amount and
 * bank-account rules, open the other ways to pay, and modify and cancel scheduled payments.
 * TapDate and PickDate need a date screen to be open already: they read its month heading, step to
 * the wanted month and tap the day. Row turns an amount into its index in the scheduled-payment
 * list, and rv_scheduled_payments taps use that index.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Garmenix.Device;

namespace Garmenix.Tests;

/// <summary>
/// Paying a bill, other ways to pay and scheduled payments. Payments are
/// dated after today, so no balance the other tests read changes.
/// </summary>
public class PaymentTests
{
    [Fact]
    public void PayingFromANewBankAccountSchedulesThePayment()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_pay");
        // The bill-total view is gone from the returned screen, so tapping llPayBankAcct has left
        // the page that shows it.
        Assert.DoesNotContain("#tvTotalBillAmount", app.Execute("tap llPayBankAcct"));
        // An amount of 0 is below the $1.00 lower bound, so the range message shows.
        Assert.Contains("Enter an amount between $1.00 and $500,000.00.", app.Execute("type etMakePmtAmount 0"));

        app.Execute("type etMakePmtAmount 42.10");
        app.Execute("tap tvDifferentBankAcct");
        app.Execute("tap tvbankType");
        app.Execute("tap bankTypelistview 0");
        app.Execute("type etRoutingNo 122105156");
        // The routing-number error appears in the screen returned by the next field's input, not
        // by the routing-number input itself.
        Assert.Contains("#tvRoutingNoErrMessage \"Please enter a valid 9-digit routing number.\"", app.Execute("type etBankAcctNo 55512345678"));
        // This routing number differs from the refused one only in its last digit and passes, so
        // btnNext moves on.
        app.Execute("type etRoutingNo 122105155");
        // The account number 55512345678 shows only its last four digits, "5678".
        Assert.Contains("#tvBankAccount \"Checking account ending in 5678\"", app.Execute("tap btnNext"));

        // Tomorrow is inside the 14 days before the due date, so no warning is expected when it is
        // picked.
        var day = DateTime.Today.AddDays(1);
        app.Execute("tap imgCalendar");
        // The bill is due in 14 days; a later date is warned about.
        Assert.Contains("The payment date is after your bill's due date.", TapDate(app, DateTime.Today.AddDays(15)));
        // PickDate goes back to tomorrow's month if needed, so the warned date from the line above
        // is not the one scheduled.
        PickDate(app, day);
        app.Execute("tap btnReviewPayment");
        var confirmed = app.Execute("tap btn_confirm_payment");
        Assert.Contains("#headerName \"Payment confirmed\"", confirmed);
        Assert.Contains("#paymentAmount \"$42.10\"", confirmed);
        // A new payment gets an "S" followed by digits as its confirmation number.
        Assert.Matches("#confirmNo \"S\\d+\"", confirmed);

        // The confirmation asks for the store review 1.5 s after it shows.
        var review = confirmed;
        // The loop polls every 100 ms for up to 10 seconds and stops once the review line shows.
        // It appends each screen so the line is kept no matter which call reports it.
        for (var until = DateTime.UtcNow.AddSeconds(10); !review.Contains("opened: in-app review flow") && DateTime.UtcNow < until; Thread.Sleep(100))
        {
            review += app.Execute("screen");
        }
        var dashboard = app.Execute("tap nav_home");
        // A single match across the confirmation, the polls, the dashboard and one more screen
        // means the review flow opened once, on the home activity, and not again on leaving the
        // confirmation.
        Assert.Single(Regex.Matches(review + dashboard + app.Execute("screen"), "opened: in-app review flow on HomePageDummyActivity"));
        // The dashboard phrases scheduled payments either as a count or as the next date, so both
        // forms are accepted.
        Assert.Matches("#tvScheduledPayment \"(You have \\d+ scheduled payments|Your next scheduled payment is on .+)\"", dashboard);
        var schedule = app.Execute("tap llScheduledPayment");
        // The list shows dates as MM/dd/yyyy in the invariant culture, so the picked day is
        // formatted the same way to match it.
        Assert.Contains("#tv_billDueDateTV \"" + day.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "\"", schedule);
        Assert.Contains("#tv_amountTv \"$42.10\"", schedule);
    }

    [Fact]
    public void AmountEmptiedAfterAReviewIsNotReviewed()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_pay");
        app.Execute("tap llPayBankAcct");
        app.Execute("type etMakePmtAmount 42.10");
        // The review screen shows the typed amount with a trailing space.
        Assert.Contains("#etBillAmount \"42.10 \"", app.Execute("tap btnReviewPayment"));
        app.Execute("back");
        // A type command with no text empties the field.
        app.Execute("type etMakePmtAmount");
        var review = app.Execute("tap btnReviewPayment");
        Assert.Contains("Enter an amount between $1.00 and $500,000.00.", review);
        // With the amount emptied, the review screen is not reached.
        Assert.DoesNotContain("#etBillAmount", review);
    }

    [Fact]
    public void NewBankAccountNeedsAValidNumberAndAType()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_pay");
        app.Execute("tap llPayBankAcct");
        app.Execute("tap tvDifferentBankAcct");
        app.Execute("type etRoutingNo 021000021");
        app.Execute("type etBankAcctNo 12345");

        // Five digits is one below the 6 to 17 range.
        Assert.Contains("#tvAccountNoerrMessage \"Enter a bank account number of 6 to 17 characters.\"", app.Execute("tap btnNext"));
        app.Execute("type etBankAcctNo 123456");
        // Six digits meets the lower bound, so the next check, the account type that was never
        // chosen, is what fails.
        Assert.Contains("Please select a bank account type.", app.Execute("tap btnNext"));
    }

    [Fact]
    public void OtherWaysToPayOpenTheProcessorTheBarcodeAndTheLocators()
    {
        AppHost.SignedIn(out var app);
        var pay = app.Execute("tap nav_pay");
        Assert.DoesNotContain("#tvCashOnly", pay);
        // The pattern needs the TextView on the line right after llUpdateText.
        Assert.Matches("#llUpdateText\\n\\s+TextView \"Find a payment location\"", pay);

        Assert.Contains("dialog: Leaving the Garmenix app", app.Execute("tap llPayCreditDebit"));
        // The card processor opens only after the leave-app dialog is allowed. Its URL carries a
        // session id, account 1000000001 and mode P.
        Assert.Matches("opened: http://127.0.0.1:\\d+/processor/card\\?session=PMTUS\\d+&accountId=1000000001&mode=P", app.Execute("dialog Allow"));
        app.Execute("tap llUpdateText");
        Assert.Contains("opened: https://www.checkfreepay.com/en/payment-locator.html", app.Execute("dialog Allow"));
        // The assistance link opens at once, with no leave-app dialog.
        Assert.Contains("opened: https://www.utility.example/assistance-programs", app.Execute("tap llAssistanceCard"));

        var barcode = app.Execute("tap llPayInPersonBarCode");
        Assert.Contains("#tvBarcodeCode \"7720001000000001\"", barcode);
        // CODE_128 of 16 digits: start, 8 digit pairs, check and stop symbols make 34 bars.
        Assert.Matches("#ivBarCode bitmap \\d+x\\d+, 34 bars", barcode);
        // The barcode screen replaces the pay options, and back brings them back.
        Assert.DoesNotContain("#llPayBankAcct", barcode);
        Assert.Contains("#tvSaved \"Barcode saved to your photos.\"", app.Execute("tap btnSave"));
        Assert.Contains("#llPayBankAcct", app.Execute("back"));

        // mlee's account takes cash only.
        var cashHome = AppHost.SignedIn(out var cash, "mlee", "Desert!99");
        Assert.Contains("#tvCashBudgetType \"Cash only \"", cashHome);
        Assert.DoesNotContain("#tvSetUpAutoPay", cashHome);
        var cashPay = cash.Execute("tap nav_pay");
        Assert.Contains("#tvCashOnly \"Cash only\"", cashPay);
        Assert.DoesNotContain("#llPayBankAcct", cashPay);
    }

    [Fact]
    public void ModifyingAScheduledPaymentChangesAmountAndDate()
    {
        AppHost.SignedIn(out var app);
        var list = app.Execute("tap llScheduledPayment");
        Assert.Matches("#ll_edit\\n\\s+TextView #tv_amt \"Amount: \"", list);
        // Row gives the index of the $50.00 row in the list, and tapping that row opens the modify
        // screen.
        var modify = app.Execute($"tap rv_scheduled_payments {Row(list, "$50.00")}");
        Assert.Contains("#currency \"$\"", modify);
        Assert.DoesNotContain("#rv_scheduled_payments", modify);
        app.Execute("tap iv_close");
        // The row index is worked out again from a fresh screen once the modify screen is closed.
        app.Execute($"tap rv_scheduled_payments {Row(app.Execute("screen"), "$50.00")}");
        app.Execute("type et_stepbill_amount 0");
        // The modify screen refuses 0 with its own message, not the range message of a new
        // payment.
        Assert.Contains("Please enter a valid amount.", app.Execute("tap btn_review_pay"));

        var day = DateTime.Today.AddDays(2);
        app.Execute("type et_stepbill_amount 65.43");
        app.Execute("tap iv_calendar");
        PickDate(app, day);
        app.Execute("tap btn_review_pay");
        var confirmed = app.Execute("tap btn_confirm_payment");
        Assert.Contains("#paymentAmount \"$65.43\"", confirmed);
        // A fixed confirmation number is expected here, not the "S" and digits pattern checked for
        // a new payment.
        Assert.Contains("#confirmNo \"S2025061501\"", confirmed);

        app.Execute("tap nav_pay");
        // The pay tab opens the same schedule list through llSchedulePayment, a different id from
        // the dashboard's llScheduledPayment.
        var schedule = app.Execute("tap llSchedulePayment");
        var row = Row(schedule, "$65.43");
        // The due dates are matched by the row index of the amount, which relies on date and
        // amount views listing rows in the same order.
        Assert.Equal(day.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), Regex.Matches(schedule, "#tv_billDueDateTV \"([^\"]+)\"")[row].Groups[1].Value);
        // The old $50.00 row is gone, so modifying replaced the payment rather than adding one.
        Assert.DoesNotContain("#tv_amountTv \"$50.00\"", schedule);

        // A guest on the account sees it as another user's payment and cannot open it.
        AppHost.SignedIn(out var guest, "dsmith", "Garden#2025");
        var shown = guest.Execute("tap llScheduledPayment");
        Assert.Contains("#tv_title \"Scheduled payments\"", shown);
        Assert.Contains("#tv_schedulerIdentifier_TV \"Scheduled by another user\"", shown);
        // The guest's tap does not open the amount editor.
        Assert.DoesNotContain("#et_stepbill_amount", guest.Execute($"tap rv_scheduled_payments {Row(shown, "$65.43")}"));
    }

    [Fact]
    public void CancellingAScheduledPaymentRemovesIt()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_pay");
        var add = app.Execute("tap llPayBankAcct");
        Assert.Matches("#llSchedulePaymentTap\\n\\s+TextView #tvSchdleBillAmt \"You have", add);
        Assert.Contains("#tvDollarSymbol \"$\"", add);
        app.Execute("type etMakePmtAmount 13.57");
        // The whole heading line is kept so the next assert can show it is unchanged after day 46
        // is tapped.
        var heading = Regex.Match(app.Execute("tap imgCalendar"), "#tv_schedule_date \"[^\"]+\"").Value;
        // Days past the 45 the calendar offers are greyed and can't be picked.
        Assert.Contains(heading, TapDate(app, DateTime.Today.AddDays(46)));
        PickDate(app, DateTime.Today.AddDays(3));
        Assert.Matches("#llBillAmount\\n\\s+TextView #tvDollarSymbol \"\\$\"\\n\\s+EditText #etBillAmount \"13.57 \"", app.Execute("tap btnReviewPayment"));
        // The reference is kept so the cancellation can be matched to this payment.
        var reference = Regex.Match(app.Execute("tap btn_confirm_payment"), "#confirmNo \"(S\\d+)\"").Groups[1].Value;
        // Settings hides the confirmation, and back returns to it with the same reference.
        Assert.DoesNotContain("#confirmNo", app.Execute("tap ivSettings"));
        Assert.Contains($"#confirmNo \"{reference}\"", app.Execute("back"));
        app.Execute("tap ivSettings");
        app.Execute($"tap rv_scheduled_payments {Row(app.Execute("tap llSchedulePayment"), "$13.57")}");

        // Tapping tvCancPayment only asks for confirmation; tapping cancelpayment then cancels.
        Assert.Contains("will be cancelled.", app.Execute("tap tvCancPayment"));
        var cancelled = app.Execute("tap cancelpayment");
        Assert.Contains("#headerName \"Payment cancelled\"", cancelled);
        Assert.Contains($"#confirmNo \"{reference}\"", cancelled);

        app.Execute("tap nav_pay");
        // The cancelled amount is gone from the schedule list.
        Assert.DoesNotContain("$13.57", app.Execute("tap llSchedulePayment"));
    }

    /// <summary>On the open date screen: moves to the month of the day, taps it and schedules.</summary>
    static void PickDate(DeviceHost app, DateTime day)
    {
        // The date is scheduled with button_schedule only after TapDate has moved to the day's
        // month and tapped the day.
        TapDate(app, day);
        app.Execute("tap button_schedule");
    }

    /// <summary>On the open date screen: moves to the month of the day and taps it; returns the screen.</summary>
    static string TapDate(DeviceHost app, DateTime day)
    {
        // The first of the month is the target the shown month is stepped toward.
        var month = new DateTime(day.Year, day.Month, 1);
        // The month shown is read from #tv_date in "MMMM yyyy" form, invariant culture, as the
        // first of that month.
        var shown = DateTime.ParseExact(Regex.Match(app.Execute("screen"), "#tv_date \"([^\"]+)\"").Groups[1].Value, "MMMM yyyy", CultureInfo.InvariantCulture);
        // Each tap is taken to move one month. At most one of the two loops runs, and both stop
        // when the shown month equals the target.
        for (; shown < month; shown = shown.AddMonths(1)) app.Execute("tap btnright");
        for (; shown > month; shown = shown.AddMonths(-1)) app.Execute("tap btnleft");
        // Cells start on the Sunday before the 1st (Sunday is 0). For a month whose 1st is a
        // Wednesday (3), day 10 is cell 3 + 10 - 1 = 12.
        return app.Execute($"tap CalendarCellTextView {(int)month.DayOfWeek + day.Day - 1}");
    }

    /// <summary>The row of the schedule list that shows the amount.</summary>
    static int Row(string schedule, string amount)
    {
        // Amounts are collected in list order from the #tv_amountTv views.
        var amounts = Regex.Matches(schedule, "#tv_amountTv \"([^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
        Assert.Contains(amount, amounts);
        // If an amount appears twice, the first row is returned.
        return amounts.IndexOf(amount);
    }
}
