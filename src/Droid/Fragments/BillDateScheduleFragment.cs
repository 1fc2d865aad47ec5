/*
 * Lets the user pick a payment date on the custom calendar and hands it back to the opening
 * fragment through IDateScheduleCallback. OnCreate reads the due date from Session, and the
 * current scheduled date and last calendar date from the fragment arguments, all as strings.
 * OnCreateView parses these strings to seed the calendar. Each date picked on the calendar runs
 * CheckIfValidDate, which warns when the date falls after the due date while a positive balance is
 * owed, and refreshes the scheduled-date heading. The Schedule button sends the chosen date as
 * MM/dd/yyyy and pops this fragment.
 */
using System;
using System.Timers;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Timer = System.Timers.Timer;
using Garmenix.Com.Services;
using AndroidX.Fragment.App;
using Android.Content;

namespace Garmenix.Com.Droid.Fragments
{
	public class BillDateScheduleFragment : BaseFragment, Garmenix.Com.Droid.Helpers.CalendarView.OnDateSelectedListener
	{
		TextView tvError;
		TextView tvScheduleDate;
		String scheduleDate;
		Garmenix.Com.Droid.Helpers.CalendarView calendarViewCustom;
		String paymentDueDate;
		String paymentScheduledDate;
		String calendarLastDate;
		/// <summary>
		/// Must be set through setFragmentCallback before Schedule is tapped, because it is called
		/// without a null check.
		/// </summary>
		IDateScheduleCallback fragmentCallback;

		public static BillDateScheduleFragment NewInstance()
		{
			var fragment = new BillDateScheduleFragment { Arguments = new Bundle() };
			return fragment;
		}

		//This method is called directly form the fragment so no need to make this an interface as of now.
		public void setFragmentCallback(IDateScheduleCallback callback)
		{
			fragmentCallback = callback;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			paymentDueDate = Session.DueDate;
			// NewInstance supplies an empty bundle, so the caller must add PaymentScheduledDate in
			// MM/dd/yyyy format and CalendarLastDate.
			paymentScheduledDate = Arguments.GetString("PaymentScheduledDate");
			calendarLastDate = Arguments.GetString("CalendarLastDate");

		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			View view = inflater.Inflate(Resource.Layout.date_schedule_fragment, container, false);
			tvScheduleDate = view.FindViewById<TextView>(Resource.Id.tv_schedule_date);
			tvError = view.FindViewById<TextView>(Resource.Id.tvError);
			calendarViewCustom = view.FindViewById<Garmenix.Com.Droid.Helpers.CalendarView>(Resource.Id.custom_calendar);

			Button buttonToSchedule = view.FindViewById<Button>(Resource.Id.button_schedule);
			TextView tvDueDate = view.FindViewById<TextView>(Resource.Id.tvDueDate);
			TextView cancel = view.FindViewById<TextView>(Resource.Id.tvCancel);

			ImageButton lastButton = (ImageButton)view.FindViewById(Resource.Id.btnleft);
			TextView tvDate = (TextView)view.FindViewById(Resource.Id.tv_date);
			ImageButton nextButton = (ImageButton)view.FindViewById(Resource.Id.btnright);
			Android.Widget.CalendarView calendarView = view.FindViewById<Android.Widget.CalendarView>(Resource.Id.calendarView);

			ImageView closePopUpFrame = view.FindViewById<ImageView>(Resource.Id.frag_close);

			//setting texts not coming from resx file
			view.FindViewById<TextView>(Resource.Id.txt_schedul_date).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SCHEDL_DATE_TITLE");
			tvDueDate.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_DUEDATE") + " " +
				DateFormatUtils.FromatDateNameDayYear(paymentDueDate);

			tvScheduleDate.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SCH_DATE")+ " " + 
				DateFormatUtils.FromatDateNameDayYear(paymentScheduledDate);
			// Both dates start at today and keep that value if the parsing below fails.
			var scheduleDateH = DateTime.Now;
			var calendarDate = DateTime.Now;
			closePopUpFrame.SetImageResource(Resource.Drawable.ic_prev);
			closePopUpFrame.Visibility = ViewStates.Visible;
			// Each day picked on the custom calendar then runs onDateSelected on this fragment.
			calendarViewCustom.setOnDateSelectedListener(this);
			closePopUpFrame.Click += CloseCurrentFrag_Click;
			calendarView.DateChange += new EventHandler<Android.Widget.CalendarView.DateChangeEventArgs>(CalendarOnDateChange);

			buttonToSchedule.Click += delegate
			{
				HideErrorView();

				// Sends the custom calendar's schedule date, not the scheduleDate field set by the
				// other handlers.
				scheduleDate = calendarViewCustom.getScheduleDateCalendar().Date.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
				fragmentCallback.OnDateSent(scheduleDate);
				FragmentManager.PopBackStack();
			};


			cancel.Click += delegate
			{
				FragmentManager.PopBackStack();

			};

			//Calender code
			lastButton.Click += (object sender, EventArgs e) => {
				calendarViewCustom.showLastsMonth();
				tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			};

			nextButton.Click += (object sender, EventArgs e) => {
				calendarViewCustom.showNextMonth();
				tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);
			};

