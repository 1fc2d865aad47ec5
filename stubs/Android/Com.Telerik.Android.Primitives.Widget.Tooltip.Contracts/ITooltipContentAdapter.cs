// Stand-in for Telerik's tooltip content adapter contract: builds the view a chart tooltip shows.
using Com.Telerik.Android.Common;

namespace Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts
{
    public interface ITooltipContentAdapter
    {
        bool ApplyDefaultStyles { get; set; }
        IFunction ValueToStringConverter { get; set; }
        IFunction CategoryToStringConverter { get; set; }
        global::Android.Views.View GetView(Java.Lang.Object[] p0);
    }
}
