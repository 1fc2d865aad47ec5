namespace Garmenix.Com.Helpers
{
    /// <summary>Fixed texts, codes and lists of the app.</summary>
    public static class Constants
    {
        public static class Config
        {
            /// <summary>"yes" when the API status check runs before sign-in; set from the manifest at start.</summary>
            public static string APIMStatusCheckRequired { get; set; } = "no";
        }

        public static class ErrorCodes
        {
            /// <summary>Shown when the server answers 500 or 503; view models report it as the error text.</summary>
            public const string errorFor500And503 = "We're having trouble connecting to our servers right now. Please try again later.";
        }

        public static class Billing
        {
            /// <summary>File name (without extension) of the saved AutoPay terms PDF.</summary>
            public const string AutoPayTermsPdfName = "AutoPay_Terms_and_Conditions";

            /// <summary>File name (without extension) of the saved "understanding your bill" PDF.</summary>
            public const string understanding_billpdf = "Understanding_Your_Bill";

            public const string BillLblDownloaded = "The document was downloaded to your device.";
        }

        public static class RateCodes
        {
            /// <summary>Residential rate plans without a demand charge; peak-hour usage is not shown for them.</summary>
            public static readonly List<string> ResNonDemandRates = new List<string>
            {
                "E-221 AT", "E-221-8T", "RTOUE47", "REV-47", "REV47"
            };
        }

        public static class RegistrationConstants
        {
            /// <summary>Registration asks the server to verify the email address.</summary>
            public const string iSEmailVerificationRequired = "true";
            public const string OperationType = "Registration";
        }

        public static class UpdateEmailConstants
        {
            /// <summary>An email change asks the server to verify the new address.</summary>
            public const string isEmailVerificationRequired = "true";
            public const string OperationType = "UpdateEmail";
        }

        public static class ReportOutage
        {
            public const string UnknownCauseMsg = "The cause is being investigated.";

            /// <summary>Crew statuses (lower case) that are shown on the outage card.</summary>
            public static readonly string[] AllowedOutageCrewStatus =
            {
                "assigned", "dispatched", "en route", "enroute", "on site", "onsite", "restoring"
            };

            /// <summary>Headings of the outage tips; <see cref="OutageTipsDetails"/>[i] belongs to heading i.</summary>
            public static readonly List<string> OutageTipsHeadings = new List<string>
            {
                "Stay away from downed lines",
                "Check your breakers",
                "Protect your appliances",
                "Keep food safe",
                "Use generators safely",
                "Keep a flashlight handy"
            };

            public static readonly List<string> OutageTipsDetails = new List<string>
            {
                "Treat every fallen power line as live. Stay at least 30 feet away and report it right away.",
                "If only part of your home is dark, check your breaker panel or fuses before reporting an outage.",
                "Unplug sensitive electronics and appliances so they are not damaged when power comes back.",
                "Keep the refrigerator and freezer doors closed. A full freezer keeps food frozen for about 48 hours.",
                "Run a generator outdoors only, away from windows, and never connect it to your home's wiring.",
                "Use flashlights instead of candles, and keep spare batteries where you can find them in the dark."
            };
        }

        public static class UsageStory
        {
            public const string NoData8Am = "Today's usage is available after 8 AM.";
            public const string PeakHourUsage = "Peak demand";
        }

        /// <summary>The period a usage total is summed over.</summary>
        public enum UsageViewType
        {
            Daily,
            MonthwiseUsage,
            Yearly
        }
    }
}
