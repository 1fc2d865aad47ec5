/*
 * Holds the app's settings as static strings in three kinds: plain settings that stay null until
 * set, relative paths with built-in defaults, and absolute links backed by private fields. Each
 * link getter returns its field when set, else builds the link from SitecoreBaseURL at the moment
 * of reading. App.Initialize can overwrite any of these, since all are public settable strings.
 */
namespace Garmenix.Com.Helpers
{
    /// <summary>
    /// Endpoints, keys and links of the app. MainApplication fills the environment values;
    /// <see cref="Garmenix.Com.App.Initialize"/> then overlays any value named in the appsettings.json asset.
    /// Links without a set value are built from <see cref="SitecoreBaseURL"/>.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Backing fields of the absolute links; null means the link is derived from
        /// SitecoreBaseURL.
        /// </summary>
        private static string outageCenterUrl;
        private static string garmenixWebsiteLink;
        private static string helpSupportLink;
        private static string assistanceProgramUrl;
        private static string autoPayTermsUrl;
        private static string understandingBillPdfUrl;

        /// <summary>
        /// No defaults, so each stays null until start-up or the configuration sets it.
        /// </summary>
        public static string Environment { get; set; }
        public static string ApiBaseUrl { get; set; }
        public static string SitecoreBaseURL { get; set; }
        public static string SubscriptionKey { get; set; }
        public static string IdamBaseUrl { get; set; }
        public static string TenantUrl { get; set; }
        public static string ClientID { get; set; }
        public static string RedirectUrl { get; set; }
        public static string SecretKeyAndroid { get; set; }
        public static string SecretKeyiOS { get; set; }
        public static string ApiStatusCheckUrl { get; set; }
        public static string StatusCheckDRUrl { get; set; }
        public static string StatusCheckApiCode { get; set; }
        public static string XFunctionKey { get; set; }
        public static string XDRFunctionKey { get; set; }
        public static string DRStatusCheckApiCode { get; set; }
        public static string CSSUser { get; set; }
        public static string GarmenixArticleUrl { get; set; }
        public static string WaysToSaveEnergyUrl { get; set; }

        /// <summary>RSA public key (PEM, "BEGIN PUBLIC KEY") that passwords are encrypted with.</summary>
        public static string PublicKey { get; set; }

        /// <summary>Pattern of a US phone number as typed; '#' stands for a digit.</summary>
        public static string PHONE_NUM_FORMAT { get; set; } = "(###) ###-####";

        // Paths relative to SitecoreBaseURL.
        public static string PlanComparisonUrl { get; set; } = "api/Mobile/Headless/PlanComparison";
        /// <summary>
        /// These defaults stay unless the configuration names the property.
        /// </summary>
        public static string AlertsSubscriptionUrl { get; set; } = "api/Mobile/Headless/AlertsSubscription";
        public static string PrivacyPolicyUrl { get; set; } = "privacy-policy";
        public static string TermsOfUseUrl { get; set; } = "terms-of-use";
        public static string EnrollInBudgetBilling { get; set; } = "my-account/budget-billing";
        public static string UsageWrapperUrl { get; set; } = "my-account/usage?view=mobile";
        public static string ContactUs { get; set; } = "contact-us";
        public static string LearnAboutDemand { get; set; } = "learn-about-demand";

        // Absolute links.
        public static string OutageCenterUrl
        {
            get => outageCenterUrl ?? SitecoreBaseURL + "outages";
            // Setting null, as a JSON null in the configuration does through App.Initialize,
            // brings back the derived link.
            set => outageCenterUrl = value;
        }

        public static string GARMENIX_WEBSITE_LINK
        {
            // Nothing is appended, so this returns SitecoreBaseURL itself, null when neither is
            // set.
            get => garmenixWebsiteLink ?? SitecoreBaseURL;
            set => garmenixWebsiteLink = value;
        }

        public static string HELP_SUPPORT_LINK
        {
            get => helpSupportLink ?? SitecoreBaseURL + "help-and-support";
            set => helpSupportLink = value;
        }

        public static string AssistanceProgramUrl
        {
            get => assistanceProgramUrl ?? SitecoreBaseURL + "assistance-programs";
            set => assistanceProgramUrl = value;
        }

        /// <summary>The AutoPay terms and conditions PDF.</summary>
        public static string AutoPayTermsUrl
        {
            // Same fallback rule as OutageCenterUrl, pointing at a PDF under "documents/".
            get => autoPayTermsUrl ?? SitecoreBaseURL + "documents/autopay-terms.pdf";
            set => autoPayTermsUrl = value;
        }

        /// <summary>The "understanding your bill" PDF.</summary>
        public static string understanding_bill_pdf_url
        {
            get => understandingBillPdfUrl ?? SitecoreBaseURL + "documents/understanding-your-bill.pdf";
            set => understandingBillPdfUrl = value;
        }
    }
}
