/*
 * Fills a grid with one card per data point. Each card shows a value, an optional label, an
 * optional underlined link, an optional secondary label and a coloured line. UpdateData and
 * ClearData change the adapter's private list and trigger a redraw. Tapping a card's link raises
 * DayViewLinkSelected with that point's dayViewDate as the sender. GetItem and GetItemId return
 * fixed values, so cards are identified by position alone.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Garmenix.Com.Droid.Adapters
{
    public class GridViewAdapter : BaseAdapter
    {
        public event EventHandler DayViewLinkSelected;
        private List<DataPoint> dataPoints;
        private Context context;

        // Adapter Constructor 
        public GridViewAdapter(Context c)
        {
            context = c;
            dataPoints = new List<DataPoint>();
        }
        /// <summary>
        /// Copies the argument's items into the adapter's own list, so later changes to the
        /// caller's list do not show until UpdateData is called again.
        /// </summary>
        public void UpdateData(List<DataPoint>  data)
        {
            dataPoints.Clear();
            dataPoints.AddRange(data);
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            dataPoints.Clear();
            NotifyDataSetChanged();
        }

        public override int Count
        {
            get
            {
                return this.dataPoints.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {

            return 0L;
        }

        // In getView method, an xml is created to hold items of grid view. 
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A new card is inflated on each call and attached to no parent.
            View v = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.PowerAuraCard, null);

            TextView outageDate = (TextView)v.FindViewById(Resource.Id.dataValue);
            TextView dataLabel = (TextView)v.FindViewById(Resource.Id.dataLabel);
            TextView dataLabelLink = (TextView)v.FindViewById(Resource.Id.dataLabelLink);
            TextView dataSecondaryLabel = (TextView)v.FindViewById(Resource.Id.dataSecondaryLabel);
            TextView lineView = (TextView)v.FindViewById(Resource.Id.lineView);

            outageDate.Text = dataPoints[position].dataValue;

            if (dataPoints[position].dataLabel == null)
            {
                dataLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                dataLabel.Text = dataPoints[position].dataLabel;
            }
            if (dataPoints[position].dataLabelLink != null)
            {
                dataLabelLink.PaintFlags |= PaintFlags.UnderlineText;
                dataLabelLink.Text = dataPoints[position].dataLabelLink;
                // The event's sender is the date string and its args are null, so subscribers get
                // the date by casting the sender.
                dataLabelLink.Click += delegate
                {
                    string dayViewDate = dataPoints[position].dayViewDate;
                    DayViewLinkSelected(dayViewDate, null);

                };
                dataLabelLink.Visibility = ViewStates.Visible;
            }

            // Cards with a secondary label use smaller, normal-weight value text and a 19 dp
            // minimum label height; at a density of 2.0 that is (int)(19.0 * 2.0) = 38 pixels.
            if (dataPoints[position].dataSecondaryLabel != null)
            {

                outageDate.SetTypeface(null, TypefaceStyle.Normal);
                outageDate.TextSize = 12;
                var height = (int)(19.0 * context.Resources.DisplayMetrics.Density);
                dataLabel.SetMinHeight(height);
                dataLabelLink.SetMinHeight(height);
                dataSecondaryLabel.SetMinHeight(height);
                dataSecondaryLabel.Text = dataPoints[position].dataSecondaryLabel;
                dataSecondaryLabel.Visibility = ViewStates.Visible;
            }
            else
            {
                // Without a secondary label the labels get 30 dp instead, which is 60 pixels at
                // density 2.0.
                var height = (int)(30.0 * context.Resources.DisplayMetrics.Density);
                dataLabel.SetMinHeight(height);
                dataLabelLink.SetMinHeight(height);
            }

            // dataColor must be a string that Color.ParseColor accepts, such as "#RRGGBB"; a null
            // or unknown value makes it throw.
            lineView.SetBackgroundColor(Color.ParseColor(dataPoints[position].dataColor));



            return v;
        }


    }
}
