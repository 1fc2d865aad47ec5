// Stand-in for Telerik's CartesianSeries: a series plotted against the chart's two axes.
using Com.Telerik.Widget.Chart.Visualization.Common;

namespace Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series
{
    public abstract class CartesianSeries : ChartSeries
    {
    }
}
