// Stand-in for Telerik's DataPointBinding: reads one value (category or value) out of a data item.
namespace Com.Telerik.Widget.Chart.Engine.Databinding
{
    public abstract class DataPointBinding : Java.Lang.Object
    {
        public abstract Java.Lang.Object GetValue(Java.Lang.Object p0);
    }
}
