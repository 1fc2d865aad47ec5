// Stand-in for Telerik's chart data points: the item a point came from, its category and value.
using Com.Telerik.Android.Common.Math;

namespace Com.Telerik.Widget.Chart.Engine.DataPoints
{
    public class DataPoint : Java.Lang.Object
    {
        /// <summary>The source item the series' bindings read (null for points added directly).</summary>
        public Java.Lang.Object DataItem { get; internal set; }
        public int Index { get; internal set; }
        public RadRect LayoutSlot { get; internal set; } = new RadRect();
    }

    public class CategoricalDataPoint : DataPoint
    {
        public Java.Lang.Object Category { get; set; }
        public double Value { get; set; }
    }
}
