/*
 * Supports tooltips for the usage charts built on Telerik's chart tooltip behavior.
 * StackedGraphDataPoint only holds labels and numeric values for one chart entry.
 * DailyUasgeToolTipBehavior moves the popup to a height read from DailyDetailedUsage.yMaxValue.
 * CustomTooltipContentAdapter supplies the popup itself: a fixed-size box with one bold line of
 * text.
 */
using System;
using Android.Content;
using Android.Graphics;
using Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts;
using Com.Telerik.Android.Common;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Calendar;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Android.App;
using Microsoft.AppCenter.Analytics;

namespace Garmenix.Com.Droid.Activities.Usage
{
    class StackedGraphDataPoint
    {
        public String Label { get; set; }
        public String Label1 { get; set; }
        public string Name0 { get; set; }

        public Boolean IsMissingRead { get; set; }
        public double Value0 { get; set; }
        public double Value1 { get; set; }
        public double ValueOvernightPeak { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }
        public double Value5 { get; set; }
        public double Total { get; set; }
    }
    
    public class DailyUasgeToolTipBehavior : ChartTooltipBehavior
    {
        public DailyUasgeToolTipBehavior(Context context) : base(context)
        {

        }

        /// <summary>
        /// Keeps the base X position, except that landscape subtracts 90. Y is always replaced by
        /// the shared yMaxValue, so the popup height does not follow the selected point.
        /// </summary>
        protected override Point DesiredPopupLocation(DataPoint selectedDataPoint)
        {
            Point selectedDataPointPoint = (Point)base.DesiredPopupLocation(selectedDataPoint);

            //  Pin the popup to the chart's maximum value, shifted left in landscape
            if (this.Context.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
                selectedDataPointPoint.Set(selectedDataPointPoint.X - 90, Convert.ToInt32(DailyDetailedUsage.yMaxValue));
            else
                selectedDataPointPoint.Set(selectedDataPointPoint.X, Convert.ToInt32(DailyDetailedUsage.yMaxValue));

            return selectedDataPointPoint;
        }
    }

    public class CustomTooltipContentAdapter : Java.Lang.Object, ITooltipContentAdapter
    {
        public CustomTooltipContentAdapter(Activity mainActivity)
        {
            MainActivity = mainActivity;
        }

        public Boolean ApplyDefaultStyles { get; set; }
        public IFunction ValueToStringConverter { get; set; }
        public IFunction CategoryToStringConverter { get; set; }
        public Activity MainActivity { get; }

        /// <summary>
        /// The arguments in p0 are ignored. Each call builds a new view with the same text,
        /// whichever point is selected.
        /// </summary>
        public View GetView(global::Java.Lang.Object[] p0)
        {
            var context = MainActivity;

            LinearLayout layout = new LinearLayout(context)
            {
                Orientation = global::Android.Widget.Orientation.Vertical
            };

            layout.SetBackgroundResource(Resource.Drawable.rounded);

            // Set the custom layout parameters.
            LinearLayout.LayoutParams parameters = new LinearLayout.LayoutParams(250, 250);

            layout.LayoutParameters = parameters;

            // Create a new text view.
            TextView textView = new TextView(context)
            {
                Gravity = GravityFlags.Center,
                Text = "See details below",
                Typeface = Typeface.DefaultBold,
            };
            // The 40-pixel top padding pushes the text down from the rounded background's top
            // edge.
            textView.SetPadding(0, 40, 0, 0);
            textView.SetTextColor(Color.Black);

            layout.AddView(textView);
            return layout;
        }
    }

}
