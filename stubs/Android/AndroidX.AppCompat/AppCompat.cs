// Stand-in for androidx.appcompat: AppCompatActivity with a support action bar, the AppCompat AlertDialog, Toolbar, AppCompatEditText.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Gives activities a support action bar that exists once any toolbar is set, and that records
    /// only whether the up button shows.
    /// </summary>
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar actionBar;

        public AppCompatActivity() { }

        public ActionBar SupportActionBar => actionBar;
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => actionBar = toolbar == null ? null : new ActionBar();
    }

    public class ActionBar : Java.Lang.Object
    {
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        /// <summary>
        /// Home button and indicator settings are dropped here; on Android they change the bar's
        /// home button.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
    }

    /// <summary>The AppCompat alert dialog: same behaviour as the platform one.</summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace AndroidX.AppCompat.Content.Res
{
    public static class AppCompatResources
    {
    }
}

namespace AndroidX.AppCompat
{
    public static class Resource
    {
        public static class Style
        {
            public const int Base_Theme_AppCompat_Light = 0x7f130001;
        }
    }
}
