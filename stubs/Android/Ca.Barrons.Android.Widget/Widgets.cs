// Stand-in for the Ca.Barrons.Android.Widget library; the app only imports its namespace, so it holds no widget.
namespace Ca.Barrons.Android.Widget
{
    /// <summary>Marks the library's namespace.</summary>
    public static class BarronsWidgets
    {
    }
}
