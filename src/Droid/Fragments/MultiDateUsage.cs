/*
 * Shows a multi-select calendar limited to the last 30 days and returns the chosen dates to the
 * opening fragment through FragmentCallBack. The number of dates to pick goes to the constructor,
 * which stores it in Arguments. OnCreateView reads it back and passes it to the calendar. When the
 * selection completes, OnDateSelected forwards the list and pops this fragment. Closing instead
 * pops the fragment, asks the callback to reset, and clears the selection.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using System;
using System.Collections.Generic;

namespace Garmenix.Com.Droid.Fragments
{
    public class MultiDateUsage : BaseFragment, CalendarViewMultiSelection.OnMultiDateSelectedListener
	{
		FragmentCallBack fragmentCallback;
		CalendarViewMultiSelection calendarViewCustom;
		private int SELECTED_DATES;
		private const string ArgSelectedDates = "selected_dates";

		public MultiDateUsage()
		{
		}

		/// <summary>
		/// Also stores num in Arguments, because Android recreates fragments through the empty
		/// constructor and only Arguments survive that.
		/// </summary>
		public MultiDateUsage(int num)
		{
			SELECTED_DATES = num;
			Bundle args = new Bundle();
			args.PutInt(ArgSelectedDates, num);
			Arguments = args;
		}

		public void SetFragmentCallback(FragmentCallBack callback)
		{
			fragmentCallback = callback;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.calendar_usage_view, container, false);
			Button btnSubmit = view.FindViewById<Button>(Resource.Id.button_dates);
			TextView closePopUpFrame = view.FindViewById<TextView>(Resource.Id.frag_close_multi);
			TextView txtSelectDate = view.FindViewById<TextView>(Resource.Id.txt_schedul_date);

			calendarViewCustom = view.FindViewById<CalendarViewMultiSelection>(Resource.Id.custom_calendar);
			calendarViewCustom.setOnMultiDateSelectedListener(this);

			// Limit the calendar to the last 30 days
			calendarViewCustom.setMinMaxCalendar(DateTime.Now.AddDays(-30), DateTime.Now);
			//set calendar's scroll limit
			if (Arguments != null)
			{
				// Falls back to the field value when the argument is absent.
				SELECTED_DATES = Arguments.GetInt(ArgSelectedDates, SELECTED_DATES);
			}
			calendarViewCustom.setitemcount(SELECTED_DATES);

			closePopUpFrame.Click += (object sender, EventArgs e) =>
			{
				FragmentManager.PopBackStack();
				if (fragmentCallback != null)
				{
					fragmentCallback.ResetDate1();
				}
				calendarViewCustom.ClearSelectedDates();
			};

			ImageButton lastButton = (ImageButton)view.FindViewById(Resource.Id.btnleft);
			TextView tvDate = (TextView)view.FindViewById(Resource.Id.tv_date);
			ImageButton nextButton = (ImageButton)view.FindViewById(Resource.Id.btnright);

			lastButton.Click += (object sender, EventArgs e) =>
			{
				calendarViewCustom.showLastsMonth();
				tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			};

			nextButton.Click += (object sender, EventArgs e) =>
			{
				calendarViewCustom.showNextMonth();
				tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			};

			var scheduleDateH = DateTime.Now.AddDays(-2);
			var calendarDate = DateTime.Now.AddDays(-2);

			DateTime date = Session.CurrentDate;
			// Session.CurrentDate replaces both two-days-ago defaults and opens the calendar on
			// that date.
			calendarDate = scheduleDateH = date;

			calendarViewCustom.setCalendar(calendarDate, scheduleDateH);
			calendarViewCustom.setLineWidth(1);
			tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			
			return view;
		}

		void CloseCurrentFrag_Click(object sender, EventArgs e)
		{
			Activity.OnBackPressed();
		}

		public void OnDateSelected(List<DateTime> calendarDates)
		{
			// Unlike the close handler, this calls the callback without a null check, so
			// SetFragmentCallback must have run before a selection completes.
			fragmentCallback.SendMultiDate(calendarDates);
			FragmentManager.PopBackStack();
		}

		public interface FragmentCallBack
		{
			void ResetDate1();
			void SendMultiDate(List<DateTime> text);
		}
	}
}
