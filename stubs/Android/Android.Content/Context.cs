// Stand-in for android.content.Context / ContextWrapper: resources, services, preferences and activity start for the device host.
using System;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;
using Garmenix.Stubs;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string DownloadService = "download";
        public const string FingerprintService = "fingerprint";
        public const string KeyguardService = "keyguard";

        protected Context() { }
        protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Resources Resources => Resources.Current;
        public virtual Resources.Theme Theme => new Resources.Theme(this);
        public virtual AssetManager Assets => AssetManager.Current;
        public virtual PackageManager PackageManager => PackageManager.Current;
        public virtual string PackageName => PackageManager.Current.PackageNameFromManifest;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Java.Util.Concurrent.IExecutor MainExecutor => MainThreadExecutor.Instance;

        public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, null);

        public string GetString(int resId) => Resources.GetString(resId);
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id);

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(this, name);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(this, set, attrs);

        /// <summary>
        /// Always Granted in this stub; Android reports the actual grant state.
        /// </summary>
        public virtual Android.Content.PM.Permission CheckSelfPermission(string permission) => Android.Content.PM.Permission.Granted;
    }

    public class ContextWrapper : Context
    {
        Context baseContext;
        public ContextWrapper(Context @base) { baseContext = @base; }
        protected ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        protected ContextWrapper() { }
        internal void AttachBaseContext(Context context) => baseContext = context;
        public override void StartActivity(Intent intent)
        {
            if (baseContext != null) baseContext.StartActivity(intent);
            else base.StartActivity(intent);
        }
    }

    public enum FileCreationMode { Private = 0 }

    /// <summary>Runs commands on the main thread (Context.MainExecutor).</summary>
    sealed class MainThreadExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
    {
        public static readonly MainThreadExecutor Instance = new MainThreadExecutor();
        public void Execute(Java.Lang.IRunnable command) => Device.Post(command.Run);
    }
}
