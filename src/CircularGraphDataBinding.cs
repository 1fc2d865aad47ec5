/// <summary>
/// Supplies a chart value by casting each item to a CategoricalDataPoint and returning its Value,
/// so items of any other type throw on the cast.
/// </summary>
internal class CircularGraphDataBinding : Com.Telerik.Widget.Chart.Engine.Databinding.DataPointBinding
{
    private string propertyName;
    public CircularGraphDataBinding(string propertyName)
    {
        this.propertyName = propertyName;
    }
    public override Java.Lang.Object GetValue(Java.Lang.Object p0)
    {

        return (Java.Lang.Object)((Com.Telerik.Widget.Chart.Engine.DataPoints.CategoricalDataPoint)p0).Value;
    }
}
