/*
 * Positions the popup of a Telerik chart tooltip at a fixed height. It keeps the base location's
 * X, moved 90 to the left in landscape, and sets Y from the yMaxValue imported statically from
 * YearlyDetailedUsage, converted to an int with Convert.ToInt32.
 */
using Android.Content;
using Android.Graphics;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using static Garmenix.Com.Droid.Activities.Usage.YearlyDetailedUsage;

namespace Garmenix.Com.Droid.Activities.Usage
{
    public class YearlyUsageToolTipBehavior : ChartTooltipBehavior
    {
        public YearlyUsageToolTipBehavior(Context context)
            : base(context)
        {
        }

        protected override Point DesiredPopupLocation(DataPoint selectedDataPoint)
        {
            Point position = base.DesiredPopupLocation(selectedDataPoint);
            if (Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                position.Set(position.X - 90, System.Convert.ToInt32(yMaxValue));
            }
            else
            {
                position.Set(position.X, System.Convert.ToInt32(yMaxValue));
            }
            return position;
        }
    }
}
