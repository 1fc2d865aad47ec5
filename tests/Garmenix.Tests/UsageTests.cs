using System.Globalization;
using System.Text.RegularExpressions;

namespace Garmenix.Tests;

/// <summary>
/// Usage tab and its daily, monthly and yearly charts. The seed's hourly readings end yesterday:
/// yesterday sums to 42.167 kWh, the latest bill cycle to 984.222 kWh and the part of the cycle
/// before it that has readings to 570.479 kWh.
/// </summary>
public class UsageTests
{
    static Garmenix.Device.DeviceHost DetailedUsage()
    {
        AppHost.SignedIn(out var app);
        app.Execute("tap nav_usage");
        Assert.DoesNotContain("#firstCard", app.Execute("tap options_layout1"));
        return app;
    }

    [Fact]
    public void OverviewShowsTheLatestBillsUsageInOneChart()
    {
        AppHost.SignedIn(out var app);
        var overview = app.Execute("tap nav_usage");

        Assert.Contains("#txtTotalEnergyUsageValue \"984\"", overview);
        // Last year's bill at the premise has 716.6 kWh in its monthly reading.
        Assert.Contains("#txtTotalEnergyUsageAvg \"+267.60 kWh\"", overview);
        Assert.Single(Regex.Matches(overview, "series DoughnutSeries: OnPeak="));
        Assert.Contains("#detailedUsageButton", overview);
        Assert.DoesNotContain("#fifthLayout", overview);
        Assert.Matches("( +)LinearLayout #options_layout2\n\\1  TextView \"Ways to save energy\"", overview);
        Assert.DoesNotContain("#firstCard", app.Execute("tap options_layout2"));
        Assert.Contains("#firstCard", app.Execute("back"));

        // 1000000002's premise is on a demand plan: the cycle's highest hour at $8.40 a kW.
        app.Execute("tap nav_home");
        app.Execute("tap llAccountSelector");
        app.Execute("tap rvAccountsList 1");
        var demand = app.Execute("tap nav_usage");
        Assert.Contains("#txtpeakHrOrIntrvlUsgVal \"3.79 kW\"", demand);
        Assert.Contains("#txtpeakHrUsgOrChrgsCost \"$31.85\"", demand);
    }

    [Fact]
    public void ChargesLowerThanLastYearsReadAsADecrease()
    {
        AppHost.SignedIn(out var app, "mlee", "Desert!99");
        Assert.Contains("#avgTotalChargeCost \"-$1.54\"", app.Execute("tap nav_usage"));
    }

    [Fact]
    public void DailyChartShowsYesterdaysHoursAndTodayHasNoData()
    {
        var app = DetailedUsage();
        var daily = app.Execute("screen");
        if (DateTime.Now.Hour < 8)
        {
            // Before 8 AM the app asks for nothing and says so.
            Assert.Contains("#nousagetime8am \"Today's usage is available after 8 AM.\"", daily);
            return;
        }
        Assert.Contains("#totalUsageKwh \"42.16\"", daily);
        Assert.Contains("series BarSeries Value0: 12:00 AM=", daily);

        var picker = app.Execute("tap selDateIcon");
        Assert.Contains("#frag_close_multi \"Close\"", picker);
        Assert.DoesNotContain("#daily_scroll", picker);
        Assert.Contains("#daily_scroll", app.Execute("tap frag_close_multi"));

        // The picker shows yesterday's month; its cells start on the Sunday before the 1st.
        var yesterday = DateTime.Today.AddDays(-1);
        var first = new DateTime(yesterday.Year, yesterday.Month, 1);
        app.Execute("tap selDateIcon");
        var cell = (int)first.DayOfWeek + DateTime.Today.Day - 1;
        if (DateTime.Today.Month != yesterday.Month)
        {
            app.Execute("tap btnright");
            cell = (int)DateTime.Today.AddDays(1 - DateTime.Today.Day).DayOfWeek;
        }
        if (DateTime.Today.AddDays(1).Month == DateTime.Today.Month)
        {
            // Tomorrow is greyed and can't be picked: the picker stays open.
            Assert.Contains("#custom_calendar", app.Execute($"tap tvDateValue {cell + 1}"));
        }
        var today = app.Execute($"tap tvDateValue {cell}");

        Assert.Contains($"#fromDate \"{DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}\"", today);
        Assert.Contains("#nousagetime \"No usage data available for this time\"", today);
        Assert.Contains("#totalUsageKwh \"0.00\"", today);
    }

    [Fact]
    public void MonthlyChartSumsEachDayAndTheArrowGoesToThePreviousCycle()
    {
        var app = DetailedUsage();
        var latest = app.Execute("select tabs 1");
        Assert.Contains("#totalUsageKwh \"984.22\"", latest);
        Assert.DoesNotContain("#noDataMessageTextviewv", latest);

        app.Execute("offline");
        Assert.Contains("#tvErrorMessage \"No internet connection. Please check your connection and try again.\"", app.Execute("tap monthlyLeft"));
        app.Execute("online");
        app.Execute("tap monthlyRight");

        var previous = app.Execute("tap monthlyLeft");
        Assert.Contains("#totalUsageKwh \"570.47\"", previous);
        Assert.Contains("#monthlyRight", previous);

        // A greyed day after the cycle can't be picked: no day of the picker changes.
        var picker = app.Execute("tap selDateIcon");
        Assert.DoesNotContain("#monthlyScrollView", picker);
        var days = GreyedDays(picker);
        Assert.Equal(days, GreyedDays(app.Execute($"tap monthlyCalendarCellText {days.IndexOf(true, days.IndexOf(false))}")));
        Assert.Contains("#monthlyScrollView", app.Execute("tap tvClose"));
    }

    [Fact]
    public void YearlyChartShowsTheBilledUsageOfTheYear()
    {
        var app = DetailedUsage();
        var yearly = app.Execute("select tabs 2");

        Assert.Contains("#txtFromDate", yearly);
        // The bars run in date order: the latest bill is the last one and the summary's month,
        // off-peak plus on-peak is the cycle's 984.2 kWh.
        Assert.Contains("#txtTotalUsagekWh \"984.20\"", yearly);
        var offPeak = Regex.Match(yearly, @"Value0: .*=([\d.]+)\n").Groups[1].Value;
        var onPeak = Regex.Match(yearly, @"Value1: .*=([\d.]+)\n").Groups[1].Value;
        Assert.Equal(984.2, double.Parse(offPeak, CultureInfo.InvariantCulture) + double.Parse(onPeak, CultureInfo.InvariantCulture), 1);
        Assert.DoesNotContain("#txtNoData", yearly);
        Assert.Contains("#firstCard", app.Execute("back"));
    }

    /// <summary>Whether each day of the open monthly picker is greyed.</summary>
    static List<bool> GreyedDays(string screen) =>
        Regex.Matches(screen, "#monthlyCalendarCellText \"\\d+\"( \\[disabled\\])?").Select(m => m.Groups[1].Success).ToList();
}
