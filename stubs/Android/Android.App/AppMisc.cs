// Stand-in for smaller android.app types: download manager, keyguard, action bar params, fragment enums.
using System;
using Android.Content;
using Garmenix.Stubs;

namespace Android.App
{
    public enum DownloadVisibility { Completed = 1, VisibleNotCompleted = 0 }

    public class DownloadManager : Java.Lang.Object
    {
        long nextId = 1;

        /// <summary>Records the download (the URL appears among the device's opened URLs).</summary>
        public long Enqueue(Request request)
        {
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(request.Uri.ToString());
            return nextId++;
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri) { Uri = uri; }
            public Android.Net.Uri Uri { get; }
            public void AllowScanningByMediaScanner() { }
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
        }
    }

    public class KeyguardManager : Java.Lang.Object
    {
        /// <summary>The stand-in device has a screen lock.</summary>
        public bool IsKeyguardSecure => true;
    }

    public enum FragmentTransit { FragmentFade = 4099 }

    [Flags]
    public enum PopBackStackFlags { Inclusive = 1 }

    public class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : Android.Views.ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }
}
