/*
 * Draws one month as a 7-by-6 grid of day numbers, with an optional row of weekday initials above
 * it, and collects tapped days into a list that goes to a listener once the list reaches a set
 * count. The constructor reads styled attributes and then builds the label row and the grid. Any
 * change of month, range or selection calls updateCells. That method reruns calculateDays to fill
 * the 42 day strings and the key grid positions, then attaches a new CalendarCellAdapter, which
 * reads those values to color, mark and enable each cell. Most of this state is held in static
 * fields, so every instance of the view shares it.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using System;
using System.Collections.Generic;
using Color = Android.Graphics.Color;

namespace Garmenix.Com.Droid.Helpers
{
    public class CalendarViewMultiSelection : LinearLayout
    {

        /// <summary>
        /// Seven columns by six rows gives 42 cells, enough for a 31-day month whose first day
        /// falls on Saturday (6 leading cells + 31 = 37).
        /// </summary>
        private static int CALENDAR_CELL_COLUMNS = 7;
        private static int CALENDAR_CELL_ROWS = 6;
        private static bool DEFAULT_SHOW_WEEKLABEL = true;
        private static int DEFAULT_CELL_TEXTSIZE = 12;
        private static bool DEFAULT_SHOW_LINES = true;
        private static int DEFAULT_LINE_WIDTH = 2;
        private static int DEFAULT_BG_WEEKLABEL;
        private static int DEFAULT_VALID_CELL_TEXTCOLOR;
        private static int DEFAULT_DISABLED_CELL_TEXTCOLOR;
        private static int DEFAULT_INVALID_CELL_TEXTCOLOR;
        private static int DEFAULT_BG_COLOR_TODAY;
        private static int DEFAULT_BG_COLOR_NORMAL_CELL;
        private static int DEFAULT_BG_COLOR_SELECTED_CELL;
        private static int DEFAULT_LINE_COLOR;
        /// <summary>
        /// The month being shown; a tap also replaces it with the tapped date. It starts null until
        /// the attribute constructor sets it to now.
        /// </summary>
        private static DateTime? currentCalendar = null;
        /// <summary>
        /// setCalendar sets the due, schedule and disabled-from dates; calculateDays turns each
        /// into a grid index.
        /// </summary>
        private static DateTime dueDateCalendar;
        private static DateTime scheduleDateCalendar;
        private static DateTime disabledDateCalendar;
        /// <summary>
        /// Bounds used both by month navigation and by the adapter to disable cells; they hold
        /// default(DateTime) until setMinMaxCalendar is called.
        /// </summary>
        private static DateTime maxCalendar, minCalendar;
        private WeekLabel mWeekLabel;
        private GridView cellsGridView;
        /// <summary>
        /// One string per grid cell, indexed by grid position: leading days of the previous month,
        /// then this month, then trailing days of the next month.
        /// </summary>
        private static string[] mDays;
        /// <summary>
        /// Grid index of day 1, equal to its DayOfWeek, so Sunday maps to column 0.
        /// </summary>
        private static int firstDayPos;
        private static int todayPos;
        /// <summary>
        /// Grid index of the month's last day; together with firstDayPos it bounds the tappable
        /// cells.
        /// </summary>
        private static int lastDayPos;
        /// <summary>
        /// Each of these is firstDayPos + day - 1 and is computed from the day number alone, so
        /// every reader must also check that the month and year match the shown month.
        /// </summary>
        private static int dueDatePos;
        private static int scheduleDatePos;
        private static int disabledDateFromTodayPos;
        private bool isShowWeekLabel;
        private static int bgColorOfWeek;
        private static int invalidCellTextColor, disabledCellTextColor, validCellTextColor;
        private static float cellTextSize = DEFAULT_CELL_TEXTSIZE;
        /// <summary>
        /// A completed selection needs this many dates; the multi-date listener fires when the list
        /// size reaches exactly this value.
        /// </summary>
        int SELECTION_ITEMS_COUNT = 2;
        /// <summary>
        /// Taps are added in order; only ClearSelectedDates empties the list.
        /// </summary>
        List<DateTime> SELECTED_DATES = new List<DateTime>();
        private int bgOfNormalCell, bgOfSelectedCell, lineColor;
        private static int bgColorOfToday;
        private bool isShowLines = true;
        private int lineWidth = DEFAULT_LINE_WIDTH;

        public interface OnDateSelectedListener
        {
            void onDateSelected(DateTime calendar);
        }

        /// <summary>
        /// The listener receives the SELECTED_DATES list itself, so a later ClearSelectedDates also
        /// empties the list the listener holds.
        /// </summary>
        public interface OnMultiDateSelectedListener
        {
            void OnDateSelected(List<DateTime> calendarDates);
        }

        public OnDateSelectedListener mOnDateSelectedListener;
        public OnMultiDateSelectedListener mMultiDateSelectedListener;
        /// <summary>
        /// Changes the count for later taps; dates already collected are kept.
        /// </summary>
        public void setitemcount(int count)
        {
            this.SELECTION_ITEMS_COUNT = count;
        }

        public void setOnDateSelectedListener(OnDateSelectedListener listener)
        {
            mOnDateSelectedListener = listener;
        }

        public void setOnMultiDateSelectedListener(OnMultiDateSelectedListener listener)
        {
            mMultiDateSelectedListener = listener;
        }

        /// <summary>
        /// This constructor runs no initialisation, so no grid or label row is built; only the
        /// attribute constructor creates them.
        /// </summary>
        public CalendarViewMultiSelection(Context context) : base(context) { }

        public CalendarViewMultiSelection(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TypedArray a = context.ObtainStyledAttributes(attrs, Resource.Styleable.calendar_view);
            this.Orientation = Android.Widget.Orientation.Vertical;
            // Must run before the attribute reads, because it fills the DEFAULT_* fallbacks from
            // color resources; otherwise every fallback color would be 0.
            initDefaultStyles();
            isShowWeekLabel = a.GetBoolean(Resource.Styleable.calendar_view_isShowWeekLabel, DEFAULT_SHOW_WEEKLABEL);
            bgColorOfWeek = a.GetColor(Resource.Styleable.calendar_view_bgOfWeekLabel, DEFAULT_BG_WEEKLABEL);
            invalidCellTextColor = a.GetColor(Resource.Styleable.calendar_view_invalidCellTextColor, DEFAULT_INVALID_CELL_TEXTCOLOR);
            cellTextSize = a.GetDimension(Resource.Styleable.calendar_view_cellTextSize, DEFAULT_CELL_TEXTSIZE);
            validCellTextColor = a.GetColor(Resource.Styleable.calendar_view_validCellTextColor, DEFAULT_VALID_CELL_TEXTCOLOR);
            disabledCellTextColor = a.GetColor(Resource.Styleable.calendar_view_invalidCellTextColor, DEFAULT_DISABLED_CELL_TEXTCOLOR);
            bgOfNormalCell = (int)a.GetColor(Resource.Styleable.calendar_view_bgOfNormalCell, DEFAULT_BG_COLOR_NORMAL_CELL);
            bgColorOfToday = (int)a.GetColor(Resource.Styleable.calendar_view_bgOfToday, DEFAULT_BG_COLOR_TODAY);
            bgOfSelectedCell = (int)a.GetColor(Resource.Styleable.calendar_view_bgOfSelectedCell, DEFAULT_BG_COLOR_SELECTED_CELL);
            isShowLines = a.GetBoolean(Resource.Styleable.calendar_view_isShowLines, DEFAULT_SHOW_LINES);
            lineWidth = (int)a.GetDimension(Resource.Styleable.calendar_view_lineWidth, DEFAULT_LINE_WIDTH);
            lineColor = (int)a.GetColor(Resource.Styleable.calendar_view_lineColor, DEFAULT_LINE_COLOR);
            // Because the field is static, only the first instance sets it to now; later instances
            // open on whatever month was last shown.
            if (currentCalendar == null)
            {
                currentCalendar = DateTime.Now;
            }
            // The label row is added before the grid so that it sits above the grid in this
            // vertical layout.
            initWeekLable(context);
            initCellGridView(context);
        }

        /// <summary>
        /// Resolves the resource colors into the static defaults and copies them into the working
        /// color fields; the constructor then overrides each one from its attribute.
        /// </summary>
        void initDefaultStyles()
        {
            DEFAULT_VALID_CELL_TEXTCOLOR = (int)(Resources.GetColor(Resource.Color.white));
            DEFAULT_INVALID_CELL_TEXTCOLOR = (int)(Resources.GetColor(Resource.Color.gray));
            DEFAULT_DISABLED_CELL_TEXTCOLOR = (int)(Resources.GetColor(Resource.Color.secondaryTextColor));
            DEFAULT_BG_COLOR_TODAY = (int)(Resources.GetColor(Resource.Color.primaryDarkColor));
            DEFAULT_BG_COLOR_NORMAL_CELL = (int)(Resources.GetColor(Resource.Color.backgroundColor));
            DEFAULT_BG_COLOR_SELECTED_CELL = (int)(Resources.GetColor(Resource.Color.primaryDarkColor));
            DEFAULT_BG_WEEKLABEL = (int)(Resources.GetColor(Resource.Color.transparent));
            DEFAULT_LINE_COLOR = (int)(Resources.GetColor(Resource.Color.gray));
            isShowWeekLabel = DEFAULT_SHOW_WEEKLABEL;
            bgColorOfWeek = DEFAULT_BG_WEEKLABEL;
            invalidCellTextColor = DEFAULT_INVALID_CELL_TEXTCOLOR;
            validCellTextColor = DEFAULT_VALID_CELL_TEXTCOLOR;
            disabledCellTextColor = DEFAULT_DISABLED_CELL_TEXTCOLOR;
            bgOfSelectedCell = DEFAULT_BG_COLOR_TODAY;
            bgColorOfToday = DEFAULT_BG_COLOR_TODAY;
        }

        /// <summary>
        /// mWeekLabel is created only when the label is enabled; otherwise it stays null.
        /// </summary>
        void initWeekLable(Context context)
        {
            if (isShowWeekLabel)
            {
                mWeekLabel = new WeekLabel(context);
                mWeekLabel.SetBackgroundColor(new Color(bgColorOfWeek));
                LinearLayout.LayoutParams para = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                // A 20 px bottom margin separates the weekday initials from the grid.
                para.SetMargins(0, 0, 0, 20);
                this.AddView(mWeekLabel, para);
            }
        }

        void initCellGridView(Context context)
        {
            cellsGridView = new GridView(context);
            cellsGridView.SetNumColumns(CALENDAR_CELL_COLUMNS);
            // Spacing and background are set before the grid is added, so its first layout already
            // shows the lines.
            setCalendarCellLines();
            cellsGridView.ItemClick += (parentf, args) => { OnCalendarCellClick(parentf, args); };
            LinearLayout.LayoutParams para = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            this.AddView(cellsGridView, para);
            // Fills mDays and attaches the adapter; without this call the grid starts empty.
            updateCells();
        }

        /// <summary>
        /// Lines come from the grid background showing through the lineWidth gaps between cells,
        /// and the same padding draws the outer border in lineColor.
        /// </summary>
        void setCalendarCellLines()
        {
            if (isShowLines)
            {
                cellsGridView.SetVerticalSpacing(lineWidth);
                cellsGridView.SetHorizontalSpacing(lineWidth);
                cellsGridView.SetBackgroundColor(new Color(lineColor));
                cellsGridView.SetPadding(lineWidth, lineWidth, lineWidth, lineWidth);
            }
            else
            {
                cellsGridView.SetVerticalSpacing(0);
                cellsGridView.SetHorizontalSpacing(0);
                // Removing the background leaves nothing to show between cells, so no lines are
                // drawn.
                cellsGridView.SetBackgroundDrawable(null);
                cellsGridView.SetPadding(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// The adapter reads the static fields at draw time, so calculateDays must run first. A new
        /// adapter makes the grid redraw and drops every tap highlight.
        /// </summary>
        private void updateCells()
        {
            calculateDays();

            cellsGridView.Adapter = new CalendarCellAdapter(Context);
        }

        /// <summary>
        /// Worked case: a 30-day month starting on Wednesday gives firstDayPos 3 and lastDayPos 32.
        /// Cells 3..32 hold 1..30, cells 0..2 hold the previous month's last three days (29, 30, 31
        /// after a 31-day month), and cells 33..41 hold 1..9.
        /// </summary>
        void calculateDays()
        {
            mDays = new string[CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS];
            int currentYear;
            int currentMonth;
            int currentDay;
            int thismonthpos;
            DateTime lastmonth;
            int dayOfLastMonth;
            int numberOfCells;

            currentYear = currentCalendar.Value.Year;
            currentMonth = currentCalendar.Value.Month;
            // Always 1, the day of the first of the month.
            currentDay = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, 1).Day;
            // First of next month minus one day gives this month's length, for example 28 or 29
            // for February.
            thismonthpos = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, 1).AddMonths(1).AddDays(-1).Day;
            firstDayPos = (int)(new DateTime(currentYear, currentMonth, currentDay)).DayOfWeek;
            lastDayPos = (firstDayPos + thismonthpos) - 1;

            for (int i = currentDay; i <= thismonthpos; i++)
            {
                mDays[firstDayPos + i - 1] = i.ToString();
            }

            // The previous month is built from the shown day, and the catch clamps that day when
            // the previous month is shorter (March 31 becomes February 28 or 29). Only its year
            // and month are used afterwards.
            lastmonth = DateTime.Now;
            if (currentMonth == 1)
            {
                lastmonth = new DateTime(currentYear - 1, 12, currentCalendar.Value.Day);
            }
            else
            {
                try
                {
                    lastmonth = new DateTime(currentYear, currentMonth - 1, currentCalendar.Value.Day);
                }
                catch (Exception)
                {
                    int LastVaildDay = DateTime.DaysInMonth(currentYear, currentMonth - 1);
                    lastmonth = new DateTime(currentYear, currentMonth - 1, LastVaildDay);
                }
            }
            dayOfLastMonth = GetLastDayOfMonth(lastmonth);

            // With 31 days in the previous month and firstDayPos 3, the values are 31 - 3 + 0 + 1
            // = 29, then 30, then 31.
            for (int i = 0; i < firstDayPos; i++)
            {
                mDays[i] = (dayOfLastMonth - firstDayPos + i + 1).ToString();
            }

            // The loop starts at 1, so positions lastDayPos+1 through 41 get 1, 2, ...; with
            // lastDayPos 32 this gives 10 and writes 1..9.
            numberOfCells = (CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS) - lastDayPos;
            for (int i = 1; i < numberOfCells; i++)
            {
                mDays[lastDayPos + i] = i.ToString();
            }

            dueDatePos = firstDayPos + dueDateCalendar.Day - 1;            
            scheduleDatePos = firstDayPos + scheduleDateCalendar.Day - 1;
            // Uses today's day number even when another month is shown; the adapter checks the
            // month before marking it.
            todayPos = firstDayPos + DateTime.Now.Day - 1;
            disabledDateFromTodayPos = firstDayPos + disabledDateCalendar.Day - 1;
        }

        int GetFirstDayOfWeek(DateTime date)
        {
            var firstDateInmonth = new DateTime(date.Year, date.Month, 1);
            return (int)firstDateInmonth.DayOfWeek;
        }

        /// <summary>
        /// Returns the number of days in the month of the given date.
        /// </summary>
        int GetLastDayOfMonth(DateTime date)
        {
            var lastDayOfMonth = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

            return lastDayOfMonth.Day;
        }

        /// <summary>
        /// Shows the month of calendar and marks calendar as the schedule date. Days from 45 days
        /// after now onward become disabled, and dueDate gets the due-date mark.
        /// </summary>
        public void setCalendar(DateTime calendar, DateTime dueDate)
        {
            currentCalendar = calendar;
            scheduleDateCalendar = calendar;
            disabledDateCalendar = DateTime.Now.AddDays(45);
            dueDateCalendar = dueDate;
            updateCells();
        }

        /// <summary>
        /// Returns the shown month, which after a tap holds the tapped date.
        /// </summary>
        public DateTime? getCalendar()
        {
            return currentCalendar;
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
        /// The class-qualified names are needed because the parameters have the same names; the
        /// values are static, so they apply to every instance.
        /// </summary>
        public void setMinMaxCalendar(DateTime minCalendar, DateTime maxCalendar)
        {
            CalendarViewMultiSelection.minCalendar = minCalendar;
            CalendarViewMultiSelection.maxCalendar = maxCalendar;
            updateCells();
        }

        /// <summary>
        /// Moves forward one month and clamps the day with the catch (January 31 becomes February
        /// 28 or 29). The move is kept only if the new month is not after maxCalendar's month.
        /// Until setMinMaxCalendar runs, maxCalendar has year 1, so the test fails and the month
        /// never moves forward.
        /// </summary>
        public void showNextMonth()
        {
            DateTime? temp = currentCalendar;
            if (temp.Value.Month == 12)
            {
                temp = new DateTime(temp.Value.Year + 1, 1, temp.Value.Day);
            }
            else
            {
                try
                {
                    temp = new DateTime(temp.Value.Year, temp.Value.Month + 1, temp.Value.Day);
                }
                catch (Exception E)
                {
                    int LastVaildDay = DateTime.DaysInMonth(temp.Value.Year, temp.Value.Month + 1);
                    temp = new DateTime(temp.Value.Year, temp.Value.Month + 1, LastVaildDay);
                }
            }

            if ((temp.Value.Month.CompareTo(maxCalendar.Month) <= 0 && temp.Value.Year == maxCalendar.Year) || temp.Value.Year < maxCalendar.Year)
            {
                currentCalendar = temp;
                updateCells();
            }
        }
        /// <summary>
        /// Mirror of showNextMonth against minCalendar; with minCalendar still at year 1, the year
        /// test passes, so moving back is unbounded until a minimum is set.
        /// </summary>
        public void showLastsMonth()
        {
            DateTime? temp = currentCalendar;
            if (temp.Value.Month == 1)
            {
                temp = new DateTime(temp.Value.Year - 1, 12, temp.Value.Day);
            }
            else
            {
                try
                {
                    temp = new DateTime(temp.Value.Year, temp.Value.Month - 1, temp.Value.Day);
                }
                catch (Exception E)
                {
                    int LastVaildDay = DateTime.DaysInMonth(temp.Value.Year, temp.Value.Month - 1);
                    temp = new DateTime(temp.Value.Year, temp.Value.Month - 1, LastVaildDay);
                }
            }

            if ((temp.Value.Month.CompareTo(minCalendar.Month) >= 0 && temp.Value.Year == minCalendar.Year) || temp.Value.Year > minCalendar.Year)
            {
                currentCalendar = temp;
                updateCells();
            }
        }

        /// <summary>
        /// Takes the label row out of the layout; it is built only at construction, so it cannot be
        /// shown again.
        /// </summary>
        public void hideWeekLabel()
        {
            isShowWeekLabel = false;
            RemoveView(mWeekLabel);
        }

        /// <summary>
        /// These color setters only store the value; cells change color the next time updateCells
        /// creates an adapter.
        /// </summary>
        public void setInvalidCellTextColor(int invalidCellTextColor1)
        {
            invalidCellTextColor = invalidCellTextColor1;
        }

        public void setValidCellTextColor(int validCellTextColor1)
        {
            validCellTextColor = validCellTextColor1;
        }

        /// <summary>
        /// Reapplies the line style at once, using whatever lineWidth and lineColor were last
        /// stored.
        /// </summary>
        public void setShowLines(bool isShowLines)
        {
            this.isShowLines = isShowLines;
            setCalendarCellLines();
        }

        /// <summary>
        /// setCalendarCellLines is the only reader of the line color and width, so a new value
        /// shows after setShowLines runs.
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
        /// The label row reads this color only when it is built in the constructor.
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
        /// A tap counts only on an enabled cell between firstDayPos and lastDayPos. That cell gets
        /// the select drawable unless it is the due-date cell of the shown month or sits at
        /// todayPos. The tapped date then replaces currentCalendar and is appended, and when the
        /// list size equals SELECTION_ITEMS_COUNT the multi-date listener is called.
        /// </summary>
        void OnCalendarCellClick(object parentf, Android.Widget.AdapterView.ItemClickEventArgs args)
        {

            if (SELECTED_DATES.Count <= SELECTION_ITEMS_COUNT)
            {
                int position = args.Position;
                AdapterView parent = args.Parent;
                View v = args.View;
                // Enabled reflects what the adapter set for min/max and the 45-day limit; the
                // position test rejects the neighbour-month cells.
                if (v.Enabled && (position >= firstDayPos && position <= lastDayPos))
                {
                    if (!(position == dueDatePos && (dueDateCalendar.Month == currentCalendar.Value.Month && dueDateCalendar.Year == currentCalendar.Value.Year)))
                    {
                        if (position != todayPos)
                        {
                            // The grid's Tag records the most recently highlighted cell view, as
                            // the adapter does for the schedule date.
                            parent.Tag = v;
                            v.SetBackgroundResource(Resource.Drawable.cal_bg_select);
                        }
                    }

                    // int.Parse works here because the range check limits the position to cells
                    // holding 1..N of the shown month.
                    currentCalendar = new DateTime(currentCalendar.Value.Year, currentCalendar.Value.Month, int.Parse(mDays[position]));

                    SELECTED_DATES.Add(currentCalendar.Value);
                    if (SELECTED_DATES.Count == SELECTION_ITEMS_COUNT)
                    {
                        // No null check is made, so the multi-date listener must be set before the
                        // count is reached.
                        mMultiDateSelectedListener.OnDateSelected(SELECTED_DATES);
                    }
                }
            }

        }

        /// <summary>
        /// Empties the list and rebuilds the adapter, which also removes tap highlights from the
        /// cells.
        /// </summary>
        public void ClearSelectedDates()
        {
            SELECTED_DATES.Clear();
            updateCells();
        }


        /// <summary>
        /// Inner adapter with no state of its own besides the inflater; it reads mDays, the
        /// positions, the bounds and the colors from the outer static fields.
        /// </summary>
        class CalendarCellAdapter : BaseAdapter
        {
            private LayoutInflater inflater;

            public override int Count
            {
                get { return mDays.Length; }
            }

            public CalendarCellAdapter(Context context)
            {
                this.inflater = LayoutInflater.From(context);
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
            /// A new view looks up its TextView by id, while a recycled view keeps it in Tag and
            /// has its enabled state and background reset. Checks then run in order, and later ones
            /// override earlier colors. The 45-day limit runs last, so it disables even a marked
            /// due, schedule or today cell.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                CalendarCell viewCell;
                if (convertView == null)
                {
                    convertView = inflater.Inflate(Resource.Layout.calendar_celllayout, null);
                    viewCell = new CalendarCell();
                    viewCell.tv = (TextView)convertView.FindViewById(Resource.Id.tvDateValue);
                }
                else
                {
                    viewCell = new CalendarCell();
                    viewCell.tv = (TextView)convertView.Tag;
                    viewCell.tv.Enabled = true;
                    viewCell.tv.Background = null;
                }

                // Cells outside the month range get the invalid color; they stay enabled, and the
                // click handler ignores them by position.
                if (position < firstDayPos || position > lastDayPos)
                {
                    viewCell.tv.SetTextColor(new Color(invalidCellTextColor));
                }
                else
                {
                    viewCell.tv.SetTextColor(new Color(validCellTextColor));
                    // Disables days before minCalendar's day within its month, and every day of a
                    // month earlier than minCalendar's month.
                    if ((position < minCalendar.Day + firstDayPos - 1 && minCalendar.Month == currentCalendar.Value.Month && minCalendar.Year == currentCalendar.Value.Year) ||
                        (currentCalendar.Value.Month < minCalendar.Month && currentCalendar.Value.Year == minCalendar.Year || currentCalendar.Value.Year < minCalendar.Year))
                    {
                        viewCell.tv.Enabled = false;
                        viewCell.tv.SetTextColor(new Color(disabledCellTextColor));
                    }
                    // Disables days after maxCalendar's day within its month, and every day of a
                    // month later than maxCalendar's month.
                    if ((position > maxCalendar.Day + firstDayPos - 1 && maxCalendar.Month == currentCalendar.Value.Month && maxCalendar.Year == currentCalendar.Value.Year) ||
                        (currentCalendar.Value.Month > maxCalendar.Month && currentCalendar.Value.Year == maxCalendar.Year || currentCalendar.Value.Year > maxCalendar.Year))
                    {
                        viewCell.tv.Enabled = false;
                        viewCell.tv.SetTextColor(new Color(disabledCellTextColor));
                    }

                    if (position == dueDatePos && dueDateCalendar.Month == currentCalendar.Value.Month && dueDateCalendar.Year == currentCalendar.Value.Year)
                    {
                        viewCell.tv.SetBackgroundResource(Resource.Drawable.cal_bg);
                        viewCell.tv.SetTextColor(Color.White);
                    }


                    // Marks the date given to setCalendar as selected and records its view in the
                    // grid's Tag, as the click handler does.
                    if (position == scheduleDatePos && scheduleDateCalendar.Month == currentCalendar.Value.Month && scheduleDateCalendar.Year == currentCalendar.Value.Year)
                    {
                        viewCell.tv.SetBackgroundResource(Resource.Drawable.cal_bg_select);
                        viewCell.tv.SetTextColor(new Color(validCellTextColor));
                        parent.Tag = convertView;
                    }

                    // Today is marked only when the shown month and year are the current ones,
                    // since todayPos holds only a day offset.
                    if (position == todayPos && currentCalendar.Value.Month == DateTime.Now.Month && currentCalendar.Value.Year == DateTime.Now.Year)
                    {
                        viewCell.tv.SetBackgroundResource(Resource.Drawable.cal_bg);
                        viewCell.tv.SetTextColor(Color.White);
                    }

                    if (position <= lastDayPos)
                    {
                        // Disables days after the 45-days-from-now date in that month, and all
                        // days of later months.
                        if ((currentCalendar.Value.Month == disabledDateCalendar.Month && currentCalendar.Value.Year == disabledDateCalendar.Year && (position > disabledDateFromTodayPos)) ||
                            (currentCalendar.Value.Month > disabledDateCalendar.Month && currentCalendar.Value.Year == disabledDateCalendar.Year || currentCalendar.Value.Year > disabledDateCalendar.Year))
                        {
                            viewCell.tv.Enabled = false;
                            viewCell.tv.SetTextColor(new Color(disabledCellTextColor));
                        }
                    }
                    else
                    {
                        viewCell.tv.Enabled = false;
                        viewCell.tv.SetTextColor(Color.White);
                    }
                }


                String day = mDays[position];
                viewCell.tv.TextSize = cellTextSize;
                viewCell.tv.Text = day;
                // Stores the TextView so that a recycled view can find it without another lookup.
                convertView.Tag = viewCell.tv;
                return convertView;
            }
            /// <summary>
            /// Holder for the day TextView of one cell.
            /// </summary>
            public class CalendarCell
            {
                public TextView tv;
            }
        }


        /// <summary>
        /// Weekday initials from ICU DateFormatSymbols, which are indexed from Sunday at 1.
        /// Skipping entry 0 makes the row start on Sunday, matching DayOfWeek's Sunday = 0 used for
        /// firstDayPos.
        /// </summary>
        public class WeekLabel : GridView
        {
            public WeekLabel(Context context) : base(context)
            {
                var symbols = new DateFormatSymbols();
                string[] WEEK_LABELS = symbols.GetShortWeekdays();
                int length = WEEK_LABELS.Length - 1;
                string[] strWeeks = new string[length];
                for (int i = 0; i < length; i++)
                {
                    // Keeps only the first character of each short weekday name.
                    strWeeks[i] = WEEK_LABELS[i + 1].Substring(0, 1);
                }
                ArrayAdapter<string> weeklabelsAdapter = new ArrayAdapter<String>(context, Resource.Layout.calendar_weeklabellayout, strWeeks);
                AbsListView.LayoutParams para = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                this.LayoutParameters = para;
                SetGravity(GravityFlags.Center);
                this.SetNumColumns(CALENDAR_CELL_COLUMNS);
                this.Adapter = weeklabelsAdapter;
            }
        }
    }
}
