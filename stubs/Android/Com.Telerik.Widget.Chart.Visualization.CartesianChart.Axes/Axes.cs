// Stand-in for Telerik's cartesian axes: keep their settings.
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
    }

    public class LinearAxis : NumericalAxis
    {
    }
}
