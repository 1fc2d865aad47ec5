/*
 * Renders a month as a grid of 42 day cells (7 columns by 6 rows), with an optional row of weekday
 * initials above it, and reports tapped days to a listener. The constructor reads styling from XML
 * attributes, then builds the label and the grid. setCalendar, showNextMonth and showLastsMonth
 * each call updateCells. That call recomputes the day strings and index positions in calculateDays
 * and installs a fresh adapter, whose GetView colors each cell from those positions. Most date and
 * position state is static, so all instances of this view share the displayed month and the due,
 * scheduled and cut-off dates. The click handler reads the same positions to decide which cells
 * can be picked, then moves the displayed and scheduled dates to the tapped day.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Helpers;
using System;
using System.Globalization;

namespace Garmenix.Com.Droid.Helpers
{
    /// <summary>
    /// A vertical LinearLayout holding the week label, when shown, and a GridView of day cells; the
    /// nested adapter reads this class's static fields directly.
    /// </summary>
    public class CalendarView : LinearLayout
    {
        /// <summary>
        /// Six rows of seven always fit a month: at most 6 leading cells plus 31 days is 37, which
        /// is under 42.
        /// </summary>
        private static int CALENDAR_CELL_COLUMNS = 7;
        private static int CALENDAR_CELL_ROWS = 6;

        private static bool DEFAULT_SHOW_WEEKLABEL = true;
        private static int DEFAULT_BG_WEEKLABEL;
        private static int DEFAULT_CELL_TEXTSIZE = 12;
        private static int DEFAULT_VALID_CELL_TEXTCOLOR;
        private static int DEFAULT_DISABLED_CELL_TEXTCOLOR;
        private static int DEFAULT_INVALID_CELL_TEXTCOLOR;

        private static int DEFAULT_BG_COLOR_TODAY;
        private static int DEFAULT_BG_COLOR_NORMAL_CELL;
        private static int DEFAULT_BG_COLOR_SELECTED_CELL;

        private static bool DEFAULT_SHOW_LINES = true;
        private static int DEFAULT_LINE_COLOR;
        private static int DEFAULT_LINE_WIDTH = 2;

        /// <summary>
        /// These dates are static, so a second CalendarView shows and changes the same month.
        /// currentCalendar is set to now on first construction and is read with .Value everywhere
        /// after that.
        /// </summary>
        private static DateTime? currentCalendar = null;
        private static DateTime dueDateCalendar;
        private static DateTime scheduleDateCalendar;
        private static DateTime disabledDateCalendar;

        /// <summary>
        /// Only stored and returned by the min/max accessors; nothing shown here limits navigation
        /// with them.
        /// </summary>
        private DateTime maxCalendar;
        private DateTime minCalendar;

        private WeekLabel mWeekLabel = null;
        private GridView cellsGridView = null;

        /// <summary>
        /// Holds one label per grid cell, rebuilt by calculateDays: previous-month tail, the
        /// displayed month, then next-month head.
        /// </summary>
        private static string[] mDays = null;

        /// <summary>
        /// Grid indexes computed in calculateDays; each date position is firstDayPos plus that
        /// date's day of month minus one.
        /// </summary>
        private static int firstDayPos = 0;
        private static int todayPos = 0;
        private static int lastDayPos = 0;
        private static int dueDatePos = 0;
        private static int scheduleDatePos = 0;
        private static int disabledDateFromTodayPos = 0;

        private bool isShowWeekLabel;

        private static int bgColorOfWeek;

        private static float cellTextSize = DEFAULT_CELL_TEXTSIZE;
        private static int invalidCellTextColor;
        private static int disabledCellTextColor;
        private static int validCellTextColor;

        private int bgOfNormalCell;

        private int bgOfSelectedCell;

        private static int bgColorOfToday;
        private int lineColor;

        /// <summary>
        /// Called from OnCalendarCellClick without a null check, so it must be set before a user
        /// can tap a valid cell.
        /// </summary>
        public OnDateSelectedListener mOnDateSelectedListener = null;

        public void setOnDateSelectedListener(OnDateSelectedListener listener)
        {
            mOnDateSelectedListener = listener;
        }

        /// <summary>
        /// Receives the tapped date; the same value is stored in currentCalendar and
        /// scheduleDateCalendar before the call.
        /// </summary>
        public interface OnDateSelectedListener
        {
            void onDateSelected(DateTime calendar);
        }


        private bool isShowLines = DEFAULT_SHOW_LINES;
        private int lineWidth = DEFAULT_LINE_WIDTH;

        public CalendarView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Defaults must be loaded before the attributes are read, because each GetX call falls
        /// back to a DEFAULT_ value when the attribute is absent.
        /// </summary>
        public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray a = context.ObtainStyledAttributes(attrs, _Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view);

            this.Orientation = Android.Widget.Orientation.Vertical;
            initDefaultStyles();
            isShowWeekLabel = a.GetBoolean(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_showWeekLabel, DEFAULT_SHOW_WEEKLABEL);
            bgColorOfWeek = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_bg_weekLabel, DEFAULT_BG_WEEKLABEL);
            invalidCellTextColor = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_textColor_invalidCell, DEFAULT_INVALID_CELL_TEXTCOLOR);
            cellTextSize = a.GetDimension(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_textSize_cell, DEFAULT_CELL_TEXTSIZE);
            validCellTextColor = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_textColor_validCell, DEFAULT_VALID_CELL_TEXTCOLOR);
            disabledCellTextColor = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_textColor_invalidCell, DEFAULT_DISABLED_CELL_TEXTCOLOR);
            bgOfNormalCell = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_bg_normalCell, DEFAULT_BG_COLOR_NORMAL_CELL);
            bgColorOfToday = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_bg_today, DEFAULT_BG_COLOR_TODAY);
            bgOfSelectedCell = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_bg_selectedCell, DEFAULT_BG_COLOR_SELECTED_CELL);
            isShowLines = a.GetBoolean(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_isShowLines, DEFAULT_SHOW_LINES);
            lineWidth = (int)a.GetDimension(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_lineWidth, DEFAULT_LINE_WIDTH);
            lineColor = (int)a.GetColor(_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_calendar_lineColor, DEFAULT_LINE_COLOR);


            // The null check keeps an existing shared month when another instance is created, so
            // it does not jump back to today.
            if (!currentCalendar.HasValue)
            {
                currentCalendar = DateTime.Now;
            }

            // The label is added before the grid so it sits on top in the vertical layout;
            // initWeekLable must run after isShowWeekLabel and bgColorOfWeek are read.
            initWeekLable(context);
            initCellGridView(context);
        }

        /// <summary>
        /// Resolves the default colors from app resources, then seeds the instance and static style
        /// fields. The constructor overwrites these from attributes right after.
        /// </summary>
        private void initDefaultStyles()
        {
            DEFAULT_VALID_CELL_TEXTCOLOR = (int)this.Resources.GetColor(Resource.Color.calendar_valid_cell_text);
            DEFAULT_INVALID_CELL_TEXTCOLOR = (int)this.Resources.GetColor(Resource.Color.calendar_invalid_cell_text);
            DEFAULT_DISABLED_CELL_TEXTCOLOR = (int)this.Resources.GetColor(Resource.Color.calendar_disabled_cell_text);
            DEFAULT_BG_COLOR_TODAY = (int)this.Resources.GetColor(Resource.Color.calendar_bg_today);
            DEFAULT_BG_COLOR_NORMAL_CELL = (int)this.Resources.GetColor(Resource.Color.calendar_bg_normal_cell);
            DEFAULT_BG_COLOR_SELECTED_CELL = (int)this.Resources.GetColor(Resource.Color.calendar_bg_selected_cell);
            DEFAULT_BG_WEEKLABEL = (int)this.Resources.GetColor(Resource.Color.calendar_bg_week_label);
            DEFAULT_LINE_COLOR = (int)this.Resources.GetColor(Resource.Color.calendar_line);

            isShowWeekLabel = DEFAULT_SHOW_WEEKLABEL;
            bgColorOfWeek = DEFAULT_BG_WEEKLABEL;
            invalidCellTextColor = DEFAULT_INVALID_CELL_TEXTCOLOR;
            validCellTextColor = DEFAULT_VALID_CELL_TEXTCOLOR;
            disabledCellTextColor = DEFAULT_DISABLED_CELL_TEXTCOLOR;
            bgOfSelectedCell = DEFAULT_BG_COLOR_TODAY;
            bgColorOfToday = DEFAULT_BG_COLOR_TODAY;
        }

        /// <summary>
        /// Builds the label only when isShowWeekLabel is true; otherwise mWeekLabel stays null.
        /// bgColorOfWeek is read only here, at creation.
        /// </summary>
        private void initWeekLable(Context context)
        {
            if (isShowWeekLabel)
            {
                mWeekLabel = new WeekLabel(context);
                mWeekLabel.SetBackgroundColor(new Android.Graphics.Color(bgColorOfWeek));
                LayoutParams lp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
                // The 20-pixel bottom margin separates the weekday initials from the day grid.
                lp.SetMargins(0, 0, 0, 20);
                this.AddView(mWeekLabel, lp);
            }
        }

        /// <summary>
        /// Setting seven columns makes position p fall in column p % 7, which lines up with
        /// DayOfWeek values (Sunday is 0) used in calculateDays.
        /// </summary>
        private void initCellGridView(Context context)
        {
            cellsGridView = new GridView(context);
            cellsGridView.SetNumColumns(CALENDAR_CELL_COLUMNS);

            setCalendarCellLines();

            // The lambda forwards each tap to OnCalendarCellClick, which also gets the tapped
            // position and view.
            cellsGridView.ItemClick += new System.EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(
                                                                                          (parentf, args) => {OnCalendarCellClick(parentf, args); });


            LayoutParams lllp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            this.AddView(cellsGridView, lllp);

            // Fills the grid straight away with the month in currentCalendar.
            updateCells();
        }

        /// <summary>
        /// Supplies one TextView per entry in the static mDays, so it has to be recreated (via
        /// updateCells) after mDays changes.
        /// </summary>
        private class CalendarCellAdapter : BaseAdapter
        {

            public CalendarCellAdapter(Context context)
            {
                inflater = LayoutInflater.From(context);
            }

            private LayoutInflater inflater;

            public override int Count
            {
                get
                {
                    // Always 42 once calculateDays has run.
                    return mDays.Length;
                }

            }

            public override Java.Lang.Object GetItem(int position)
            {
                return mDays[position];
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Styles one cell. Rules are applied in order, each overriding the last: in-month or
            /// out-of-month text color, due-date highlight, scheduled-date highlight, then the
            /// disabled state for dates past the cut-off.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                CalendarCell calendarCell;

                // A new view finds its TextView by id. A recycled view carries it in Tag, which is
                // set at the end of this method.
                if (convertView == null)
                {
                    convertView = inflater.Inflate(Garmenix.Com.Droid.Resource.Layout.activity_calendar_cell, null);
                    calendarCell = new CalendarCell();
                    calendarCell.tv = (TextView)convertView.FindViewById(Resource.Id.CalendarCellTextView);
                }
                else
                {
                    // Recycled views may have been disabled or highlighted for another position,
                    // so enabled state and background are reset before restyling.
                    calendarCell = new CalendarCell();
                    calendarCell.tv = (TextView)convertView.Tag;
                    calendarCell.tv.Enabled = true;
                    calendarCell.tv.Background = null;
                }


                // Cells outside firstDayPos..lastDayPos belong to the previous or next month and
                // get the invalid text color.
                if (position < firstDayPos || position > lastDayPos)
                {
                    calendarCell.tv.SetTextColor(new Android.Graphics.Color(invalidCellTextColor));
                }
                else
                {
                    calendarCell.tv.SetTextColor(new Android.Graphics.Color(validCellTextColor));
                }

                // dueDatePos holds only a day offset, so the month and year check stops, for
                // example, a due date of 10 May from highlighting the 10th of June.
                if (dueDatePos == position)
                {
                    if (dueDateCalendar.Month == currentCalendar.Value.Month)
                    {
                        if (dueDateCalendar.Year == currentCalendar.Value.Year)
                        {
                            calendarCell.tv.SetBackgroundResource(Resource.Drawable.bgGreySelectedCell);
                            calendarCell.tv.SetTextColor(Android.Graphics.Color.White);
                            
                        }
                    }
                }

                // Only the scheduled cell gets the selected drawable here.
                if (scheduleDatePos == position)
                {
                    if (scheduleDateCalendar.Month == currentCalendar.Value.Month)
                    {
                        if (scheduleDateCalendar.Year == currentCalendar.Value.Year)
                        {
                            calendarCell.tv.SetBackgroundResource(Resource.Drawable.bgSelectedCell);
                            calendarCell.tv.SetTextColor(new Android.Graphics.Color(validCellTextColor));
                            // The grid's Tag remembers the selected cell view so the click handler
                            // can clear its background when another day is tapped.
                            parent.Tag = convertView;
                        }
                    }
                }
                // Cells past the month end are never disabled here; leading cells can be, when the
                // whole displayed month is past the cut-off.
                if (position <= lastDayPos)
                {
                    // Disables days after disabledDateCalendar. Example: a cut-off of 15 March in
                    // a March with firstDayPos 5 gives disabledDateFromTodayPos 19, so positions
                    // 20 onward (16 March on) are disabled. Any month after March is fully
                    // disabled up to lastDayPos.
                    if ((currentCalendar.Value.Month == disabledDateCalendar.Month
                        && currentCalendar.Value.Year == disabledDateCalendar.Year
                        && position > disabledDateFromTodayPos)
                        ||
                        (currentCalendar.Value.Month > disabledDateCalendar.Month
                        && currentCalendar.Value.Year == disabledDateCalendar.Year ||
                        currentCalendar.Value.Year > disabledDateCalendar.Year))
                    {

                        calendarCell.tv.Enabled = false;
                        calendarCell.tv.SetTextColor(new Android.Graphics.Color(disabledCellTextColor));
                    }
                }

                String text = mDays[position];
                calendarCell.tv.TextSize = cellTextSize;
                calendarCell.tv.Text = text;
                // Storing the TextView in Tag lets the recycle branch above find it without
                // another lookup.
                convertView.Tag = calendarCell.tv;
                return convertView;
            }
            public class CalendarCell
            {
                public TextView tv;
            }
        }

        /// <summary>
        /// A seven-column grid of one-letter weekday labels in Sunday-first order, matching the
        /// column meaning of the day grid.
        /// </summary>
        public class WeekLabel : GridView
        {
            public WeekLabel(Context context) : base(context)
            {
                // Java's short weekday array is indexed from 1 (Sunday) through 7, so slot 0 is
                // skipped and count is 7.
                DateFormatSymbols symbols = new DateFormatSymbols();
                String[] weekday = symbols.GetShortWeekdays();

                int count = weekday.Length - 1;
                string[] weekdays = new String[count];

                // Keeps only the first character of each short name.
                for (int i = 0; i < count; i++)
                {
                    weekdays[i] = weekday[i + 1].Substring(0, 1);
                }

                ArrayAdapter<String> weekLabelAdapter = new ArrayAdapter<string>(context, Resource.Layout.weeklabel_cell, weekdays);
                AbsListView.LayoutParams lp = new AbsListView.LayoutParams(AbsListView.LayoutParams.FillParent,
                        AbsListView.LayoutParams.WrapContent);
                this.LayoutParameters = lp;

                this.SetGravity(GravityFlags.Center);
                this.SetNumColumns(CALENDAR_CELL_COLUMNS);
                this.Adapter = weekLabelAdapter;

            }
        }

        /// <summary>
        /// Lines are drawn by spacing and padding the cells by lineWidth over a grid background in
        /// lineColor, so the gaps show as lines. With lines off, spacing is zero and the background
        /// is removed.
        /// </summary>
        private void setCalendarCellLines()
        {
            if (isShowLines)
            {
                cellsGridView.SetVerticalSpacing(lineWidth);
                cellsGridView.SetHorizontalSpacing(lineWidth);
                cellsGridView.SetBackgroundColor(new Android.Graphics.Color(lineColor));
                cellsGridView.SetPadding(lineWidth, lineWidth, lineWidth, lineWidth);
            }
            else
            {
                cellsGridView.SetVerticalSpacing(0);
                cellsGridView.SetHorizontalSpacing(0);
                cellsGridView.SetBackgroundDrawable(null);
                cellsGridView.SetPadding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Recomputes mDays and positions, then installs a new adapter so GetView styles every cell
        /// from the fresh values.
        /// </summary>
        private void updateCells()
        {
            calculateDays();
            cellsGridView.SetAdapter(new CalendarCellAdapter(this.Context));
        }

        /// <summary>
        /// Example: a 31-day month whose 1st is Wednesday gives firstDayPos 3 and lastDayPos 33, so
        /// days 1 to 31 fill positions 3 to 33.
        /// </summary>
        private void calculateDays()
        {
            mDays = new string[CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS];

            int curYear = currentCalendar.Value.Year;
            int curMonth = currentCalendar.Value.Month;

            // monthStart is always 1. monthEnd is the day before the first of the next month, for
            // example 29 for February of a leap year.
            int monthStart = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, 1).Day;

            int monthEnd = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, 1).AddMonths(1).AddDays(-1).Day;


            DateTime date = new DateTime(curYear, curMonth, monthStart);

            // DayOfWeek counts Sunday as 0, so the 1st lands in the matching column.
            firstDayPos = (int)date.DayOfWeek;
            todayPos = firstDayPos + (DateTime.Now.Day) - 1;
            lastDayPos = firstDayPos + monthEnd - 1;



            // Each in-month day d goes to index firstDayPos + d - 1.
            for (int day = monthStart; day <= monthEnd; day++)
            {
                mDays[firstDayPos + day - 1] = day + "";
            }


            // Gets any date in the previous month. Keeping currentCalendar's day can overflow, for
            // example on 31 March into February, so the catch clamps to that month's last day.
            DateTime prevMonthDate = DateTime.Now;
            if (curMonth == 1)
            {
                prevMonthDate = new DateTime(curYear - 1, 12, currentCalendar.Value.Day);
            }
            else
            {
                try
                {
                    prevMonthDate = new DateTime(curYear, curMonth - 1, currentCalendar.Value.Day);
                }
                catch (Exception ex)
                {
                    int tutorialDays = (int)DateTime.DaysInMonth(curYear, curMonth - 1);
                    prevMonthDate = new DateTime(curYear, curMonth - 1, tutorialDays);
                }
            }
            // With a previous month of 30 days and firstDayPos 3, positions 0 to 2 get 28, 29 and
            // 30.
            int prevMonthDayStart = GetLastDayOfMonth(prevMonthDate);
            for (int i = 0; i < firstDayPos; i++)
            {
                mDays[i] = (prevMonthDayStart - firstDayPos + i + 1) + "";
            }

            // With lastDayPos 33, leftDays is 9, and the loop runs i = 1 to 8, filling positions
            // 34 to 41 with 1 to 8, which reaches the last cell.
            int leftDays = CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS - lastDayPos;
            for (int i = 1; i < leftDays; i++)
            {
                mDays[lastDayPos + i] = i + "";
            }

            // These are day offsets only; GetView compares month and year separately before using
            // them.
            dueDatePos = firstDayPos + dueDateCalendar.Day - 1;
            scheduleDatePos = firstDayPos + scheduleDateCalendar.Day - 1;
            disabledDateFromTodayPos = firstDayPos + disabledDateCalendar.Day - 1;

        }

        /// <summary>
        /// Returns the weekday of the month's first day, with Sunday as 0, the same value
        /// calculateDays uses for firstDayPos.
        /// </summary>
        private int GetFirstDayOfWeek(DateTime date)
        {
            return (int)new DateTime(date.Year, date.Month, 1).DayOfWeek;
        }

        /// <summary>
        /// Returns the number of days in the date's month.
        /// </summary>
        private int GetLastDayOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, (int)DateTime.DaysInMonth(date.Year, date.Month)).Day;
        }

        /// <summary>
        /// Shows the month of calendar and marks that date as scheduled. lastDate sets the cut-off
        /// after which days are disabled; when it is null, the cut-off is 45 days from now.
        /// </summary>
        public void setCalendar(DateTime calendar, DateTime dueDate, string lastDate)
        {
            currentCalendar = calendar;
            scheduleDateCalendar = calendar;
            if (lastDate == null)
            {
                disabledDateCalendar = DateTime.Now.AddDays(45);
            }
            else
            {
                // ParseExact requires exactly the yyyy-MM-dd form and throws FormatException
                // otherwise.
                disabledDateCalendar = (DateTime)DateTime.ParseExact(lastDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            dueDateCalendar = dueDate;
            updateCells();
        }

        /// <summary>
        /// Returns the displayed month's date, which becomes the tapped date after a click.
        /// </summary>
        public DateTime? getCalendar()
        {
            return currentCalendar;
        }

        public DateTime getScheduleDateCalendar()
        {
            return scheduleDateCalendar;
        }

        public DateTime getMaxCalendar()
        {
            return maxCalendar;
        }

        public DateTime getMinCalendar()
        {
            return minCalendar;
        }

        /// <summary>
        /// Only stores the bounds for the getters.
        /// </summary>
        public void setMinMaxCalendar(DateTime minCalendar, DateTime maxCalendar)
        {
            this.minCalendar = minCalendar;
            this.maxCalendar = maxCalendar;
        }

        /// <summary>
        /// Moving from a day that the next month lacks, such as 31 January, throws. The catch then
        /// clamps to the last day (28 or 29 February). December to January keeps the day, since
        /// both have 31.
        /// </summary>
        public void showNextMonth()
        {
            if (currentCalendar.Value.Month == 12)
            {
                currentCalendar = new DateTime(currentCalendar.Value.Year + 1, 1, currentCalendar.Value.Day);
            }
            else
            {
                try
                {
                    currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month + 1, currentCalendar.Value.Day);
                }
                catch (Exception ex)
                {
                    int tutorialDays = (int)DateTime.DaysInMonth(currentCalendar.Value.Year, currentCalendar.Value.Month + 1);
                    currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month + 1, tutorialDays);
                }
            }
            updateCells();
        }

        /// <summary>
        /// Same clamping as showNextMonth in the other direction; January to December needs none.
        /// </summary>
        public void showLastsMonth()
        {
            if (currentCalendar.Value.Month == 1)
            {
                currentCalendar = new DateTime(currentCalendar.Value.Year - 1, 12, currentCalendar.Value.Day);
            }
            else
            {
                try
                {
                    currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month - 1, currentCalendar.Value.Day);
                }
                catch (Exception ex)
                {
                    int tutorialDays = (int)DateTime.DaysInMonth(currentCalendar.Value.Year, currentCalendar.Value.Month - 1);
                    currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month - 1, tutorialDays);
                }
            }

            updateCells();
        }

        /// <summary>
        /// Removes the label view from this layout and clears the flag.
        /// </summary>
        public void hideWeekLabel()
        {
            isShowWeekLabel = false;
            this.RemoveView(mWeekLabel);
        }

        /// <summary>
        /// Text colors are static and read in GetView, so they apply to all instances on the next
        /// updateCells.
        /// </summary>
        public void setInvalidCellTextColor(int invalidCellTextColor1)
        {
            invalidCellTextColor = invalidCellTextColor1;
        }

        public void setValidCellTextColor(int validCellTextColor1)
        {
            validCellTextColor = validCellTextColor1;
        }

        public void setShowLines(bool isShowLines)
        {
            this.isShowLines = isShowLines;
            setCalendarCellLines();
        }

        /// <summary>
        /// lineColor and lineWidth are applied only by setCalendarCellLines, for example when
        /// setShowLines is next called.
        /// </summary>
        public void setLineColor(int lineColor)
        {
            this.lineColor = lineColor;
        }

        public void setLineWidth(int lineWidth)
        {
            this.lineWidth = lineWidth;
        }

        /// <summary>
        /// Static, and read only when a week label is created.
        /// </summary>
        public void setbgColorOfWeek(int bgColorOfWeekLabel)
        {
            bgColorOfWeek = bgColorOfWeekLabel;
        }

        public void setBgOfSelectedCell(int bgColorOfSelectedCell)
        {
            bgOfSelectedCell = bgColorOfSelectedCell;
        }

        public void setbgColorOfToday(int bgColorOfToday1)
        {
            bgColorOfToday = bgColorOfToday1;
        }

        /// <summary>
        /// Handles a tap on a day cell: moves the selection highlight, updates both dates and
        /// notifies the listener.
        /// </summary>
        private void OnCalendarCellClick(object parentf, Android.Widget.AdapterView.ItemClickEventArgs args)
        {
            int position = args.Position;
            Android.Widget.AdapterView parent = args.Parent;
            Android.Views.View v = args.View;

            // Disabled cells (past the cut-off) and cells from the neighbouring months are
            // ignored.
            if (v.Enabled && position >= firstDayPos && position <= lastDayPos)
            {
                // Clears the previously selected cell recorded by GetView or an earlier tap.
                if (parent.Tag != null)
                {
                    ((View)((View)parent.Tag)).SetBackgroundColor(new Android.Graphics.Color(bgOfNormalCell));
                }
                // The due-date cell keeps its own drawable and is not recorded as the selected
                // cell, though tapping it still selects that date below.
                if (position != dueDatePos
                        || !(dueDateCalendar.Month == currentCalendar.Value.Month
                                && dueDateCalendar.Year == currentCalendar.Value.Year))
                {
                    parent.Tag = (Java.Lang.Object)v;
                    v.SetBackgroundResource(Resource.Drawable.bgSelectedCell);
                }

                // Valid positions hold only in-month day numbers, so parsing mDays gives a day
                // that exists in the displayed month.
                currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, int.Parse(mDays[position]));
                scheduleDateCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, int.Parse(mDays[position]));

                // Passes the new date after both stored dates are updated, so getCalendar and
                // getScheduleDateCalendar already return it inside the callback.
                mOnDateSelectedListener.onDateSelected(currentCalendar.Value);
            }
        }
    }
}
