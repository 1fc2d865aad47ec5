// Stand-in for Android's resource table: ids from the app's ResourceConstant, values from Resources/values*/*.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Garmenix.Stubs
{
    static class ResourceTable
    {
        static readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, int[]> styleables = new Dictionary<string, int[]>();
        static Dictionary<string, string> values;
        static Dictionary<string, List<string>> arrays;
        static readonly object gate = new object();

        public static void Load(Type resourceConstant)
        {
            lock (gate)
            {
                ids.Clear(); names.Clear(); styleables.Clear(); values = null; arrays = null;
                if (resourceConstant == null) return;
                foreach (var nested in resourceConstant.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var byName = new Dictionary<string, int>();
                    var byId = new Dictionary<int, string>();
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy))
                    {
                        var v = f.GetValue(null);
                        if (v is int i) { byName[f.Name] = i; byId.TryAdd(i, f.Name); }
                        else if (v is int[] arr) styleables[f.Name] = arr;
                    }
                    ids[nested.Name] = byName;
                    names[nested.Name] = byId;
                }
            }
        }

        public static int? Id(string kind, string name)
            => ids.TryGetValue(kind, out var m) && m.TryGetValue(name, out var i) ? i : null;

        public static string Name(string kind, int id)
            => names.TryGetValue(kind, out var m) && m.TryGetValue(id, out var n) ? n : null;

        /// <summary>Kind (Layout, Id, String, Color, ...) and name of a resource id.</summary>
        public static (string Kind, string Name) Find(int id)
        {
            foreach (var kv in names)
                if (kv.Key != "Styleable" && kv.Value.TryGetValue(id, out var n)) return (kv.Key, n);
            return (null, null);
        }

        /// <summary>Attribute names of a styleable array (through Resource.Attribute).</summary>
        public static string[] StyleableAttributeNames(int[] styleable)
        {
            return styleable.Select(a => Name("Attribute", a)).ToArray();
        }

        /// <summary>Raw value of a values resource, keyed "type/name" (string, color, dimen, bool, integer, style).</summary>
        public static string Value(string type, string name)
        {
            EnsureValues();
            return values.TryGetValue(type + "/" + name, out var v) ? v : null;
        }

        static void EnsureValues()
        {
            lock (gate)
            {
                if (values != null) return;
                values = new Dictionary<string, string>();
                arrays = new Dictionary<string, List<string>>();
                var res = Path.Combine(Device.AppDir, "Resources");
                if (!Directory.Exists(res)) return;
                // Plain "values" is read first, and TryAdd keeps the first entry per key, so
                // qualified folders such as values-night only fill gaps. Android instead picks the
                // best match for the current configuration.
                var dirs = Directory.GetDirectories(res, "values*").OrderBy(d => Path.GetFileName(d) == "values" ? 0 : 1);
                foreach (var dir in dirs)
                    foreach (var file in Directory.GetFiles(dir, "*.xml"))
                    {
                        XElement root;
                        try { root = XDocument.Load(file).Root; } catch { continue; }
                        if (root == null) continue;
                        foreach (var e in root.Elements())
                        {
                            var name = (string)e.Attribute("name");
                            if (name == null) continue;
                            var type = e.Name.LocalName;
                            if (type == "item") type = (string)e.Attribute("type") ?? "item";
                            if (type == "string-array" || type == "array" || type == "integer-array")
                            {
                                arrays.TryAdd(name, e.Elements("item").Select(i => Unescape(i.Value)).ToList());
                                continue;
                            }
                            var key = type + "/" + name;
                            if (type == "style") { values.TryAdd(key, name); continue; }
                            values.TryAdd(key, type == "string" ? Unescape(InnerText(e)) : e.Value.Trim());
                        }
                    }
            }
        }

        static string InnerText(XElement e) => string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n is XElement x ? InnerText(x) : ""));

        static string Unescape(string s)
        {
            s = s ?? "";
            if (s.Length >= 2 && s[0] == '"' && s[^1] == '"') s = s[1..^1];
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\@", "@").Replace("\\?", "?");
        }

        /// <summary>Follows @type/name references in a raw value ("@string/x", "@color/y", "@android:color/white").</summary>
        public static string Resolve(string raw, string defaultType)
        {
            for (int guard = 0; guard < 10 && raw != null && raw.StartsWith("@"); guard++)
            {
                var m = Regex.Match(raw, @"^@\+?(android:)?([a-z\-]+)/(.+)$");
                if (!m.Success) return raw;
                // A framework reference other than a color gives back its bare name, so
                // "@android:string/ok" yields "ok". Android would give the framework's own value.
                if (m.Groups[1].Success && m.Groups[1].Value.Length > 0)
                    return m.Groups[2].Value == "color" ? AndroidColor(m.Groups[3].Value) : m.Groups[3].Value;
                var type = m.Groups[2].Value;
                if (type == "dimen") type = "dimen";
                raw = Value(type, m.Groups[3].Value) ?? (type == "string" ? "" : null);
            }
            return raw;
        }

        /// <summary>
        /// Any framework color not listed becomes black here, while Android resolves every
        /// framework color to its real value.
        /// </summary>
        static string AndroidColor(string name) => name switch
        {
            "white" => "#FFFFFF",
            "black" => "#000000",
            "transparent" => "#00000000",
            _ => "#000000",
        };
    }
}
