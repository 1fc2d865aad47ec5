// Stand-in for Telerik's RadCartesianChartView: a view holding series, axes and behaviours; nothing is drawn.
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.Common;
using global::Android.Content;

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart
{
    public class RadCartesianChartView : RadChartViewBase
    {
        CartesianAxis horizontal, vertical;

        public RadCartesianChartView(Context context) : base(context) { }

        public CartesianAxis HorizontalAxis
        {
            get => horizontal;
            set { horizontal = value; if (value != null) value.Chart = this; }
        }

        public CartesianAxis VerticalAxis
        {
            get => vertical;
            set { vertical = value; if (value != null) value.Chart = this; }
        }
    }
}
