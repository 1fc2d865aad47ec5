/*
 * Holds one category of chart data: a label, several numeric series values, an overnight-peak
 * value, an empty-bar value and extra descriptive fields. It derives from Java.Lang.Object so the
 * chart can hold it as a data item, and GraphDataBinding reads its properties by name. The
 * constructor sets every property except Index, which stays 0 until assigned.
 */
namespace Garmenix.Com.Droid;

public class GraphResult : Java.Lang.Object
{
    public string Label { get; set; }
    public double Value0 { get; set; }
    public double Value1 { get; set; }
    public double ValueOvernightPeak { get; set; }
    public double Value2 { get; set; }
    public double Value3 { get; set; }
    public double Value4 { get; set; }
    public double Value5 { get; set; }
    public string Label1 { get; set; }
    public string Name0 { get; set; }
    public bool IsMissingRead { get; set; }

    public double Total { get; set; }
    public int Index { get; set; }

    public double EmptyBar { get; set; }

    public GraphResult(string Label, double Value0, double Value1, double ValueOvernightPeak, double Value2, double Value3, double Value4, double Value5, string Label1, string Name0, bool IsMissingRead, double Total, double EmptyBar)
    {
        this.Label = Label;
        this.Value0 = Value0;
        this.Value1 = Value1;
        this.ValueOvernightPeak = ValueOvernightPeak;
        this.Value2 = Value2;
        this.Value3 = Value3;
        this.Value4 = Value4;
        this.Value5 = Value5;
        this.Label1 = Label1;
        this.Name0 = Name0;
        this.IsMissingRead = IsMissingRead;
        this.Total = Total;
        this.EmptyBar = EmptyBar;
    }
}
