/*
 * Shows one month as a 7-by-6 grid of day cells, with an optional weekday header above it, and
 * collects up to two tapped dates. The constructor reads styled attributes, builds the header and
 * the grid, and calls updateCells. updateCells recomputes the mDays labels and position markers in
 * calculateDays, then attaches a fresh CalendarCellAdapter. The adapter's GetView reads those
 * positions and dates to decide whether each cell is enabled, which text color it uses and whether
 * a background resource is applied. Taps go through OnCalendarCellClick, which toggles the date in
 * SELECTED_DATES and notifies mMultiDateSelectedListener once two dates are held. The displayed
 * month, the selection, the min/max bounds and the cell positions are static fields, so every
 * instance of the view shares them.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using static Android.Icu.Text.DateFormat;
namespace Garmenix.Com.Droid.Helpers {
    public class MonthlyCalendarSelection : LinearLayout {
        /// <summary>
        /// These defaults are filled from color resources by initDefaultStyles on each
        /// construction. They serve as fallbacks when the layout omits an attribute.
        /// </summary>
        private static int DEFAULT_BG_WEEKLABEL;
        private static int DEFAULT_VALID_CELL_TEXTCOLOR;
        private static int DEFAULT_DISABLED_CELL_TEXTCOLOR;
        private static int DEFAULT_INVALID_CELL_TEXTCOLOR;
        private static int DEFAULT_BG_COLOR_TODAY;
        private static int DEFAULT_BG_COLOR_NORMAL_CELL;
        private static int DEFAULT_BG_COLOR_SELECTED_CELL;
        private static int DEFAULT_LINE_COLOR;
        /// <summary>
        /// Seven columns by six rows gives 42 cells, which is enough for any month. A 31-day month
        /// whose 1st is a Saturday ends at position 6 + 31 - 1 = 36.
        /// </summary>
        private static int CALENDAR_CELL_COLUMNS = 7;
        private static int CALENDAR_CELL_ROWS = 6;
        private static bool DEFAULT_SHOW_WEEKLABEL = true;
        private static int DEFAULT_CELL_TEXTSIZE = 12;
        private static bool DEFAULT_SHOW_LINES = true;
        private static int DEFAULT_LINE_WIDTH = 2;
        /// <summary>
        /// Holds the displayed month. Its Day is the day last tapped or passed to setCalendar. It
        /// stays null until the first constructor sets it to now, and because it is static a later
        /// instance keeps the month already shown.
        /// </summary>
        private static System.DateTime? currentCalendar;
        /// <summary>
        /// Overwritten in the constructor by the attribute dimension. GetView assigns it to every
        /// cell's TextSize.
        /// </summary>
        private static float cellTextSize = DEFAULT_CELL_TEXTSIZE;
        private static System.DateTime dueDateCalendar;
        private static System.DateTime scheduleDateCalendar;
        /// <summary>
        /// Cutoff date set by setCalendar. GetView disables days after it, and every day of later
        /// months.
        /// </summary>
        private static System.DateTime disabledDateCalendar;
        /// <summary>
        /// Until setMinMaxCalendar runs, both bounds are default(DateTime), which is year 1. The
        /// year check in GetView then disables every day of the displayed month, and showNextMonth
        /// refuses to advance.
        /// </summary>
        private static System.DateTime maxCalendar;
        private static System.DateTime minCalendar;
        private WeekLabel mWeekLabel;
        private GridView cellsGridView;
        /// <summary>
        /// Holds the 42 cell labels as day-number strings, including the spill-over days of the
        /// neighbouring months. calculateDays rebuilds it, and the adapter reads it directly.
        /// </summary>
        private static string[] mDays;
        /// <summary>
        /// Positions are 0-based indexes into mDays. firstDayPos is the weekday of the 1st (0 for
        /// Sunday), and lastDayPos is the cell of the month's last day.
        /// </summary>
        private static int firstDayPos;
        private static int todayPos;
        private static int lastDayPos;
        /// <summary>
        /// These positions are computed with the displayed month's offset whatever month the dates
        /// fall in. GetView therefore checks month and year before using them.
        /// </summary>
        private static int dueDatePos;
        private static int scheduleDatePos;
        private static int disabledDateFromTodayPos;
        private bool isShowWeekLabel;
        private static int bgColorOfWeek;
        private static int invalidCellTextColor;
        private static int disabledCellTextColor;
        private static int validCellTextColor;
        private int bgOfNormalCell;
        private int bgOfSelectedCell;
        private static int bgColorOfToday;
        private int lineColor;
        public OnDateSelectedListener mOnDateSelectedListener;
        public OnMonthlyDateSelectedListener mMultiDateSelectedListener;
        /// <summary>
        /// Holds the picked dates in tap order. Index 0 is the first pick, which drives the
        /// disabling and highlight in GetView.
        /// </summary>
        private static List<System.DateTime> SELECTED_DATES = new List<System.DateTime>();
        /// <summary>
        /// mMultiDateSelectedListener fires when this many dates are held.
        /// </summary>
        private int SELECTION_ITEMS_COUNT = 2;
        private bool isShowLines = DEFAULT_SHOW_LINES;
        private int lineWidth = DEFAULT_LINE_WIDTH;
        /// <summary>
        /// Builds the view from XML. The order matters: the defaults are loaded first, then the
        /// attributes are read, then the header and grid are added.
        /// </summary>
        public MonthlyCalendarSelection (Context context, IAttributeSet attrs) : base (context, attrs) {
            var typedArray = context.ObtainStyledAttributes (attrs, _Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view);
            Orientation = Android.Widget.Orientation.Vertical;
            // Must run before the attribute reads below, because those pass the DEFAULT_* statics
            // as fallbacks and would otherwise get zero.
            initDefaultStyles ();
            isShowWeekLabel = typedArray.GetBoolean (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_show_week_label, DEFAULT_SHOW_WEEKLABEL);
            bgColorOfWeek = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_bg_of_week_label, DEFAULT_BG_WEEKLABEL);
            invalidCellTextColor = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_invalid_cell_text_color, DEFAULT_INVALID_CELL_TEXTCOLOR);
            cellTextSize = typedArray.GetDimension (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_cell_text_size, DEFAULT_CELL_TEXTSIZE);
            validCellTextColor = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_valid_cell_text_color, DEFAULT_VALID_CELL_TEXTCOLOR);
            disabledCellTextColor = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_invalid_cell_text_color, DEFAULT_DISABLED_CELL_TEXTCOLOR);
            bgOfNormalCell = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_bg_of_normal_cell, DEFAULT_BG_COLOR_NORMAL_CELL);
            bgColorOfToday = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_bg_of_today, DEFAULT_BG_COLOR_TODAY);
            bgOfSelectedCell = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_bg_of_selected_cell, DEFAULT_BG_COLOR_SELECTED_CELL);
            isShowLines = typedArray.GetBoolean (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_show_lines, DEFAULT_SHOW_LINES);
            lineWidth = (int) typedArray.GetDimension (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_line_width, DEFAULT_LINE_WIDTH);
            lineColor = (int) typedArray.GetColor (_Microsoft.Android.Resource.Designer.ResourceConstant.Styleable.calendar_view_line_color, DEFAULT_LINE_COLOR);
            // Only the first construction, or a prior setCalendar, sets the month. Later instances
            // reuse the shared value.
            if (!currentCalendar.HasValue) {
                currentCalendar = System.DateTime.Now;
            }
            // The header is added before the grid so it sits above it in this vertical layout. The
            // grid's updateCells needs currentCalendar, which is why it follows the null check
            // above.
            initWeekLable (context);
            initCellGridView (context);
        }
        /// <summary>
        /// Resolves the theme color resources into the DEFAULT_* statics and seeds the current
        /// color fields. The constructor then replaces those values with any attributes the layout
        /// supplies.
        /// </summary>
        private void initDefaultStyles () {
            DEFAULT_VALID_CELL_TEXTCOLOR = (int) Resources.GetColor (Resource.Color.calendar_valid_cell_text);
            DEFAULT_INVALID_CELL_TEXTCOLOR = (int) Resources.GetColor (Resource.Color.calendar_invalid_cell_text);
            DEFAULT_DISABLED_CELL_TEXTCOLOR = (int) Resources.GetColor (Resource.Color.calendar_disabled_cell_text);
            DEFAULT_BG_COLOR_TODAY = (int) Resources.GetColor (Resource.Color.calendar_bg_today);
            DEFAULT_BG_COLOR_NORMAL_CELL = (int) Resources.GetColor (Resource.Color.calendar_bg_normal_cell);
            DEFAULT_BG_COLOR_SELECTED_CELL = (int) Resources.GetColor (Resource.Color.calendar_bg_selected_cell);
            DEFAULT_BG_WEEKLABEL = (int) Resources.GetColor (Resource.Color.calendar_bg_week_label);
            DEFAULT_LINE_COLOR = (int) Resources.GetColor (Resource.Color.calendar_line);
            isShowWeekLabel = DEFAULT_SHOW_WEEKLABEL;
            bgColorOfWeek = DEFAULT_BG_WEEKLABEL;
            invalidCellTextColor = DEFAULT_INVALID_CELL_TEXTCOLOR;
            validCellTextColor = DEFAULT_VALID_CELL_TEXTCOLOR;
            disabledCellTextColor = DEFAULT_DISABLED_CELL_TEXTCOLOR;
            bgOfSelectedCell = DEFAULT_BG_COLOR_TODAY;
            bgColorOfToday = DEFAULT_BG_COLOR_TODAY;
        }
        /// <summary>
        /// The header is created only when isShowWeekLabel is true. It gets a 20-pixel bottom
        /// margin before the grid.
        /// </summary>
        private void initWeekLable (Context context) {
            if (isShowWeekLabel) {
                mWeekLabel = new WeekLabel (context);
                mWeekLabel.SetBackgroundColor (new Color (bgColorOfWeek));
                LayoutParams labelParam = new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                labelParam.SetMargins (0, 0, 0, 20);
                AddView (mWeekLabel, labelParam);
            }
        }
        /// <summary>
        /// Creates the seven-column grid, applies the line styling and hooks taps to
        /// OnCalendarCellClick. updateCells then fills the grid with the current month.
        /// </summary>
        private void initCellGridView (Context context) {
            cellsGridView = new GridView (context);
            cellsGridView.SetNumColumns (CALENDAR_CELL_COLUMNS);
            setCalendarCellLines ();
            cellsGridView.ItemClick += (parentf, args) => OnCalendarCellClick (parentf, args);
            LayoutParams gridParam = new LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            AddView (cellsGridView, gridParam);
            updateCells ();
        }
        /// <summary>
        /// The lines are drawn by letting the grid's background color show through lineWidth of
        /// spacing between cells and lineWidth of padding around them. With lines off, the spacing,
        /// padding and background are all removed.
        /// </summary>
        private void setCalendarCellLines () {
            if (isShowLines) {
                cellsGridView.SetVerticalSpacing (lineWidth);
                cellsGridView.SetHorizontalSpacing (lineWidth);
                cellsGridView.SetBackgroundColor (new Color (lineColor));
                cellsGridView.SetPadding (lineWidth, lineWidth, lineWidth, lineWidth);
            } else {
                cellsGridView.SetVerticalSpacing (0);
                cellsGridView.SetHorizontalSpacing (0);
                cellsGridView.SetBackgroundDrawable (null);
                cellsGridView.SetPadding (0, 0, 0, 0);
            }
        }
        public void setOnDateSelectedListener (OnDateSelectedListener listener) {
            this.mOnDateSelectedListener = listener;
        }

        /// <summary>
        /// OnCalendarCellClick calls this listener directly when a selection completes or the due
        /// date is tapped, so it must be set before the user taps.
        /// </summary>
        public void setOnMonthlyDateSelectedListener (OnMonthlyDateSelectedListener listener) {
            this.mMultiDateSelectedListener = listener;
        }
        /// <summary>
        /// Count is always 42, the length of mDays. The adapter reads the outer static fields, so
        /// each instance reflects whatever calculateDays last computed.
        /// </summary>
        private class CalendarCellAdapter : BaseAdapter {
            private LayoutInflater inflater;

            public override int Count => mDays.Length;

            public CalendarCellAdapter (Context context) {
                inflater = LayoutInflater.From (context);
            }

            public class CalendarCell {
                public TextView tv;
            }

            public override Java.Lang.Object GetItem (int position) {
                return mDays[position];
            }

            public override long GetItemId (int position) {
                return position;
            }

            /// <summary>
            /// Builds one cell. Spill-over days are disabled first, then in-month days are checked
            /// against the first pick, the min/max bounds, the due and schedule markers, and the
            /// cutoff. Any matching rule disables the cell or restyles it.
            /// </summary>
            public override View GetView (int position, View convertView, ViewGroup parent) {
                CalendarCellAdapter.CalendarCell holder;
                if(convertView == null) {
                    convertView = inflater.Inflate (Resource.Layout.monthly_calendar_cell, null);
                    holder = new CalendarCellAdapter.CalendarCell ();
                    holder.tv = (TextView) convertView.FindViewById (Resource.Id.monthlyCalendarCellText);
                } else {
                    holder = new CalendarCellAdapter.CalendarCell ();
                    holder.tv = (TextView) convertView.Tag;
                    holder.tv.Background = null;
                }

                // Cells before the 1st or after the last day belong to the neighbouring months and
                // can never be tapped.
                if(position < firstDayPos || position > lastDayPos) {
                    holder.tv.Enabled = false;
                    holder.tv.SetTextColor (new Color (invalidCellTextColor));
                } else {
                    holder.tv.Enabled = true;
                    holder.tv.SetTextColor (new Color (validCellTextColor));
                    if(SELECTED_DATES.Count > 0) {
                        // Finds the cell of the first picked day in this month's layout. If the
                        // 1st falls on a Wednesday (3) and day 10 was picked, the cell is 3 + 10 -
                        // 1 = 12.
                        int tempFirstDayPos = firstDayPos + SELECTED_DATES[0].Day - 1;
                        // Disables days before the first pick, meaning earlier days of its month
                        // and every day of earlier months. Because clicks ignore disabled cells,
                        // the second pick cannot precede the first.
                        if(position < tempFirstDayPos &&
                            (currentCalendar.Value.Month <= SELECTED_DATES[0].Month &&
                            currentCalendar.Value.Year <= SELECTED_DATES[0].Year) ||
                            (currentCalendar.Value.Month < SELECTED_DATES[0].Month && currentCalendar.Value.Year <= SELECTED_DATES[0].Year) ||
                            currentCalendar.Value.Year < SELECTED_DATES[0].Year) {
                            holder.tv.Enabled = false;
                            holder.tv.SetTextColor (new Color (disabledCellTextColor));
                        }

                        // single date selection for Start Date(From Date)
                        if(position == tempFirstDayPos) {
                            if(currentCalendar.Value.Month == SELECTED_DATES[0].Month) {
                                if(currentCalendar.Value.Year == SELECTED_DATES[0].Year) {
                                    // Uses the same background resource the click handler applies
                                    // to a tapped cell.
                                    holder.tv.SetBackgroundResource (2131231209);
                                }
                            }
                        }
                    }
                    // user can not select dates before minCalendar
                    int _minCalendar = firstDayPos + minCalendar.Day - 1;
                    // user can not select dates after maxCalendar
                    int _maxCalendar = firstDayPos + maxCalendar.Day - 1;
                    if(position < _minCalendar && (minCalendar.Month == currentCalendar.Value.Month && minCalendar.Year == currentCalendar.Value.Year) ||
                        (currentCalendar.Value.Month < minCalendar.Month && currentCalendar.Value.Year == minCalendar.Year) ||
                        currentCalendar.Value.Year < minCalendar.Year) {
                        holder.tv.Enabled = false;
                        holder.tv.SetTextColor (new Color (disabledCellTextColor));
                    }
                    if(position > _maxCalendar && (maxCalendar.Month == currentCalendar.Value.Month && maxCalendar.Year == currentCalendar.Value.Year) ||
                        (currentCalendar.Value.Month > maxCalendar.Month && currentCalendar.Value.Year == maxCalendar.Year) ||
                        currentCalendar.Value.Year > maxCalendar.Year) {
                        holder.tv.Enabled = false;
                        holder.tv.SetTextColor (new Color (disabledCellTextColor));
                    }
                    if(dueDatePos == position) {
                        if(dueDateCalendar.Month == currentCalendar.Value.Month) {
                            if(dueDateCalendar.Year == currentCalendar.Value.Year) {
                                // The due date gets its own background resource and white text,
                                // but only when it lies in the displayed month and year.
                                holder.tv.SetBackgroundResource (2131231208);
                                holder.tv.SetTextColor (Android.Graphics.Color.White);
                            }
                        }
                    }
                    if(scheduleDatePos == position) {
                        if(scheduleDateCalendar.Month == currentCalendar.Value.Month) {
                            if(scheduleDateCalendar.Year == currentCalendar.Value.Year) {
                                // The schedule marker is skipped when the schedule day equals the
                                // current day and that date is already selected, so the selection
                                // highlight stays visible.
                                if(!(scheduleDateCalendar.Day == currentCalendar.Value.Day && SELECTED_DATES.Contains (currentCalendar.Value))) {
                                    holder.tv.SetBackgroundResource (2131231208);
                                    holder.tv.SetTextColor (Android.Graphics.Color.White);
                                }
                                ((GridView) parent).Tag = convertView;
                            }
                        }
                    }
                    if(position <= lastDayPos) {
                        // Users can not select dates more than 45 days after today
                        if((currentCalendar.Value.Month == disabledDateCalendar.Month &&
                            currentCalendar.Value.Year == disabledDateCalendar.Year && position > disabledDateFromTodayPos) || (currentCalendar.Value.Month > disabledDateCalendar.Month &&
                            currentCalendar.Value.Year == disabledDateCalendar.Year) || currentCalendar.Value.Year > disabledDateCalendar.Year) {
                            holder.tv.Enabled = false;
                            holder.tv.SetTextColor (new Color (disabledCellTextColor));
                        }

                    }
                }
                string s = mDays[position];
                holder.tv.TextSize = cellTextSize;
                holder.tv.Text = s;
                convertView.Tag = holder.tv;
                return convertView;
            }


        }

        /// <summary>
        /// Accepts taps only on enabled cells inside the month. It moves currentCalendar to the
        /// tapped day, toggles that date in SELECTED_DATES and reports the list once it holds two
        /// dates.
        /// </summary>
        private void OnCalendarCellClick (object parentf, AdapterView.ItemClickEventArgs args) {
            // Taps are handled while at most SELECTION_ITEMS_COUNT dates are held, so a held date
            // can still be tapped again to remove it.
            if(SELECTED_DATES.Count <= SELECTION_ITEMS_COUNT) {
                int pos = args.Position;
                AdapterView parent = args.Parent;
                View v = args.View;
                if(v.Enabled && (pos >= firstDayPos && pos <= lastDayPos)) {
                    // Highlights the tapped cell unless it is the due-date cell of the due date's
                    // own month.
                    if(pos != dueDatePos || (dueDateCalendar.Month != currentCalendar.Value.Month || dueDateCalendar.Year != currentCalendar.Value.Year)) {
                        parent.Tag = v;
                        v.SetBackgroundResource (2131231209);
                    }
                    // mDays holds the tapped day's number as text. The new date has a midnight
                    // time, so equal days compare equal in Contains and Remove below.
                    currentCalendar = new System.DateTime (currentCalendar.Value.Year, currentCalendar.Value.Month, int.Parse (mDays[pos]));
                    // Tapping the due date with nothing selected reports the empty list and
                    // returns without recording a pick.
                    if(pos == dueDatePos) {
                        if(dueDateCalendar.Month == currentCalendar.Value.Month && SELECTED_DATES.Count == 0) {
                            mMultiDateSelectedListener.onDateSelected (SELECTED_DATES);
                            return;
                        }
                    }

                    if(SELECTED_DATES.Contains (currentCalendar.Value)) {
                        SELECTED_DATES.Remove (currentCalendar.Value);
                    } else {
                        SELECTED_DATES.Add (currentCalendar.Value);
                    }

                    if(SELECTED_DATES.Count <= 1)
                        updateCells ();

                    if(SELECTED_DATES.Count == SELECTION_ITEMS_COUNT) {
                        // Passes the static list itself, not a copy, so later taps or
                        // ClearSelectedDates change what the listener holds.
                        mMultiDateSelectedListener.onDateSelected (SELECTED_DATES);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilding after the clear drops the highlights and first-pick restrictions.
        /// </summary>
        public void ClearSelectedDates () {
            SELECTED_DATES.Clear ();
            updateCells ();
        }

        /// <summary>
        /// A new adapter makes the grid redraw all 42 cells from the freshly computed mDays.
        /// </summary>
        private void updateCells () {
            calculateDays ();
            cellsGridView.Adapter = new CalendarCellAdapter (Context);
        }

        /// <summary>
        /// Lays out the displayed month. For a 30-day month whose 1st is a Tuesday, firstDayPos is
        /// 2, days 1..30 fill cells 2..31, and lastDayPos is 31. With a 31-day previous month,
        /// cells 0 and 1 get 30 and 31, and cells 32..41 get 1..10.
        /// </summary>
        private void calculateDays () {
            mDays = new string[CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS];
            int year = currentCalendar.Value.Year;
            int month = currentCalendar.Value.Month;
            // This is always 1, since the date is built with day 1.
            int firstDayOfMonth = new System.DateTime (currentCalendar.Value.Year, currentCalendar.Value.Month, 1).Day;
            int lastDayOfMonth = new System.DateTime (currentCalendar.Value.Year, currentCalendar.Value.Month, 1).AddMonths (1).AddDays (-1).Day;
            System.DateTime dayOfCalendar = new System.DateTime (year, month, firstDayOfMonth);
            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, matching the header that
            // starts on Sunday.
            firstDayPos = (int) dayOfCalendar.DayOfWeek;

            // Here 0 for Sunday, 1 for Monday ......
            todayPos = (int) dayOfCalendar.DayOfWeek + DateTime.Now.Day - 1;
            lastDayPos = ((int) dayOfCalendar.DayOfWeek) + lastDayOfMonth - 1;
            for(int i = firstDayOfMonth; i <= lastDayOfMonth; i++) {
                mDays[((int) dayOfCalendar.DayOfWeek) + i - 1] = i.ToString ();
            }
            // Finds any date in the previous month so its length can be read. The catch clamps the
            // day when currentCalendar's day does not exist there, for example the 31st before a
            // 30-day month.
            System.DateTime previousCalDate = DateTime.Now;
            if(month == 1)
                previousCalDate = new System.DateTime (year - 1, 12, currentCalendar.Value.Day);
            else {
                try {
                    previousCalDate = new System.DateTime (year, month - 1, currentCalendar.Value.Day);
                } catch(System.Exception) {
                    int actualDate = System.DateTime.DaysInMonth (year, month - 1);
                    previousCalDate = new System.DateTime (year, month - 1, actualDate);
                }
            }
            int lastDayPrevL = GetLastDayOfMonth (previousCalDate);
            for(int i = 0; i < firstDayPos; i++) {
                mDays[i] = ((lastDayPrevL - firstDayPos + i + 1).ToString ());
            }
            // Fills the cells after lastDayPos with 1, 2, ... up to the last cell, 41.
            int nextDateStartsFrom = CALENDAR_CELL_COLUMNS * CALENDAR_CELL_ROWS - lastDayPos;
            for(int k = 1; k < nextDateStartsFrom; k++) {
                mDays[lastDayPos + k] = k.ToString ();
            }
            dueDatePos = firstDayPos + dueDateCalendar.Day - 1;
            scheduleDatePos = firstDayPos + scheduleDateCalendar.Day - 1;
            disabledDateFromTodayPos = firstDayPos + disabledDateCalendar.Day - 1;
        }

        /// <summary>
        /// Returns the weekday of the month's 1st, with 0 for Sunday.
        /// </summary>
        private int GetFirstDayOfWeek (System.DateTime date) {
            System.DateTime temp = new System.DateTime (date.Year, date.Month, 1);
            return (int) temp.DayOfWeek;
        }

        /// <summary>
        /// Returns the number of days in the date's month.
        /// </summary>
        private int GetLastDayOfMonth (System.DateTime date) {
            System.DateTime temp = new System.DateTime (date.Year, date.Month, System.DateTime.DaysInMonth (date.Year, date.Month));
            return temp.Day;
        }

        /// <summary>
        /// Shows the due date's month and records both the schedule and due markers. It sets the
        /// cutoff 45 days from now, then rebuilds the grid.
        /// </summary>
        public void setCalendar (System.DateTime calendar, System.DateTime dueDate) {

            currentCalendar = dueDate;
            scheduleDateCalendar = calendar;
            disabledDateCalendar = DateTime.Now.AddDays (45);
            dueDateCalendar = dueDate;
            updateCells ();
        }

        public System.DateTime? getCalendar () {
            return currentCalendar;
        }

        public System.DateTime getMaxCalendar () {
            return maxCalendar;
        }

        public System.DateTime getMinCalendar () {
            return minCalendar;
        }

        /**
* Set min and max of calendars which set the interval of cells can be selected.
*/
        public void setMinMaxCalendar (System.DateTime minCalendar, System.DateTime maxCalendar) {

            // The bounds are static, so they apply to every instance. The rebuild applies them at
            // once.
            MonthlyCalendarSelection.minCalendar = minCalendar;
            MonthlyCalendarSelection.maxCalendar = maxCalendar;
            updateCells ();
        }

        /// <summary>
        /// Advances one month, keeping the day where possible. Going from the 31st into a 30-day
        /// month makes the constructor throw, and the catch clamps the day to 30. January has 31
        /// days, so the December branch needs no clamp.
        /// </summary>
        public void showNextMonth () {
            System.DateTime next = currentCalendar.Value;
            if(next.Month == 12) {
                next = new System.DateTime (next.Year + 1, 1, next.Day);
            } else {
                try {
                    next = new System.DateTime (next.Year, next.Month + 1, next.Day);
                } catch(System.Exception) {
                    int actualDate = System.DateTime.DaysInMonth (next.Year, next.Month + 1);
                    next = new System.DateTime (next.Year, next.Month + 1, actualDate);
                }
            }
            // Refuses to move past maxCalendar's month.
            if(next.Month > maxCalendar.Month && next.Year == maxCalendar.Year ||
                next.Year > maxCalendar.Year)
                return;
            currentCalendar = next;
            updateCells ();
        }

        /// <summary>
        /// Steps back one month with the same day clamping, and refuses to go before minCalendar's
        /// month.
        /// </summary>
        public void showLastsMonth () {
            System.DateTime last = currentCalendar.Value;
            if(last.Month == 1) {
                last = new System.DateTime (last.Year - 1, 12, last.Day);
            } else {
                try {
                    last = new System.DateTime (last.Year, last.Month - 1, last.Day);
                } catch(System.Exception) {
                    int actualDay = System.DateTime.DaysInMonth (last.Year, last.Month - 1);
                    last = new System.DateTime (last.Year, last.Month - 1, actualDay);
                }
            }
            if(last.Month < minCalendar.Month && last.Year == minCalendar.Year ||
                last.Year < minCalendar.Year)
                return;
            currentCalendar = last;
            updateCells ();
        }

        public void hideWeekLabel () {
            isShowWeekLabel = false;
            RemoveView (mWeekLabel);
        }

        /// <summary>
        /// GetView reads this color, so the change shows after the next updateCells.
        /// </summary>
        public void setInvalidCellTextColor (int invalidCellTextColor1) {
            invalidCellTextColor = invalidCellTextColor1;
        }

        public void setValidCellTextColor (int validCellTextColor1) {
            validCellTextColor = validCellTextColor1;
        }

        /// <summary>
        /// Unlike the other style setters, this reapplies the line styling immediately, using the
        /// current lineColor and lineWidth.
        /// </summary>
        public void setShowLines (bool isShowLines) {
            this.isShowLines = isShowLines;
            setCalendarCellLines ();
        }

        public void setLineColor (int lineColor) {
            // The line color and width take effect only when setCalendarCellLines next runs, for
            // example through setShowLines.
            this.lineColor = lineColor;
        }

        public void setLineWidth (int lineWidth) {
            this.lineWidth = lineWidth;
        }

        /** set the bg color of the week label > int color = Color.parseColor ("#DAE2EA") */
        public void setbgColorOfWeek (int bgColorOfWeekLabel) {
            // The header's background is read only when initWeekLable creates it. Being static,
            // the value applies to later instances.
            bgColorOfWeek = bgColorOfWeekLabel;
        }

        /** set the bg color of the selected cell > int color = Color.parseColor ("#DAE2EA") */
        public void setBgOfSelectedCell (int bgColorOfSelectedCell) {
            bgOfSelectedCell = bgColorOfSelectedCell;
        }

        public void setbgColorOfToday (int bgColorOfToday1) {
            bgColorOfToday = bgColorOfToday1;
        }
        /// <summary>
        /// A seven-column header showing the first letter of each short weekday name.
        /// </summary>
        public class WeekLabel : GridView {
            public WeekLabel (Context context) : base (context) {
                string[] temp = new DateFormatSymbols ().GetShortWeekdays ();
                // Array of String displaying the days of the week starting from Sunday
                int numOfDays = temp.Length - 1;
                string[] tempNoStartEmpty = new string[numOfDays];
                for(int i = 0; i < numOfDays; i++)
                    tempNoStartEmpty[i] = temp[i + 1].Substring (0, 1);
                ArrayAdapter<string> simpleAdabter = new ArrayAdapter<string> (context, Resource.Layout.calendar_weeklabellayout, tempNoStartEmpty);
                LayoutParams param = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                LayoutParameters = param;
                SetGravity (GravityFlags.Center);
                SetNumColumns (CALENDAR_CELL_COLUMNS);
                Adapter = simpleAdabter;
            }
        }
        public interface OnDateSelectedListener {
            void onDateSelected (System.DateTime calendar);
        }
        /// <summary>
        /// Receives the live list of picked dates in tap order.
        /// </summary>
        public interface OnMonthlyDateSelectedListener {
            void onDateSelected (List<System.DateTime> calendarDates);
        }
    }
}
