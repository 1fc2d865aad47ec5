// Stand-in for MAUI Essentials' device display: the emulated phone's display.
using System;
using Garmenix.Stubs;

namespace Microsoft.Maui.Devices
{
    public enum DisplayOrientation { Portrait = 1, Landscape = 2 }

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
                // Orientation comes from width versus height here (square counts as portrait);
                // MAUI reads Android's configured orientation.
                return new DisplayInfo(m.WidthPixels, m.HeightPixels, m.Density,
                    m.WidthPixels > m.HeightPixels ? DisplayOrientation.Landscape : DisplayOrientation.Portrait);
            }
        }
    }
}
