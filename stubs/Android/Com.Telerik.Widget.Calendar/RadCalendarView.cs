// Stand-in for Telerik's RadCalendarView: a plain view; the app only imports its namespace.
using global::Android.Content;

namespace Com.Telerik.Widget.Calendar
{
    public class RadCalendarView : global::Android.Views.View
    {
        public RadCalendarView(Context context) : base(context) { }
    }
}
