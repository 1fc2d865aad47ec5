/*
 * Holds a chart tooltip behavior for the monthly usage chart and a date-range picker fragment for
 * monthly usage. The tooltip keeps the chart's horizontal popup position and pins its vertical
 * position to FragMonthlyDetailed.yMaxValue. The picker inflates its layout and registers itself
 * as the listener of a custom month calendar. When the session has a latest bill, it limits that
 * calendar to a range built from the session's date strings. A range the user picks is checked and
 * handed to the host through FragmentCallBack, and the picker then closes itself. The host should
 * set the callback before the picker is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Newtonsoft.Json;

namespace Garmenix.Com.Droid.Activities.Usage
{
    public class MonthlyUsageToolTipBehavior : ChartTooltipBehavior
    {
        public MonthlyUsageToolTipBehavior(Context context) : base(context)
        { }

        /// <summary>
        /// Starts from the location the base behavior computes and replaces only Y with yMaxValue.
        /// In landscape it also moves X 90 pixels to the left, so only the vertical position is
        /// shared between orientations.
        /// </summary>
        protected override Point DesiredPopupLocation(DataPoint selectedDataPoint)
        {
            var invokeSuper = base.DesiredPopupLocation(selectedDataPoint);
            if (this.Context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                invokeSuper.Set(invokeSuper.X - 90, System.Convert.ToInt32(FragMonthlyDetailed.yMaxValue));
            }
            else
            {
                invokeSuper.Set(invokeSuper.X, System.Convert.ToInt32(FragMonthlyDetailed.yMaxValue));
            }
            return invokeSuper;
        }
    }
    public class MonthlyDatePicker : BaseFragment, Garmenix.Com.Droid.Helpers.MonthlyCalendarSelection.OnMonthlyDateSelectedListener
    {
        /// <summary>
        /// Receiver for the reset, range and error notifications, supplied by the host through
        /// SetFragmentCallback.
        /// </summary>
        private FragmentCallBack fragmentCallback;
        /// <summary>
        /// Holds the picked date as MM/dd/yyyy text; both CalendarOnDateChange and CheckIfValidDate
        /// write it.
        /// </summary>
        private string scheduleDate;
        private TextView tvError;
        private MonthlyCalendarSelection calendarViewCustom;

        /// <summary>
        /// Sets an empty Bundle as Arguments so the fragment always has an arguments object.
        /// </summary>
        public static MonthlyDatePicker NewInstance()
        {
            return new MonthlyDatePicker { Arguments = new Bundle() };
        }

        /// <summary>
        /// Static, so one value is shared by every picker instance.
        /// </summary>
        public static DateTime CurrentDate
        {
            get;
            set;
        }

        public void SetFragmentCallback(FragmentCallBack callback)
        {
            this.fragmentCallback = callback;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_usageMonthlyDatePicker, container, false);

            Button btnSchedule = view.FindViewById<Button>(Resource.Id.btnScheduleDate);

            TextView tvClose = view.FindViewById<TextView>(Resource.Id.tvClose);
            TextView tvDateselection = view.FindViewById<TextView>(Resource.Id.tvDateselection);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            calendarViewCustom = view.FindViewById<MonthlyCalendarSelection>(Resource.Id.calendarViewCustom);
            calendarViewCustom.setOnMonthlyDateSelectedListener(this);

            // Closing pops this fragment first, then tells the host to reset its date and clears
            // any partial selection.
            tvClose.Click += (sender, e) =>
            {
                FragmentManager.PopBackStack();
                if (this.fragmentCallback != null)
                {
                    this.fragmentCallback.ResetDate();
                }
                calendarViewCustom.ClearSelectedDates();
            };

            var previousMonth = (ImageButton)view.FindViewById(Resource.Id.imgArrowLeft);
            var dateMonth = (TextView)view.FindViewById(Resource.Id.tvdateMonth);
            var nextMonth = (ImageButton)view.FindViewById(Resource.Id.imgArrowRight);

            previousMonth.Click += (sender, e) =>
            {
                calendarViewCustom.showLastsMonth();
                // Refreshes the month label after moving back; the invariant culture keeps English
                // month names on any device locale.
                dateMonth.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy",CultureInfo.InvariantCulture);
            };

            nextMonth.Click += (sender, e) =>
            {
                calendarViewCustom.showNextMonth();
                dateMonth.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", CultureInfo.InvariantCulture);

            };
            // Limits are applied only when a latest bill with a non-empty BillId exists; otherwise
            // the calendar keeps its own range.
            if(Session.LatestBillDetails != null && !string.IsNullOrEmpty(Session.LatestBillDetails.BillId) )
            {
                // ParseExact throws a FormatException unless the session string is exactly
                // yyyy-MM-dd.
                var latestBillDate = DateTime.ParseExact(Session.LatestBillDateMonthly, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                // The last selectable day is the day before the latest bill date, so a bill dated
                // the 15th makes the 14th the maximum.
                var maxDate = latestBillDate.AddDays(-1);

                var minDate = DateTime.ParseExact(Session.MonthlyStartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                calendarViewCustom.setMinMaxCalendar(minDate, maxDate);
                calendarViewCustom.setCalendar(minDate, maxDate);
                calendarViewCustom.setLineWidth(1);
            }
            // Runs after setCalendar, so the label shows the month the calendar settled on.
            dateMonth.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", CultureInfo.InvariantCulture);

            return view;

        }

        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            Activity.OnBackPressed();
        }

        private void CalendarOnDateChange(object sender, Android.Widget.CalendarView.DateChangeEventArgs args)
        {
            // Android months are zero-based, so 2 becomes March; month 3 and day 7 are padded to
            // give "03/07/" followed by the year.
            var month = args.Month + 1;
            var day = args.DayOfMonth;
            var stringMonth = month.ToString() ?? "";
            var stringDay = day.ToString() ?? "";
            if (month < 10)
                stringMonth = "0" + month;
            if (day < 10)
                stringDay = "0" + day;
            scheduleDate = stringMonth + "/" + stringDay + "/" + args.Year;


        }

        void CheckIfValidDate()
        {
            // Formats the calendar's current value, then dismisses the picker.
            scheduleDate = calendarViewCustom.getCalendar().Value.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            FragmentManager.PopBackStack();
        }

        public interface DateScheduleCallback1
        {
            void onDateSent(string date);
        }
        public interface ErrorMessage
        {
            void ErrorMsg(string message);
        }

        public interface FragmentCallBack
        {
            void ResetDate();
            void Dateselection(List<DateTime> dateTimes);
            void ErrorMsg(string error);
        }

        #region MonthlyDateSchedule
        public void onDateSelected(DateTime calendar)
        {
            CheckIfValidDate();
        }

        /// <summary>
        /// Expects the start date at index 0 and the end date at index 1.
        /// </summary>
        public void onDateSelected(List<DateTime> calendarDates)
        {
            // With fewer than two dates, the error goes to the host instead of this view, and the
            // picker clears itself and closes.
            if (calendarDates.Count < 2)
            {
                fragmentCallback.ErrorMsg("Start and end date selection is mandatory");
                calendarViewCustom.ClearSelectedDates();
                FragmentManager.PopBackStack();
                return;
            }

            // A gap of exactly 30 days passes. A start on day 1 and an end on day 32 gives 31
            // days, which is rejected, and the picker stays open showing the error.
            if ((calendarDates[1] - calendarDates[0]).TotalDays > 30)
            {
                ShowError(tvError, "Selected end date cannot be greater than 30 days from start date");
                calendarViewCustom.ClearSelectedDates();
                return;
            }
            // On success the picker hides the error, closes, hands both dates to the host and then
            // clears its selection.
            HideErrorView();
            FragmentManager.PopBackStack();
            if (this.fragmentCallback != null)
            {
                this.fragmentCallback.Dateselection(calendarDates);
            }
            calendarViewCustom.ClearSelectedDates();
        }
        #endregion
    }
}
