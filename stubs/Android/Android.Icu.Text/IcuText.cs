// Stand-in for android.icu.text: date formats with Java patterns, weekday names, case maps.
using System;
using System.Globalization;
using System.Text;

namespace Android.Icu.Text
{
    public abstract class UFormat : Java.Lang.Object { }

    public abstract class DateFormat : UFormat
    {
        public abstract string Format(Java.Util.Date date);
        public abstract Java.Util.Date Parse(string text);
    }

    public class SimpleDateFormat : DateFormat
    {
        readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = ToDotNet(pattern); }

        public override string Format(Java.Util.Date date) => date.Value.ToString(pattern, CultureInfo.CurrentCulture);

        public override Java.Util.Date Parse(string text)
        {
            // Parsing needs an exact pattern match here, while ICU parses leniently by default.
            if (DateTime.TryParseExact(text, pattern, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out var d))
                return new Java.Util.Date(d);
            throw new Java.Text.ParseException("Unparseable date: \"" + text + "\"", 0);
        }

        /// <summary>Java date pattern letters to .NET custom format (quotes kept, E/a/S mapped).</summary>
        static string ToDotNet(string java)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < java.Length; i++)
            {
                char c = java[i];
                int run = 1;
                while (i + run < java.Length && java[i + run] == c) run++;
                switch (c)
                {
                    case 'E': sb.Append(run >= 4 ? "dddd" : "ddd"); break;
                    case 'a': sb.Append("tt"); break;
                    case 'S': sb.Append(new string('f', run)); break;
                    // Y, the week-based year in ICU, becomes the calendar year, and u, the
                    // day-of-week number in ICU, becomes the day of the month.
                    case 'Y': sb.Append(new string('y', run)); break;
                    case 'u': sb.Append("%d"); break;
                    case '\'': sb.Append('\''); break;
                    default: sb.Append(new string(c, run)); break;
                }
                i += run - 1;
            }
            return sb.ToString();
        }
    }

    public class DateFormatSymbols : Java.Lang.Object
    {
        /// <summary>Like Java: index 0 is empty, 1..7 are Sun..Sat.</summary>
        public string[] GetShortWeekdays()
        {
            var names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
            var result = new string[8];
            result[0] = "";
            for (int i = 0; i < 7; i++) result[i + 1] = names[i];
            return result;
        }
    }

    public abstract class CaseMap : Java.Lang.Object { }
}
