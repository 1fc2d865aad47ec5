// Stand-in for android.text: spannable strings keep their plain text and spans, watchers and filters are plain interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ISpanned : ICharSequence
    {
        object[] GetSpans(int start, int end, Type type);
    }

    public interface ISpannable : ISpanned
    {
    }

    public interface IEditable : ISpannable
    {
    }

    public interface INoCopySpan { }
    public interface IInputFilter { }

    public interface ITextWatcher : INoCopySpan
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    [Flags]
    public enum SpanTypes { ExclusiveExclusive = 33 }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextVariationPassword = 128, TextVariationVisiblePassword = 144,
    }

    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    /// <summary>Text with spans (what SpannableString, SpannableStringBuilder and Html.FromHtml return).</summary>
    public class SpannableString : Java.Lang.Object, ISpannable
    {
        internal System.Text.StringBuilder Chars;
        internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string source) { Chars = new System.Text.StringBuilder(source ?? ""); }
        public SpannableString(ICharSequence source) : this(source?.ToString())
        {
            if (source is SpannableString s) Spans.AddRange(s.Spans);
        }

        public int Length() => Chars.Length;
        /// <summary>
        /// The flags argument is not stored here; on Android it decides whether the span grows when
        /// text is inserted at its edges.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > Chars.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {Chars.Length}");
            Spans.Add((what, start, end));
        }
        public object[] GetSpans(int start, int end, Type type)
            => Spans.Where(s => s.Start < end && s.End > start || s.Start == start).Select(s => (object)s.What).Where(type.IsInstanceOfType).ToArray();
        public override string ToString() => Chars.ToString();
    }

    public class SpannableStringBuilder : SpannableString, IEditable
    {
        public SpannableStringBuilder() : base("") { }
        public SpannableStringBuilder(ICharSequence text) : base(text) { }

        public SpannableStringBuilder Append(ICharSequence text)
        {
            int offset = Chars.Length;
            Chars.Append(text?.ToString());
            if (text is SpannableString s) foreach (var span in s.Spans) Spans.Add((span.What, span.Start + offset, span.End + offset));
            return this;
        }
        public SpannableStringBuilder Append(string text) { Chars.Append(text); return this; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        { Text = text; Start = start; BeforeCount = beforeCount; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>Plain text of the markup (tags dropped, breaks kept, entities decoded) with a URLSpan per link.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // The flags are ignored, whitespace in the source is kept as is, and only links get
            // spans; Android collapses whitespace runs, adds style spans for tags such as <b>, and
            // ends a paragraph with two newlines only in legacy mode.
            var s = Regex.Replace(source ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</p\s*>", "\n\n", RegexOptions.IgnoreCase);
            var result = new SpannableStringBuilder();
            int pos = 0;
            foreach (Match m in Regex.Matches(s, @"<a\s[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                result.Append(Plain(s.Substring(pos, m.Index - pos)));
                int start = result.Length();
                result.Append(Plain(m.Groups[2].Value));
                result.SetSpan(new Style.URLSpan(WebUtility.HtmlDecode(m.Groups[1].Value)), start, result.Length(), SpanTypes.ExclusiveExclusive);
                pos = m.Index + m.Length;
            }
            result.Append(Plain(s.Substring(pos)));
            return result;
        }

        static string Plain(string s) => WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(s, "<[^>]+>", ""), @"&#(\d+(?![\d;])|[xX][0-9a-fA-F]+(?![0-9a-fA-F;]))", "&#$1;"));
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }
    public class BaseMovementMethod : Java.Lang.Object, IMovementMethod { }
    public class ScrollingMovementMethod : BaseMovementMethod { }
    public class LinkMovementMethod : ScrollingMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    using Android.Graphics;
    using Android.Views;

    public abstract class CharacterStyle : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    public abstract class MetricAffectingSpan : CharacterStyle { }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(View widget);
        /// <summary>
        /// Only turns on underlining; Android's ClickableSpan also sets the paint color to the link
        /// color.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds) { ds.UnderlineText = true; }
    }

    public class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        /// <summary>Opens the link (recorded among the device's opened URLs).</summary>
        public override void OnClick(View widget)
        {
            // Android starts an ACTION_VIEW activity for the URL; nothing is launched here.
            lock (Garmenix.Stubs.Device.OpenedUrls) Garmenix.Stubs.Device.OpenedUrls.Add(URL);
        }
    }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public Color ForegroundColor { get; }
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }
}

namespace Android.Text
{
    public class TextPaint : Android.Graphics.Paint
    {
        public int BgColor { get; set; }
    }
}

namespace Android.Text.Format
{
    public static class DateUtils
    {
    }
}
