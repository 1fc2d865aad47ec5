// Stand-in for android.os: Bundle as a dictionary, Build.VERSION from the device, Environment folders under storage.
using System;
using System.Collections.Generic;
using Garmenix.Stubs;

namespace Android.OS
{
    public interface IParcelable { }
    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }

    public class BaseBundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public bool ContainsKey(string key) => Map.ContainsKey(key);

        public void PutString(string key, string value) => Map[key] = value;
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
        public string GetString(string key, string defaultValue) => Map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Map.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public void PutInt(string key, int value) => Map[key] = value;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    }

    public class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }
        public override string ToString() => "Bundle[" + string.Join(", ", Map) + "]";
    }

    public enum BuildVersionCodes
    {
        JellyBean = 16, P = 28, Tiramisu = 33,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.ApiLevel;
        }
    }

    /// <summary>
    /// No Cancel method exists in this stub, so IsCanceled stays false; Android's Cancel sets it
    /// and notifies the listener.
    /// </summary>
    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }
        public event EventHandler CancelEvent;
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";
        public static string DirectoryDocuments => "Documents";
        /// <summary>
        /// Placed under the stubbed device's storage folder instead of Android's external storage
        /// mount.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Device.StorageDir, "sdcard"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }
}

namespace Android.OS
{
    /// <summary>Queues work on the main thread; a delay runs at once, in order.</summary>
    public class Handler : Java.Lang.Object
    {
    }
}
