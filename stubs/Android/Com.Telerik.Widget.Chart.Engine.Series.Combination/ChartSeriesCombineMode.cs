// Stand-in for Telerik's ChartSeriesCombineMode: how series sharing a category combine.
namespace Com.Telerik.Widget.Chart.Engine.Series.Combination
{
    public enum ChartSeriesCombineMode { Cluster = 1, Stack = 2 }
}
