/*
 * Drives the signed-in app through the current bill and the bill history, reading each screen text
 * that Execute returns for view ids and strings. The first test takes the saved file name out of
 * the PDF viewer URL and then goes offline. The second checks the order of the history amounts,
 * opens a past bill, and repeats this after an account switch. Each Execute acts on the screen the
 * previous one left, so the order of taps matters.
 */
namespace Garmenix.Tests;

/// <summary>
/// The current bill PDF and the bill history of the dashboard.
/// </summary>
public class BillTests
{
    [Fact]
    public void CurrentBillShowsItsSavedPdfAndNeedsTheInternet()
    {
        AppHost.SignedIn(out var app);

        var screen = app.Execute("tap btnCurrentBill");

        Assert.Contains("WebView #vu_viewbill url=file:///android_asset/pdfjs/web/viewer.html?file=", screen);
        // The viewer URL puts the local path after ?file= and may add a #fragment, so splitting on
        // both leaves only the path. For example, "viewer.html?file=/x/Bill.pdf#page=1" yields
        // "/x/Bill.pdf".
        var saved = screen.Split("?file=")[1].Split('#')[0];
        Assert.Equal("Bill.pdf", Path.GetFileName(saved));
        Assert.Contains("pdf=\"Garmenix Energy - Bill B001202506", screen);
        Assert.Contains("Amount due $171.27\"", screen);
        Assert.DoesNotContain("#tv_billSummaryTitle", screen);

        // Cancel closes the viewer, so the later tap reaches the dashboard button again.
        app.Execute("tap tv_cancel");
        app.Execute("offline");
        screen = app.Execute("tap btnCurrentBill");
        Assert.Contains("#tvErrorMessage \"No internet connection.", screen);
        Assert.DoesNotContain("#vu_viewbill", screen);
    }

    [Fact]
    public void BillHistoryListsNewestFirstAndOpensAPastBill()
    {
        Assert.DoesNotContain("#billHistoryViewPager", AppHost.SignedIn(out var app));

        var screen = app.Execute("tap rlBillHistoryHeader");
        // Maps each expected amount to its position in the screen text; -1 marks a missing amount.
        var amounts = new[] { "\"$171.27\"", "\"$150.25\"", "\"$159.03\"", "\"$132.68\"" }.Select(a => screen.IndexOf("#tv_bill_amount_value " + a)).ToList();
        Assert.DoesNotContain(-1, amounts);
        // Positions that already equal their sorted copy prove the listed order; for example, [10,
        // 40, 70, 100] passes and [40, 10, 70, 100] fails.
        Assert.Equal(amounts.OrderBy(i => i), amounts);
        Assert.Contains("#tv_view_bill \"View bill\"", screen);
        Assert.Matches("#billHistoryIndicator\\s+TextView \"•\"", screen);

        // Row 2 is the third listed bill, which matches the third amount, $159.03, asserted next.
        screen = app.Execute("tap recyclerView 2");
        Assert.Contains("pdf=\"Garmenix Energy - Bill B001202504", screen);
        Assert.Contains("Amount due $159.03\"", screen);
        Assert.DoesNotContain("#rlBillHistoryHeader", screen);

        // After a switch the history holds the other account's own bills.
        app.Execute("tap tv_cancel");
        app.Execute("tap llAccountSelector");
        app.Execute("tap rvAccountsList 1");
        app.Execute("tap rlBillHistoryHeader");
        // Page 1 of the pager holds the switched account's bills, and row 2 is then opened on that
        // page.
        app.Execute("select billHistoryViewPager 1");
        Assert.Contains("pdf=\"Garmenix Energy - Bill B002202412", app.Execute("tap recyclerView 2"));
    }
}
