// Stand-in for Android's system service registry behind Context.GetSystemService.
using System;

namespace Android.Content
{
    static class SystemServices
    {
        public static Java.Lang.Object Get(Context context, string name)
        {
            switch (name)
            {
                case Context.LayoutInflaterService: return Android.Views.LayoutInflater.From(context);
                case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
                case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
                case Context.DownloadService: return new Android.App.DownloadManager();
                case Context.KeyguardService: return new Android.App.KeyguardManager();
                case Context.FingerprintService:
                    var t = typeof(Context).Assembly.GetType("Android.Hardware.Fingerprints.FingerprintManager");
                    return t == null ? null : (Java.Lang.Object)Activator.CreateInstance(t, true);
                default: return null;
            }
        }
    }
}
