// Stand-in for java.text.ParseException.
namespace Java.Text
{
    public class ParseException : Java.Lang.Exception
    {
        public ParseException(string detailMessage, int errorOffset) : base(detailMessage) { ErrorOffset = errorOffset; }
        public int ErrorOffset { get; }
    }
}
