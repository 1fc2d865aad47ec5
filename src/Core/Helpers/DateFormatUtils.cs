using System.Globalization;

namespace Garmenix.Com.Helpers
{
    /// <summary>Date texts in the formats the screens show (US English).</summary>
    public static class DateFormatUtils
    {
        private static readonly CultureInfo Us = CultureInfo.GetCultureInfo("en-US");

        /// <summary>Formats the app reads dates in, tried in order when no format is given.</summary>
        internal static readonly string[] KnownFormats =
        {
            "yyyy-MM-dd", "MM/dd/yyyy", "M/d/yyyy", "MM-dd-yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-ddTHH:mm:ss.fffK", "yyyy-MM-dd HH:mm:ss", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy hh:mm:ss tt"
        };

        /// <summary>Re-formats a date text from one format to another; the text itself when it does not parse.</summary>
        public static string FormatDate(string date, string inputFormat, string outputFormat)
        {
            if (string.IsNullOrWhiteSpace(date))
            {
                return date ?? "";
            }
            return DateTime.TryParseExact(date.Trim(), inputFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)
                ? value.ToString(outputFormat, Us)
                : date;
        }

        /// <summary>Today as MM/dd/yyyy.</summary>
        public static string GetCurrentDate() => DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        /// <summary>Whether a date text (MM/dd/yyyy or another known format) is today.</summary>
        public static bool IsDateToday(string date) => TryParse(date, out var value) && value.Date == DateTime.Today;

        /// <summary>A date as month name, day and year, e.g. "January 05, 2026".</summary>
        public static string FromatDateNameDayYear(string date) =>
            TryParse(date, out var value) ? value.ToString("MMMM dd, yyyy", Us) : date ?? "";

        /// <summary>A bill-period end date (yyyy-MM-dd) as e.g. "Jan 05, 2026".</summary>
        public static string PassCalenderDateEnd(string date) =>
            TryParse(date, out var value) ? value.ToString("MMM dd, yyyy", Us) : date ?? "";

        /// <summary>
        /// Formats a date; "dnn" in the format is the day of month, followed by its ordinal suffix ("1st", "22nd")
        /// when <paramref name="withOrdinal"/> is true. E.g. "MMM. dnn, yyyy" gives "Jan. 5th, 2026".
        /// </summary>
        public static string ToString(DateTime date, string format, bool withOrdinal)
        {
            var day = withOrdinal ? "d'" + OrdinalSuffix(date.Day) + "'" : "d";
            return date.ToString(format.Replace("dnn", day), Us);
        }

        internal static bool TryParse(string text, out DateTime value)
        {
            value = default;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            return DateTime.TryParseExact(text, KnownFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
        }

        private static string OrdinalSuffix(int day)
        {
            if (day % 100 >= 11 && day % 100 <= 13)
            {
                return "th";
            }
            switch (day % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }
    }
}
