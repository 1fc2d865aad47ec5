// Stand-in for Telerik's categorical series (bars): category and value bindings, combine mode, selection colours.
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series;

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical
{
    public abstract class CategoricalSeries : CartesianSeries
    {
        public DataPointBinding CategoryBinding { get; set; }
        public ChartSeriesCombineMode CombineMode { get; set; } = ChartSeriesCombineMode.Cluster;

        protected override Java.Lang.Object CategoryOf(Java.Lang.Object item) => CategoryBinding?.GetValue(item);
    }

    public class BarSeries : CategoricalSeries
    {
        /// <summary>
        /// These are only stored, since nothing is drawn; Telerik paints selected bars with them.
        /// </summary>
        public int SelectedFillColor { get; set; }
        public int SelectedStrokeColor { get; set; }
        public float SelectedStrokeWidth { get; set; }
    }
}
