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
        public void Remove(string key) => Map.Remove(key);
        public bool IsEmpty => Map.Count == 0;
        public int Size() => Map.Count;
        public ICollection<string> KeySet() => Map.Keys;

        public void PutString(string key, string value) => Map[key] = value;
        public string GetString(string key) => Map.TryGetValue(key, out var v) ? v as string : null;
        public string GetString(string key, string defaultValue) => Map.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public void PutBoolean(string key, bool value) => Map[key] = value;
        public bool GetBoolean(string key) => GetBoolean(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Map.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public void PutInt(string key, int value) => Map[key] = value;
        public int GetInt(string key) => GetInt(key, 0);
        public int GetInt(string key, int defaultValue) => Map.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public void PutLong(string key, long value) => Map[key] = value;
        public long GetLong(string key, long defaultValue = 0) => Map.TryGetValue(key, out var v) && v is long l ? l : defaultValue;
        public void PutDouble(string key, double value) => Map[key] = value;
        public double GetDouble(string key, double defaultValue = 0) => Map.TryGetValue(key, out var v) && v is double d ? d : defaultValue;

        internal object Get(string key) => Map.TryGetValue(key, out var v) ? v : null;
        internal void Put(string key, object value) => Map[key] = value;
    }

    public class Bundle : BaseBundle, IParcelable
    {
        public Bundle() { }
        public Bundle(Bundle source) { if (source != null) foreach (var kv in source.Map) Map[kv.Key] = kv.Value; }
        public void PutAll(Bundle bundle) { foreach (var kv in bundle.Map) Map[kv.Key] = kv.Value; }
        public override string ToString() => "Bundle[" + string.Join(", ", Map) + "]";
    }

    public enum BuildVersionCodes
    {
        Base = 1, JellyBean = 16, JellyBeanMr1 = 17, JellyBeanMr2 = 18, Kitkat = 19, Lollipop = 21, LollipopMr1 = 22,
        M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33,
        UpsideDownCake = 34, VanillaIceCream = 35,
    }

    public static class Build
    {
        public static string Manufacturer => "Garmenix";
        public static string Model => "Stand-in";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Device.ApiLevel;
            public static string Release => Device.ApiLevel.ToString();
        }
    }

    public class CancellationSignal : Java.Lang.Object
    {
        public bool IsCanceled { get; private set; }
        public event EventHandler CancelEvent;
        public void Cancel()
        {
            if (IsCanceled) return;
            IsCanceled = true;
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";
        public static string DirectoryDocuments => "Documents";
        public static string DirectoryPictures => "Pictures";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Device.StorageDir, "sdcard"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
    }
}

namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    /// <summary>Queues work on the main thread; a delay runs at once, in order.</summary>
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        public Handler(Looper looper) { }
        public bool Post(Action action) { Device.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Device.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable r) => Post(r.Run);
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => Post(r.Run);
    }
}
