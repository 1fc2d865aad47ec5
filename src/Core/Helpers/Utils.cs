using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Garmenix.Com.Models.Account;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.Usage;
using Microsoft.Maui.ApplicationModel;

namespace Garmenix.Com.Helpers
{
    /// <summary>Formatting, arithmetic and look-ups over the session's account data.</summary>
    public static class Utils
    {
        private static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");

        /// <summary>Phone type labels (as listed in PhoneType.json) and the codes the API uses for them.</summary>
        private static readonly (string Label, string Code)[] PhoneTypes =
        {
            ("Mobile", "CELL"), ("Home", "HOME"), ("Work", "BUSN"), ("International", "INTL")
        };

        /// <summary>Outage cause codes and the text shown for them.</summary>
        private static readonly Dictionary<string, string> OutageCauses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "WEATHER", "Severe weather" },
            { "EQUIPMENT", "Equipment failure" },
            { "TREE", "Tree contact with power lines" },
            { "ANIMAL", "Animal contact with equipment" },
            { "VEHICLE", "Vehicle accident" },
            { "PLANNED", "Planned maintenance" },
            { "OVERLOAD", "High demand on the system" }
        };

        #region Numbers and amounts

        /// <summary>The number in a text with thousands separators and two decimals; other characters stay ("$1234.5" gives "$1,234.50").</summary>
        public static string AdjustDecimal(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text ?? "";
            }
            var match = Regex.Match(text, @"-?[\d,]*\.?\d+");
            if (!match.Success || !decimal.TryParse(match.Value.Replace(",", ""), NumberStyles.Number, CultureInfo.InvariantCulture, out var value))
            {
                return text;
            }
            return text.Substring(0, match.Index) + value.ToString("#,##0.00", Us) + text.Substring(match.Index + match.Length);
        }

        /// <summary>A value with two decimals, rounded ("-1.5" gives "-1.50").</summary>
        public static string GetDecimalPointValue(double value) => Math.Round(value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>A value cut (not rounded) to two decimals: 1.239 gives "1.23", -1 gives "-1.00".</summary>
        public static string TrimFloatTo2DecimalPlaceString(float value) => TrimTo2Decimals((decimal)value);

        /// <summary>A number text cut to two decimals; "0.00" when empty, the text itself when it is not a number.</summary>
        public static string TrimStringTo2DecimalPlaceString(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "0.00";
            }
            return decimal.TryParse(text.Replace("$", "").Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
                ? TrimTo2Decimals(value)
                : text;
        }

        /// <summary>A typed payment amount as the API takes it: digits and point only ("$1,234.50" gives "1234.50").</summary>
        public static string SantizePayAmount(string amount)
        {
            if (string.IsNullOrWhiteSpace(amount))
            {
                return "0.00";
            }
            var cleaned = amount.Replace("$", "").Replace(",", "").Trim();
            return decimal.TryParse(cleaned, NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
                ? value.ToString("0.00", CultureInfo.InvariantCulture)
                : cleaned;
        }

        /// <summary>Whether an amount text ("$12.30", "1,000") is above zero.</summary>
        public static bool IsPositiveAmount(string amount) =>
            !string.IsNullOrWhiteSpace(amount)
            && decimal.TryParse(amount.Replace("$", "").Replace(",", "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var value)
            && value > 0;

        private static string TrimTo2Decimals(decimal value) => (Math.Truncate(value * 100) / 100).ToString("0.00", CultureInfo.InvariantCulture);

        #endregion

        #region Dates

        /// <summary>Re-formats a date text; the text itself when it does not parse.</summary>
        public static string ConvertDate(string date, string inputFormat, string outputFormat) => DateFormatUtils.FormatDate(date, inputFormat, outputFormat);

        /// <summary>A UTC time text (ISO 8601) as local time, e.g. "01/05/2026 02:30 PM"; null when it does not parse.</summary>
        public static string ConvertUTCTime(string utcTime)
        {
            if (string.IsNullOrWhiteSpace(utcTime)
                || !DateTime.TryParse(utcTime.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var utc))
            {
                return null;
            }
            return utc.ToLocalTime().ToString("MM/dd/yyyy hh:mm tt", Us);
        }

        /// <summary>A date (yyyy-MM-dd) as e.g. "Jan 05, 2026".</summary>
        public static string DateInMMMDDYYYY(string date) => Reformat(date, "MMM dd, yyyy");

        /// <summary>A bill date as e.g. "Jan 05, 2026".</summary>
        public static string BillDateInMMMDDYYYY(string date) => Reformat(date, "MMM dd, yyyy");

        /// <summary>A date (yyyy-MM-dd) as e.g. "Jan 2026".</summary>
        public static string DateInMMMYYYY(string date) => Reformat(date, "MMM yyyy");

        /// <summary>
        /// Whether three bill cycle dates can be compared: all parse, the latest is after the previous one, and the
        /// last-year date ("0001-01-01" when there is none) is before the latest.
        /// </summary>
        public static bool ValidateBillDates(string latestBillDate, string previousBillDate, string previousYearBillDate)
        {
            return DateFormatUtils.TryParse(latestBillDate, out var latest)
                && DateFormatUtils.TryParse(previousBillDate, out var previous)
                && DateFormatUtils.TryParse(previousYearBillDate, out var lastYear)
                && latest > previous
                && lastYear < latest;
        }

        private static string Reformat(string date, string format) =>
            DateFormatUtils.TryParse(date, out var value) ? value.ToString(format, Us) : date ?? "";

        #endregion

        #region Texts

        /// <summary>A person's name in title case ("JOHN SMITH" gives "John Smith").</summary>
        public static string AccountHolderName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return name ?? "";
            }
            return Us.TextInfo.ToTitleCase(name.Trim().ToLower(Us));
        }

        /// <summary>The text for an outage cause code; the unknown-cause text for codes not known.</summary>
        public static string GetOutageCauseMessage(string causeCode) =>
            causeCode != null && OutageCauses.TryGetValue(causeCode.Trim(), out var message) ? message : Constants.ReportOutage.UnknownCauseMsg;

        /// <summary>The error text for a payment-schedule return code: its label when the dictionary has one, else a general text.</summary>
        public static string GetScheduledPaymentsErrMsg(string returnCode)
        {
            var text = DataDictionary.GetShortSiteCoreDescription(DataDictionary.GetLabelValue(returnCode));
            return string.IsNullOrEmpty(text) ? "We couldn't load all of your scheduled payments. Please try again later." : text;
        }

        #endregion

        #region Phone numbers

        /// <summary>Whether a phone number has 10 digits (US) or 7 to 15 digits (international).</summary>
        public static bool IsPhnNumValid(string number, bool isInternational)
        {
            var digits = Digits(number);
            return isInternational ? digits.Length >= 7 && digits.Length <= 15 : digits.Length == 10;
        }

        /// <summary>A phone number in <see cref="AppSettings.PHONE_NUM_FORMAT"/> ("(555) 123-4567"); international numbers as digits only.</summary>
        public static string ChangePhoneNumberFormat(string number, bool isInternational)
        {
            var digits = Digits(number);
            if (isInternational || digits.Length != 10)
            {
                return isInternational ? digits : number ?? "";
            }
            var pattern = AppSettings.PHONE_NUM_FORMAT ?? "(###) ###-####";
            var result = new StringBuilder();
            var next = 0;
            foreach (var c in pattern)
            {
                if (c == '#')
                {
                    if (next == digits.Length)
                    {
                        break;
                    }
                    result.Append(digits[next++]);
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>A phone number as the API stores it: digits only, with a leading '+' for international numbers.</summary>
        public static string FormatPhnNumForInt(string number, string phoneTypeCode)
        {
            var digits = Digits(number);
            return string.Equals(phoneTypeCode, "INTL", StringComparison.OrdinalIgnoreCase) ? "+" + digits : digits;
        }

        /// <summary>The API code of a phone type label ("Mobile" gives "CELL"); unknown labels in upper case.</summary>
        public static string GetPhoneTypeCode(string label)
        {
            foreach (var type in PhoneTypes)
            {
                if (string.Equals(type.Label, label?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return type.Code;
                }
            }
            return label?.Trim().ToUpperInvariant() ?? "";
        }

        /// <summary>The label of a phone type code ("CELL" gives "Mobile"); unknown codes as they are.</summary>
        public static string GetPhoneTypeLabel(string code)
        {
            foreach (var type in PhoneTypes)
            {
                if (string.Equals(type.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return type.Label;
                }
            }
            return code ?? "";
        }

        private static string Digits(string text) => new string((text ?? "").Where(char.IsDigit).ToArray());

        #endregion

        #region Accounts and service addresses

        /// <summary>The user's accounts as (account id, "id - friendly name"), one per account.</summary>
        public static List<KeyValuePair<string, string>> GetAccountsInfo(List<UserAccount> accounts)
        {
            var result = new List<KeyValuePair<string, string>>();
            if (accounts == null)
            {
                return result;
            }
            foreach (var account in accounts)
            {
                if (account?.AccountId == null || result.Any(r => r.Key == account.AccountId))
                {
                    continue;
                }
                var text = string.IsNullOrWhiteSpace(account.FriendlyName) ? account.AccountId : account.AccountId + " - " + account.FriendlyName;
                result.Add(new KeyValuePair<string, string>(account.AccountId, text));
            }
            return result;
        }

        /// <summary>The service addresses as (SA id, address), each address once.</summary>
        public static List<KeyValuePair<string, string>> GetServiceAddressInfoWODuplicates(List<SASPDetails> serviceAgreements) =>
            AddressList(serviceAgreements, sa => true);

        /// <summary>The metered service addresses as (SA id, address), each address once; non-metered ones have no usage.</summary>
        public static List<KeyValuePair<string, string>> GetServiceAddressInfoForNonMtr(List<SASPDetails> serviceAgreements) =>
            AddressList(serviceAgreements, sa => !string.IsNullOrEmpty(sa.MeterType));

        /// <summary>The person id of the selected account.</summary>
        public static string GetCurrentPersonId() => CurrentAccount()?.PersonId;

        /// <summary>The user's role on the selected account ("AccountHolder", "GuestUser", ...).</summary>
        public static string GetUserTypeForCurrentAccount() => CurrentAccount()?.UserType ?? "";

        /// <summary>The premise holding the selected service agreement.</summary>
        public static string GetPremiseIDOfCurrentSAID()
        {
            return Session.premiseDetailsLists?
                .FirstOrDefault(p => p.SASPDetailList != null && p.SASPDetailList.Any(sa => sa.SaId == Session.SAID))?
                .PremiseId;
        }

        /// <summary>Whether the selected service agreement is active.</summary>
        public static bool IsActiveSa() => string.Equals(CurrentSa()?.SaStatus, "Active", StringComparison.OrdinalIgnoreCase);

        /// <summary>Whether the selected service agreement has a smart (AMI) meter with interval reads.</summary>
        public static bool isAMIMeter() => string.Equals(CurrentSa()?.MeterType, "AMI", StringComparison.OrdinalIgnoreCase);

        /// <summary>Whether the selected service agreement has no meter.</summary>
        public static bool IsNonMeteredAddress()
        {
            var sa = CurrentSa();
            return sa != null && string.IsNullOrEmpty(sa.MeterType);
        }

        /// <summary>The solar production meter of the selected service agreement; empty when there is none.</summary>
        public static string GetProdMeterNumber() => CurrentSa()?.ProdMeterNumber ?? "";

        /// <summary>Whether the signed-in customer is residential (customer class "R").</summary>
        public static bool IsResidentialCustomer() => Session.CustomerClass == "R";

        /// <summary>Business customers with an active, metered service agreement see usage on the energy-analytics site.</summary>
        public static bool ShouldNavigateToAgentis() => !IsResidentialCustomer() && IsActiveSa() && !IsNonMeteredAddress();

        /// <summary>The energy-analytics page for the selected account and service agreement.</summary>
        public static string GetAgentisURL() =>
            AppSettings.SitecoreBaseURL + "business/energy-analytics?accountId=" + Uri.EscapeDataString(Session.AccountId ?? "")
            + "&saId=" + Uri.EscapeDataString(Session.SAID ?? "");

        /// <summary>The rate plan of the selected service agreement over the period the bills cover.</summary>
        public static List<RatePlanDetails> GetRatePlanDetailList(ObservableCollection<Bill> bills)
        {
            var result = new List<RatePlanDetails>();
            var dates = (bills ?? new ObservableCollection<Bill>())
                .SelectMany(b => new[] { b.BillCycleStartDate, b.BillCycleEndDate, b.BillCycleDate })
                .Select(d => DateFormatUtils.TryParse(d, out var value) ? value : (DateTime?)null)
                .Where(d => d.HasValue)
                .Select(d => d.Value)
                .ToList();
            if (dates.Count == 0)
            {
                return result;
            }
            result.Add(new RatePlanDetails
            {
                servicePlan = CurrentSa()?.SaRatePlancCode ?? "",
                startDate = dates.Min().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                endDate = dates.Max().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            });
            return result;
        }

        private static List<KeyValuePair<string, string>> AddressList(List<SASPDetails> serviceAgreements, Func<SASPDetails, bool> include)
        {
            var result = new List<KeyValuePair<string, string>>();
            if (serviceAgreements == null)
            {
                return result;
            }
            foreach (var sa in serviceAgreements)
            {
                if (sa?.SaId == null || !include(sa))
                {
                    continue;
                }
                var address = sa.ServiceAddress ?? "";
                if (result.Any(r => string.Equals(r.Value, address, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                result.Add(new KeyValuePair<string, string>(sa.SaId, address));
            }
            return result;
        }

        private static UserAccount CurrentAccount() => Session.accountLists?.FirstOrDefault(a => a.AccountId == Session.AccountId);

        private static SASPDetails CurrentSa()
        {
            return Session.SAID == null ? null : Session.SASpDetails?.FirstOrDefault(sa => sa.SaId == Session.SAID);
        }

        #endregion

        #region Payments

        /// <summary>
        /// Counts the scheduled payments and records in <see cref="Session"/> how many are AutoPay payments (source
        /// "CCB" with a 12-character reference) and how many are not, with the date of the last of each kind.
        /// </summary>
        public static int GetScheduledPaymentCount(List<PaymentDetail> paymentDetails)
        {
            int autoPay = 0, other = 0;
            string lastAutoPayDate = "", lastOtherDate = "";
            foreach (var payment in paymentDetails ?? new List<PaymentDetail>())
            {
                if (string.Equals(payment.Source, "CCB", StringComparison.OrdinalIgnoreCase) && payment.ReferenceId?.Length == 12)
                {
                    autoPay++;
                    lastAutoPayDate = payment.PaymentDate;
                }
                else
                {
                    other++;
                    lastOtherDate = payment.PaymentDate;
                }
            }
            Session.AutoPayScheduledPaymentCount = autoPay;
            Session.NonAutoPayScheduledPaymentCount = other;
            Session.LastAutoPayScheduledPaymentDate = lastAutoPayDate;
            Session.LastNonAutoPayScheduledPaymentDate = lastOtherDate;
            return autoPay + other;
        }

        #endregion

        #region Usage

        /// <summary>
        /// Totals of a usage view. Item1 total used, Item2 on-peak, Item3 off-peak, Item4 other (super off-peak),
        /// Item5 average temperature (monthly) or peak demand (billed), Item6 produced (solar), Item7 overnight peak.
        /// A total with no value behind it is -1. Daily totals come from <paramref name="daily"/>, month-wise ones from
        /// <paramref name="monthly"/>, yearly ones from <paramref name="bills"/> (credit kWh instead of use when
        /// <paramref name="isCredit"/>).
        /// </summary>
        public static Tuple<float, float, float, float, float, float, float> CaluculateSumForUsageView(
            ObservableCollection<DailyRatePlansUsage> daily,
            ObservableCollection<UsageByToDate> monthly,
            ObservableCollection<Bill> bills,
            Constants.UsageViewType viewType,
            bool isSolar,
            bool isCredit = false)
        {
            switch (viewType)
            {
                case Constants.UsageViewType.Daily:
                    {
                        var items = daily?.ToList() ?? new List<DailyRatePlansUsage>();
                        return Tuple.Create(
                            Sum(items.Select(i => i.TotalUsage)),
                            Sum(items.Select(i => i.OnPeakUsage)),
                            Sum(items.Select(i => i.OffPeakUsage)),
                            Sum(items.Select(i => i.OtherPeakUsage)),
                            -1f,
                            isSolar ? Sum(items.Select(i => i.ProdMeterTotalUsage)) : -1f,
                            Sum(items.Select(i => i.OvernightPeakUsage)));
                    }
                case Constants.UsageViewType.MonthwiseUsage:
                    {
                        var items = monthly?.ToList() ?? new List<UsageByToDate>();
                        var temperatures = items.Where(i => i.AvgTemp.HasValue).Select(i => i.AvgTemp.Value).ToList();
                        return Tuple.Create(
                            Sum(items.Select(i => i.TotalUsage)),
                            Sum(items.Select(i => i.OnPeakUsage)),
                            Sum(items.Select(i => i.OffPeakUsage)),
                            Sum(items.Select(i => i.OtherPeakUsage)),
                            temperatures.Count == 0 ? -1f : (float)Math.Round(temperatures.Average(), 0),
                            isSolar ? Sum(items.Select(i => i.ProdMeterTotalUsage)) : -1f,
                            Sum(items.Select(i => i.OvernightPeakUsage)));
                    }
                default:
                    {
                        var items = bills?.ToList() ?? new List<Bill>();
                        return Tuple.Create(
                            Sum(items.Select(b => Number(isCredit ? b.TotalCreditkWh : b.TotalUsg))),
                            Sum(items.Select(b => Number(isCredit ? b.OnPeakCreditkWh : b.OnPeakUsg))),
                            Sum(items.Select(b => Number(isCredit ? b.OffPeakCreditkWh : b.OffPeakUsg))),
                            Sum(items.Select(b => Number(b.SuperOffPeakUsg))),
                            Max(items.Select(b => Number(b.DemandUsg))),
                            isSolar ? Sum(items.Select(b => Number(b.TotalCreditkWh))) : -1f,
                            Sum(items.Select(b => Number(b.OvernightPeakUsg))));
                    }
            }
        }

        private static float Sum(IEnumerable<decimal?> values)
        {
            var present = values.Where(v => v.HasValue).Select(v => v.Value).ToList();
            return present.Count == 0 ? -1f : (float)present.Sum();
        }

        private static float Max(IEnumerable<decimal?> values)
        {
            var present = values.Where(v => v.HasValue).Select(v => v.Value).ToList();
            return present.Count == 0 ? -1f : (float)present.Max();
        }

        private static decimal? Number(string text) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : (decimal?)null;

        #endregion

        #region Device

        /// <summary>The path of a special folder of the app, created when missing.</summary>
        public static string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder, Environment.SpecialFolderOption.Create);

        /// <summary>Writes a JSON text to a file, creating its folder.</summary>
        public static void writeJson(string path, string json)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, json ?? "");
        }

        /// <summary>The text of a JSON file; empty when it does not exist.</summary>
        public static string readJson(string path) => File.Exists(path) ? File.ReadAllText(path) : "";

        /// <summary>Opens a web page in the browser; <paramref name="onError"/> is told when it cannot be opened.</summary>
        public static async void LaunchUrlInBrowser(Uri uri, EventHandler onError = null)
        {
            try
            {
                await Launcher.OpenAsync(uri);
            }
            catch (Exception)
            {
                onError?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>Opens the phone dialer with a number.</summary>
        public static async void PlacePhoneCall(string number)
        {
            try
            {
                await Launcher.OpenAsync(new Uri("tel:" + Digits(number)));
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
