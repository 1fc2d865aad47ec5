// Stand-in for MAUI Essentials' device info: the emulated phone's display and Android version.
using System;
using Garmenix.Stubs;

namespace Microsoft.Maui.Devices
{
    public enum DisplayOrientation { Unknown, Portrait, Landscape }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation)
        {
            Width = width; Height = height; Density = density; Orientation = orientation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>In pixels, from the device's display metrics.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var m = global::Android.Content.Res.Resources.System.DisplayMetrics;
                return new DisplayInfo(m.WidthPixels, m.HeightPixels, m.Density,
                    m.WidthPixels > m.HeightPixels ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
            }
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;
        /// <summary>The Android release matching Device.ApiLevel (33 gives "13").</summary>
        public static string VersionString => Device.ApiLevel switch
        {
            >= 28 => (Device.ApiLevel - 19).ToString(),
            27 => "8.1", 26 => "8.0", 25 => "7.1", 24 => "7.0", 23 => "6.0",
            _ => "5.0",
        };
        public static Version Version => Version.TryParse(VersionString.Contains('.') ? VersionString : VersionString + ".0", out var v) ? v : new Version(13, 0);
    }
}
