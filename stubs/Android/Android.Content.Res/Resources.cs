// Stand-in for android.content.res: Resources read from the app's values XML, TypedArray over layout attributes, assets.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Garmenix.Stubs;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Current = new Resources();
        public static Resources System => Current;

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            var name = ResourceTable.Name("String", id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            return ResourceTable.Resolve(ResourceTable.Value("string", name), "string") ?? "";
        }

        public Color GetColor(int id) => GetColor(id, null);
        public Color GetColor(int id, Theme theme)
        {
            var name = ResourceTable.Name("Color", id) ?? throw new NotFoundException("Color resource ID #0x" + id.ToString("x"));
            return ParseColorValue(ResourceTable.Value("color", name));
        }

        internal static Color ParseColorValue(string raw)
        {
            raw = ResourceTable.Resolve(raw, "color");
            if (string.IsNullOrEmpty(raw) || !raw.StartsWith("#")) return Color.Black;
            return Color.ParseColor(raw);
        }

        public Drawable GetDrawable(int id) => GetDrawable(id, null);
        public Drawable GetDrawable(int id, Theme theme)
        {
            var (kind, name) = ResourceTable.Find(id);
            if (kind == "Color") return new ColorDrawable(GetColor(id)) { ResourceName = name };
            // An unknown id gives a placeholder drawable here; Android throws NotFoundException.
            return new Drawable { ResourceName = name ?? ("0x" + id.ToString("x")) };
        }

        internal static float ParseDimension(string raw, DisplayMetrics metrics)
        {
            raw = ResourceTable.Resolve(raw, "dimen");
            if (string.IsNullOrEmpty(raw)) return 0;
            var m = global::System.Text.RegularExpressions.Regex.Match(raw.Trim(), @"^(-?[\d.]+)\s*([a-z]*)$");
            if (!m.Success) return 0;
            var v = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            // sp scales by Density, where Android uses the font-scaled density. Other units such
            // as pt, in and mm stay unconverted.
            return m.Groups[2].Value switch { "dp" or "dip" or "sp" => v * metrics.Density, _ => v };
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            readonly Context context;
            internal Theme(Context context) { this.context = context; }
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
                => new TypedArray(context, set, attrs);
        }
    }

    /// <summary>Values of a styleable's attributes on one layout element (app namespace), by index into the styleable.</summary>
    public class TypedArray : Java.Lang.Object
    {
        readonly string[] raw;
        internal TypedArray(Context context, IAttributeSet set, int[] styleable)
        {
            var names = styleable == null ? new string[0] : ResourceTable.StyleableAttributeNames(styleable);
            raw = names.Select(n => n == null || set == null ? null
                : set is XmlAttributeSet x ? x.GetAppAttribute(n) ?? x.Android(n) : set.GetAttributeValue(null, n)).ToArray();
        }

        string At(int index) => index >= 0 && index < raw.Length ? raw[index] : null;

        public Color GetColor(int index, int defValue)
        {
            var v = ResourceTable.Resolve(At(index), "color");
            return v != null && v.StartsWith("#") ? Color.ParseColor(v) : new Color(defValue);
        }
        public bool GetBoolean(int index, bool defValue)
        {
            var v = ResourceTable.Resolve(At(index), "bool");
            return v == null ? defValue : v == "true";
        }
        public float GetDimension(int index, float defValue)
        {
            var v = At(index);
            return v == null ? defValue : Resources.ParseDimension(v, Resources.Current.DisplayMetrics);
        }
        public string GetString(int index) => ResourceTable.Resolve(At(index), "string");
        /// <summary>
        /// Does nothing here; Android returns the array to a pool and throws on a second recycle.
        /// </summary>
        public void Recycle() { }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Current = new AssetManager();
        public Stream Open(string fileName) => File.OpenRead(global::System.IO.Path.Combine(Device.AppDir, "Assets", fileName));
    }

    public enum Orientation { Portrait = 1, Landscape = 2 }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }
}
