// Stand-in for android.util: attribute sets from layout XML, display metrics, Base64 and Log.
using System;
using System.Collections.Generic;

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>The attributes of one layout XML element (name without prefix, namespace uri, raw value).</summary>
    public sealed class XmlAttributeSet : IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly List<(string Ns, string Name, string Value)> items = new List<(string, string, string)>();
        public XmlAttributeSet() { }
        public void Add(string ns, string name, string value) => items.Add((ns, name, value));
        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var it in items)
                if (it.Name == name && (namespaceUri == null || it.Ns == namespaceUri)) return it.Value;
            return null;
        }
        /// <summary>Attribute in the app namespace (res-auto or any non-android namespace).</summary>
        public string GetAppAttribute(string name)
        {
            foreach (var it in items)
                if (it.Name == name && it.Ns != AndroidNs && !string.IsNullOrEmpty(it.Ns)) return it.Value;
            return null;
        }
        public string Android(string name) => GetAttributeValue(AndroidNs, name);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These defaults are set by this stub; a new Android DisplayMetrics starts with every
        /// field at zero.
        /// </summary>
        public float Density { get; set; } = 2.625f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
    }

    public enum ComplexUnitType { Sp = 2 }

    [Flags]
    public enum Base64Flags { Default = 0, UrlSafe = 8 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            str = (str ?? "").Trim().Replace("\n", "").Replace("\r", "");
            if (flags.HasFlag(Base64Flags.UrlSafe)) str = str.Replace('-', '+').Replace('_', '/');
            while (str.Length % 4 != 0) str += "=";
            // Bad input throws FormatException here, where Android's Base64.decode throws
            // IllegalArgumentException.
            return Convert.FromBase64String(str);
        }
    }

    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message) { }
    }
}
