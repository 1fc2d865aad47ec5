using Garmenix.Com.Models;

namespace Garmenix.Com.Helpers
{
    /// <summary>The CMS labels by key. Unknown keys give an empty string.</summary>
    public static class DataDictionary
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, LabelData> labels = new Dictionary<string, LabelData>();

        /// <summary>Replaces the labels with the given list; a later entry wins over an earlier one with the same key.</summary>
        public static void Load(List<LabelData> labelList)
        {
            var loaded = new Dictionary<string, LabelData>();
            if (labelList != null)
            {
                foreach (var label in labelList)
                {
                    if (label?.Key != null)
                    {
                        loaded[label.Key] = label;
                    }
                }
            }
            lock (Gate)
            {
                labels = loaded;
            }
        }

        /// <summary>
        /// The short text of a label. When format arguments are given (not all null), they fill the text's
        /// {0}, {1}, {2} placeholders.
        /// </summary>
        public static string GetShortSiteCoreDescription(string key, string arg0 = null, string arg1 = null, string arg2 = null)
        {
            var text = Find(key)?.ShortDescription ?? "";
            if (arg0 == null && arg1 == null && arg2 == null)
            {
                return text;
            }
            try
            {
                return string.Format(text, arg0, arg1, arg2);
            }
            catch (FormatException)
            {
                return text;
            }
        }

        /// <summary>The long text of a label.</summary>
        public static string GetLongSiteCoreDescription(string key) => Find(key)?.LongDescription ?? "";

        /// <summary>The short text of a label.</summary>
        public static string GetShortDescription(string key) => Find(key)?.ShortDescription ?? "";

        /// <summary>
        /// The label key for a code (an error or return code): the code itself when a label has that key,
        /// else an empty string. Callers then look up the key's text.
        /// </summary>
        public static string GetLabelValue(string code) => Find(code) != null ? code : "";

        private static LabelData Find(string key)
        {
            if (key == null)
            {
                return null;
            }
            lock (Gate)
            {
                return labels.TryGetValue(key, out var label) ? label : null;
            }
        }
    }
}
