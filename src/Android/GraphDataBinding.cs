/*
 * Supplies chart values to the Telerik chart by reading one named property of a GraphResult item.
 * The name is fixed at construction, and GetValue checks it against known names in turn, returning
 * Label, a Value field, ValueOvernightPeak or EmptyBar. Any other name, null included, falls
 * through to Value5.
 */
namespace Garmenix.Com.Droid;

internal class GraphDataBinding : global::Com.Telerik.Widget.Chart.Engine.Databinding.DataPointBinding
{
    private string propertyName;
    public GraphDataBinding(string propertyName)
    {
        this.propertyName = propertyName;
    }
    public override Java.Lang.Object GetValue(Java.Lang.Object p0)
    {

        // These are exact, case-sensitive string comparisons, so a name of "value0" would not
        // match here and would return Value5.
        if (propertyName == "Label")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Label;
        }
        if (propertyName == "Value0")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value0;
        }
        if (propertyName == "Value1")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value1;
        }
        if (propertyName == "ValueOvernightPeak")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).ValueOvernightPeak;
        }
        if (propertyName == "Value2")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value2;
        }
        if (propertyName == "Value3")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value3;
        }
        if (propertyName == "Value4")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value4;
        }
        if (propertyName == "EmptyBar")
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).EmptyBar;
        }
        else
        {
            return (Java.Lang.Object)((Garmenix.Com.Droid.GraphResult)p0).Value5;
        }
    }
}
