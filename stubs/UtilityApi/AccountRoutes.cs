// Stand-in for the utility's servers: account dashboard, alerts, bills, estimated charges and bill PDFs.
using System.Globalization;
using System.Text;
using Garmenix.Com.Models.BudgetEnrolment;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.ViewBill;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class AccountRoutes
    {
        /// <summary>Energy price per kWh and the daily basic service charge.</summary>
        internal const decimal Rate = 0.1342m;
        internal const decimal DailyBasic = 12.50m / 30m;

        internal static void Map(WebApplication app)
        {
            app.MapGet(Routes.AccountDashboard, (HttpContext context) =>
            {
                var user = Api.User(context);
                var account = Api.AccountOf(user, context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    PaymentRoutes.Settle(account, user);
                    var premise = Api.PremiseOf(account, context.Request.Query["saId"]);
                    var lastPayment = account.Payments.OrderByDescending(p => p.Date).FirstOrDefault();
                    return Api.Json(new AccountDashboardResponse
                    {
                        AccountId = account.AccountId,
                        FriendlyName = premise.AddressLine1,
                        Address = premise.FullAddress,
                        PersonId = account.PersonId,
                        PremiseId = premise.PremiseId,
                        SaId = premise.Said,
                        SpId = "SP" + premise.Said,
                        SaStartDate = Api.Day(premise.RatePlanStart),
                        CustomerClass = account.CustomerClass,
                        CurrentBalance = Api.Money(account.Balance),
                        DueDate = account.Bills[0].DueDate.ToString("MM-dd-yyyy"),
                        LatestBillDetails = LatestBillDetails(account.Bills[0]),
                        CashOnly = account.CashOnly ? "Y" : "N",
                        DelinquentDebit = account.Delinquent > 0 ? Api.Money(account.Delinquent) : "0",
                        LastPaymentDate = lastPayment?.Date.ToString("MM-dd-yyyy") ?? "",
                        IsOnSeasHold = account.SeasonalHold ? "true" : "false",
                        IsAccountDisconnected = account.Disconnected,
                        IsAutoPayEligibleAndEnabled = !account.AutoPay.Enrolled && !account.CashOnly,
                        IsAutoPaySetupAndEnabled = account.AutoPay.Enrolled,
                        IsEnrolledInBudget = account.BudgetBilling.Enrolled,
                        IsSeveranceActive = account.SeveranceStart <= DateTime.Today,
                        SeveranceStartDate = account.SeveranceStart == null ? "" : Api.Day(account.SeveranceStart.Value),
                        BarcodeStr = account.Barcode,
                        BillPdfUrl = PdfUrl(context, account.Bills[0].BillId),
                        PremiseDetailsList = account.Premises.Select(p => new PremiseDetails
                        {
                            PremiseId = p.PremiseId,
                            SASPDetailList = new List<SASPDetails>
                            {
                                new SASPDetails
                                {
                                    SaId = p.Said,
                                    SaRatePlancCode = p.RatePlan,
                                    SaRatePlanDescription = Api.Data.Labels.TryGetValue(p.RatePlan, out var plan) ? plan : p.RatePlan,
                                    SaRatePlanEffDate = Api.Day(p.RatePlanStart),
                                    SaTypeCode = "E-RES",
                                    SaStatus = "Active",
                                    ServiceAddress = p.FullAddress,
                                    MeterType = Api.Data.Intervals.ContainsKey(p.MeterId) ? "AMI" : "",
                                    ProdMeterNumber = null,
                                },
                            },
                        }).ToList(),
                    });
                }
            });

            app.MapGet(Routes.CcbAlerts, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var response = new CcbAlertsResponse
                    {
                        Alerts = account.Alerts.Select(a => a.Description).ToList(),
                        PaAlerts = new List<string>(),
                        BudgetBillingAlerts = new List<string>(),
                        UsageAlerts = new List<CcbUsageAlert>(),
                    };
                    if (account.PaymentArrangement.Active)
                    {
                        response.PaAlerts.Add($"You have a payment arrangement with {account.PaymentArrangement.RemainingInstallments} installments of ${Api.Money(account.PaymentArrangement.InstallmentAmount)} left.");
                    }
                    else if (account.PaymentArrangement.Eligible && account.Delinquent > 0)
                    {
                        response.PaAlerts.Add("You may be eligible for a payment arrangement.");
                    }
                    if (account.BudgetBilling.Enrolled)
                    {
                        response.BudgetBillingAlerts.Add($"Your budget billing amount is ${Api.Money(account.BudgetBilling.Amount)} a month.");
                    }
                    var kwh = account.Bills.Take(2).Select(b => Kwh(account, b)).ToList();
                    if (kwh.Count > 1 && kwh[0] > kwh[1] * 1.2m)
                    {
                        response.UsageAlerts.Add(new CcbUsageAlert
                        {
                            Code = "DAL1",
                            Message = $"Your last bill used {kwh[0]:0} kWh, {(kwh[0] / kwh[1] - 1) * 100:0}% more than the bill before.",
                        });
                    }
                    return Api.Json(response);
                }
            });

            app.MapGet(Routes.BillDetails, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, context.Request.Query["saId"]);
                    var latest = account.Bills[0];
                    return Api.Json(new BillDetailsResponse
                    {
                        LatestBillDetails = LatestBillDetails(latest),
                        LatestBill = Summary(latest, premise),
                        PreviousBill = account.Bills.Count > 1 ? Summary(account.Bills[1], premise) : null,
                        PreviousYearSameMonthBill = account.Bills.Count > 12 ? Summary(account.Bills[12], premise) : null,
                    });
                }
            });

            app.MapGet(Routes.EstimatedCharges, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var premise = Api.PremiseOf(account, context.Request.Query["saId"]);
                    var start = account.Bills[0].PeriodEnd.Date.AddDays(1);
                    var readings = Api.Data.Intervals.TryGetValue(premise.MeterId, out var days)
                        ? days.Where(d => d.Date.Date >= start && d.Date.Date < DateTime.Today).ToList()
                        : new List<SeedDayReading>();
                    if (readings.Count == 0)
                    {
                        return Api.Json(new EstimatedChargesDetails
                        {
                            IneligibleReasons = new List<string> { "No readings in the current bill cycle yet" },
                        });
                    }
                    var total = readings.Sum(d => d.Kwh.Sum()) * Rate + readings.Count * DailyBasic;
                    return Api.Json(new EstimatedChargesDetails
                    {
                        AvgDailyChargeAmt = Api.Money(total / readings.Count),
                        BillingDays = readings.Count.ToString(CultureInfo.InvariantCulture),
                        IneligibleReasons = new List<string>(),
                        TotalChargeAmt = Api.Money(total),
                    });
                }
            });

            app.MapGet(Routes.BudgetEnrolment, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                return Api.Json(new BudgetEnrolmentDetailsResponse
                {
                    GetBudgetEnrolmentDetailsResponse = new GetBudgetEnrolmentDetailsResponse
                    {
                        GetBudgetEnrolmentDetailsRes = new GetBudgetEnrolmentDetailsRes { EligibleForBudget = account.BudgetBilling.Eligible ? "true" : "false" },
                    },
                });
            });

            app.MapGet(Routes.BillHistory, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    return Api.Json(new BillHistoryResponse
                    {
                        GetPaymentHistoryResponse = new GetPaymentHistoryResponse
                        {
                            GetPaymentHistoryRes = new GetPaymentHistoryRes
                            {
                                billPaymentHistoryList = account.Bills.OrderByDescending(b => b.BillDate).Select(b => new BillPaymentHistoryList
                                {
                                    Amount = "$" + Api.Money(b.Amount),
                                    BillId = b.BillId,
                                    BillPdfUrl = PdfUrl(context, b.BillId),
                                    Date = Api.Day(b.BillDate),
                                }).ToList(),
                            },
                        },
                    });
                }
            });

            app.MapGet(Routes.BillPdf, (HttpContext context) =>
            {
                var user = Api.User(context);
                string billId = context.Request.Query["billId"];
                lock (Api.Data)
                {
                    foreach (var account in user.Accounts.Select(Api.FindAccount).Where(a => a != null))
                    {
                        var bill = account.Bills.FirstOrDefault(b => b.BillId == billId);
                        if (bill != null)
                        {
                            var lines = new List<string>
                            {
                                "Garmenix Energy - Bill " + bill.BillId,
                                $"Account {account.AccountId}   {user.FirstName} {user.LastName}",
                                $"Bill date {bill.BillDate:MM/dd/yyyy}   Due {bill.DueDate:MM/dd/yyyy}",
                                $"Service period {bill.PeriodStart:MM/dd/yyyy} - {bill.PeriodEnd:MM/dd/yyyy}",
                            };
                            foreach (var service in bill.Services)
                            {
                                var premise = account.Premises.First(p => p.Said == service.Said);
                                lines.Add($"{premise.FullAddress}: {UsageRoutes.CycleUsage(premise, bill).Total:0.0} kWh  ${Api.Money(service.Amount)}");
                            }
                            lines.Add($"Total energy {Kwh(account, bill):0.0} kWh   Amount due ${Api.Money(bill.Amount)}");
                            return Results.Bytes(Pdf(lines), "application/pdf");
                        }
                    }
                }
                throw Api.Fail("Bill not found", 404);
            });

            app.MapGet(Routes.GenericPdf, (HttpContext context) =>
            {
                string url = context.Request.Query["url"];
                if (string.IsNullOrWhiteSpace(url))
                {
                    throw Api.Fail("url is required");
                }
                var name = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? Path.GetFileNameWithoutExtension(uri.AbsolutePath) : url;
                if (!Api.Data.Documents.TryGetValue(name, out var lines))
                {
                    throw Api.Fail("Document not found", 404);
                }
                return Results.Bytes(Pdf(new List<string> { "Garmenix Energy" }.Concat(lines).ToList()), "application/pdf");
            });
        }

        internal static string PdfUrl(HttpContext context, string billId)
        {
            return $"{context.Request.Scheme}://{context.Request.Host}/{Routes.BillPdf}?billId={Uri.EscapeDataString(billId)}";
        }

        static BillDetails LatestBillDetails(SeedBill latest) => new BillDetails
        {
            BillDate = Api.Day(latest.BillDate),
            BillDueDate = Api.Day(latest.DueDate),
            BillId = latest.BillId,
            BillPeriodBillingDays = Days(latest).ToString(CultureInfo.InvariantCulture),
        };

        internal static int Days(SeedBill bill) => (bill.PeriodEnd.Date - bill.PeriodStart.Date).Days + 1;

        /// <summary>A bill's kWh at all the account's premises, from the meter readings.</summary>
        private static decimal Kwh(SeedAccount account, SeedBill bill) => account.Premises.Sum(p => UsageRoutes.CycleUsage(p, bill).Total);

        /// <summary>The bill at the premise: its charges, and its kWh and demand from the meter readings as the usage history has them.</summary>
        private static BillSummary Summary(SeedBill bill, SeedPremise premise)
        {
            var amount = bill.Services.FirstOrDefault(s => s.Said == premise.Said)?.Amount ?? bill.Amount;
            var demand = UsageRoutes.Demand(premise, bill);
            var days = Days(bill);
            var month = bill.PeriodStart.Month;
            return new BillSummary
            {
                averageDailyChargeAmt = Api.Money(amount / days),
                AverageOutdoorTemperature = (70 + (int)(25 * Math.Cos((month - 7) / 12.0 * 2 * Math.PI))).ToString(CultureInfo.InvariantCulture),
                BillCycleDate = Api.Day(bill.PeriodEnd),
                BillDate = Api.Day(bill.BillDate),
                BillID = bill.BillId,
                BillingDays = days.ToString(CultureInfo.InvariantCulture),
                DemandChargeAmt = Api.Money(demand < 0 ? -1 : demand * premise.DemandRate),
                DemandUsg = Api.Money(demand),
                TotalChargeAmt = Api.Money(amount),
                TotalKWHUsg = UsageRoutes.Num(UsageRoutes.CycleUsage(premise, bill).Total),
            };
        }

        /// <summary>A one-page PDF showing the lines in Helvetica.</summary>
        internal static byte[] Pdf(List<string> lines)
        {
            var text = new StringBuilder("BT /F1 12 Tf 50 780 Td 16 TL\n");
            foreach (var line in lines)
            {
                text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            }
            text.Append("ET");
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 842] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append($"{offset:0000000000} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
