/*
 * Keeps the app's shared state in static properties and resets them by reflection. The static
 * constructor runs Clear before any member is first used, and Clear walks every public static
 * writable property, choosing the reset value by the property's type, so a new property is reset
 * without further code. Lower-case alias properties forward to one backing property, so the
 * reflection pass writes the same value twice. Secure-storage getters and setters wrap MAUI
 * SecureStorage through Read and Write, and CurrentSession.ResetSession calls Clear after stopping
 * the idle timer, leaving those stored values in place.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using Garmenix.Com.Models.Account;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Models.BudgetEnrolment;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.Models.ViewBill;
using Microsoft.Maui.Storage;

namespace Garmenix.Com.Helpers
{
    /// <summary>
    /// State of the running app: the signed-in user and account, the selected service address, and the
    /// answers of API calls kept for reuse (<c>*ResponseCache</c>, with <c>Is*ApiLoaded</c> flags).
    /// Names that differ only in case (<c>AccountId</c>/<c>accountID</c>, ...) are one value.
    /// Collections are never null. The token methods keep values in secure storage, which outlives the session.
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// Key names under which values live in secure storage; values written under a name that is
        /// later renamed are out of reach of the getters, and all of them survive Clear.
        /// </summary>
        private const string LoginOptionKey = "LOGIN_OPTION_SECURE_KEY";
        private const string PasscodeKey = "GARMENIX";
        private const string ChangePasscodeKey = "change_passcode_flow_key";
        private const string OldPasscodeResetKey = "old_passcode_reset_key";
        private const string BiometricFingerprintKey = "is_bimoteric_done";
        private const string RefreshTokenKey = "refresh_token";
        private const string SitecoreVersionKey = "sitecore_version";

        /// <summary>
        /// Because of this constructor the type is initialized before its first member access, so
        /// lists are empty rather than null and CurrentSession exists even before any sign-out.
        /// </summary>
        static Session()
        {
            Clear();
        }

        // Sign-in
        /// <summary>Bearer token sent with API calls.</summary>
        public static string AccessToken { get; set; }
        /// <summary>
        /// Kept in memory only and reset by Clear; the copy in secure storage written by
        /// SetRefreshTokenValue is a separate value and is not touched.
        /// </summary>
        public static string RefreshToken { get; set; }
        public static bool IsSessionActive { get; set; }
        public static bool IsManualLogin { get; set; }
        /// <summary>
        /// A string, not a bool, so after Clear it is null rather than false.
        /// </summary>
        public static string IsCancel_Fingerprint { get; set; }
        public static bool isFingrprintTimeout { get; set; }
        /// <summary>Value read by the last <see cref="GetSecureStorageAsync"/>.</summary>
        public static string SecureStorageTokenVal { get; set; }

        // User
        public static string userId { get; set; }
        public static string UserName { get; set; }
        public static string FirstName { get; set; }
        public static string emailId { get; set; }
        public static string Phone { get; set; }
        public static string PersonId { get; set; }
        /// <summary>
        /// Alias with no storage of its own: reading or writing it reaches PersonId, so Clear
        /// resets the same value twice. The other lower-case aliases below work the same way.
        /// </summary>
        public static string personID { get => PersonId; set => PersonId = value; }
        public static string Role { get; set; }
        public static string UserType { get; set; }
        public static string TempPersonIdForRegistration { get; set; }

        // Account
        public static List<UserAccount> accountLists { get; set; }
        public static string AccountId { get; set; }
        public static string accountID { get => AccountId; set => AccountId = value; }
        public static string selectedAccountKey { get; set; }
        public static string selectedAccountValue { get; set; }
        public static string FriendlyName { get; set; }
        public static string friendlyName { get => FriendlyName; set => FriendlyName = value; }
        public static string CustomerClass { get; set; }
        public static string CurrentBalance { get; set; }
        public static string currentBalance { get => CurrentBalance; set => CurrentBalance = value; }
        public static string DueDate { get; set; }
        public static string dueDate { get => DueDate; set => DueDate = value; }
        public static string DelinquentDebit { get; set; }
        public static string LastpaymentDate { get; set; }
        public static string CashOnly { get; set; }
        public static string cashOnly { get => CashOnly; set => CashOnly = value; }
        public static string IsOnSeasHold { get; set; }
        public static string SeveranceStartDate { get; set; }
        public static bool IsSeveranceActive { get; set; }
        public static bool IsAccountDisconnected { get; set; }
        public static string paymentArrangementIndicator { get; set; }
        public static bool IsEnrolledInBudget { get; set; }
        public static string BarcodeStr { get; set; }
        public static string BillPdfUrl { get; set; }

        // Service address
        public static string Address { get; set; }
        /// <summary>The address chosen on screen; the screens read it back as <see cref="Address"/>.</summary>
        public static string address { get => Address; set => Address = value; }
        public static string SAID { get; set; }
        public static string sAID { get => SAID; set => SAID = value; }
        public static string SPID { get; set; }
        public static string PremiseID { get; set; }
        /// <summary>The premise of the address chosen on screen; the outage report reads it back as <see cref="PremiseID"/>.</summary>
        public static string premiseID { get => PremiseID; set => PremiseID = value; }
        public static string saStartDate { get; set; }
        public static string selectedServicAddress { get; set; }
        public static string selectedServicAddressKey { get; set; }
        /// <summary>
        /// These lists are replaced by new empty lists on Clear, never set to null.
        /// </summary>
        public static List<SASPDetails> SASpDetails { get; set; }
        public static List<PremiseDetails> premiseDetailsLists { get; set; }
        public static List<RatePlanDetails> RatePlanDetailList { get; set; }

        // Alerts
        public static List<string> Alerts { get; set; }
        public static List<string> PaAlerts { get; set; }
        public static List<string> BudgetBillingAlerts { get; set; }
        /// <summary>Usage alerts as (title, text).</summary>
        public static List<Tuple<string, string>> UsageAlerts { get; set; }
        public static bool IsDueAmtAlertClosed { get; set; }
        public static bool IsOutageAlertClosed { get; set; }

        // Flows entered without signing in
        public static bool IsOutageFlowWithoutLogin { get; set; }
        public static bool IsPayFlowWithoutLogin { get; set; }
        public static bool IsUsageFlowWithoutLogin { get; set; }

        // Bills and usage
        public static BillSummary LatestBill { get; set; }
        public static BillSummary PreviousBill { get; set; }
        public static BillSummary PreviousYearSameMonthBill { get; set; }
        public static BillDetails LatestBillDetails { get; set; }
        public static EstimatedChargesDetails EstimatedChargesDetails { get; set; }
        public static List<Bill> LastestBillItems { get; set; }
        public static string LatestBillDateMonthly { get; set; }
        public static string MonthlyStartDate { get; set; }
        /// <summary>
        /// Clear sets DateTime properties to default(DateTime), which is DateTime.MinValue (year
        /// 1), not today; code comparing against this must expect that value after sign-out.
        /// </summary>
        public static DateTime CurrentDate { get; set; }
        public static DateTime DailyIntervalUsageCachedDate { get; set; }
        public static string PeakIntervalDemand { get; set; }
        public static string PeakIntervelTimeLine { get; set; }
        public static bool IsUpwardImage { get; set; }
        /// <summary>
        /// Clear puts a fresh instance here, so every usage-story figure starts as an empty string.
        /// </summary>
        public static CurrentSession CurrentSession { get; set; }

        // Payments and AutoPay
        public static int AutoPayScheduledPaymentCount { get; set; }
        /// <summary>
        /// Scheduled-payment counts become 0 on Clear.
        /// </summary>
        public static int NonAutoPayScheduledPaymentCount { get; set; }
        public static string LastAutoPayScheduledPaymentDate { get; set; }
        public static string LastNonAutoPayScheduledPaymentDate { get; set; }
        public static string AutoPayStartDate { get; set; }
        /// <summary>"Y" once AutoPay is set up, "N" once it is cancelled; the dashboard's AutoPay flags follow it.</summary>
        public static string hasAutoPay
        {
            // Derived, with no storage of its own: returns Y only while IsAutoPaySetupAndEnabled
            // is true.
            get => IsAutoPaySetupAndEnabled ? "Y" : "N";
            set
            {
                // Any value other than exactly "Y", including "y", null or "N", turns set-up off
                // and eligibility on; e.g. setting "Y" gives set-up true and eligible false.
                IsAutoPaySetupAndEnabled = value == "Y";
                IsAutoPayEligibleAndEnabled = value != "Y";
            }
        }
        /// <summary>
        /// These two flags can also be set directly, which bypasses hasAutoPay's pairing;
        /// hasAutoPay then reads Y whenever set-up is true, whatever eligibility holds.
        /// </summary>
        public static bool IsAutoPayEligibleAndEnabled { get; set; }
        public static bool IsAutoPaySetupAndEnabled { get; set; }

        // Cached API answers
        public static ObservableCollection<OutageStatusResponse> ActiveIncidentsResponseCache { get; set; }
        /// <summary>
        /// Both ObservableCollection and List implement IList, so Clear assigns each cache a new
        /// empty instance rather than emptying the old one; any reference to the old collection
        /// kept elsewhere still holds its items.
        /// </summary>
        public static ObservableCollection<Bill> BilledUsageHistoryResponseCache { get; set; }
        public static ObservableCollection<BillHistoryResponse> BillHistoryResponseCache { get; set; }
        public static ObservableCollection<BudgetEnrolmentDetailsResponse> BudgetEnrolmentResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> DailyIntervalUsageFromResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> DailyIntervalUsageToResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> MonthlyIntervalUsageLatestFromResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> MonthlyIntervalUsageLatestToResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> MonthlyIntervalUsagePreviousFromResponseCache { get; set; }
        public static ObservableCollection<IntervalUsageModelResponse> MonthlyIntervalUsagePreviousToResponseCache { get; set; }
        public static ObservableCollection<ProcessPayArrangementResponse> ReadPayArngmtResponseCache { get; set; }
        public static List<PaymentScheduleResponse> PaymentScheduleResponseCache { get; set; }
        public static List<UpdateAutoPayResponse> ReadAutoPayResponseCache { get; set; }
        public static List<ManagePhnNumResponse> ManagePhnNumResponseCache { get; set; }
        public static List<ManageMailingAddrResponse> ReadMailingAddrResponseCache { get; set; }
        public static List<ValidateAddressResponseVo> validateAddressResponsesCache { get; set; }

        // Which API answers are loaded
        public static bool IsAccountDetailsDashboardApiLoaded { get; set; }
        /// <summary>
        /// Each flag is false after Clear; nothing here ties it to its cache, so a flag and its
        /// cache are only in step if the code that fills one also sets the other.
        /// </summary>
        public static bool IsBillDetailsApiLoaded { get; set; }
        public static bool IsBilledUsageHistoryApiLoaded { get; set; }
        public static bool IsBillHistoryApiLoaded { get; set; }
        public static bool IsBillingReadUsageApiLoaded { get; set; }
        public static bool IsBudgetEnrolmentApiLoaded { get; set; }
        public static bool IsCcbAlertsApiLoaded { get; set; }
        public static bool IsCompleteAccountDetailsApiLoaded { get; set; }
        public static bool IsDailyIntervalUsageFromApiLoaded { get; set; }
        public static bool IsDailyIntervalUsageToApiLoaded { get; set; }
        public static bool IsEstimatedChargesApiLoaded { get; set; }
        public static bool IsGetActiveIncidentsApiLoaded { get; set; }
        public static bool IsMonthlyIntervalUsageLatestFromApiLoaded { get; set; }
        public static bool IsMonthlyIntervalUsageLatestToApiLoaded { get; set; }
        public static bool IsMonthlyIntervalUsagePreviousFromApiLoaded { get; set; }
        public static bool IsMonthlyIntervalUsagePreviousToApiLoaded { get; set; }
        public static bool IsPreferedPhnNumApiLoaded { get; set; }
        public static bool IsReadAutoPayApiLoaded { get; set; }
        public static bool IsReadMailingAddrApiLoaded { get; set; }
        public static bool IsReadPayArrangementApiLoaded { get; set; }
        public static bool IsReadPaymentScheduleApiLoaded { get; set; }

        /// <summary>
        /// Returns every property to its start state: collections new and empty, <see cref="CurrentSession"/> new,
        /// everything else its default.
        /// </summary>
        internal static void Clear()
        {
            // Only public static properties are visited, so the private key constants are left
            // alone, while the aliases and hasAutoPay are visited because they have setters.
            foreach (var property in typeof(Session).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // Setting a property that has no setter would throw, so get-only properties are
                // passed over and keep their values.
                if (!property.CanWrite)
                {
                    continue;
                }
                var type = property.PropertyType;
                // Null is the reset value for all remaining reference types, strings included.
                object value = null;
                // A property matched here must have a concrete type with a public parameterless
                // constructor; an IList-typed property declared as an interface would make
                // CreateInstance throw.
                if (type == typeof(CurrentSession) || typeof(IList).IsAssignableFrom(type))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (type.IsValueType)
                {
                    // Activator on a value type returns its zero value: false for bool, 0 for int,
                    // DateTime.MinValue for DateTime.
                    value = Activator.CreateInstance(type);
                }
                // The null target is the static receiver; for an alias this writes through to its
                // backing property.
                property.SetValue(null, value);
            }
        }

        // Secure storage
        public static Task<string> GetLoginOptionTokenValue() => Read(LoginOptionKey);
        /// <summary>
        /// Each setter goes through Write, so a null value deletes the key; the matching getter
        /// then returns null, as for a key never stored.
        /// </summary>
        public static Task SetLoginOptionTokenValue(string value) => Write(LoginOptionKey, value);

        public static Task<string> GetPasscodeTokenValue() => Read(PasscodeKey);
        public static Task SetPasscodeTokenValue(string value) => Write(PasscodeKey, value);

        public static Task<string> GetChangePasscodeTokenValue() => Read(ChangePasscodeKey);
        public static Task SetChangePasscodeTokenValue(string value) => Write(ChangePasscodeKey, value);

        public static Task<string> GetOldPasscodeResetTokenValue() => Read(OldPasscodeResetKey);
        public static Task SetOldPasscodeResetTokenValue(string value) => Write(OldPasscodeResetKey, value);

        public static Task<string> GetBiometricFingerprintTokenValue() => Read(BiometricFingerprintKey);
        public static Task SetBiometricFingerprintTokenValue(string value) => Write(BiometricFingerprintKey, value);

        /// <summary>Keeps the refresh token (key "refresh_token") for signing in again with passcode or fingerprint.</summary>
        public static Task SetRefreshTokenValue(string value) => Write(RefreshTokenKey, value);

        /// <summary>Keeps the version of the CMS labels last stored.</summary>
        public static Task SetSitecoreVersionTokenValue(string value) => Write(SitecoreVersionKey, value);

        /// <summary>Reads a secure-storage value into <see cref="SecureStorageTokenVal"/> (null when absent).</summary>
        public static async Task GetSecureStorageAsync(string key)
        {
            // The result is kept in a shared property rather than returned, so it must be read
            // after the await; of two overlapping calls, the one finishing last leaves its value.
            SecureStorageTokenVal = await Read(key);
        }

        /// <summary>
        /// Generic form of the named setters, with the same rule that null removes the key.
        /// </summary>
        public static Task SetSecureStorageAsync(string key, string value) => Write(key, value);

        /// <summary>
        /// SecureStorage.GetAsync gives null for a key that has not been stored.
        /// </summary>
        private static Task<string> Read(string key) => SecureStorage.GetAsync(key);

        /// <summary>Stores a value; a null value removes the key.</summary>
        private static Task Write(string key, string value)
        {
            if (value == null)
            {
                // Remove completes synchronously, so an already completed task is returned to keep
                // the signature awaitable.
                SecureStorage.Remove(key);
                return Task.CompletedTask;
            }
            return SecureStorage.SetAsync(key, value);
        }
    }
}