			try
			{
				// The due date arrives as MM-dd-yyyy while the scheduled date uses slashes. If the
				// due date fails to parse, the second parse is skipped and both dates stay today.
				scheduleDateH = DateTime.ParseExact(paymentDueDate, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);
				calendarDate = DateTime.ParseExact(paymentScheduledDate, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{

			}

			// calendarDate is the currently scheduled day and scheduleDateH is the due date;
			// calendarLastDate is passed through as given.
			calendarViewCustom.setCalendar(calendarDate, scheduleDateH, calendarLastDate);
			calendarViewCustom.setLineWidth(1);
			tvDate.Text = calendarViewCustom.getCalendar().Value.Date.ToString("MMMM yyyy", System.Globalization.CultureInfo.InvariantCulture);

			return view;

		}

		void CloseCurrentFrag_Click(object sender, EventArgs e)
		{
			FragmentManager.PopBackStack();
		}

		/// <summary>
		/// every time calendar date is changed, the date chosen by the user is stored as the schedule date
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void CalendarOnDateChange(object sender, Android.Widget.CalendarView.DateChangeEventArgs args)
		{

			// Android's CalendarView months are zero-based, so Month 2 with DayOfMonth 5 builds
			// 03/05/ followed by the year.
			int month = args.Month + 1;
			int day = args.DayOfMonth;
			String monthStr = (month).ToString() ?? "";
			String dayStr = (day).ToString() ?? "";
			if (month < 10)
			{
				monthStr = "0" + (month).ToString();
			}
			if (day < 10)
			{
				dayStr = "0" + day.ToString();
			}
			scheduleDate = monthStr + "/" + dayStr + "/" + args.Year.ToString();
		}

		/// <summary>
		/// this method extracts the date fom the CalendarView and adds an error to TextView if date cannot be met
		/// </summary>
		private void CheckIfValidDate()
		{
			// Formatting the calendar value as MM/dd/yyyy and parsing it back drops its time part
			// before the comparison.
			scheduleDate = calendarViewCustom.getCalendar().Value
			.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			DateTime selectedScheduleDate = DateTime.ParseExact(scheduleDate, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
			// This parse is outside any try block, so a due date that is not in MM-dd-yyyy format
			// throws here.
			DateTime dueDate = DateTime.ParseExact(paymentDueDate, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);

			if (selectedScheduleDate > dueDate)
			{
				try
				{
					// The warning needs a balance above zero, parsed in currency style, and
					// IsOnSeasHold holding the string false; a balance that cannot be parsed skips
					// the warning.
					decimal amountDue = decimal.Parse(Session.currentBalance, System.Globalization.NumberStyles.Currency);
					if (amountDue > 0.0m && Session.IsOnSeasHold== "false")
					{
						ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_PAYDT_PAST_DUEDT"));
					}
				}
				catch (Exception)
				{
				}
			}
			else
			{
				// An on-time date clears both the inline error text and any error bar.
				tvError.Visibility = ViewStates.Gone;
				HideErrorView();
			}
			// The heading is refreshed in both cases, using the format from
			// scheduled_date_heading_ID.
			tvScheduleDate.Text = string.Format(Resources.GetString(Resource.String.scheduled_date_heading_ID), DateFormatUtils.FromatDateNameDayYear(scheduleDate));
		}

		public void onDateSelected(DateTime calendar)
		{
			// The date argument is ignored; CheckIfValidDate reads the calendar itself.
			CheckIfValidDate();
		}
	}
}
