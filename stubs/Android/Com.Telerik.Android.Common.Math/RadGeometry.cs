// Stand-in for Telerik's com.telerik.android.common.math RadRect and RadSize: plain geometry values.
namespace Com.Telerik.Android.Common.Math
{
    public class RadRect : Java.Lang.Object
    {
        public RadRect() { }

        public double X { get; set; }
        public double Y { get; set; }
        /// <summary>
        /// No Height here, unlike Telerik's RadRect, which has one.
        /// </summary>
        public double Width { get; set; }

        public double GetX() => X;
        public double GetY() => Y;
    }

    public class RadSize : Java.Lang.Object
    {
        public static RadSize Empty => new RadSize(0, 0);

        public RadSize(double width, double height) { Width = width; Height = height; }

        public double Width { get; }
        public double Height { get; }
    }
}
