// Stand-in for androidx.appcompat: AppCompatActivity with a support action bar, the AppCompat AlertDialog, Toolbar, AppCompatEditText.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar actionBar;

        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => actionBar;
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => actionBar = toolbar == null ? null : new ActionBar();
    }

    public class ActionBar : Java.Lang.Object
    {
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator) { }
    }

    /// <summary>The AppCompat alert dialog: same behaviour as the platform one.</summary>
    public class AlertDialog : Android.App.AlertDialog
    {
        protected internal AlertDialog(Context context) : base(context) { }

        public new class Builder : Java.Lang.Object
        {
            readonly Android.App.AlertDialog.Builder inner;
            public Builder(Context context) { inner = new Android.App.AlertDialog.Builder(context); }
            public Builder(Context context, int themeResId) : this(context) { }
            public Builder SetTitle(string title) { inner.SetTitle(title); return this; }
            public Builder SetMessage(string message) { inner.SetMessage(message); return this; }
            public Builder SetView(View view) { inner.SetView(view); return this; }
            public Builder SetCancelable(bool cancelable) { inner.SetCancelable(cancelable); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetPositiveButton(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { inner.SetNegativeButton(text, handler); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) { inner.SetSingleChoiceItems(items, checkedItem, listener); return this; }
            public AlertDialog Create()
            {
                var made = inner.Create();
                var dialog = new AlertDialog(inner.Context);
                made.Alert.CopyTo(dialog.Alert);
                dialog.TitleText = made.TitleText;
                dialog.SetCancelable(made.Cancelable);
                return dialog;
            }
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string Title { get; set; }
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
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int resId) => context.Resources.GetDrawable(resId);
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
