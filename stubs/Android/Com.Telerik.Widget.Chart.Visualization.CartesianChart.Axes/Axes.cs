// Stand-in for Telerik's cartesian axes: keep their settings; a numerical axis works out the range its chart's data spans.
using System.Linq;
using Com.Telerik.Widget.Chart.Engine.Axes.Common;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes
{
    public abstract class CartesianAxis : Axis
    {
        public bool Visible { get; set; } = true;
        public bool ShowLine { get; set; }
    }

    public class CategoricalAxis : CartesianAxis
    {
        public float GapLength { get; set; } = 0.3f;
    }

    public abstract class NumericalAxis : CartesianAxis
    {
        public double MajorStep { get; set; }

        /// <summary>From 0 (or the lowest value) up to the highest value (stacked series summed per category), rounded up to a whole step.</summary>
        public ValueRange ActualRange
        {
            get
            {
                var series = Chart?.Series.OfType<CategoricalSeries>().ToList();
                double max = 0, min = 0;
                if (series != null && series.Count > 0)
                {
                    var stacked = series.Where(s => s.CombineMode == ChartSeriesCombineMode.Stack)
                        .SelectMany(s => s.DataPoints.OfType<CategoricalDataPoint>())
                        .GroupBy(p => p.Category?.ToString() ?? "")
                        .Select(g => g.Sum(p => p.Value));
                    var single = series.Where(s => s.CombineMode != ChartSeriesCombineMode.Stack)
                        .SelectMany(s => s.DataPoints.OfType<CategoricalDataPoint>()).Select(p => p.Value);
                    var all = stacked.Concat(single).ToList();
                    if (all.Count > 0) { max = System.Math.Max(0, all.Max()); min = System.Math.Min(0, all.Min()); }
                }
                var step = MajorStep > 0 ? MajorStep : NiceStep(max - min);
                return new ValueRange(System.Math.Floor(min / step) * step, max <= 0 ? step : System.Math.Ceiling(max / step) * step);
            }
        }

        static double NiceStep(double span)
        {
            if (span <= 0) return 1;
            var raw = span / 10;
            var magnitude = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(raw)));
            foreach (var f in new[] { 1d, 2d, 5d, 10d })
                if (f * magnitude >= raw) return f * magnitude;
            return 10 * magnitude;
        }
    }

    public class LinearAxis : NumericalAxis
    {
    }
}
