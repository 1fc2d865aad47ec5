/*
 * Shows one day's interval energy usage as a horizontally scrolling stacked bar chart with grids
 * of totals, and lets the user pick another day or switch between two usage directions. GetData
 * sets Session.CurrentDate and, unless the local hour is before 8, CheckAndLoadData either renders
 * from the Session caches for that date or runs the interval and billing-read view model commands.
 * The view models' collection-change handlers all lead into BillsDetailsCollectionChanged, which
 * waits until the billing read has loaded or failed. It then builds one StackedGraphDataPoint per
 * interval, fills the summary grids and draws a colored chart plus an all-white chart in a second
 * container, redrawing both 500 ms later with the axis maximum from the first drawing. Tapping a
 * bar reads the bound GraphResult back by reflection and refreshes the header and grids for that
 * one interval.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.ViewModels.Usage;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Chart.Visualization.Legend;
using Com.Telerik.Widget.Palettes;
using Java.Lang;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Devices;
using AndroidX.Core.Content;
using Com.Telerik.Android.Primitives.Widget.Tooltip.Contracts;

namespace Garmenix.Com.Droid.Activities.Usage
{
    /// <summary>
    /// Daily detailed usage.
    /// </summary>
    public class DailyDetailedUsage : BaseFragment, MultiDateUsage.FragmentCallBack
    {
        /// <summary>
        /// Reset and set by SetGraphDataPoints on every render and read by ShowInfoBanner to choose
        /// the banner text. isMissingReadPresent only turns true for a day other than today.
        /// areAllIntervalsMissing starts true and stays true only if every non-null interval has
        /// IsMissing set.
        /// </summary>
        private bool isEstimatedReadPresent = false, isMissingReadPresent = false, areAllIntervalsMissing = false;
        /// <summary>
        /// Formatted value strings shared between the day-level render in
        /// BillsDetailsCollectionChanged and the per-interval ShowDetails methods. Because they are
        /// fields, a ShowDetails method that does not set one of them passes on whatever the last
        /// render left there. For example, ShowDetailsForNonMeteredUsage forwards
        /// strTxtTotalProducedVal without assigning it.
        /// </summary>
        private string strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strTextOnPeak, strTextOffPeak, strTextOtherPeak, strOvernightPeak, strTextOvernightPeak;
        /// <summary>
        /// Host callback used for banners, error text, the current tab and the preselected day. It
        /// stays null until SetFragmentCallback is called, which is why every use below is
        /// null-checked, except inside ShowInfoBanner, whose callers check it first.
        /// </summary>
        private IUsageErrorMessage errorMsgCallback;
        /// <summary>
        /// One entry per chart bar: real intervals in time order, followed by any zero-valued
        /// placeholders from SetEmptyBarsIfLessData. It is cleared before each rebuild. Both chart
        /// initializers write Value5 into these entries.
        /// </summary>
        private List<StackedGraphDataPoint> dataUsage;
        /// <summary>
        /// Holds only the filter options that are not selected, so the dropdown list never repeats
        /// the option shown on the checkbox. selectedFilterTypes holds the selected one. It must be
        /// set before IsEnergyFrom or the selection handler run, because both read its Id without a
        /// null check.
        /// </summary>
        private List<FilterTypes> ltFilterTypes = null;
        private FilterTypes selectedFilterTypes = null;
        private UsageFilterTypesAdapter filterTypesAdapter;
        /// <summary>
        /// Backing lists for the two summary grids. Each Reload method clears its list, refills it
        /// and hands it to its adapter, so nothing carries over between reloads.
        /// </summary>
        private List<DataPoint> inviDataPoints = null, solarDataPoints = null;
        private GridViewAdapter inviGridViewAdapter, solarGridViewAdapter;
        private GridView inviGridViewDataPoints, solarGridViewDataPoints;
        private TextView totalUsageKwh, monthlyDate, txtKwhunits, fromDate, tvDisclaimer;
        private ImageView selDateIcon;
        private CheckBox cbFilterTypes;
        private RecyclerView rvFilterTypes;
        private RecyclerView.LayoutManager layoutManager;
        private ScrollView dailyScrollView;
        private LinearLayout noDataLinear, noDataResponse, nodatabeforetime, linearLayoutInvi, linearLayoutUsageSolar, llFilterTypes, dailyViewLoader, linearLayout1, linearLayout1Dummy;
        private HorizontalScrollView horizScrollView;
        /// <summary>
        /// Java list of GraphResult objects that is bound as Data to all seven series of one chart.
        /// Each chart initializer creates a new list, so after a render this field holds the list
        /// of the chart drawn last, which is the background chart.
        /// </summary>
        private Java.Util.ArrayList monthResults;
        /// <summary>
        /// Reassigned by both chart initializers. InitializeBackgroundChart runs second, so after a
        /// render this holds the background chart. The selection handler and OnTimedEvent therefore
        /// read the background chart's vertical axis range and measured height, not the front
        /// chart's.
        /// </summary>
        private RadCartesianChartView chartView;
        /// <summary>
        /// One series per stacked layer, in stacking order: off-peak, on-peak, overnight, other,
        /// estimated, the Value5 filler and the EmptyBar layer. Both initializers reassign these
        /// fields, so afterwards they refer to the background chart's series.
        /// </summary>
        private BarSeries barSeries, barSeries1, barSeriesOvernight, barSeries2, barSeries3, barSeries4, emptyBarSeries;
        /// <summary>
        /// Tooltip and selection behaviors are attached only to the front chart built by
        /// InitializeStackedChart. The background chart has no behaviors, so taps on it do not open
        /// a tooltip.
        /// </summary>
        private ChartSelectionBehavior selectionBehavior;
        private DailyUasgeToolTipBehavior ttBehavior;
        /// <summary>
        /// Holds the raw interval records, added in step with dataUsage by SetGraphDataPoints. Its
        /// count is the number of real bars, without placeholders, and GraphWidth and the
        /// placeholder padding both size from it.
        /// </summary>
        private ObservableCollection<DailyRatePlansUsage> DailyBills { get; set; }
        /// <summary>
        /// Static, so each OnCreate replaces the view model shared by every instance and subscribes
        /// the new instance's handlers to it.
        /// </summary>
        private static IntervalUsageViewModelDetails BillAndIntervalUsageViewModel { get; set; }
        /// <summary>
        /// Shared by all instances. Each render stops the previous timer before creating a new one,
        /// so only the newest render schedules the delayed redraw.
        /// </summary>
        private static System.Timers.Timer aTimer;
        private static GetBillReadUsageViewModel BillReadUsageViewModel { get; set; }
        /// <summary>
        /// Public and static. The selection handler first stores the vertical axis maximum here,
        /// then overwrites it with the computed pixel value described there, so after a tap it
        /// holds a pixel position rather than a usage value.
        /// </summary>
        public static double yMaxValue = 0;

        /// <summary>
        /// Pixel width given to each bar. Screen width divided by this gives how many bars fit
        /// without scrolling. For example, 1080 / 200 = 5 in the integer division used for
        /// placeholder padding.
        /// </summary>
        private int barWidth = 200;
        private int chartExtraWidth = 25;
        /// <summary>
        /// Last chart point that was selected. It is reused when a selection change reports no
        /// selected point, so deselecting a bar reopens the tooltip for the previous point instead
        /// of failing on null.
        /// </summary>
        private static global::Com.Telerik.Widget.Chart.Engine.DataPoints.DataPoint dataPoint = null;
        public static AndroidX.Fragment.App.Fragment fragment = null;

        /// <summary>
        /// Another way to initiate the DOM when we work with fragments /// It happens before OnCreateView
        /// </summary>
        /// <param name="savedInstanceState">Bundle</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Both view models are created here, before any view exists. Their handlers may fire
            // before OnCreateView has found the views, and several handlers null-check view fields
            // for that reason. Because the properties are static, a newer fragment instance
            // replaces them.
            BillAndIntervalUsageViewModel = new IntervalUsageViewModelDetails();
            BillAndIntervalUsageViewModel.IntervalUsageData.CollectionChanged += BillsDetailsCollectionChanged;
            BillAndIntervalUsageViewModel.ErrorResponse.CollectionChanged += ErrorOccurredCollectionChanged;

            BillReadUsageViewModel = new GetBillReadUsageViewModel();
            // Billing-read results and errors both feed back into BillsDetailsCollectionChanged.
            // That method will not draw until one of these two has happened, unless the account
            // type is E-COMM.
            BillReadUsageViewModel.Readings.CollectionChanged += BillReadUsageServiceCollectionChanged;
            BillReadUsageViewModel.ErrorResponse.CollectionChanged += ErrorOccurredForBillReadUsage;
        }

        /// <summary>
        /// We need to use the view that is passing to the attach.
        /// </summary>
        /// <param name="inflater">LayoutInflater</param>
        /// <param name="container">ViewGroup</param>
        /// <param name="savedInstanceState">Bundle</param>
        /// <returns>Return the content view of the fragment</returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Every view lookup below must finish before SetDataToFilterTypes and GetData run,
            // because those methods write to cbFilterTypes, the loader, the scroll view and the
            // layouts without null checks.
            View view = inflater.Inflate(Resource.Layout.usage_view, container, false);
            dailyViewLoader = view.FindViewById<LinearLayout>(Resource.Id.dailyViewLoader);
            dailyScrollView = view.FindViewById<ScrollView>(Resource.Id.daily_scroll);
            inviGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.inviGridView);
            solarGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.solarUsageGridView);
            monthlyDate = view.FindViewById<TextView>(Resource.Id.monthlyDate);
            fromDate = view.FindViewById<TextView>(Resource.Id.fromDate);            
            selDateIcon = view.FindViewById<ImageView>(Resource.Id.selDateIcon);
            totalUsageKwh = view.FindViewById<TextView>(Resource.Id.totalUsageKwh);
            noDataLinear = view.FindViewById<LinearLayout>(Resource.Id.no_data_linear);
            linearLayoutInvi = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutInvi);
            txtKwhunits = view.FindViewById<TextView>(Resource.Id.txtKwhunits);
            linearLayoutUsageSolar = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutUsageSolar);
            noDataResponse = view.FindViewById<LinearLayout>(Resource.Id.noDataLinearResponse);
            nodatabeforetime = view.FindViewById<LinearLayout>(Resource.Id.noDataLinear8AmScreen);
            llFilterTypes = view.FindViewById<LinearLayout>(Resource.Id.ll_filter_types);
            cbFilterTypes = view.FindViewById<CheckBox>(Resource.Id.cb_filter_types);
            rvFilterTypes = view.FindViewById<RecyclerView>(Resource.Id.rvFilterTypes);
            linearLayout1 = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            horizScrollView = view.FindViewById<HorizontalScrollView>(Resource.Id.horizScrollView);
            linearLayout1Dummy = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1_dummy);
            tvDisclaimer = view.FindViewById<TextView>(Resource.Id.tvDisclaimer);

            // The host can preselect a day by returning a yyyy-MM-dd string. With no callback, the
            // empty string makes GetData fall back to yesterday. A null return from the callback
            // would make GetData throw, because it calls Equals on the value.
            var selectedDate = errorMsgCallback == null ? "" : errorMsgCallback.GetDaySelectedInMonthlyView();

            dataUsage = new List<StackedGraphDataPoint>();
            DailyBills = new ObservableCollection<DailyRatePlansUsage>();
            ltFilterTypes = new List<FilterTypes>();
            inviDataPoints = new List<DataPoint>();
            solarDataPoints = new List<DataPoint>();
            // Two grids, each with its own adapter: one for accounts without a production meter
            // and one for accounts with one. Only one of the containing layouts is visible at a
            // time.
            inviGridViewAdapter  = new GridViewAdapter(Activity);
            inviGridViewDataPoints.Adapter = inviGridViewAdapter;
            solarGridViewAdapter = new GridViewAdapter(Activity);
            solarGridViewDataPoints.Adapter = solarGridViewAdapter;
            layoutManager = new LinearLayoutManager(Activity);
            rvFilterTypes.SetLayoutManager(layoutManager);
            filterTypesAdapter = new UsageFilterTypesAdapter(ltFilterTypes);
            // The clicked option is read from ltFilterTypes before SetDataToFilterTypes clears and
            // rebuilds that list. Reversing the order would index into a list that now holds the
            // other option. Unchecking the checkbox hides the list through CheckedChangeEvent, and
            // CheckAndLoadData then reloads for the new direction.
            filterTypesAdapter.ItemClick += (sender, e) => {
                selectedFilterTypes = ltFilterTypes[e.Position];
                SetDataToFilterTypes(selectedFilterTypes.Id);
                cbFilterTypes.Checked = false;
                linearLayoutUsageSolar.Visibility = ViewStates.Visible;
                linearLayoutInvi.Visibility = ViewStates.Invisible;
                CheckAndLoadData();
            };
            rvFilterTypes.SetAdapter(filterTypesAdapter);
            cbFilterTypes.CheckedChange += CheckedChangeEvent;

            // Closes any open tooltip so it does not stay on top of the date picker. The picker is
            // added on top of the current content with a back-stack entry, so Back removes it.
            // This fragment is registered as the picker's callback.
            selDateIcon.Click += delegate
            {
                if (ttBehavior != null)
                {
                    ttBehavior.Close();
                }

                MultiDateUsage multiDateUsage = new MultiDateUsage(1);
                multiDateUsage.SetFragmentCallback(this);
                AndroidX.Fragment.App.FragmentTransaction trans = FragmentManager.BeginTransaction();
                trans.Add(Resource.Id.multiDateContainerDb, multiDateUsage);
                trans.AddToBackStack(null);
                trans.Commit();
            };

            // Option "1" is preselected on every view creation. This has to happen before GetData,
            // because CheckAndLoadData calls IsEnergyFrom, which reads selectedFilterTypes.Id.
            SetDataToFilterTypes("1");

            // With no production meter number, only the plain usage grid is shown and the
            // direction filter is removed from the layout. Otherwise the solar grid and the filter
            // are shown.
            if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
            {
                linearLayoutInvi.Visibility = ViewStates.Visible;
                linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
                llFilterTypes.Visibility = ViewStates.Gone;
            }
            else
            {
                linearLayoutInvi.Visibility = ViewStates.Invisible;
                linearLayoutUsageSolar.Visibility = ViewStates.Visible;
                llFilterTypes.Visibility = ViewStates.Visible;
            }
            SetDictionaryData(view);
            GetData(selectedDate);
            // In a .NET custom format string, "/" is the culture's date separator. The Replace
            // turns a "-" separator back into "/", so the field reads MM/dd/yyyy in those cultures
            // as well.
            fromDate.Text = Session.CurrentDate.ToString("MM/dd/yyyy").Replace("-", "/");
            // Both scroll containers close the tooltip on any scroll, since the tooltip stays
            // where it was opened while the bars move.
            horizScrollView.ScrollChange += ScrollView_ScrollChange;
            dailyScrollView.ScrollChange += ScrollView_ScrollChange;
            return view;
        }

        public override bool UserVisibleHint
        {
            get
            {
                return base.UserVisibleHint;
            }
            set
            {
                // When the tab becomes visible and the cache already holds data for the current
                // day, the banner is shown again without a reload. This check uses only the
                // presence of a production meter number and does not consider the filter
                // selection, unlike IsEnergyFrom.
                base.UserVisibleHint = value;
                if (value)
                {
                    bool isEnergyFrom = !string.IsNullOrEmpty(Utils.GetProdMeterNumber());
                    if (Session.DailyIntervalUsageCachedDate.CompareTo(Session.CurrentDate) == 0)
                    {
                        if ((isEnergyFrom && Session.IsDailyIntervalUsageFromApiLoaded)
                            || (!isEnergyFrom && Session.IsDailyIntervalUsageToApiLoaded))
                        {
                            AddDelayAndDisplayBanner();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles OnConfigurationChanged() event
        /// </summary>
        /// <param name="newConfig"></param>
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            // The tooltip is closed on a configuration change, such as rotation, so it is not left
            // at its old position after the chart is laid out again.
            base.OnConfigurationChanged(newConfig);
            
            if(ttBehavior != null)
            {
                ttBehavior.Close();
            }
        }

        private async void AddDelayAndDisplayBanner()
        {
            // Waits 100 ms before touching the banner. Being async void, any exception after the
            // await is not returned to the UserVisibleHint setter. The callback is checked after
            // the delay because it is read at that moment.
            await Task.Delay(100);
            if (errorMsgCallback != null)
            {
                ShowInfoBanner();
                errorMsgCallback.DisplayBanner(0);
            }
        }

        private void SetDictionaryData(View view)
        {
            // All labels come from DataDictionary lookups by key, except the before-8 message,
            // which is a constant.
            view.FindViewById<TextView>(Resource.Id.tv_title1).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG");
            view.FindViewById<TextView>(Resource.Id.int_USG_CAPS_KWH).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            view.FindViewById<TextView>(Resource.Id.txtKwhunits).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            view.FindViewById<TextView>(Resource.Id.nousage).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTA");
            view.FindViewById<TextView>(Resource.Id.bills).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_EMPTYBILLS");
            view.FindViewById<TextView>(Resource.Id.nousagetime).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTAVLBE");
            view.FindViewById<TextView>(Resource.Id.bills_linear).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_EMPTYBILLS");
            view.FindViewById<TextView>(Resource.Id.nousagetime_linear).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTAVLBE");
            view.FindViewById<TextView>(Resource.Id.nousagetime8am).Text = Constants.UsageStory.NoData8Am;
            tvDisclaimer.Text = DataDictionary.GetShortSiteCoreDescription("USG_GRPH_DISCLAIMER");
            // The disclaimer is shown only when the lookup returns non-empty text that is not the
            // literal "Data not found". Otherwise it takes no layout space.
            if (!string.IsNullOrEmpty(tvDisclaimer.Text) && tvDisclaimer.Text != "Data not found")
            {
                tvDisclaimer.Visibility = ViewStates.Visible;
            }
            else
            {
                tvDisclaimer.Visibility = ViewStates.Gone;
            }
        }

        private void SetDataToFilterTypes(string selectedItem)
        {
            // Builds both options fresh on every call. The option whose Id equals selectedItem
            // becomes the checkbox text and selectedFilterTypes; the other goes into
            // ltFilterTypes. With two options, the dropdown therefore always holds exactly the one
            // that is not selected. An unmatched Id leaves selectedFilterTypes unchanged and lists
            // both.
            List<FilterTypes> tempLtFilterTypes = new List<FilterTypes>();
            FilterTypes eTAPS = new FilterTypes();
            eTAPS.Id = "0";
            eTAPS.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_ETAPS");
            tempLtFilterTypes.Add(eTAPS);
            FilterTypes eFAPS = new FilterTypes();
            eFAPS.Id = "1";
            eFAPS.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_EFAPS");
            tempLtFilterTypes.Add(eFAPS);

            ltFilterTypes.Clear();
            foreach (var usageBillingDates in tempLtFilterTypes)
            {
                if (usageBillingDates.Id.Equals(selectedItem))
                {
                    cbFilterTypes.Text = usageBillingDates.Name;
                    selectedFilterTypes = usageBillingDates;
                }
                else
                {
                    ltFilterTypes.Add(usageBillingDates);
                }
            }
            // The adapter was built over this same list instance, so clearing and refilling it in
            // place plus this notification is enough to refresh the dropdown.
            filterTypesAdapter.NotifyDataSetChanged();
        }

        private void SetEmptyBarsIfLessData(int barDataCount, int visibleBarsCount)
        {
            // Pads dataUsage with zero-valued bars up to visibleBarsCount so a short day still
            // fills the screen width. For example, a visible count of 5 with 3 real bars adds 2
            // bars with empty labels.
            if (this.dataUsage == null)
            {
                return;
            }
            if (barDataCount < visibleBarsCount)
            {
                for (int i = 0; i < visibleBarsCount - barDataCount; i++)
                {
                    StackedGraphDataPoint dp = new StackedGraphDataPoint();
                    dp.Value0 = 0;
                    dp.Value1 = 0;
                    dp.ValueOvernightPeak = 0;
                    dp.Value2 = 0;
                    dp.Value3 = 0;
                    dp.Value4 = 0;
                    dp.Label = "";
                    // Only when there is no data at all are placeholders given hour labels. With a
                    // visible count of 5, these are "1AM" through "5AM".
                    if (barDataCount == 0)
                    {
                        dp.Label = (i + 1).ToString() + "AM";
                    }
                    this.dataUsage.Add(dp);
                }
            }
        }

        private void InitializeStackedChart(double yAxisMaxValue)
        {
            // Returns when the fragment is detached, since the chart needs a Context.
            // InitializeBackgroundChart has no such check.
            if (Activity == null)
            {
                return;
            }
            // Scroll is reset to the left because the content width can change on each redraw.
            horizScrollView.ScrollX = 0;
            List<StackedGraphDataPoint> dataPoints = new List<StackedGraphDataPoint>();
            double currentMaxCount = 0;
            if (dataUsage != null)
            {
                // Finds the tallest bar's Total, which counts every usage layer and the estimated
                // layer but not Value5.
                foreach (var item in dataUsage)
                {
                    if (item != null && item.Total > currentMaxCount)
                    {
                        currentMaxCount = item.Total;
                    }
                }
                foreach (var item in dataUsage)
                {
                    // Tops up each shorter bar with Value5 so every stack reaches the same height.
                    // For example, totals 2, 5 and 3 give Value5 values of 3, unchanged and 2.
                    // Because Total excludes Value5, running this again, as the background chart
                    // does, gives the same numbers. A bar equal to the maximum keeps its existing
                    // Value5.
                    if (currentMaxCount != 0 && item != null)
                    {
                        if (item.Total < currentMaxCount)
                        {
                            item.Value5 = currentMaxCount - item.Total;
                        } 
                    }
                    else if(item != null)
                    {
                        // When every Total is 0, for example on placeholder-only or all-zero days,
                        // each bar gets Value5 = 10, so the stacks still have height and the axis
                        // has a nonzero range.
                        item.Value5 = 10;
                    }
                }
            }
            chartView = new RadCartesianChartView(Context);
            // Any previous chart is removed before the new one is created and added, so each
            // render leaves exactly one front chart in linearLayout1.
            linearLayout1.RemoveAllViews();
            chartView.RefreshDrawableState();
            chartView.EmptyContent = "";
            // add series
            GraphWidth();
            barSeries = new BarSeries();
            barSeries1 = new BarSeries();
            barSeriesOvernight = new BarSeries();
            barSeries2 = new BarSeries();
            barSeries3 = new BarSeries();
            barSeries4 = new BarSeries();
            emptyBarSeries = new BarSeries();

            monthResults = new Java.Util.ArrayList();
            // The local yMaxValue hides the static field of the same name, so this method never
            // changes the static value.
            var yMaxValue = yAxisMaxValue;
            var extraAmountForEmpty = (double)0;
            if (dataUsage != null)
            {
                foreach (var item in dataUsage)
                {
                    // extraAmountForEmpty is half the gap between the axis maximum and a bar's
                    // full stack, including Value3 and Value5. For example, a maximum of 10 and a
                    // stack of 4 give 3. On the first pass the maximum is 0, so it stays 0. It is
                    // passed as the last GraphResult argument.
                    if (item != null && yMaxValue != 0)
                    {
                        var result = item.Value0 + item.Value1 + item.Value2 + item.Value3 + item.Value4 + item.Value5 + item.ValueOvernightPeak;
                        extraAmountForEmpty = (yMaxValue - result) / 2;
                    }
                    // Only entries with a non-empty Label1 are passed to the chart. Label1 is the
                    // full "h:mm tt" text that the selection handler later reads back.
                    if (item != null && !string.IsNullOrEmpty(item.Label1))
                    {
                        monthResults.Add(new GraphResult(item.Label1, item.Value0, item.Value1, item.ValueOvernightPeak, item.Value2, item.Value3, item.Value4, item.Value5, item.Label1, item.Name0, item.IsMissingRead, item.Total, extraAmountForEmpty));
                    }
                }
            }

            // create x axis.
            CategoricalAxis axisCategorical = new CategoricalAxis();
            // create y axis.
            LinearAxis axisLinear = new LinearAxis();

            // colorIndex goes up by one after each series is added, so palette entry N is styled
            // for series N. Adding, removing or reordering a series block shifts which color each
            // later series gets.
            int colorIndex = 0;
            var palette = chartView.Palette.ClonePalette();
            PaletteEntry entry = palette.GetEntry("Bar");

            //===============OFF PEAK=====================
            var entryInvi = palette.GetEntry("Bar", colorIndex);
            int ColorValInvi = System.Drawing.Color.FromArgb(255, 73, 169, 66).ToArgb();
            int OutLineColorInvi = System.Drawing.Color.White.ToArgb();
            entryInvi.Fill = ColorValInvi;
            entryInvi.Stroke = OutLineColorInvi;
            entryInvi.StrokeWidth = 0;
            // Every series uses Stack combine mode and binds its category to Label, so all seven
            // layers of one interval stack in a single column.
            barSeries.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries.LegendTitle = "Value0";
            barSeries.CategoryBinding = new GraphDataBinding("Label");
            barSeries.ValueBinding = new GraphDataBinding("Value0");
            barSeries.SelectedFillColor = System.Drawing.Color.FromArgb(255, 73, 169, 66).ToArgb();
            barSeries.SelectedStrokeColor = System.Drawing.Color.FromArgb(255, 73, 169, 66).ToArgb(); ;
            barSeries.SelectedStrokeWidth = 5;
            barSeries.Data = monthResults;

            chartView.Series.Add(barSeries);
            colorIndex = colorIndex + 1;

            //===============ON PEAK=====================
            var entrySearsDC = palette.GetEntry("Bar", colorIndex);
            int ColorValSears = System.Drawing.Color.FromArgb(255, 0, 115, 177).ToArgb();
            int OutLineColorSears = System.Drawing.Color.White.ToArgb();
            entrySearsDC.Fill = ColorValSears;
            entrySearsDC.Stroke = OutLineColorSears;
            entrySearsDC.StrokeWidth = 0;

            barSeries1.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries1.LegendTitle = "Value1";
            barSeries1.CategoryBinding = new GraphDataBinding("Label");
            barSeries1.ValueBinding = new GraphDataBinding("Value1");
            barSeries1.SelectedFillColor = System.Drawing.Color.FromArgb(255, 0, 115, 177).ToArgb(); ;
            barSeries1.SelectedStrokeColor = System.Drawing.Color.FromArgb(255, 0, 115, 177).ToArgb(); ;
            barSeries1.SelectedStrokeWidth = 5;
            barSeries1.Data = monthResults;
            chartView.Series.Add(barSeries1);
            colorIndex = colorIndex + 1;

            //===============OVERNIGHT PEEK=====================
            var entryOverNight = palette.GetEntry("Bar", colorIndex);
            int ColorValOverNight = System.Drawing.Color.FromArgb(255, 89, 26, 142).ToArgb();
            int OutLineColorOverNight = System.Drawing.Color.White.ToArgb();
            entryOverNight.Fill = ColorValOverNight;
            entryOverNight.Stroke = OutLineColorOverNight;
            entryOverNight.StrokeWidth = 0;

            barSeriesOvernight.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
            barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
            barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
            barSeriesOvernight.SelectedFillColor = System.Drawing.Color.FromArgb(255, 89, 26, 142).ToArgb(); ;
            barSeriesOvernight.SelectedStrokeColor = System.Drawing.Color.FromArgb(255, 89, 26, 142).ToArgb(); ;
            barSeriesOvernight.SelectedStrokeWidth = 5;
            barSeriesOvernight.Data = monthResults;
            chartView.Series.Add(barSeriesOvernight);
            colorIndex = colorIndex + 1;

            //===============OTHER PEEK=====================
            var entryec42 = palette.GetEntry("Bar", colorIndex);
            int ColorVaec42 = System.Drawing.Color.FromArgb(255, 244, 123, 32).ToArgb();
            int OutLineColorec42 = System.Drawing.Color.White.ToArgb();
            entryec42.Fill = ColorVaec42;
            entryec42.Stroke = OutLineColorec42;
            entryec42.StrokeWidth = 0;

            barSeries2.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries2.LegendTitle = "Value2";
            barSeries2.CategoryBinding = new GraphDataBinding("Label");
            barSeries2.ValueBinding = new GraphDataBinding("Value2");
            barSeries2.SelectedFillColor = System.Drawing.Color.FromArgb(255, 244, 123, 32).ToArgb();  ;
            barSeries2.SelectedStrokeColor = System.Drawing.Color.FromArgb(255, 244, 123, 32).ToArgb();  ;
            barSeries2.SelectedStrokeWidth = 5;
            barSeries2.Data = monthResults;
            chartView.Series.Add(barSeries2);
            colorIndex = colorIndex + 1;

            //===============Missing Read Gray=====================
            var entrylight = palette.GetEntry("Bar", colorIndex);
            int ColorVallight = System.Drawing.Color.FromArgb(255, 220, 220, 220).ToArgb();
            int OutLineColorlight = System.Drawing.Color.White.ToArgb();
            entrylight.Fill = ColorVallight;
            entrylight.Stroke = OutLineColorlight;
            entrylight.StrokeWidth = 0;

            barSeries3.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries3.LegendTitle = "Value4";
            barSeries3.CategoryBinding = new GraphDataBinding("Label");
            barSeries3.ValueBinding = new GraphDataBinding("Value4");
            barSeries3.SelectedFillColor = System.Drawing.Color.FromArgb(255, 220, 220, 220).ToArgb(); ;
            barSeries3.SelectedStrokeColor = System.Drawing.Color.FromArgb(255, 220, 220, 220).ToArgb();
            barSeries3.SelectedStrokeWidth = 5;
            barSeries3.Data = monthResults;
            chartView.Series.Add(barSeries3);
            colorIndex = colorIndex + 1;

            //===============Missing Read White=====================
            var exit5 = palette.GetEntry("Bar", colorIndex);
            // The Value5 filler has a fully transparent fill, so the padding that evens out the
            // stacks is not visible in the front chart.
            exit5.Fill = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            exit5.Stroke = System.Drawing.Color.White.ToArgb();
            exit5.StrokeWidth = 0;

            barSeries4.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries4.LegendTitle = "Value5";
            barSeries4.CategoryBinding = new GraphDataBinding("Label");
            barSeries4.ValueBinding = new GraphDataBinding("Value5");
            barSeries4.SelectedFillColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            barSeries4.SelectedStrokeColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            barSeries4.SelectedStrokeWidth = 5;
            barSeries4.Data = monthResults;
            chartView.Series.Add(barSeries4);
            colorIndex = colorIndex + 1;

            //===============empty=====================
            var e1 = palette.GetEntry("Bar", colorIndex);
            // The EmptyBar layer is also transparent. It takes its values from the GraphResult
            // property bound here.
            e1.Fill = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            e1.Stroke = System.Drawing.Color.White.ToArgb();
            e1.StrokeWidth = 0;

            emptyBarSeries.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            emptyBarSeries.LegendTitle = "EmptyBar";
            emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
            emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
            emptyBarSeries.SelectedFillColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            emptyBarSeries.SelectedStrokeColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            emptyBarSeries.SelectedStrokeWidth = 5;
            emptyBarSeries.Data = monthResults;
            chartView.Series.Add(emptyBarSeries);

            // The cloned and edited palette only takes effect once it is assigned back to the
            // chart.
            chartView.Palette = palette;


            // The tooltip's trigger mode is None, so it only opens when the selection handler
            // calls Open with a point.
            ttBehavior = new DailyUasgeToolTipBehavior(Context);
            ttBehavior.TriggerMode = TooltipTriggerMode.None;
            ttBehavior.SetContentAdapter(new CustomTooltipContentAdapter(Activity));
            chartView.Behaviors.Add(ttBehavior);

            // Single selection means each tap reports one data point, which the handler reads back
            // by reflection.
            selectionBehavior = new ChartSelectionBehavior();
            selectionBehavior.DataPointsSelectionMode = ChartSelectionMode.Single;
            selectionBehavior.SelectionChange += SelectionBehavior_SelectionChange;
            chartView.Behaviors.Add(selectionBehavior);

            chartView.HorizontalAxis = axisCategorical;
            axisCategorical.LabelTextColor = System.Drawing.Color.Black.ToArgb();
            axisCategorical.TickColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            axisCategorical.GapLength = 0.4f;
            axisCategorical.LabelMargin = 25;
            chartView.VerticalAxis = axisLinear;
            axisLinear.LabelTextColor = System.Drawing.Color.Black.ToArgb();
            axisLinear.LabelFormat = "%.0f";
            axisLinear.LabelMargin = 0;
            // The value axis is hidden on the front chart. The background chart in the other
            // container keeps its value axis visible.
            chartView.VerticalAxis.Visible = false;
            // A major step of 1 is forced when there are fewer than 40 bars. With 40 or more bars
            // the chart picks its own step.
            if (dataUsage != null && dataUsage.Count < 40)
            {
                axisLinear.MajorStep = 1;
            }
            linearLayout1.AddView(chartView);
        }

        private void SelectionBehavior_SelectionChange(object sender, ChartSelectionChangeEventArgs e)
        {
            try
            {
                // A null selection, such as a tap on the already selected bar, falls back to the
                // last stored point so the tooltip and grids still refresh.
                var dataPoint = e.P0.SelectedDataPoint();
                if (dataPoint == null)
                    dataPoint = DailyDetailedUsage.dataPoint;
                DailyDetailedUsage.dataPoint = dataPoint;
                Session.IsUpwardImage = false;

                // The axis range is read by reflection through the .NET properties ActualRange and
                // Maximum. chartView here is the background chart, which is the one drawn last.
                var distancedy = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
                yMaxValue = Convert.ToDouble(distancedy.GetType().GetProperty("Maximum").GetValue(distancedy, null));
                Bitmap TOUarrow = Bitmap.CreateScaledBitmap(((global::Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Activity, Resource.Drawable.down_arrow)).Bitmap, 140, 118, false);
                Bitmap TOUarrow1 = Bitmap.CreateScaledBitmap(((global::Android.Graphics.Drawables.BitmapDrawable)ContextCompat.GetDrawable(Activity, Resource.Drawable.up_arrow)).Bitmap, 140, 118, false);

                // The bound item is the GraphResult created during chart setup. Its properties are
                // read by name, so renaming a property there breaks this silently, because the
                // catch below swallows the error.
                var javaobject = dataPoint.DataItem;
                var selectedTime = javaobject.GetType().GetProperty("Label1").GetValue(javaobject, null);
                if (selectedTime != null)
                {
                    var Value = javaobject.GetType().GetProperty("Value1").GetValue(javaobject, null);
                    var Value11 = javaobject.GetType().GetProperty("Value0").GetValue(javaobject, null);
                    var overnightPeek = javaobject.GetType().GetProperty("ValueOvernightPeak").GetValue(javaobject, null);
                    var Value3 = javaobject.GetType().GetProperty("Value2").GetValue(javaobject, null);
                    var Value5 = javaobject.GetType().GetProperty("Value4").GetValue(javaobject, null);
                    string total1 = javaobject.GetType().GetProperty("Label").GetValue(javaobject, null).ToString();
                    // The sum covers the colored and estimated layers but not the Value5 filler.
                    double InsumStackedBrrSumAmount = Convert.ToDouble(Value) + Convert.ToDouble(Value11) + Convert.ToDouble(overnightPeek) + Convert.ToDouble(Value3) + Convert.ToDouble(Value5);
                    // Converts the stack height into a pixel position. For example, a measured
                    // height of 785 gives 600, a maximum of 10 and a sum of 4 give 240, and the
                    // stored value becomes 600 - 240 + 70 = 430.
                    var totalHeight = this.chartView.MeasuredHeight - 185;
                    var sumRow = (totalHeight / yMaxValue) * InsumStackedBrrSumAmount;
                    yMaxValue = (totalHeight - sumRow) + 70;
                    
                    ttBehavior.Open(dataPoint);

                    // The cache is chosen by the same direction rule used when loading. If that
                    // direction is not loaded, the collection stays empty and only the tooltip and
                    // units label change.
                    var isEnergyFrom = IsEnergyFrom();
                    var intervalUsageDataCollection = new ObservableCollection<IntervalUsageModelResponse>();
                    if (isEnergyFrom && Session.IsDailyIntervalUsageFromApiLoaded)
                    {
                        intervalUsageDataCollection = Session.DailyIntervalUsageFromResponseCache;
                    }else if (!isEnergyFrom && Session.IsDailyIntervalUsageToApiLoaded)
                    {
                        intervalUsageDataCollection = Session.DailyIntervalUsageToResponseCache;
                    }
                    string selectedTimeString = selectedTime.ToString();
                    string USG_LBL;
                    // The units label depends on the filter: option "1" uses the USG_LBL_KWTITLE
                    // text and any other option uses the USG_LBL_KWH text. The same label is
                    // appended to every value in the metered details.
                    if (selectedFilterTypes.Id.Equals("1"))
                    {
                        USG_LBL = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                        txtKwhunits.Text = USG_LBL;
                    }
                    else
                    {
                        USG_LBL = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                        txtKwhunits.Text = USG_LBL;
                    }
                    // Every interval of the first cached response is passed on. Each ShowDetails
                    // method updates the grids only for the interval whose formatted time equals
                    // the selected bar's Label1.
                    if (intervalUsageDataCollection.Count > 0)
                    {
                        foreach (var item in intervalUsageDataCollection[0].IntervalUsageModelResponseDataObj.DailyRatePlansUsage)
                        {
                            if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
                            {
                                ShowDetailsForNonMeteredUsage(selectedTimeString, item);
                            }
                            else
                            {
                                ShowDetailsForMeteredUsage(selectedTimeString, item, USG_LBL);
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs once for every interval of the day, so the visibility and units changes at the top
        /// repeat on each call. The values are filled in only for the matching interval.
        /// </summary>
        private void ShowDetailsForNonMeteredUsage(string selectedTime, DailyRatePlansUsage item)
        {
            string USG_LBL = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
            txtKwhunits.Text = USG_LBL;
            linearLayoutInvi.Visibility = ViewStates.Visible;
            linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Gone;
            // item.Time is parsed and formatted with "h:mm tt", exactly as SetGraphDataPoints
            // built Label1, so the string comparison finds the same interval. A null or unparsable
            // Time throws here, and the selection handler's catch ends the loop.
            var dateTime = DateTime.Parse(item.Time);
            var headerDate = dateTime.ToString("h:mm tt");
            if (headerDate == selectedTime)
            {
                // A missing usage value becomes -1, and the >= 0 checks below turn that into an
                // empty string so the grid skips the card. This differs from the chart, where a
                // missing value is drawn as 0.
                float OnpeakEnergyChargeValue = item.OnPeakUsage != null ? (float)(decimal)item.OnPeakUsage : -1;
                float OffpeakEnergyChargeValue = item.OffPeakUsage != null ? (float)(decimal)item.OffPeakUsage : -1;
                float OvernightPeakValue = item.OvernightPeakUsage != null ? (float)(decimal)item.OvernightPeakUsage : -1;
                float otherPeakValue = item.OtherPeakUsage != null ? (float)(decimal)item.OtherPeakUsage : -1;
                float totalUsed = item.TotalUsage != null ? (float)(decimal)item.TotalUsage : -1;
                // The estimated amount adds all four estimated parts, counting each missing part
                // as 0, so it is 0 when there is no estimate at all.
                float estimatedAmount = (item.OnPeakEstimated != null ? (float)(decimal)item.OnPeakEstimated : 0) + (item.OffPeakEstimated != null ? (float)(decimal)item.OffPeakEstimated : 0) + (item.OvernightPeakEstimated != null ? (float)(decimal)item.OvernightPeakEstimated : 0) + (item.OtherPeakEstimated != null ? (float)(decimal)item.OtherPeakEstimated : 0);
                strTextView1 = OnpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnpeakEnergyChargeValue) + USG_LBL : "";
                strTextOnPeak = OnpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnpeakEnergyChargeValue) + USG_LBL : "";
                strTextView2 = OffpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffpeakEnergyChargeValue) + USG_LBL : "";
                strTextOffPeak = OffpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffpeakEnergyChargeValue) + USG_LBL : "";

                strOvernightPeak = OvernightPeakValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakValue) + USG_LBL : "";
                strTextOvernightPeak = OvernightPeakValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakValue) + USG_LBL : "";

                strOtherPeak = otherPeakValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(otherPeakValue) + USG_LBL : "";
                strTextOtherPeak = otherPeakValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(otherPeakValue) + USG_LBL : "";
                // The total string is not guarded like the others. A missing total formats from
                // -1, and ReloadInviDataPoints drops any value that starts with "-1.00".
                strTxtTotalUsedVal = Utils.TrimFloatTo2DecimalPlaceString(totalUsed) + USG_LBL;

                // The big header total shows "0.00" for any value that is not positive, including
                // the -1 used for a missing total.
                totalUsageKwh.Text = totalUsed > 0 ? Utils.TrimFloatTo2DecimalPlaceString(totalUsed) : "0.00";
                monthlyDate.Text = headerDate;
                
                string peakIntervalDemand = Session.PeakIntervalDemand + USG_LBL;
                var estimatedAmountVal = Utils.TrimFloatTo2DecimalPlaceString(estimatedAmount) + USG_LBL;
                // Both grids are refreshed even though only the plain usage grid is made visible
                // on this path.
                ReloadInviDataPoints(strTextOnPeak, strTxtTotalUsedVal, strTextOffPeak, strTextOtherPeak, strTextOvernightPeak, peakIntervalDemand, estimatedAmountVal, item.IsMissing);

                ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, peakIntervalDemand, null, estimatedAmountVal, item.IsMissing);
            }
        }

        /// <summary>
        /// Used when a production meter number exists. Like the non-metered version, it runs for
        /// every interval and changes the grids only for the one whose formatted time matches.
        /// </summary>
        private void ShowDetailsForMeteredUsage(string selectedTime, DailyRatePlansUsage item, string USG_LBL)
        {
            linearLayoutInvi.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Visible;
            linearLayoutUsageSolar.Visibility = ViewStates.Visible;

            var dateTime = DateTime.Parse(item.Time);
            var headerDate = dateTime.ToString("h:mm tt");
            if (headerDate == selectedTime)
            {
                float OnpeakEnergyChargeValue = item.OnPeakUsage != null ? (float)(decimal)item.OnPeakUsage : -1;
                float OffpeakEnergyChargeValue = item.OffPeakUsage != null ? (float)(decimal)item.OffPeakUsage : -1;
                float OvernightPeakValue = item.OvernightPeakUsage != null ? (float)(decimal)item.OvernightPeakUsage : -1;
                float otherPeakValue = item.OtherPeakUsage != null ? (float)(decimal)item.OtherPeakUsage : -1;
                float totalUsedProduction = item.ProdMeterTotalUsage != null ? (float)(decimal)item.ProdMeterTotalUsage : -1;
                float totalUsed = item.TotalUsage != null ? (float)(decimal)item.TotalUsage : -1;
                float estimatedAmount = (item.OnPeakEstimated != null ? (float)(decimal)item.OnPeakEstimated : 0) + (item.OffPeakEstimated != null ? (float)(decimal)item.OffPeakEstimated : 0) + (item.OvernightPeakEstimated != null ? (float)(decimal)item.OvernightPeakEstimated : 0) + (item.OtherPeakEstimated != null ? (float)(decimal)item.OtherPeakEstimated : 0);
                
                strTextView1 = OnpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnpeakEnergyChargeValue) + USG_LBL : "";
                strTextView2 = OffpeakEnergyChargeValue >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffpeakEnergyChargeValue) + USG_LBL : "";
                // With filter "1", other-peak and overnight values appear only when above zero.
                // With filter "0", a value of exactly 0 is also shown. For example, an overnight
                // value of 0 shows as "0.00" plus the unit label under "0" and is hidden under
                // "1". A missing value, -1, is hidden under both.
                if((selectedFilterTypes.Id.Equals("1") && otherPeakValue > 0) || (selectedFilterTypes.Id.Equals("0") && otherPeakValue >= 0))
                {
                    strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(otherPeakValue) + USG_LBL;
                }
                else
                {
                    strOtherPeak = "";
                }
                if ((selectedFilterTypes.Id.Equals("1") && OvernightPeakValue > 0) || (selectedFilterTypes.Id.Equals("0") && OvernightPeakValue >= 0))
                {
                    strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakValue) + USG_LBL;
                }
                else
                {
                    strOvernightPeak = "";
                }                

                // The produced and used totals are always formatted, even from -1.
                // ReloadSolarDataPoints drops any value beginning with "-1.00".
                strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(totalUsedProduction) + USG_LBL;
                strTxtTotalUsedVal = Utils.TrimFloatTo2DecimalPlaceString(totalUsed) + USG_LBL;

                totalUsageKwh.Text = totalUsed > 0 ? Utils.TrimFloatTo2DecimalPlaceString(totalUsed) : "0.00";
                monthlyDate.Text = headerDate;
                // Peak interval demand always uses the USG_LBL_KWTITLE label here, whatever the
                // filter, while the other values use the label passed in.
                var peakIntervalDemand = Session.PeakIntervalDemand + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                var estimatedAmountVal = Utils.TrimFloatTo2DecimalPlaceString(estimatedAmount) + USG_LBL;
                ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, peakIntervalDemand, null, estimatedAmountVal, item.IsMissing);
            }
        }

        private void GraphWidth()
        {
            // The containers are first set to the screen width. They are widened only when the
            // real bar count reaches what fits on screen.
            double displayWidth = GetScreenWidth();
            // Convert.ToInt32 rounds to the nearest integer. For example, 1080 / 200 = 5.4 gives 5
            // and 1180 / 200 = 5.9 gives 6, while the callers' integer division for placeholder
            // counts gives 5 in both cases.
            int barDataCount = Convert.ToInt32(displayWidth / barWidth);
            if (horizScrollView != null)
            {
                if(horizScrollView.LayoutParameters != null)
                    horizScrollView.LayoutParameters.Width = (int)displayWidth;
            }
            if (linearLayout1 != null)
            {
                if (linearLayout1.LayoutParameters != null)
                    linearLayout1.LayoutParameters.Width = (int)displayWidth;
            }
            if (DailyBills != null)
            {
                if (DailyBills.Count < barDataCount)
                {
                    if (horizScrollView != null)
                    {
                        if (horizScrollView.LayoutParameters != null)
                        horizScrollView.LayoutParameters.Width = (int)displayWidth;
                    }
                }
                else
                {
                    // Once there are enough bars, the content width becomes count × 200 + 25. For
                    // example, 24 intervals give 4825 px, so the HorizontalScrollView can scroll.
                    // The second container is resized only on this path.
                    if (horizScrollView != null)
                    {
                        if (horizScrollView.LayoutParameters != null)
                            horizScrollView.LayoutParameters.Width = (DailyBills.Count * barWidth) + chartExtraWidth;
                    }
                    if (linearLayout1 != null)
                    {
                        if (linearLayout1.LayoutParameters != null)
                        linearLayout1.LayoutParameters.Width = (DailyBills.Count * barWidth) + chartExtraWidth;
                    }
                    if (linearLayout1Dummy != null)
                    {
                        if (linearLayout1Dummy.LayoutParameters != null)
                        linearLayout1Dummy.LayoutParameters.Width = (DailyBills.Count * barWidth) + chartExtraWidth;
                    }
                }
            }
            // The new widths do not take effect until the views are laid out again, which these
            // calls request.
            if (linearLayout1 != null)
            {
                linearLayout1.RequestLayout();
            }
            if (horizScrollView != null)
            {
                horizScrollView.RequestLayout();
            }
            if (linearLayout1Dummy != null)
            {
                linearLayout1Dummy.RequestLayout();
            }
        }

        // binding the ui to the data points
        private void SetGraphDataPoints(IList<DailyRatePlansUsage> dailydetails)
        {
            // Name0 numbers the bars from 1, counting only non-null records. The flags are reset
            // here so a day without estimates or missing reads clears the previous day's banner
            // state.
            int j = 1;
            isEstimatedReadPresent = false;
            isMissingReadPresent = false;
            areAllIntervalsMissing = true;
            foreach (var item in dailydetails)
            {
                if (item != null)
                {
                    if (IsFullOrPartialEstimatedReadPresent(item))
                    {
                        isEstimatedReadPresent = true;
                    }
                    // Missing reads are not flagged for today, so the current day's incomplete
                    // intervals do not raise the missing-read banner.
                    if (IsFullOrPartialMissingReadPresent(item))
                    {
                        var currentDate = Session.CurrentDate;
                        if (DateTime.Compare(currentDate.Date, DateTime.Now.Date) != 0)
                        {
                            isMissingReadPresent = true;
                        }
                    }
                    StackedGraphDataPoint dp = new StackedGraphDataPoint();
                    // A null Time leaves both labels empty. InitializeStackedChart skips entries
                    // with an empty Label1, so such an interval gets no bar but is still counted
                    // in DailyBills.
                    if (item.Time == null)
                    {
                        dp.Label = "";
                        dp.Label1 = "";
                    }
                    else
                    {
                        // Label1 keeps the full "h:mm tt" text, for example "1:00 PM", for
                        // matching on selection. Label drops the last three characters, leaving
                        // "1:00", as the axis category text. This assumes a two-character AM/PM
                        // designator after a space, as the format produces in English cultures.
                        var dateTime = DateTime.Parse(item.Time);
                        dp.Label1 = dateTime.ToString("h:mm tt");
                        dp.Label = dp.Label1.Remove(dp.Label1.Length - 3);
                    }
                    dp.Name0 = j.ToString();
                    // Null usage parts are drawn as 0 here, unlike the -1 placeholder used for the
                    // detail grids.
                    dp.Value0 = item.OffPeakUsage != null ? (float)(decimal)item.OffPeakUsage : 0;
                    dp.Value1 = item.OnPeakUsage != null ? (float)(decimal)item.OnPeakUsage : 0;
                    dp.ValueOvernightPeak = item.OvernightPeakUsage != null ? (float)(decimal)item.OvernightPeakUsage : 0;
                    dp.Value2 = item.OtherPeakUsage != null ? (float)(decimal)item.OtherPeakUsage : 0;
                    // The gray estimated layer is filled only when at least one estimated part is
                    // present. It then holds the sum of all four parts, counting missing ones as
                    // 0.
                    if (IsFullOrPartialEstimatedReadPresent(item))
                    {
                        dp.Value4 = (item.OnPeakEstimated != null ? (float)(decimal)item.OnPeakEstimated : 0) + (item.OffPeakEstimated != null ? (float)(decimal)item.OffPeakEstimated : 0) + (item.OvernightPeakEstimated != null ? (float)(decimal)item.OvernightPeakEstimated : 0) + (item.OtherPeakEstimated != null ? (float)(decimal)item.OtherPeakEstimated : 0);
                    }
                    
                    // Setting IsMissingRead is one-way, so a data point reused from an earlier
                    // render could not be cleared. Each point here is new, though.
                    if (item.IsMissing)
                    {
                        dp.IsMissingRead = true;
                    }
                    else
                    { 
                        areAllIntervalsMissing = false;
                    }
                    // Total excludes Value3 and Value5. The chart initializers compare these
                    // totals to size the Value5 filler.
                    dp.Total = dp.Value0 + dp.Value1 + dp.ValueOvernightPeak + dp.Value2 + dp.Value4;
                    if (dataUsage != null)
                    {
                        dataUsage.Add(dp);
                    }
                    // DailyBills gets exactly one record per non-null interval, in the same order
                    // as the bars, which keeps its count equal to the real bar count.
                    if (DailyBills != null)
                    {
                        DailyBills.Add(item);
                    }
                    j = j + 1;
                }
            }
            // The banner text is added only while the host reports tab 0, but DisplayBanner(0) is
            // called whenever a callback exists.
            if (errorMsgCallback != null && errorMsgCallback.GetCurrentTabNumber() == 0)
            {
                ShowInfoBanner();
            }
            if (errorMsgCallback != null)
            {
                errorMsgCallback.DisplayBanner(0);
            }
        }

        private void ShowInfoBanner()
        {
            // Only one banner message is added. Estimated and missing together take priority over
            // either alone. The caller must ensure errorMsgCallback is set, because it is used
            // without a check.
            if (isEstimatedReadPresent && isMissingReadPresent)
            {
                errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_ESTIMATEDMISSING"), "ESTIMATEDMISSING", 0);
            }
            else if (isEstimatedReadPresent)
            {
                errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_ESTIMATED"), "ESTIMATED", 0);
            }
            else if (isMissingReadPresent)
            {
                    errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_MISSING"), "MISSING", 0);
            }
        }

        private void ReloadInviDataPoints(string textOnPeak, string txtTotalUsedVal, string textOffPeak, string textOtherPeak, string textOvernightPeak, string peakIntervalDemand, string estimatedAmountVal = null, bool isMissing = false)
        {
            // Builds the cards in a fixed order: on-peak, total used, off-peak, overnight, other
            // peak, peak interval demand, then at most one estimated or missing card.
            inviDataPoints.Clear();
            
            // Looks up the rate plan code of the current service agreement. A missing agreement,
            // list or match yields "" so the comparison below cannot hit a null.
            string seasonalRatesPeak = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaRatePlancCode ?? "";
            string peaktopeak = "";
                // One specific rate plan code switches the other-peak card's label to the
                // USG_LBL_REM text. Every other plan uses the USG_LBL_SUP text.
                if (seasonalRatesPeak.Equals("E-32L SP"))
            {
                peaktopeak = DataDictionary.GetShortSiteCoreDescription("USG_LBL_REM");
            }
            else
            {
                peaktopeak = DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP");
            }
            // Each value card is skipped when its text is blank or begins with "-1.00", the
            // formatted -1 placeholder for a missing value.
            if (!string.IsNullOrWhiteSpace(textOnPeak) && !textOnPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new DataPoint(textOnPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073b1", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(txtTotalUsedVal) && !txtTotalUsedVal.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new DataPoint(txtTotalUsedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTLUSG"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textOffPeak) && !textOffPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new DataPoint(textOffPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#49a942", null, null, null));
            }
            if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new DataPoint(textOvernightPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OVRNGT"), "#591A8E", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textOtherPeak) && !textOtherPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new DataPoint(textOtherPeak, peaktopeak, "#f47b20", null, null, null));
            }
            // The peak demand card depends only on the session value being non-blank, not on the
            // peakIntervalDemand text passed in. That text always has a unit label appended, so it
            // is never blank.
            if (!string.IsNullOrWhiteSpace(Session.PeakIntervalDemand))
            {
                inviDataPoints.Add(new DataPoint(peakIntervalDemand, Constants.UsageStory.PeakHourUsage + "\n" + Session.PeakIntervelTimeLine, "#f47b20", null, null, null));
            }
            // At most one status card is added. An estimate that is not zero and a missing read
            // together give the combined card. An estimate alone gives the estimated card, and a
            // missing read alone gives the missing card. An estimate string starting with "0.00"
            // counts as no estimate. Day-level calls pass neither argument, so no status card
            // appears there.
            if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00") && isMissing)
            {
                inviDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATEDMISSING_SELECTED"), estimatedAmountVal, "#dcdcdc", null, null, DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED")));
            }
            else if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00"))
            {
                inviDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATED_SELECTED"), estimatedAmountVal, "#dcdcdc", null, null, null));
            }
            else if (isMissing)
            {
                inviDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_MISSING_SELECTED"), DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED"), "#ffffff", null, null, null));
            }
            // The adapter gets the same list instance that this method clears on the next call.
            inviGridViewAdapter.UpdateData(inviDataPoints);
        }

        private void ReloadSolarDataPoints(string txtTotalProducedVal, string txtTotalUsedVal, string textView1, string textView2, string otherPeak, string textOvernightPeak, string peakIntervalDemand, string avgTemperature = null, string estimatedAmountVal = null, bool isMissing = false)
        {
            // Same structure as ReloadInviDataPoints, with produced and used totals first and the
            // overnight card labeled with the literal "Overnight" instead of a dictionary lookup.
            solarDataPoints.Clear();
            
            string seasonalRatesPeak = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaRatePlancCode ?? "";
            string peaktopeak = "";
                if (seasonalRatesPeak.Equals("E-32L SP"))
            {
                peaktopeak = DataDictionary.GetShortSiteCoreDescription("USG_LBL_REM");
            }
            else
            {
                peaktopeak = DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP");
            }
            // Produced and used totals are dropped when they begin with "-1.00", the formatted -1
            // placeholder.
            if (!string.IsNullOrWhiteSpace(txtTotalProducedVal) && !txtTotalProducedVal.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(txtTotalProducedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTL_PRO"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(txtTotalUsedVal) && !txtTotalUsedVal.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(txtTotalUsedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTLUSG"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textView1) && !textView1.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(textView1, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073B1", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textView2) && !textView2.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(textView2, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#5DA942", null, null, null));
            }
            if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(textOvernightPeak, "Overnight", "#591A8E", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(otherPeak) && !otherPeak.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new DataPoint(otherPeak, peaktopeak, "#f47b20", null, null, null));
            }
            // The peak demand card appears whenever the session value is non-empty. This uses
            // IsNullOrEmpty, whereas the plain usage grid uses IsNullOrWhiteSpace.
            if (!string.IsNullOrEmpty(Session.PeakIntervalDemand))
            {
                solarDataPoints.Add(new DataPoint(peakIntervalDemand, Constants.UsageStory.PeakHourUsage + "\n" + Session.PeakIntervelTimeLine, "#f47b20", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00") && isMissing)
            {
                solarDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATEDMISSING_SELECTED"), estimatedAmountVal, "#dcdcdc", null, null, DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED")));
            }
            else if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00"))
            {
                solarDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATED_SELECTED"), estimatedAmountVal, "#dcdcdc", null, null, null));
            }
            else if (isMissing)
            {
                solarDataPoints.Add(new DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_MISSING_SELECTED"), DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED"), "#ffffff", null, null, null));
            }
            // The adapter gets the list instance that the next call clears and refills.
            solarGridViewAdapter.UpdateData(solarDataPoints);
        }

        private int GetScreenWidth()
        {
            // Falls back to the MAUI main display width when Android Resources or its display
            // metrics are unavailable. Both sources give pixels, and callers divide the result by
            // barWidth.
            if(Resources == null || Resources.DisplayMetrics == null)
            {
                return (int)DeviceDisplay.MainDisplayInfo.Width;
            }
            else
            {
                return Resources.DisplayMetrics.WidthPixels;
            }
        }

        private bool IsFullOrPartialEstimatedReadPresent(DailyRatePlansUsage intervalData)
        {
            // True when any one of the four estimated parts is present, even if its value is zero,
            // so a partly estimated interval counts as estimated.
            return intervalData.OnPeakEstimated != null || intervalData.OffPeakEstimated != null || intervalData.OtherPeakEstimated != null || intervalData.OvernightPeakEstimated != null;
        }

        private bool IsFullOrPartialMissingReadPresent(DailyRatePlansUsage intervalData)
        {
            // Missing reads are taken only from the record's own IsMissing flag.
            return intervalData.IsMissing;
        }

        private bool IsEnergyFrom()
        {
            // Direction rule. Without a production meter, option "1" gives false and option "0"
            // gives true. With one, option "1" gives true and option "0" gives false. The result
            // picks which Session cache and loaded flag apply, and it is sent as IsEnergyFrom in
            // the request.
            bool isEnergyFrom;
            if (selectedFilterTypes.Id.Equals("1"))
            {
                isEnergyFrom = !string.IsNullOrEmpty(Utils.GetProdMeterNumber());
            }
            else
            {
                isEnergyFrom = string.IsNullOrEmpty(Utils.GetProdMeterNumber()) ? true : false;
            }
            
            return isEnergyFrom;
        }

        private void ScrollView_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            // Any scroll of either container closes the tooltip.
            CloseDailyToolTip();
        }

        private void InitializeBackgroundChart(double yAxisMaxValue)
        {
            // Builds a second chart with the same bars and stacking but all layers in white, with
            // a visible value axis and no behaviors, in the second container. It runs right after
            // InitializeStackedChart and reassigns the shared chart, series and monthResults
            // fields, so those fields end up pointing to this chart.
            horizScrollView.ScrollX = 0;
            List<StackedGraphDataPoint> dataPoints = new List<StackedGraphDataPoint>();
            double currentMaxCount = 0;
            if (dataUsage != null)
            { 
                foreach (var item in dataUsage)
                {
                    if (item != null && item.Total > currentMaxCount)
                    {
                        currentMaxCount = item.Total;
                    }
                }
                foreach (var item in dataUsage)
                {
                // Same Value5 padding as in the front chart. Because Total excludes Value5,
                // recomputing it over the same entries gives the same filler values.
                if(currentMaxCount!=0 && item!=null)
                {
                     if (item.Total < currentMaxCount)
                    {
                        item.Value5 = currentMaxCount - item.Total;
                    }
                    } else if(item != null){
                        item.Value5 = 10;
                    }
                }
            }
            chartView = new RadCartesianChartView(Context);
            // Removes the previous background chart so this container holds exactly one chart
            // after each render.
            linearLayout1Dummy.RemoveAllViews();
            chartView.RefreshDrawableState();
            chartView.EmptyContent = "";
            // add series
            GraphWidth();
            barSeries = new BarSeries();
            barSeries1 = new BarSeries();
            barSeriesOvernight = new BarSeries();
            barSeries2 = new BarSeries();
            barSeries3 = new BarSeries();
            barSeries4 = new BarSeries();
            emptyBarSeries = new BarSeries();

            monthResults = new Java.Util.ArrayList();
            var yMaxValue = yAxisMaxValue;
            var extraAmountForEmpty = (double)0;
            if (dataUsage != null)
            {
                foreach (var item in dataUsage)
                {
                    if (item != null && yMaxValue != 0)
                    {
                        var result = item.Value0 + item.Value1 + item.Value2 + item.Value3 + item.Value4 + item.Value5 + item.ValueOvernightPeak;
                        extraAmountForEmpty = (yMaxValue - result) / 2;
                    }
                    if (item != null && !string.IsNullOrEmpty(item.Label1))
                    {
                        monthResults.Add(new GraphResult(item.Label1, item.Value0, item.Value1, item.ValueOvernightPeak, item.Value2, item.Value3, item.Value4, item.Value5, item.Label1, item.Name0, item.IsMissingRead, item.Total, extraAmountForEmpty));
                    }
                }
            }

            // create x axis.
            CategoricalAxis axisCategorical = new CategoricalAxis();
            // create y axis.
            LinearAxis axisLinear = new LinearAxis();

            int colorIndex = 0;
            var palette = chartView.Palette.ClonePalette();
            PaletteEntry entry = palette.GetEntry("Bar");

            //===============OFF PEAK=====================
            var entryInvi = palette.GetEntry("Bar", colorIndex);
            // Every layer's fill, stroke and selected colors are white, so only the axes of this
            // chart are seen against a white background.
            int ColorValInvi = System.Drawing.Color.White.ToArgb();
            int OutLineColorInvi = System.Drawing.Color.White.ToArgb();
            entryInvi.Fill = ColorValInvi;
            entryInvi.Stroke = OutLineColorInvi;
            entryInvi.StrokeWidth = 0;
            barSeries.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries.LegendTitle = "Value0";
            barSeries.CategoryBinding = new GraphDataBinding("Label");
            barSeries.ValueBinding = new GraphDataBinding("Value0");
            barSeries.SelectedFillColor = System.Drawing.Color.White.ToArgb(); ;
            barSeries.SelectedStrokeColor = System.Drawing.Color.White.ToArgb(); ;
            barSeries.SelectedStrokeWidth = 0;
            barSeries.Data = monthResults;

            chartView.Series.Add(barSeries);
            colorIndex = colorIndex + 1;

            //===============ON PEAK=====================
            var entrySearsDC = palette.GetEntry("Bar", colorIndex);
            int ColorValSears = System.Drawing.Color.White.ToArgb();
            int OutLineColorSears = System.Drawing.Color.White.ToArgb();
            entrySearsDC.Fill = ColorValSears;
            entrySearsDC.Stroke = OutLineColorSears;
            entrySearsDC.StrokeWidth = 0;

            barSeries1.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries1.LegendTitle = "Value1";
            barSeries1.CategoryBinding = new GraphDataBinding("Label");
            barSeries1.ValueBinding = new GraphDataBinding("Value1");
            barSeries1.SelectedFillColor = System.Drawing.Color.White.ToArgb(); ;
            barSeries1.SelectedStrokeColor = System.Drawing.Color.White.ToArgb(); ;
            barSeries1.SelectedStrokeWidth = 0;
            barSeries1.Data = monthResults;
            chartView.Series.Add(barSeries1);
            colorIndex = colorIndex + 1;

            //===============OVERNIGHT PEEK=====================
            var entryOverNight = palette.GetEntry("Bar", colorIndex);
            int ColorValOverNight = System.Drawing.Color.White.ToArgb();
            int OutLineColorOverNight = System.Drawing.Color.White.ToArgb();
            entryOverNight.Fill = ColorValOverNight;
            entryOverNight.Stroke = OutLineColorOverNight;
            entryOverNight.StrokeWidth = 0;

            barSeriesOvernight.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
            barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
            barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
            barSeriesOvernight.SelectedFillColor = System.Drawing.Color.White.ToArgb(); ;
            barSeriesOvernight.SelectedStrokeColor = System.Drawing.Color.White.ToArgb(); ;
            barSeriesOvernight.SelectedStrokeWidth = 0;
            barSeriesOvernight.Data = monthResults;
            chartView.Series.Add(barSeriesOvernight);
            colorIndex = colorIndex + 1;

            //===============OTHER PEEK=====================
            var entryec42 = palette.GetEntry("Bar", colorIndex);
            int ColorVaec42 = System.Drawing.Color.White.ToArgb();
            int OutLineColorec42 = System.Drawing.Color.White.ToArgb();
            entryec42.Fill = ColorVaec42;
            entryec42.Stroke = OutLineColorec42;
            entryec42.StrokeWidth = 0;

            barSeries2.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries2.LegendTitle = "Value2";
            barSeries2.CategoryBinding = new GraphDataBinding("Label");
            barSeries2.ValueBinding = new GraphDataBinding("Value2");
            barSeries2.SelectedFillColor = System.Drawing.Color.White.ToArgb();  ;
            barSeries2.SelectedStrokeColor = System.Drawing.Color.White.ToArgb();  ;
            barSeries2.SelectedStrokeWidth = 0;
            barSeries2.Data = monthResults;
            chartView.Series.Add(barSeries2);
            colorIndex = colorIndex + 1;

            //===============Missing Read Gray=====================
            var entrylight = palette.GetEntry("Bar", colorIndex);
            int ColorVallight = System.Drawing.Color.White.ToArgb();
            int OutLineColorlight = System.Drawing.Color.White.ToArgb();
            entrylight.Fill = ColorVallight;
            entrylight.Stroke = OutLineColorlight;
            entrylight.StrokeWidth = 0;

            barSeries3.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries3.LegendTitle = "Value4";
            barSeries3.CategoryBinding = new GraphDataBinding("Label");
            barSeries3.ValueBinding = new GraphDataBinding("Value4");
            barSeries3.SelectedFillColor = System.Drawing.Color.White.ToArgb(); ;
            barSeries3.SelectedStrokeColor = System.Drawing.Color.White.ToArgb();
            barSeries3.SelectedStrokeWidth = 0;
            barSeries3.Data = monthResults;
            chartView.Series.Add(barSeries3);
            colorIndex = colorIndex + 1;

            //===============Missing Read White=====================
            var exit5 = palette.GetEntry("Bar", colorIndex);
            exit5.Fill = System.Drawing.Color.White.ToArgb();
            exit5.Stroke = System.Drawing.Color.White.ToArgb();
            exit5.StrokeWidth = 0;

            barSeries4.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            barSeries4.LegendTitle = "Value5";
            barSeries4.CategoryBinding = new GraphDataBinding("Label");
            barSeries4.ValueBinding = new GraphDataBinding("Value5");
            barSeries4.SelectedFillColor = System.Drawing.Color.White.ToArgb();
            barSeries4.SelectedStrokeColor = System.Drawing.Color.White.ToArgb();
            barSeries4.SelectedStrokeWidth = 0;
            barSeries4.Data = monthResults;
            chartView.Series.Add(barSeries4);
            colorIndex = colorIndex + 1;

            //===============empty=====================
            var e1 = palette.GetEntry("Bar", colorIndex);
            e1.Fill = System.Drawing.Color.White.ToArgb();
            e1.Stroke = System.Drawing.Color.White.ToArgb();
            e1.StrokeWidth = 0;

            emptyBarSeries.CombineMode = global::Com.Telerik.Widget.Chart.Engine.Series.Combination.ChartSeriesCombineMode.Stack;
            emptyBarSeries.LegendTitle = "EmptyBar";
            emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
            emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
            emptyBarSeries.SelectedFillColor = System.Drawing.Color.White.ToArgb();
            emptyBarSeries.SelectedStrokeColor = System.Drawing.Color.White.ToArgb();
            emptyBarSeries.SelectedStrokeWidth = 0;
            emptyBarSeries.Data = monthResults;
            chartView.Series.Add(emptyBarSeries);

            chartView.Palette = palette;


            // The category axis line is drawn on this chart, while its tick labels end up
            // transparent.
            chartView.HorizontalAxis = axisCategorical;
            axisCategorical.LabelTextColor = System.Drawing.Color.Black.ToArgb();
            axisCategorical.GapLength = 0.4f;
            axisCategorical.LabelMargin = 25;
            axisCategorical.ShowLine = true;
            // This later assignment replaces the black label color set just above, so the category
            // labels are invisible here and readable only on the front chart.
            axisCategorical.LabelTextColor = System.Drawing.Color.FromArgb(0, 0, 0, 0).ToArgb();
            chartView.VerticalAxis = axisLinear;
            axisLinear.LabelTextColor = System.Drawing.Color.Black.ToArgb();
            axisLinear.LabelFormat = "%.0f";
            // The value axis keeps black labels with a 25 px margin. The front chart hides its
            // value axis.
            axisLinear.LabelMargin = 25;
            if (dataUsage != null && dataUsage.Count < 40)
            {
                axisLinear.MajorStep = 1;
            }
            linearLayout1Dummy.AddView(chartView);
        }

        

        private void GetData(string selectedDate)
        {
            // A non-empty value must be in yyyy-MM-dd form, or ParseExact throws a
            // FormatException. Without a value, the day defaults to yesterday's date on the
            // device.
            if (!selectedDate.Equals(""))
            {
                Session.CurrentDate = DateTime.ParseExact(selectedDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            else
            {
                Session.CurrentDate = DateTime.Now.Date.AddDays(-1);
            }
            // Before 8 in device local time, no request is made. The before-8 message is shown
            // over an empty chart of hour-labelled placeholder bars.
            if (DateTime.Now.Hour < 8)
            {
                dailyViewLoader.Visibility = ViewStates.Gone;
                dailyScrollView.Visibility = ViewStates.Visible;
                nodatabeforetime.Visibility = ViewStates.Visible;
                noDataResponse.Visibility = ViewStates.Invisible;
                linearLayoutInvi.Visibility = ViewStates.Invisible;
                
                var screenWidth = GetScreenWidth();
                // dataUsage is not cleared here. A new view starts with an empty list, so the
                // placeholders are the only bars.
                SetEmptyBarsIfLessData(0, (screenWidth / barWidth));
                InitializeStackedChart(0);
                InitializeBackgroundChart(0);
            }
            else
            {
                nodatabeforetime.Visibility = ViewStates.Invisible;
                noDataLinear.Visibility = ViewStates.Invisible;
                linearLayoutInvi.Visibility = ViewStates.Invisible;
                
                CheckAndLoadData();
            }
        }

        private void CheckAndLoadData()
        {
            // The cache is trusted only for the same date, using the loaded flag for the direction
            // IsEnergyFrom picks. Otherwise the loader is shown and the interval command runs with
            // display type "D", the date as yyyy-MM-dd, the direction and IsBillAvailable "True".
            var isEnergyFrom = IsEnergyFrom();
            if (Session.DailyIntervalUsageCachedDate.CompareTo(Session.CurrentDate) == 0)
            { 
                if ((isEnergyFrom && Session.IsDailyIntervalUsageFromApiLoaded)
                    || (!isEnergyFrom && Session.IsDailyIntervalUsageToApiLoaded))
                {
                    // Renders straight from the cache by calling the collection-changed handler
                    // directly. That handler ignores its sender and arguments, so nulls are safe
                    // to pass.
                    BillsDetailsCollectionChanged(null, null);
                }
                else
                {
                    dailyViewLoader.Visibility = ViewStates.Visible;
                    dailyScrollView.Visibility = ViewStates.Gone;
                    BillAndIntervalUsageViewModel.GetIntervalUsageDetailsnCommand.Execute(new Dictionary<string, string> {
                        {
                            "DisplayType", "D"
                        },
                        {
                            "BillDate", Session.CurrentDate.ToString("yyyy-MM-dd")
                        },
                        {
                            "IsEnergyFrom", isEnergyFrom ? "true" : "false"
                        },
                        {
                            "IsBillAvailable", "True"
                        }
                    });
                }
            }
            else
            {
                dailyViewLoader.Visibility = ViewStates.Visible;
                dailyScrollView.Visibility = ViewStates.Gone;
                // On a new date, both direction caches and both loaded flags are cleared before
                // the new date is stored. A later switch of direction then cannot show the other
                // direction's data from the old date.
                Session.IsDailyIntervalUsageFromApiLoaded = false;
                Session.IsDailyIntervalUsageToApiLoaded = false;
                Session.DailyIntervalUsageFromResponseCache.Clear();
                Session.DailyIntervalUsageToResponseCache.Clear();
                Session.DailyIntervalUsageCachedDate = Session.CurrentDate;
                BillAndIntervalUsageViewModel.GetIntervalUsageDetailsnCommand.Execute(new Dictionary<string, string> {
                    {
                        "DisplayType", "D"
                    },
                    {
                        "BillDate", Session.CurrentDate.ToString("yyyy-MM-dd")
                    },
                    {
                        "IsEnergyFrom", isEnergyFrom ? "true" : "false"
                    },
                    {
                        "IsBillAvailable", "True"
                    }
                });
            }
            // A null list, empty list or unmatched agreement makes the type "" or null, which
            // counts as not E-COMM. Only non-E-COMM accounts request billing reads, and only once,
            // while Session says they are not loaded.
            string type = Session.SAID == null || Session.SASpDetails == null || Session.SASpDetails.Count == 0 ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaTypeCode;
            if (type != "E-COMM")
            {
                if (!Session.IsBillingReadUsageApiLoaded)
                {
                    BillReadUsageViewModel.GetBillingReadUsageCommand.Execute(null);
                }
            }
        }

        private void BillsDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The gate for non-E-COMM accounts: nothing is drawn until billing reads have loaded
            // or their view model has reported an error. Both of those events call this method
            // again, so a render held here is retried.
            string currentType = Session.SAID == null || Session.SASpDetails == null || Session.SASpDetails.Count == 0 ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaTypeCode;
            if (currentType != "E-COMM")
            {
                if (!Session.IsBillingReadUsageApiLoaded)
                {
                    if (BillReadUsageViewModel.ErrorResponse.Count == 0)
                    {
                        return;
                    }
                }
            }
            var isEnergyFrom = IsEnergyFrom();
            var intervalUsageDataCollection = new ObservableCollection<IntervalUsageModelResponse>();
            // With no loaded cache for the current direction, the method leaves the loader or
            // current view as it is.
            if ((isEnergyFrom && Session.IsDailyIntervalUsageFromApiLoaded) 
                || (!isEnergyFrom && Session.IsDailyIntervalUsageToApiLoaded))
            {
                if (isEnergyFrom && Session.IsDailyIntervalUsageFromApiLoaded)
                {
                    intervalUsageDataCollection = Session.DailyIntervalUsageFromResponseCache;
                }
                else if (!isEnergyFrom && Session.IsDailyIntervalUsageToApiLoaded)
                {
                    intervalUsageDataCollection = Session.DailyIntervalUsageToResponseCache;
                }
                if (intervalUsageDataCollection.Count > 0)
                {
                    nodatabeforetime.Visibility = ViewStates.Invisible;
                    noDataLinear.Visibility = ViewStates.Invisible;
                    noDataResponse.Visibility = ViewStates.Invisible;
                    if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
                    {
                        linearLayoutInvi.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        linearLayoutInvi.Visibility = ViewStates.Invisible;
                    }
                    
                    // Only the first response of the cache is used.
                    var CurrentModelResponse = intervalUsageDataCollection[0];

                    // Both lists are cleared before SetGraphDataPoints refills them, so a cached
                    // re-render does not add the same bars again.
                    dataUsage.Clear();
                    DailyBills.Clear();
                    IList<DailyRatePlansUsage> Dailydetails = CurrentModelResponse.IntervalUsageModelResponseDataObj.DailyRatePlansUsage;

                    if (Dailydetails != null && Dailydetails.Count > 0)
                    {
                        SetGraphDataPoints(Dailydetails);
                    }
                    else
                    {
                        nodatabeforetime.Visibility = ViewStates.Invisible;
                        noDataResponse.Visibility = ViewStates.Visible;
                    }

                    // -1 is the shared placeholder for "no value". If there are no records, every
                    // value below stays -1 except the used total, which is handled separately.
                    float totalUsedTilldate = -1, onPeakEnergyChargeVal = -1, overnightPeakVal = -1, otherPeakVal = -1, estimateAmountTilldate = -1, totalUsedProdTilldate = -1;

                    if (DailyBills != null && DailyBills.Count > 0)
                    {
                        // The last argument tells the helper whether a production meter number
                        // exists. Items 1 to 7 of the returned tuple are assigned to the variables
                        // exactly as written below.
                        var total = Utils.CaluculateSumForUsageView(DailyBills, null, null, Constants.UsageViewType.Daily, !string.IsNullOrEmpty(Utils.GetProdMeterNumber()));

                        totalUsedTilldate = total.Item2;
                        onPeakEnergyChargeVal = total.Item3;
                        estimateAmountTilldate = total.Item7;
                        otherPeakVal = total.Item4;
                        overnightPeakVal = total.Item6;
                        // The response's CurrentTotalUsage is preferred when present. Item1 of the
                        // helper's tuple is used only as the fallback.
                        totalUsedProdTilldate = CurrentModelResponse.IntervalUsageModelResponseDataObj.CurrentTotalUsage != null ? (float)(decimal)CurrentModelResponse.IntervalUsageModelResponseDataObj.CurrentTotalUsage : total.Item1;
                        
                        // A negative value in totalUsedTilldate also forces onPeakEnergyChargeVal
                        // to the -1 placeholder, so that card is dropped by the "-1.00" checks as
                        // well.
                        if (totalUsedTilldate < 0) 
                        {
                            onPeakEnergyChargeVal = -1;
                        }
                    }
                    // Day-level values always use the USG_LBL_KWH text, while a single selected
                    // interval uses the label chosen by the filter.
                    var USG_LBL = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                    totalUsageKwh.Text = totalUsedProdTilldate > 0 ? Utils.TrimFloatTo2DecimalPlaceString(totalUsedProdTilldate) : "0.00";
                    txtKwhunits.Text = USG_LBL;
                    strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(overnightPeakVal) + USG_LBL;
                    // A total that is not positive is replaced by the literal "-1.00", which both
                    // Reload methods skip. A day with no usage total therefore shows no total
                    // card.
                    strTxtTotalUsedVal = totalUsedProdTilldate > 0 ? Utils.TrimFloatTo2DecimalPlaceString(totalUsedProdTilldate) + USG_LBL : "-1.00";
                    strTextView2 = Utils.TrimFloatTo2DecimalPlaceString(onPeakEnergyChargeVal) + USG_LBL;
                    strTextView1 = Utils.TrimFloatTo2DecimalPlaceString(totalUsedTilldate) + USG_LBL;
                    strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(otherPeakVal) + USG_LBL;
                    strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(estimateAmountTilldate) + USG_LBL;

                    strTextOnPeak = Utils.TrimFloatTo2DecimalPlaceString(totalUsedTilldate) + USG_LBL;
                    strTextOffPeak = Utils.TrimFloatTo2DecimalPlaceString(onPeakEnergyChargeVal) + USG_LBL;
                    strTextOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(otherPeakVal) + USG_LBL;
                    strTextOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(estimateAmountTilldate) + USG_LBL;
                    var screenWidth = GetScreenWidth();
                    // Padding is based on the real bar count, while the chart initializers then
                    // draw dataUsage including any placeholders. Both charts are first drawn with
                    // an axis maximum of 0.
                    SetEmptyBarsIfLessData(DailyBills.Count, (screenWidth / barWidth));
                    InitializeStackedChart(0);
                    InitializeBackgroundChart(0);

                    // A new 500 ms timer replaces any earlier one. Its single tick redraws both
                    // charts using the axis maximum computed by the drawing just made.
                    aTimer?.Stop();
                    aTimer = new System.Timers.Timer();
                    aTimer.Interval = 500;
                    aTimer.Elapsed += OnTimedEvent;
                    aTimer.AutoReset = true;
                    aTimer.Enabled = true;

                    // Day-level peak demand always uses the USG_LBL_KWTITLE label. The cards are
                    // reloaded without status arguments, so no estimated or missing card appears
                    // until a bar is tapped.
                    string peakIntervalDemand = Session.PeakIntervalDemand + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                    ReloadInviDataPoints(strTextOnPeak, strTxtTotalUsedVal, strTextOffPeak, strTextOtherPeak, strTextOvernightPeak, peakIntervalDemand);

                    ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, peakIntervalDemand);

                    dailyViewLoader.Visibility = ViewStates.Gone;
                    dailyScrollView.Visibility = ViewStates.Visible;
                }
            }
        }

        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // Disabled first so that AutoReset does not tick again; the redraw happens once per
            // render. Elapsed runs on a thread-pool thread, so the chart work is posted to the
            // main thread.
            aTimer.Enabled = false;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Reads the maximum of the value axis that the first drawing calculated, by
                    // reflection, from the chart drawn last. Passing it in lets
                    // extraAmountForEmpty be computed. Failures, for example after the fragment is
                    // detached, are swallowed.
                    var distancedy = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
                    var ymax = Convert.ToDouble(distancedy.GetType().GetProperty("Maximum").GetValue(distancedy, null));
                    InitializeStackedChart(ymax);
                    InitializeBackgroundChart(ymax);
                }
                catch (System.Exception)
                {
                }

            });

        }

        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // On an interval error, the day's data is dropped and the loader is replaced by an
            // empty placeholder chart, with the no-data state set from the first error string.
            if (BillAndIntervalUsageViewModel == null)
            {
                return;
            }
            ObservableCollection<string> error = BillAndIntervalUsageViewModel.ErrorResponse;

            if (error != null && error.Count > 0)
            {
                if (DailyBills != null)
                {
                    DailyBills.Clear();
                }
                if (dataUsage != null)
                {
                    dataUsage.Clear();
                }
                if (dailyViewLoader != null)
                {
                    dailyViewLoader.Visibility = ViewStates.Gone;
                }
                if (dailyScrollView != null)
                {
                    dailyScrollView.Visibility = ViewStates.Visible;
                }
                if (nodatabeforetime != null)
                {
                    nodatabeforetime.Visibility = ViewStates.Invisible;
                }
                if (linearLayoutInvi != null)
                {
                    linearLayoutInvi.Visibility = ViewStates.Invisible;
                }
                var screenWidth = GetScreenWidth();
                SetEmptyBarsIfLessData(0, (screenWidth / barWidth));
                InitializeStackedChart(0);
                InitializeBackgroundChart(0);

                // Only the first error string is examined, since both paths break. If it is
                // non-empty and equals the 500/503 code or the dictionary's no-internet text, it
                // goes to the host and the no-data panel stays hidden. Any other first value,
                // including an empty one, shows the no-data panel.
                foreach (string item in error)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if(item.Equals(Constants.ErrorCodes.errorFor500And503) || item.Equals(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET")))
                        {
                            if (noDataLinear != null)
                            {
                                noDataLinear.Visibility = ViewStates.Invisible;
                            }
                            if (errorMsgCallback != null)
                            {
                                errorMsgCallback.ErrorMsg(item);
                            }
                            break;
                        }
                    }
                    if (noDataLinear != null)
                    {
                        noDataLinear.Visibility = ViewStates.Visible;
                    }
                    break;
                }
            }
        }

        private void BillReadUsageServiceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // New readings trigger a render attempt only once the session flag says billing reads
            // are loaded, which is the condition the render gate checks.
            if (Session.IsBillingReadUsageApiLoaded)
            {
                BillsDetailsCollectionChanged(null, null);
            }
        }

        private void ErrorOccurredForBillReadUsage(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Any billing-read error lets the render proceed, since the gate in
            // BillsDetailsCollectionChanged passes once this error collection is not empty.
            ObservableCollection<string> error = BillReadUsageViewModel.ErrorResponse;

            if (error != null && error.Count > 0)
            {
                BillsDetailsCollectionChanged(null, null);
            }
        }

        /// <summary>
        /// Checked Change event for the filter types check box
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event</param>
        void CheckedChangeEvent(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The checkbox acts as a dropdown toggle: checked shows the list of other options, and
            // unchecked removes it from the layout.
            if (cbFilterTypes.Checked)
            {
                rvFilterTypes.Visibility = ViewStates.Visible;
            }
            else
            {
                rvFilterTypes.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Setting notifications callback 
        /// </summary>
        /// <param name="callback">The callback to set</param>
        public void SetFragmentCallback(IUsageErrorMessage callback)
        {
            // Must be called before OnCreateView for a preselected day to be honored and for
            // banners and error messages to reach the host.
            this.errorMsgCallback = callback;
        }

        public void OrientationChangedToLandscape(bool isTrue)
        {
            // In landscape, the selected-interval time header is removed from the layout. In
            // portrait it is shown again. Calls made before the view exists do nothing.
            if (isTrue)
            {
                if (monthlyDate != null)
                {
                    monthlyDate.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (monthlyDate != null)
                {
                    monthlyDate.Visibility = ViewStates.Visible;
                }
            }
        }

        public void ResetDate1()
        {
            // Returns to yesterday. dataUsage is cleared before reloading so a cached render does
            // not append to the old bars. The date field is updated after the load has started.
            dataUsage.Clear();
            
            Session.CurrentDate = DateTime.Now.Date.AddDays(-1);
            CheckAndLoadData();
            fromDate.Text = Session.CurrentDate.ToString("MM/dd/yyyy").Replace("-", "/");
        }

        public void SendMultiDate(List<DateTime> dateTimes)
        {
            // Only the first date in the list is used, so the list must hold at least one element.
            // The interval header is cleared because no bar of the new day is selected yet.
            monthlyDate.Text = "";
            fromDate.Text = dateTimes[0].ToString("MM/dd/yyyy").Replace("-", "/");
            Session.CurrentDate = dateTimes[0];
            dataUsage.Clear();
            CheckAndLoadData();
        }

        public void CloseDailyToolTip()
        {
            // Public so that other classes can close the tooltip. It does nothing before the first
            // chart has been built.
            if (ttBehavior != null)
            {           
                ttBehavior.Close();
            }
        }
    }
}
