// Stand-in for Telerik's RadLegendView: a plain view; the app only imports its namespace.
using global::Android.Content;

namespace Com.Telerik.Widget.Chart.Visualization.Legend
{
    public class RadLegendView : global::Android.Views.View
    {
        public RadLegendView(Context context) : base(context) { }
    }
}
