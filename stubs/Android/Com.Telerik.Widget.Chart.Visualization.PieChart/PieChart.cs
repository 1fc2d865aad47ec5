// Stand-in for Telerik's pie and doughnut charts: series keep their points and slice styles; nothing is drawn.
using System.Collections.Generic;
using Com.Telerik.Widget.Chart.Visualization.Common;
using global::Android.Content;

namespace Com.Telerik.Widget.Chart.Visualization.PieChart
{
    public class RadPieChartView : RadChartViewBase
    {
        public RadPieChartView(Context context) : base(context) { }
    }

    public class SliceStyle : Java.Lang.Object
    {
        public int FillColor { get; set; }
    }

    public class PieSeries : ChartSeries
    {
        public bool ShowLabels { get; set; } = true;
        public IList<SliceStyle> SliceStyles { get; set; }
    }

    public class DoughnutSeries : PieSeries
    {
        public float InnerRadiusFactor { get; set; } = 0.5f;
    }
}
