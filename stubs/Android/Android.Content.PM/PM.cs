// Stand-in for android.content.pm: package name, version and <meta-data> read from the app's AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;
using Android.OS;
using Garmenix.Stubs;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum LaunchMode { SingleInstance = 3 }

    public enum Permission { Granted = 0 }

    public enum ScreenOrientation { Portrait = 1, User = 2, Sensor = 4, FullSensor = 10 }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; internal set; }
        public string PackageName { get; internal set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Current = new PackageManager();
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        XElement Manifest()
        {
            var file = Path.Combine(Device.AppDir, "AndroidManifest.xml");
            return File.Exists(file) ? XDocument.Load(file).Root : new XElement("manifest");
        }

        internal string PackageNameFromManifest => (string)Manifest().Attribute("package") ?? "com.garmenix.droid";

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != PackageNameFromManifest) throw new NameNotFoundException(packageName);
            var meta = new Bundle();
            foreach (var e in Manifest().Element("application")?.Elements("meta-data") ?? new XElement[0])
            {
                var name = (string)e.Attribute(A + "name");
                var value = (string)e.Attribute(A + "value");
                if (name == null) continue;
                // Only integers are typed. Android also stores true and false as booleans and
                // decimals as floats, which stay strings here.
                if (int.TryParse(value, out var i)) meta.PutInt(name, i);
                else meta.PutString(name, value);
            }
            return new ApplicationInfo { PackageName = packageName, MetaData = flags.HasFlag(PackageInfoFlags.MetaData) ? meta : null };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != PackageNameFromManifest) throw new NameNotFoundException(packageName);
            var m = Manifest();
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = (string)m.Attribute(A + "versionName") ?? "1.0",
                VersionCode = int.TryParse((string)m.Attribute(A + "versionCode"), out var c) ? c : 1,
            };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

