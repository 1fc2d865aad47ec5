// Stand-in for Material components: Snackbar (recorded like a toast), TabLayout, TextInputLayout/TextInputEditText.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Stubs;

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthLong = 0;
    }

    public class Snackbar : BaseTransientBottomBar
    {
        readonly string text;
        Snackbar(View parent, string text)
        {
            this.text = text;
            View = new FrameLayout(parent.Context);
        }

        public View View { get; }
        /// <summary>
        /// The duration is ignored, and the given view serves only for its context. Material
        /// searches that view's ancestors for a suitable parent.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(view, text);
        /// <summary>Records the message with the toasts (Device.Toasts).</summary>
        public void Show() { lock (Device.Toasts) Device.Toasts.Add(text); }
    }
}

namespace Com.Google.Android.Material.Snackbar
{
    public class SnackbarContentLayout : LinearLayout
    {
        public SnackbarContentLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputEditText : AndroidX.AppCompat.Widget.AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TextInputEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Hint { get; set; }
        public string Error { get; set; }

        internal override void ApplyAttributes(XmlAttributeSet attrs)
        {
            base.ApplyAttributes(attrs);
            var h = attrs.Android("hint");
            // The hint is read only from this layout's attribute. Material also takes the hint set
            // on a child EditText when the layout has none.
            if (h != null) Hint = ResourceTable.Resolve(h, "string");
        }

        protected internal override string Describe()
            => (string.IsNullOrEmpty(Hint) ? "" : "label=\"" + Hint + "\"") + (string.IsNullOrEmpty(Error) ? "" : " error=\"" + Error + "\"");
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> tabs = new List<Tab>();
        readonly LinearLayout strip;
        AndroidX.ViewPager.Widget.ViewPager pager;

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            strip = new LinearLayout(context);
            AddView(strip);
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public int SelectedTabPosition { get; private set; } = -1;

        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab)
        {
            tab.Position = tabs.Count;
            tabs.Add(tab);
            strip.AddView(tab.View);
            if (SelectedTabPosition < 0) Select(tab);
        }
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void RemoveAllTabs() { tabs.Clear(); strip.RemoveAllViews(); SelectedTabPosition = -1; }

        /// <summary>
        /// autoRefresh is ignored, and the tabs are built once from the adapter as it is now.
        /// Material rebuilds them when the adapter's data changes and autoRefresh is true.
        /// </summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            pager = viewPager;
            RemoveAllTabs();
            var adapter = viewPager?.Adapter;
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++)
                AddTab(NewTab().SetText(adapter.GetPageTitleFormatted(i)?.ToString()));
            viewPager.PageSelected += (s, e) => { if (e.Position != SelectedTabPosition) GetTabAt(e.Position)?.Select(); };
        }

        internal void Select(Tab tab)
        {
            // Selecting the tab that is already selected raises nothing here, whereas Material
            // reports it through onTabReselected.
            if (tab.Position == SelectedTabPosition) return;
            var old = GetTabAt(SelectedTabPosition);
            SelectedTabPosition = tab.Position;
            if (old != null) TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (pager != null && pager.CurrentItem != tab.Position) pager.SetCurrentItem(tab.Position, true);
        }

        /// <summary>The tab strip the device taps: one view per tab.</summary>
        internal override IReadOnlyList<View> ChildViews => strip.ChildViews;

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            readonly TextView label;

            internal Tab(TabLayout parent)
            {
                this.parent = parent;
                View = new TabView(parent.Context, this);
                label = new TextView(parent.Context);
                View.AddView(label);
            }

            public TabView View { get; }
            public View CustomView { get; private set; }
            public int Position { get; internal set; } = -1;
            public bool IsSelected => parent.SelectedTabPosition == Position;

            public Tab SetText(string text) { label.Text = text; return this; }
            public Tab SetCustomView(View view)
            {
                View.RemoveAllViews();
                CustomView = view;
                if (view != null) View.AddView(view); else View.AddView(label);
                return this;
            }
            public void Select() => parent.Select(this);
        }

        public class TabView : LinearLayout
        {
            readonly Tab tab;
            internal TabView(Context context, Tab tab) : base(context) { this.tab = tab; Clickable = true; }
            public override bool PerformClick()
            {
                base.PerformClick();
                tab.Select();
                return true;
            }
            protected internal override string Describe() => tab.IsSelected ? "[selected]" : "";
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
    }
}

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        /// <summary>
        /// No menu is built from app:menu and no item selection is offered, unlike Material's view.
        /// </summary>
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : global::Android.App.Dialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
    }
}
