// Stand-in for android.view.LayoutInflater: builds view trees from the app's Resources/layout XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Garmenix.Stubs;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static Dictionary<string, Type> typesByName;
        static readonly object gate = new object();

        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context ?? Android.App.Application.Context);
        public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var element = LoadLayout(resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                BuildChildren(element, root);
                return root;
            }
            var view = Build(element, root);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        /// <summary>
        /// Reads the raw XML under Resources/layout in the app folder, falling back to a
        /// case-insensitive file-name match; Android inflates compiled layout resources instead.
        /// </summary>
        static XElement LoadLayout(int resource)
        {
            var name = ResourceTable.Name("Layout", resource) ?? throw new InflateException("Layout resource ID #0x" + resource.ToString("x") + " is not in Resource.Layout");
            var dir = Path.Combine(Device.AppDir, "Resources", "layout");
            var file = Path.Combine(dir, name + ".xml");
            if (!File.Exists(file) && Directory.Exists(dir))
                file = Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) ?? file;
            if (!File.Exists(file)) throw new InflateException("layout file not found: " + file);
            return XDocument.Load(file).Root;
        }

        View Build(XElement element, ViewGroup parent)
        {
            var attrs = new XmlAttributeSet();
            foreach (var a in element.Attributes())
                if (!a.IsNamespaceDeclaration) attrs.Add(a.Name.NamespaceName, a.Name.LocalName, a.Value);
            var type = ResolveType(element);
            var view = CreateWith(type, attrs, Context ?? Android.App.Application.Context);
            ApplyCommon(view, attrs, parent);
            view.ApplyAttributes(attrs);
            if (view is ViewGroup group) BuildChildren(element, group);
            view.FinishInflate();
            return view;
        }

        void BuildChildren(XElement element, ViewGroup group)
        {
            foreach (var child in element.Elements())
            {
                var local = child.Name.LocalName;
                if (local == "include")
                {
                    var layout = (string)child.Attribute("layout");
                    var id = ResourceTable.Id("Layout", (layout ?? "").Split('/').Last()) ?? throw new InflateException("include of unknown layout " + layout);
                    var included = LoadLayout(id);
                    if (included.Name.LocalName == "merge") { BuildChildren(included, group); continue; }
                    var view = Build(included, group);
                    // Only the include's id and visibility carry over; Android also applies its
                    // layout_width and layout_height to the included root.
                    var incId = (string)child.Attribute(XName.Get("id", XmlAttributeSet.AndroidNs));
                    if (incId != null && ResourceTable.Id("Id", incId.Split('/').Last()) is int i) view.Id = i;
                    var vis = (string)child.Attribute(XName.Get("visibility", XmlAttributeSet.AndroidNs));
                    if (vis != null) view.Visibility = ParseVisibility(vis);
                    group.AddView(view);
                    continue;
                }
                // Skipped here, while Android requests focus for the parent of <requestFocus> and
                // sets a keyed tag on the parent for <tag>.
                if (local == "requestFocus" || local == "tag") continue;
                group.AddView(Build(child, group));
            }
        }

        static View CreateWith(Type type, XmlAttributeSet attrs, Context context)
        {
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (ctor != null) return (View)ctor.Invoke(new object[] { context, attrs });
                // A view with only a (Context) constructor is accepted here; Android's inflater
                // requires the (Context, AttributeSet) constructor.
                ctor = type.GetConstructor(new[] { typeof(Context) });
                if (ctor != null) return (View)ctor.Invoke(new object[] { context });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw new InflateException("Error inflating class " + type.FullName + ": " + e.InnerException.Message, e.InnerException);
            }
            throw new InflateException("Error inflating class " + type.FullName + ": no (Context, IAttributeSet) constructor");
        }

        void ApplyCommon(View view, XmlAttributeSet attrs, ViewGroup parent)
        {
            var id = attrs.Android("id");
            if (id != null && ResourceTable.Id("Id", id.Split('/').Last()) is int i) view.Id = i;
            var vis = attrs.Android("visibility");
            if (vis != null) view.Visibility = ParseVisibility(vis);
            var enabled = attrs.Android("enabled");
            if (enabled != null) view.Enabled = enabled != "false";
            var tn = attrs.Android("transitionName");
            if (tn != null) view.TransitionName = ResourceTable.Resolve(tn, "string");
            var tag = attrs.Android("tag");
            if (tag != null) view.Tag = new Java.Lang.String(ResourceTable.Resolve(tag, "string"));
            int w = ParseSize(attrs.Android("layout_width")), h = ParseSize(attrs.Android("layout_height"));
            // Android gives a view inflated without a parent no layout params and builds a child's
            // params from all its attributes, margins included; here only the width and height are
            // passed on.
            view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(w, h) : new ViewGroup.LayoutParams(w, h);
        }

        static int ParseSize(string v)
        {
            if (v == null || v == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            if (v == "match_parent" || v == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            return (int)Android.Content.Res.Resources.ParseDimension(v, Android.Content.Res.Resources.Current.DisplayMetrics);
        }

        internal static ViewStates ParseVisibility(string v) => v switch
        {
            "gone" => ViewStates.Gone,
            "invisible" => ViewStates.Invisible,
            _ => ViewStates.Visible,
        };

        static Type ResolveType(XElement element)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class") ?? "View";
            if (!name.Contains('.'))
            {
                var asm = typeof(View).Assembly;
                foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                    if (asm.GetType(ns + name) is Type t && typeof(View).IsAssignableFrom(t)) return t;
                return Fallback(element, name);
            }
            var mapped = name;
            if (mapped.StartsWith("androidx.")) mapped = "AndroidX." + mapped.Substring(9);
            else if (mapped.StartsWith("com.google.android.material.")) mapped = "Google.Android.Material." + mapped.Substring(28);
            var types = TypesByName();
            if (types.TryGetValue(mapped.ToLowerInvariant(), out var found)) return found;
            if (types.TryGetValue(name.Replace('$', '.').ToLowerInvariant(), out found)) return found;
            return Fallback(element, name);
        }

        /// <summary>
        /// Android throws InflateException for a class it cannot find; this stub logs and
        /// substitutes a FrameLayout or plain View.
        /// </summary>
        static Type Fallback(XElement element, string name)
        {
            Console.Error.WriteLine($"LayoutInflater: no class for <{name}>, using a plain view");
            return element.HasElements ? typeof(Android.Widget.FrameLayout) : typeof(View);
        }

        static Dictionary<string, Type> TypesByName()
        {
            lock (gate)
            {
                if (typesByName != null && typesByName.Count > 0 && !Stale()) return typesByName;
                var map = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        if (typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.FullName != null)
                            map.TryAdd(t.FullName.Replace('+', '.').ToLowerInvariant(), t);
                }
                assemblyCount = AppDomain.CurrentDomain.GetAssemblies().Length;
                return typesByName = map;
            }
        }

        static int assemblyCount;
        static bool Stale() => AppDomain.CurrentDomain.GetAssemblies().Length != assemblyCount;
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        /// <summary>
        /// The inner exception is not kept as the cause, unlike Android's InflateException(String,
        /// Throwable).
        /// </summary>
        public InflateException(string message, System.Exception inner) : base(message) { }
    }
}
