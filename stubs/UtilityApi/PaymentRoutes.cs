// Stand-in for the utility's payment servers: scheduled payments, bank checks, arrangements, AutoPay, card processor sessions.
using System.Globalization;
using Garmenix.Com.Models;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Models.PaymentUS;
using Garmenix.Com.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Garmenix.UtilityApi
{
    internal static class PaymentRoutes
    {
        private const string CardPage = "processor/card";

        private static readonly Dictionary<string, string> Banks = new Dictionary<string, string>
        {
            ["021000021"] = "JPMorgan Chase Bank",
            ["011000015"] = "Federal Reserve Bank of Boston",
            ["122105155"] = "Wells Fargo Bank Arizona",
            ["122100024"] = "JPMorgan Chase Bank Arizona",
            ["122101706"] = "Bank of America Arizona",
            ["026009593"] = "Bank of America",
        };

        internal static void Map(WebApplication app)
        {
            app.MapGet(Routes.PaymentSchedule, (HttpContext context) =>
            {
                var user = Api.User(context);
                var account = Api.AccountOf(user, context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    Settle(account, user);
                    var details = account.ScheduledPayments.OrderBy(p => p.Date).Select(Detail).ToList();
                    if (account.AutoPay.Enrolled && !account.AutoPay.Paused && account.Balance > 0)
                    {
                        details.Add(new PaymentDetail
                        {
                            BankAccountInfo = new SavedBankAcctInfo { AccountNumber = Mask(account.AutoPay.AccountNumber), RoutingNumber = account.AutoPay.RoutingNumber, PaymentType = account.AutoPay.PaymentType },
                            PaymentAmount = Api.Money(account.Balance),
                            PaymentDate = Api.Day(account.Bills[0].DueDate),
                            PaymentType = account.AutoPay.PaymentType,
                            ReferenceId = "AP" + account.AccountId,
                            Source = "CCB",
                            WebUserId = user.Username,
                        });
                    }
                    return Api.Json(Schedule(details));
                }
            });

            app.MapPost(Routes.ManagePaymentSchedule, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<PaymentScheduleRequest>(context))?.ManagePaymentScheduleRequest?.ManagePaymentScheduleReq
                    ?? throw Api.Fail("ManagePaymentScheduleReq is required");
                if (request.AddPaymentSchedule != null)
                {
                    return Api.Json(Schedule(new List<PaymentDetail> { Add(user, request.AddPaymentSchedule) }));
                }
                if (request.UpdatePaymentSchedule != null)
                {
                    return Api.Json(Schedule(new List<PaymentDetail> { Update(user, request.UpdatePaymentSchedule) }));
                }
                if (request.CancelPaymentSchedule != null)
                {
                    var cancel = request.CancelPaymentSchedule;
                    var account = Api.AccountOf(user, cancel.AccountId);
                    lock (Api.Data)
                    {
                        var payment = account.ScheduledPayments.FirstOrDefault(p => p.ReferenceId == cancel.ReferenceId)
                            ?? throw Api.Fail("Scheduled payment not found", 404);
                        account.ScheduledPayments.Remove(payment);
                        UtilityApiServer.Write($"EMAIL to {user.Email}: your scheduled payment {payment.ReferenceId} of ${Api.Money(payment.Amount)} on {payment.Date:MM/dd/yyyy} was cancelled");
                        return Api.Json(Schedule(new List<PaymentDetail> { Detail(payment) }));
                    }
                }
                throw Api.Fail("Nothing to add, update or cancel");
            });

            app.MapGet(Routes.LastUsedBankAccount, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var bank = account.BankAccounts.FirstOrDefault(b => b.LastUsed) ?? account.BankAccounts.FirstOrDefault();
                    return Api.Json(new LastUsedBankAccountResponse
                    {
                        ReturnLastUsedBankAccountDetailsResponse = new ReturnLastUsedBankAccountDetailsResponse
                        {
                            RetLastUsedBankAccountDetRes = new RetLastUsedBankAccountDetRes
                            {
                                SavedBankAcctInfo = bank == null ? null : new SavedBankAcctInfo { AccountNumber = Mask(bank.AccountNumber), PaymentType = bank.PaymentType, RoutingNumber = bank.RoutingNumber },
                            },
                        },
                    });
                }
            });

            app.MapPost(Routes.ValidateRoutingNumber, async (HttpContext context) =>
            {
                var routing = (await Api.Body<RoutingNumberRequest>(context))?.RoutingNumber?.Trim();
                var results = new List<RoutingBank>();
                if (Api.IsValidRouting(routing))
                {
                    results.Add(new RoutingBank { RoutingNumber = routing, BankName = Banks.TryGetValue(routing, out var name) ? name : "Bank " + routing });
                }
                return Api.Json(new RoutingNumberResponse
                {
                    ValidateRoutingNumberResponse = new ValidateRoutingNumberResponse { ValidateRoutingNumberRes = new ValidateRoutingNumberRes { Results = results } },
                });
            });

            app.MapPost(Routes.ValidateBankInfo, async (HttpContext context) =>
            {
                Api.User(context);
                var request = (await Api.Body<ValidateBankInfoRequest>(context))?.ValidateBankAccountInfoRequest?.ValidateBankAccountInfoReq;
                var number = request?.BankAccountNumber?.Trim() ?? "";
                var match = Api.IsValidRouting(request?.BankRoutingNumber?.Trim()) && number.Length >= 4 && number.Length <= 17 && number.All(char.IsDigit)
                    && (request.PaymentType == null || request.PaymentType == "27" || request.PaymentType == "37");
                return Api.Json(new ValidateBankInfoResponse
                {
                    ValidateBankAccountInfoResponse = new ValidateBankAccountInfoResponse { ValidateBankAccountInfoRes = new ValidateBankAccountInfoRes { IsMatchFound = match ? "Yes" : "No" } },
                });
            });

            app.MapGet(Routes.PaymentusUrl, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                string mode = context.Request.Query["mode"];
                if (string.IsNullOrEmpty(mode))
                {
                    throw Api.Fail("mode is required");
                }
                var session = Api.NextId("PMTUS");
                UtilityApiServer.Write($"Card processor: session {session} for account {account.AccountId}, mode {mode}");
                return Api.Json(new PaymentusUrlResponse
                {
                    PaymentusUrl = $"{context.Request.Scheme}://{context.Request.Host}/{CardPage}?session={session}&accountId={account.AccountId}&mode={Uri.EscapeDataString(mode)}&amount={Api.Money(account.Balance)}",
                });
            });

            app.MapGet(Routes.ActivePaymentArrangement, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var pa = account.PaymentArrangement;
                    var res = pa.Active
                        ? new GetActivePaymentArrangementRes
                        {
                            AgreedInstalmntAmt = Api.Money(pa.InstallmentAmount * pa.AgreedInstallments),
                            AgreedInstalmntNumber = pa.AgreedInstallments.ToString(CultureInfo.InvariantCulture),
                            PasaList = Enumerable.Range(0, pa.AgreedInstallments).Select(_ => new PasaList { AgreedInstalmntAmnt = Api.Money(pa.InstallmentAmount) }).ToList(),
                            RemainingInstalmntAmount = Api.Money(pa.InstallmentAmount * pa.RemainingInstallments),
                            RemainingInstalmntNumber = pa.RemainingInstallments.ToString(CultureInfo.InvariantCulture),
                            ReturnCode = "0",
                        }
                        : new GetActivePaymentArrangementRes { PasaList = new List<PasaList>(), ReturnCode = "1" };
                    return Api.Json(new GetActivePaymentArrngResponse
                    {
                        GetActivePaymentArrangementResponse = new GetActivePaymentArrangementResponse { GetActivePaymentArrangementRes = res },
                    });
                }
            });

            app.MapGet(Routes.PaymentArrangementEligibility, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    var pa = account.PaymentArrangement;
                    var eligible = pa.Eligible && !pa.Active && account.Delinquent > 0;
                    var reason = pa.Active ? "10-Active payment arrangement" : account.Delinquent <= 0 && pa.Eligible ? "14-No past due balance" : pa.Reason;
                    return Api.Json(Arrangement(new ProcessPaymentArrangementRes
                    {
                        IsEligible = eligible ? "true" : "false",
                        EligibleInstallments = eligible ? pa.Installments.Max().ToString(CultureInfo.InvariantCulture) : "0",
                        EligInstAmtDetailsList = eligible
                            ? pa.Installments.Select(n => new EligInstAmtDetails { InstallmentCount = n.ToString(CultureInfo.InvariantCulture), InstallmentAmount = Api.Money(Math.Round(account.Delinquent / n, 2)) }).ToList()
                            : new List<EligInstAmtDetails>(),
                        OutstandingBalance = "$" + Api.Money(account.Delinquent),
                        ReasonMessage = eligible ? "" : reason,
                        ReferenceId = "",
                        ServiceTaskStatus = "",
                        ServiceTaskTypeList = new List<ServiceTaskTypeItem> { new ServiceTaskTypeItem { ServiceTaskType = "PA" } },
                    }));
                }
            });

            app.MapPost(Routes.ProcessPaymentArrangement, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<UpdatePaymentArrangementRequest>(context))?.ProcessPaymentArrangementRequest?.ProcessPaymentArrangementReq?.UpdatePaymentArrangement
                    ?? throw Api.Fail("UpdatePaymentArrangement is required");
                var account = Api.AccountOf(user, request.AccountId);
                lock (Api.Data)
                {
                    var pa = account.PaymentArrangement;
                    int.TryParse(request.SelectedInstallments, out var count);
                    string failure = null;
                    if (!pa.Eligible || pa.Active || account.Delinquent <= 0)
                    {
                        failure = "This account is not eligible for a payment arrangement.";
                    }
                    else if (!pa.Installments.Contains(count) && !(count == 1 && account.CustomerClass != "R"))
                    {
                        failure = "The number of installments is not offered for this account.";
                    }
                    if (failure != null)
                    {
                        return Api.Json(Arrangement(new ProcessPaymentArrangementRes { IsEligible = "", ReferenceId = "", ServiceTaskStatus = "Error", ReasonMessage = failure }));
                    }
                    pa.Active = true;
                    pa.AgreedInstallments = count;
                    pa.RemainingInstallments = count;
                    pa.InstallmentAmount = Math.Round(account.Delinquent / count, 2);
                    pa.ReferenceId = Api.NextId("PA");
                    account.Delinquent = 0;
                    UtilityApiServer.Write($"EMAIL to {user.Email}: payment arrangement {pa.ReferenceId} set up: {count} installment(s) of ${Api.Money(pa.InstallmentAmount)}");
                    return Api.Json(Arrangement(new ProcessPaymentArrangementRes
                    {
                        IsEligible = "",
                        ReferenceId = pa.ReferenceId,
                        ServiceTaskStatus = "COMPLETE",
                        ReasonMessage = "",
                        OutstandingBalance = "$" + Api.Money(pa.InstallmentAmount * count),
                        EligibleInstallments = count.ToString(CultureInfo.InvariantCulture),
                        EligInstAmtDetailsList = new List<EligInstAmtDetails>(),
                        ServiceTaskTypeList = new List<ServiceTaskTypeItem>(),
                    }));
                }
            });

            app.MapGet(Routes.ReadAutoPay, (HttpContext context) =>
            {
                var account = Api.AccountOf(Api.User(context), context.Request.Query["accountId"]);
                lock (Api.Data)
                {
                    return Api.Json(AutoPay(account));
                }
            });

            app.MapPost(Routes.EnrollAutoPay, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var details = (await Api.Body<UpdateAutoPayRequest>(context))?.ManageAutoPaySetupRequest?.ManageAutoPaySetupReq?.UpdateAutoPayDtls
                    ?? throw Api.Fail("UpdateAutoPayDtls is required");
                var account = Api.AccountOf(user, details.AccountId);
                var info = details.AutoPayInfo ?? throw Api.Fail("AutoPayInfo is required");
                lock (Api.Data)
                {
                    var cancel = info.ShouldCancelAutoPay?.Trim().ToLowerInvariant();
                    if (cancel == "true" || cancel == "y")
                    {
                        if (!account.AutoPay.Enrolled)
                        {
                            throw Api.Fail("AutoPay is not set up for this account");
                        }
                        var cancelled = AutoPay(account);
                        account.AutoPay = new SeedAutoPay { Enrolled = false };
                        UtilityApiServer.Write($"EMAIL to {user.Email}: AutoPay was cancelled for account {account.AccountId}");
                        return Api.Json(cancelled);
                    }
                    var number = info.BankAccountNum?.Trim() ?? "";
                    if (!Api.IsValidRouting(info.BankRoutingNumber?.Trim()))
                    {
                        throw Api.Fail("Invalid routing number");
                    }
                    if (number.Length < 5 || number.Length > 17 || !number.All(char.IsDigit))
                    {
                        throw Api.Fail("Invalid bank account number");
                    }
                    account.AutoPay = new SeedAutoPay
                    {
                        Enrolled = true,
                        AutoPayId = "AP" + account.AccountId,
                        PaymentType = string.IsNullOrEmpty(info.PaymentType) ? "27" : info.PaymentType,
                        RoutingNumber = info.BankRoutingNumber.Trim(),
                        AccountNumber = number,
                        Source = "CCB",
                        Name = $"{user.FirstName} {user.LastName}",
                        ScheduledDate = account.Bills[0].DueDate,
                    };
                    UtilityApiServer.Write($"EMAIL to {user.Email}: AutoPay is set up for account {account.AccountId} from the account ending {number[^4..]}");
                    return Api.Json(AutoPay(account));
                }
            });

            app.MapPost(Routes.PauseAutoPay, async (HttpContext context) =>
            {
                var user = Api.User(context);
                var request = (await Api.Body<PauseAutoPayRequest>(context))?.StopScheduledAutoPaymentRequest?.StopScheduleAutpPaymentReq
                    ?? throw Api.Fail("StopScheduleAutpPaymentReq is required");
                var account = Api.AccountOf(user, request.AccountId);
                lock (Api.Data)
                {
                    if (!account.AutoPay.Enrolled || account.AutoPay.Paused || account.Balance <= 0)
                    {
                        throw Api.Fail("There is no scheduled AutoPay payment to pause");
                    }
                    account.AutoPay.Paused = true;
                    var reference = Api.NextId("SKIP");
                    UtilityApiServer.Write($"EMAIL to {user.Email}: the AutoPay payment for bill {(string.IsNullOrEmpty(request.BillId) ? account.Bills[0].BillId : request.BillId)} was paused ({reference})");
                    return Api.Json(new PauseAutoPayResponse
                    {
                        StopScheduledAutoPaymentResponse = new StopScheduledAutoPaymentResponse
                        {
                            StopScheduleAutpPaymentRes = new StopScheduleAutpPaymentRes { Output = new StopScheduleAutpPaymentOutput { ReferenceId = reference } },
                        },
                    });
                }
            });
        }

        /// <summary>Posts scheduled payments whose day has come, and the AutoPay payment on the due date.</summary>
        internal static void Settle(SeedAccount account, SeedUser user)
        {
            foreach (var due in account.ScheduledPayments.Where(p => p.Date.Date <= DateTime.Today).ToList())
            {
                account.ScheduledPayments.Remove(due);
                Post(account, due.ReferenceId, due.Amount, "Bank account", user?.Email);
            }
            if (account.AutoPay.Enrolled && !account.AutoPay.Paused && account.Balance > 0 && account.Bills[0].DueDate.Date <= DateTime.Today)
            {
                Post(account, Api.NextId("AP"), account.Balance, "AutoPay", user?.Email);
            }
        }

        private static void Post(SeedAccount account, string reference, decimal amount, string method, string email)
        {
            account.Balance -= amount;
            account.Delinquent = Math.Max(0, account.Delinquent - amount);
            account.Payments.Insert(0, new SeedPayment { ReferenceId = reference, Date = DateTime.Today, Amount = amount, Method = method, Status = "Posted" });
            UtilityApiServer.Write($"EMAIL to {email}: payment {reference} of ${Api.Money(amount)} received for account {account.AccountId}; balance now ${Api.Money(account.Balance)}");
        }

        private static PaymentDetail Add(SeedUser user, AddPaymentSchedule add)
        {
            var account = Api.AccountOf(user, add.AccountId);
            var amount = Amount(add.PaymentAmount);
            var date = Date(add.PaymentDate);
            if (date < DateTime.Today)
            {
                throw Api.Fail("The payment date cannot be in the past");
            }
            lock (Api.Data)
            {
                var bank = Bank(account, add.BankAccountInfo, add.PaymentType);
                if (IsYes(add.CmSaveBankAccount) && !account.BankAccounts.Contains(bank))
                {
                    account.BankAccounts.Add(bank);
                }
                foreach (var other in account.BankAccounts)
                {
                    other.LastUsed = other == bank;
                }
                var payment = new SeedScheduledPayment
                {
                    ReferenceId = Api.NextId("S"),
                    Date = date,
                    Amount = amount,
                    BankAccountNumber = bank.AccountNumber,
                    RoutingNumber = bank.RoutingNumber,
                    PaymentType = bank.PaymentType,
                    Source = "WEB",
                    WebUserId = user.Username,
                };
                var detail = Detail(payment);
                if (date == DateTime.Today)
                {
                    Post(account, payment.ReferenceId, amount, "Bank account", user.Email);
                }
                else
                {
                    account.ScheduledPayments.Add(payment);
                    UtilityApiServer.Write($"EMAIL to {user.Email}: payment {payment.ReferenceId} of ${Api.Money(amount)} scheduled for {date:MM/dd/yyyy} from the account ending {bank.AccountNumber[^4..]}");
                }
                return detail;
            }
        }

        private static PaymentDetail Update(SeedUser user, UpdatePaymentSchedule update)
        {
            var account = Api.AccountOf(user, update.AccountId);
            var amount = Amount(update.PaymentAmount);
            var date = Date(update.PaymentDate);
            if (date < DateTime.Today)
            {
                throw Api.Fail("The payment date cannot be in the past");
            }
            lock (Api.Data)
            {
                var payment = account.ScheduledPayments.FirstOrDefault(p => p.ReferenceId == update.ReferenceId)
                    ?? throw Api.Fail("Scheduled payment not found", 404);
                payment.Amount = amount;
                payment.Date = date;
                var detail = Detail(payment);
                if (date == DateTime.Today)
                {
                    account.ScheduledPayments.Remove(payment);
                    Post(account, payment.ReferenceId, amount, "Bank account", user.Email);
                }
                else
                {
                    UtilityApiServer.Write($"EMAIL to {user.Email}: payment {payment.ReferenceId} changed to ${Api.Money(amount)} on {date:MM/dd/yyyy}");
                }
                return detail;
            }
        }

        /// <summary>The bank account a payment uses: a saved one (also when sent masked), else the new one given.</summary>
        private static SeedBankAccount Bank(SeedAccount account, BankAccountInfo info, string paymentType)
        {
            var number = (info?.BankAccountNumber ?? info?.EcrAccountNumber ?? "").Trim();
            var routing = info?.BankRoutingNumber?.Trim();
            if (number.Length == 0)
            {
                return account.BankAccounts.FirstOrDefault(b => b.LastUsed) ?? throw Api.Fail("No bank account given");
            }
            var saved = account.BankAccounts.FirstOrDefault(b => b.AccountNumber == number
                || (number.Contains('*') && number.Length >= 4 && b.AccountNumber.EndsWith(number[^4..]) && (routing == null || b.RoutingNumber == routing)));
            if (saved != null)
            {
                return saved;
            }
            if (!Api.IsValidRouting(routing))
            {
                throw Api.Fail("Invalid routing number");
            }
            if (number.Length < 4 || number.Length > 17 || !number.All(char.IsDigit))
            {
                throw Api.Fail("Invalid bank account number");
            }
            return new SeedBankAccount { AccountNumber = number, RoutingNumber = routing, PaymentType = string.IsNullOrEmpty(paymentType) ? "27" : paymentType };
        }

        private static decimal Amount(string text)
        {
            if (!decimal.TryParse(text?.Replace("$", "").Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount < 1 || amount > 500000)
            {
                throw Api.Fail("The payment amount must be between $1.00 and $500,000.00");
            }
            return Math.Round(amount, 2);
        }

        private static DateTime Date(string text)
        {
            string[] formats = { "yyyy-MM-dd", "MM/dd/yyyy", "MM-dd-yyyy", "yyyy-MM-ddTHH:mm:ss" };
            if (string.IsNullOrWhiteSpace(text))
            {
                return DateTime.Today;
            }
            if (!DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                throw Api.Fail("Invalid payment date: " + text);
            }
            return date.Date;
        }

        private static bool IsYes(string text)
        {
            var value = text?.Trim().ToLowerInvariant();
            return value == "y" || value == "yes" || value == "true";
        }

        private static PaymentDetail Detail(SeedScheduledPayment payment) => new PaymentDetail
        {
            BankAccountInfo = new SavedBankAcctInfo { AccountNumber = Mask(payment.BankAccountNumber), RoutingNumber = payment.RoutingNumber, PaymentType = payment.PaymentType },
            PaymentAmount = Api.Money(payment.Amount),
            PaymentDate = Api.Day(payment.Date),
            PaymentType = payment.PaymentType,
            ReferenceId = payment.ReferenceId,
            Source = payment.Source,
            WebUserId = payment.WebUserId,
        };

        private static PaymentScheduleResponse Schedule(List<PaymentDetail> details) => new PaymentScheduleResponse
        {
            ManagePaymentScheduleResponse = new ManagePaymentScheduleResponse
            {
                ManagePaymentScheduleRes = new ManagePaymentScheduleRes { PaymentDetails = details, ReturnCode = "" },
            },
        };

        private static ProcessPayArrangementResponse Arrangement(ProcessPaymentArrangementRes res) => new ProcessPayArrangementResponse
        {
            ProcessPaymentArrangementResponse = new ProcessPaymentArrangementResponse { ProcessPaymentArrangementRes = res },
        };

        private static UpdateAutoPayResponse AutoPay(SeedAccount account) => new UpdateAutoPayResponse
        {
            ManageAutoPaySetupResponse = new ManageAutoPaySetupResponse
            {
                ManageAutoPaySetupRes = new ManageAutoPaySetupRes
                {
                    MainData = new AutoPayMainData
                    {
                        AutoPayInfo = account.AutoPay.Enrolled
                            ? new AutoPayResInfo
                            {
                                AutoPayId = account.AutoPay.AutoPayId,
                                AutoPaySource = account.AutoPay.Source,
                                BankAccountNum = Mask(account.AutoPay.AccountNumber),
                                BankRoutingNumber = account.AutoPay.RoutingNumber,
                                Name = account.AutoPay.Name,
                                PaymentType = account.AutoPay.PaymentType,
                            }
                            : null,
                    },
                },
            },
        };

        internal static string Mask(string number)
        {
            if (string.IsNullOrEmpty(number) || number.Length <= 4)
            {
                return number;
            }
            return new string('*', number.Length - 4) + number[^4..];
        }
    }
}
