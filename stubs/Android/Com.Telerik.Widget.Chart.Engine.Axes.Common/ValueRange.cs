// Stand-in for Telerik's axis value range (what a numerical axis actually spans).
namespace Com.Telerik.Widget.Chart.Engine.Axes.Common
{
    public class ValueRange : Java.Lang.Object
    {
        public ValueRange(double minimum, double maximum) { Minimum = minimum; Maximum = maximum; }
        public double Minimum { get; }
        public double Maximum { get; }
    }
}
