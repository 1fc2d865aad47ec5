// Stand-in for android.app.Activity / Application: lifecycle driven by the device host, content view, dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garmenix.Stubs;

namespace Android.App
{
    /// <summary>
    /// Result declares no members in this stub, unlike the library's Android.App.Result, which has
    /// Ok, Canceled and FirstUser.
    /// </summary>
    public enum Result { }

    public class Activity : ContextThemeWrapper
    {
        FrameLayout content;
        Window window;

        public Activity() { }

        public Intent Intent { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public Window Window => window ??= new Window();
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public View CurrentFocus { get; internal set; }
        internal bool IsResumed { get; private set; }
        internal bool IsStarted { get; private set; }

        /// <summary>The decor content frame (id android.R.id.content) that holds the content view.</summary>
        internal FrameLayout ContentRoot => content ??= new FrameLayout(this) { Id = Android.Resource.Id.Content };

        internal void Attach(Intent intent)
        {
            Intent = intent;
            AttachBaseContext(Android.App.Application.Context);
        }

        public override void StartActivity(Intent intent) => Host.StartActivity(this, intent, null);

        public virtual void SetContentView(int layoutResID)
        {
            ContentRoot.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, ContentRoot, true);
        }

        public T FindViewById<T>(int id) where T : View => ContentRoot.FindViewById(id) as T;
        public View FindViewById(int id) => ContentRoot.FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Device.IsMainThread) action(); else Device.Post(action);
        }

        /// <summary>
        /// Shows no permission prompt, unlike Android. It only posts a callback whose results array
        /// holds the enum's default value for every permission.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Device.Post(() =>
            {
                var results = new Permission[permissions.Length];
                OnRequestPermissionsResult(requestCode, permissions, results);
            });
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Host.Finish(this);
        }

        /// <summary>Finishes this activity and every one below it: the app's task ends.</summary>
        public void FinishAffinity()
        {
            foreach (var activity in Host.Below(this)) activity.Finish();
            Finish();
        }

        /// <summary>
        /// Builds a fresh dialog from OnCreateDialog on each call and never calls OnPrepareDialog,
        /// whereas Android keeps the first dialog made for an id and reuses it.
        /// </summary>
        public void ShowDialog(int id) => OnCreateDialog(id)?.Show();
        protected virtual Dialog OnCreateDialog(int id) => null;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnUserInteraction() { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        /// <summary>Moves hosted fragments along: 2 created, 3 started, 4 resumed, 0 destroyed.</summary>
        internal virtual void DispatchState(int state) { }

        /// <summary>
        /// OnCreate always gets a null bundle here, so an activity is never restored from saved
        /// state, whereas Android passes the saved bundle when it recreates an activity.
        /// </summary>
        internal void PerformCreate()
        {
            OnCreate(null);
            DispatchState(2);
            Android.App.Application.ForEachCallback(c => c.OnActivityCreated(this, null));
        }

        internal void PerformStart()
        {
            if (IsStarted) return;
            IsStarted = true;
            OnStart();
            DispatchState(3);
            Android.App.Application.ForEachCallback(c => c.OnActivityStarted(this));
        }

        internal void PerformResume()
        {
            if (IsResumed) return;
            IsResumed = true;
            OnResume();
            DispatchState(4);
            Android.App.Application.ForEachCallback(c => c.OnActivityResumed(this));
        }

        internal void PerformPause()
        {
            if (!IsResumed) return;
            IsResumed = false;
            DispatchState(3);
            OnPause();
            Android.App.Application.ForEachCallback(c => c.OnActivityPaused(this));
        }

        internal void PerformStopIfNeeded()
        {
            PerformPause();
            if (!IsStarted) return;
            IsStarted = false;
            DispatchState(2);
            OnStop();
            Android.App.Application.ForEachCallback(c => c.OnActivityStopped(this));
        }

        internal void PerformDestroy()
        {
            if (IsDestroyed) return;
            PerformStopIfNeeded();
            DispatchState(0);
            OnDestroy();
            IsDestroyed = true;
            IsFinishing = true;
            foreach (var d in Dialog.OpenDialogs.ToArray())
                if (d.Context == this) Dialog.OpenDialogs.Remove(d);
            Android.App.Application.ForEachCallback(c => c.OnActivityDestroyed(this));
        }
    }

    public class Application : ContextWrapper
    {
        static readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The running application (set by the device host at start).</summary>
        public static Context Context { get; internal set; }

        public override Context ApplicationContext => this;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Remove(callback); }

        internal static void ForEachCallback(Action<IActivityLifecycleCallbacks> action)
        {
            IActivityLifecycleCallbacks[] list;
            lock (callbacks) list = callbacks.ToArray();
            foreach (var c in list) action(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}
