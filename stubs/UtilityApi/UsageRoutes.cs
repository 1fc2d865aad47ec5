// Stand-in for the utility's meter-data servers: usage summed from the stored readings by hour, day and bill cycle.
using System.Globalization;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class UsageRoutes
    {
        /// <summary>Share of a day's energy used on-peak (4pm-7pm weekdays) when only a monthly reading exists.</summary>
        private const decimal OnPeakShare = 0.22m;

        internal static void Map(WebApplication app)
        {
            app.MapGet(Routes.BilledUsageHistory, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, context.Request.Query["saId"]);
                    var bills = account.Bills.OrderByDescending(b => b.BillDate).Take(25).OrderBy(b => b.BillDate).Select(bill =>
                    {
                        var (total, onPeak) = CycleUsage(premise, bill);
                        return new Bill
                        {
                            BillCycleDate = Api.Day(bill.PeriodEnd),
                            BillCycleEndDate = Api.Day(bill.BillDate),
                            BillCycleStartDate = Api.Day(bill.PeriodStart),
                            BillID = bill.BillId,
                            BillingDays = AccountRoutes.Days(bill).ToString(CultureInfo.InvariantCulture),
                            DemandUsg = Api.Money(Demand(premise, bill)),
                            OnPeakUsg = Num(onPeak),
                            OffPeakUsg = Num(total - onPeak),
                            OvernightPeakUsg = "0",
                            SuperOffPeakUsg = "0",
                            OnPeakCreditkWh = "0",
                            OffPeakCreditkWh = "0",
                            TotalCreditkWh = "0",
                            TotalUsg = Num(total),
                        };
                    }).ToList();
                    return Api.Json(bills);
                }
            });

            app.MapGet(Routes.BillingReadUsage, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, context.Request.Query["saId"]);
                    var peak = PeakDemand(premise, account.Bills[0].PeriodEnd.AddDays(1), DateTime.Today);
                    return Api.Json(new BillingReadUsageResponse
                    {
                        PeakIntervalDemand = peak == null ? "" : Api.Money(peak.Value.Kw),
                        PeakIntervalTimeLine = peak == null ? "" : $"{peak.Value.At:MM/dd/yyyy h:mm tt} - {peak.Value.At.AddHours(1):h:mm tt}",
                    });
                }
            });

            app.MapGet(Routes.IntervalUsage, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                var query = context.Request.Query;
                var energyFrom = string.Equals(query["isEnergyFrom"], "true", StringComparison.OrdinalIgnoreCase);
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, query["saId"]);
                    var readings = Api.Data.Intervals.TryGetValue(premise.MeterId, out var list) ? list : new List<SeedDayReading>();
                    var data = new IntervalUsageModelResponseData { DailyRatePlansUsage = new List<DailyRatePlansUsage>(), UsageByDate = new List<UsageByToDate>() };
                    if (string.Equals(query["displayType"], "D", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!DateTime.TryParseExact(query["billDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day))
                        {
                            throw Api.Fail("billDate must be yyyy-MM-dd");
                        }
                        var reading = readings.FirstOrDefault(r => r.Date.Date == day.Date);
                        if (reading != null)
                        {
                            for (var hour = 0; hour < reading.Kwh.Count; hour++)
                            {
                                var kwh = energyFrom ? 0 : reading.Kwh[hour];
                                var on = IsOnPeak(day, hour);
                                data.DailyRatePlansUsage.Add(new DailyRatePlansUsage
                                {
                                    IsMissing = false,
                                    Time = day.AddHours(hour).ToString("yyyy-MM-ddTHH:mm:ss"),
                                    TotalUsage = kwh,
                                    OnPeakUsage = on ? kwh : 0,
                                    OffPeakUsage = on ? 0 : kwh,
                                    OtherPeakUsage = 0,
                                    OvernightPeakUsage = 0,
                                    ProdMeterTotalUsage = 0,
                                });
                            }
                            data.CurrentTotalUsage = data.DailyRatePlansUsage.Sum(u => u.TotalUsage);
                        }
                    }
                    else
                    {
                        // The current cycle runs from the latest bill's first day to yesterday (the billed
                        // cycle and the days since); the previous one is the bill before it, or the one
                        // billed on billDate when it is given.
                        var bills = account.Bills.OrderByDescending(b => b.BillDate).ToList();
                        DateTime start, end;
                        if (string.Equals(query["isCurrentCycle"], "true", StringComparison.OrdinalIgnoreCase))
                        {
                            start = bills.Count > 0 ? bills[0].PeriodStart.Date : premise.RatePlanStart.Date;
                            end = DateTime.Today.AddDays(-1);
                        }
                        else
                        {
                            DateTime.TryParseExact(query["billDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var billDate);
                            var bill = bills.FirstOrDefault(b => b.BillDate.Date == billDate.Date || b.PeriodEnd.Date == billDate.Date) ?? bills.Skip(1).FirstOrDefault() ?? bills.FirstOrDefault();
                            start = bill?.PeriodStart.Date ?? DateTime.Today;
                            end = bill?.PeriodEnd.Date ?? DateTime.Today.AddDays(-1);
                        }
                        for (var day = start; day <= end; day = day.AddDays(1))
                        {
                            var reading = readings.FirstOrDefault(r => r.Date.Date == day);
                            if (reading == null)
                            {
                                data.UsageByDate.Add(new UsageByToDate { Date = Api.Day(day), IsMissing = true, AvgTemp = Temperature(day) });
                                continue;
                            }
                            var on = energyFrom ? 0 : Enumerable.Range(0, reading.Kwh.Count).Where(h => IsOnPeak(day, h)).Sum(h => reading.Kwh[h]);
                            var total = energyFrom ? 0 : reading.Kwh.Sum();
                            data.UsageByDate.Add(new UsageByToDate
                            {
                                Date = Api.Day(day),
                                IsMissing = false,
                                AvgTemp = Temperature(day),
                                TotalUsage = total,
                                OnPeakUsage = on,
                                OffPeakUsage = total - on,
                                OtherPeakUsage = 0,
                                OvernightPeakUsage = 0,
                                ProdMeterTotalUsage = 0,
                            });
                        }
                        data.CurrentTotalUsage = data.UsageByDate.Sum(u => u.TotalUsage ?? 0);
                    }
                    return Api.Json(new IntervalUsageModelResponse { IntervalUsageModelResponseDataObj = data });
                }
            });
        }

        internal static string Num(decimal value) => Math.Round(value, 1).ToString("0.0", CultureInfo.InvariantCulture);

        private static bool IsOnPeak(DateTime day, int hour) => day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && hour >= 16 && hour < 19;

        private static decimal Temperature(DateTime day) => Math.Round(72m + 22m * (decimal)Math.Cos((day.DayOfYear - 196) / 365.0 * 2 * Math.PI), 0);

        /// <summary>Total and on-peak kWh of a bill cycle at the premise: hourly readings where stored, else the monthly meter reading.</summary>
        internal static (decimal Total, decimal OnPeak) CycleUsage(SeedPremise premise, SeedBill bill)
        {
            var readings = Api.Data.Intervals.TryGetValue(premise.MeterId, out var list)
                ? list.Where(r => r.Date.Date >= bill.PeriodStart.Date && r.Date.Date <= bill.PeriodEnd.Date).ToList()
                : new List<SeedDayReading>();
            if (readings.Count >= AccountRoutes.Days(bill))
            {
                var on = readings.Sum(r => Enumerable.Range(0, r.Kwh.Count).Where(h => IsOnPeak(r.Date, h)).Sum(h => r.Kwh[h]));
                return (readings.Sum(r => r.Kwh.Sum()), on);
            }
            var month = Api.Data.MonthlyReadings.TryGetValue(premise.MeterId, out var months)
                ? months.FirstOrDefault(m => m.Month == bill.PeriodStart.ToString("yyyy-MM"))
                : null;
            var total = month?.Kwh ?? 0;
            return (total, total * OnPeakShare);
        }

        /// <summary>A bill cycle's peak demand in kW at the premise; -1 without hourly readings.</summary>
        internal static decimal Demand(SeedPremise premise, SeedBill bill) => PeakDemand(premise, bill.PeriodStart, bill.PeriodEnd)?.Kw ?? -1;

        /// <summary>The highest hourly reading (kW over the hour) between two days, and when it began.</summary>
        private static (decimal Kw, DateTime At)? PeakDemand(SeedPremise premise, DateTime from, DateTime to)
        {
            if (!Api.Data.Intervals.TryGetValue(premise.MeterId, out var list))
            {
                return null;
            }
            (decimal Kw, DateTime At)? best = null;
            foreach (var reading in list.Where(r => r.Date.Date >= from.Date && r.Date.Date <= to.Date))
            {
                for (var hour = 0; hour < reading.Kwh.Count; hour++)
                {
                    if (best == null || reading.Kwh[hour] > best.Value.Kw)
                    {
                        best = (reading.Kwh[hour], reading.Date.Date.AddHours(hour));
                    }
                }
            }
            return best;
        }
    }
}
