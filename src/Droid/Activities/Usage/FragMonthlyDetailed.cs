/*
 * Shows a billing cycle's daily energy usage as a stacked bar chart and a totals grid that
 * switches to one day's breakdown when a bar is tapped. Becoming visible runs GetLatestData, whose
 * loaders either reuse a Session cache or run the view model command; on success
 * BillsDetailsCollectionChanged copies the days into tempMonthlyBills. A Display method filters
 * them into monthlyBills for the current, previous or picked window, and SetMonthlyBillData fills
 * the grids and dataUsage and builds a colored chart plus a white twin. A one-shot timer then
 * rebuilds both charts once the axis maximum can be read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Icu.Text;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Palettes;
using Garmenix.Com.Droid;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Usage;
using Garmenix.Com.ViewModels.Usage;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Color = Android.Graphics.Color;
using Bitmap = Android.Graphics.Bitmap;
using ChartDataPoint = Com.Telerik.Widget.Chart.Engine.DataPoints.DataPoint;

namespace Garmenix.Com.Droid.Activities.Usage
{
    /// <summary>
    /// Also serves as the MonthlyDatePicker callback: the date icon handler hands this instance to
    /// the picker, and the picked range comes back through Dateselection. Errors and banners go to
    /// the host through errorMsgCallback, which SetFragmentCallback supplies.
    /// </summary>
    public class FragMonthlyDetailed : BaseFragment, MonthlyDatePicker.FragmentCallBack
    {
        /// <summary>
        /// Start and end of a range picked in MonthlyDatePicker, index 0 then index 1.
        /// Dateselection sets it and ResetDate empties it. DisplayManualDateData reads it only when
        /// isDateManuallySelected is true, and Dateselection sets that flag in the same step as
        /// this list.
        /// </summary>
        private List<DateTime> manuallySelectedDateTimes;
        /// <summary>
        /// Set by SetGraphDataPoints while it walks the displayed days, and read by ShowInfoBanner
        /// to choose the banner text. Both flags are cleared at the start of every walk, so they
        /// describe only the current window.
        /// </summary>
        private bool isEstimatedReadPresent;
        /// <summary>
        /// A missing read dated today does not set this flag; see SetGraphDataPoints.
        /// </summary>
        private bool isMissingReadPresent;
        /// <summary>
        /// View modes. BillsDetailsCollectionChanged checks the manual flag first, then the
        /// previous-cycle flag, and otherwise shows the current cycle. Both arrow handlers and
        /// ResetDate clear the manual flag, and Dateselection sets it while clearing the
        /// previous-cycle flag, so after any of those handlers at most one of the two is true.
        /// </summary>
        private bool isDateManuallySelected;
        private bool isPreviousBillingCycleSelected;
        /// <summary>
        /// Gate the temperature row in the invi and solar grids. A bar selection sets both to true
        /// before the detail grids are rebuilt, and the arrow handlers set both to false, so after
        /// switching cycles the summary grids omit temperature until a bar is tapped.
        /// </summary>
        private bool linearTempShow;
        private bool solarTempShow;
        /// <summary>
        /// Last formatted grid values. SetMonthlyBillData and the two ShowDetails methods each
        /// overwrite only some of them, so a reload can pass strings left over from an earlier
        /// call.
        /// </summary>
        private string strTextView1, strOtherPeak, strTxtTotalProducedVal, strTxtTotalUsedVal, strAvgTemperature, strTextView2, strTextOnPeak, strTextOtherPeak, strTextOvernightPeak, strOvernightPeak, strTextOffPeak, strTextAvgTemp;
        /// <summary>
        /// Days shown in the chart and grids: a date-filtered subset of tempMonthlyBills that each
        /// Display method rebuilds. The selection handler also searches it to map a tapped bar
        /// label back to its day.
        /// </summary>
        private ObservableCollection<UsageByToDate> monthlyBills { get; set; }
        /// <summary>
        /// Every day copied from the loaded cache or caches before filtering. DisplayManualDateData
        /// replaces it with previous-cycle rows followed by latest-cycle rows.
        /// </summary>
        private ObservableCollection<UsageByToDate> tempMonthlyBills { get; set; }
        /// <summary>
        /// Static, so the instance created in the latest OnCreate is the one all instances of this
        /// fragment execute commands on. Its two collections drive BillsDetailsCollectionChanged
        /// and ErrorOccurredCollectionChanged.
        /// </summary>
        private static IntervalUsageViewModelDetails BillAndMonthlyIntervalUsageViewModel { get; set; }
        private ISharedPreferences sharedPreferences;
        /// <summary>
        /// One row per chart category: the displayed days in the order of monthlyBills, plus
        /// padding rows from SetEmptyBarsIfLessData. The chart builders also write Value5 into
        /// these rows, so the rows change after creation.
        /// </summary>
        private List<StackedGraphDataPoint> dataUsage;
        private TextView totalUsageKwh, monthlyDate, fromDate, toDate, tvDisclaimer;
        private ImageView selDateIcon, monthlyLeft, monthlyRight;
        private SwipeFragmentPagerAdapter adapterMonthly;
        private Button btnGotIt;
        /// <summary>
        /// Holds the filter options that are not selected. The selected one lives in
        /// selectedFilterTypes and appears as the checkbox text. Every call made from this class
        /// leaves exactly one entry here.
        /// </summary>
        private List<FilterTypes> ltFilterTypes;
        private FilterTypes selectedFilterTypes;
        private UsageFilterTypesAdapter filterTypesAdapter;
        private CheckBox cbFilterTypes;
        private RecyclerView rvFilterTypes;
        private RecyclerView.LayoutManager layoutManager;
        private GridView inviGridViewDataPoints;
        private GridView solarGridViewDataPoints;
        private List<DataPoint> inviDataPoints;
        private List<DataPoint> solarDataPoints;
        private GridViewAdapter inviGridViewAdapter;
        private GridViewAdapter solarGridViewAdapter;
        private RelativeLayout relativeLayout, rlChartParentDummy;
        private ScrollView monthlyScrollView;
        private HorizontalScrollView monthlyHorizScrollView, monthlyHorizScrollViewDummy;
        private LinearLayout noDataLinear, noDataResponse, linearLayoutUsageSolar, linearLayoutInvi, llFilterTypes, monthlyViewLoader, 
            linearLayout1, linearLayout1Dummy;
        private TabLayout tabLayout;
        private AndroidX.ViewPager.Widget.ViewPager swipeViewPager;
        private IUsageErrorMessage errorMsgCallback;
        /// <summary>
        /// Java list of GraphResult rows, bound as Data to every series of the chart being built.
        /// Each builder creates a fresh list, so after a build the field holds the dummy chart's
        /// list.
        /// </summary>
        private Java.Util.ArrayList monthResults;
        /// <summary>
        /// Holds the chart created most recently. Every caller runs InitializeDummyStackedChart
        /// right after InitializeStackedChart, so once a build finishes this refers to the white
        /// twin chart. Both the selection handler and OnTimedEvent read the vertical axis range
        /// from it.
        /// </summary>
        private RadCartesianChartView chartView = null;
        /// <summary>
        /// Each builder overwrites these fields the same way, so after a build they belong to the
        /// dummy chart. The colored chart keeps its own series in its Series collection.
        /// </summary>
        private BarSeries barSeries, barSeries1, barSeriesOvernight, barSeries2, barSeries3, barSeries4, emptyBarSeries;
        private ChartSelectionBehavior selectionBehavior = null;
        /// <summary>
        /// Belongs only to the colored chart, because the dummy builder creates no tooltip. Every
        /// close call in this class targets it.
        /// </summary>
        private MonthlyUsageToolTipBehavior ttBehavior = null;
        /// <summary>
        /// Static one-shot timer that triggers the second chart build.
        /// BillsDetailsCollectionChanged stops the previous timer before replacing it, so only the
        /// newest load schedules a rebuild.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// Public and static. The selection handler first stores the vertical axis maximum here and
        /// then overwrites it with a pixel offset computed for the tooltip, so after a tap it holds
        /// that offset rather than an axis value. OnTimedEvent uses a local of the same name and
        /// leaves this field unchanged.
        /// </summary>
        public static double yMaxValue = 0;
        /// <summary>
        /// Pixel width given to each bar. Dividing the screen width by it gives how many bars fit:
        /// a 1080 px screen fits 1080 / 200 = 5 with integer division.
        /// </summary>
        private int barWidth = 200;
        /// <summary>
        /// Extra pixels added to the chart width once the bars overflow the screen; see GraphWidth.
        /// </summary>
        private int chartExtraWidth = 25;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Creates a fresh view model on every creation and assigns it to the static property.
            // The handlers are attached here rather than in OnCreateView, so they are wired once
            // per fragment instance even when the view is recreated.
            BillAndMonthlyIntervalUsageViewModel = new IntervalUsageViewModelDetails();
            BillAndMonthlyIntervalUsageViewModel.IntervalUsageData.CollectionChanged += BillsDetailsCollectionChanged;
            BillAndMonthlyIntervalUsageViewModel.ErrorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflates without attaching to the container, because the framework adds the returned
            // view. All view lookups below must come first, since the handlers and
            // SetDictionaryData use these fields.
            var view = inflater.Inflate(Resource.Layout.frag_monthlydetailed, container, false);
            monthlyViewLoader = view.FindViewById<LinearLayout>(Resource.Id.monthlyViewLoader);
            monthlyScrollView = view.FindViewById<ScrollView>(Resource.Id.monthlyScrollView);
            inviGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.inviGridViewDataPoints);
            solarGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.solarGridViewDataPoints);
            monthlyDate = view.FindViewById<TextView>(Resource.Id.monthlyDate);
            fromDate = view.FindViewById<TextView>(Resource.Id.fromDate);
            toDate = view.FindViewById<TextView>(Resource.Id.toDate);
            selDateIcon = view.FindViewById<ImageView>(Resource.Id.selDateIcon);
            totalUsageKwh = view.FindViewById<TextView>(Resource.Id.totalUsageKwh);
            monthlyLeft = view.FindViewById<ImageView>(Resource.Id.monthlyLeft);
            monthlyRight = view.FindViewById<ImageView>(Resource.Id.monthlyRight);
            llFilterTypes = view.FindViewById<LinearLayout>(Resource.Id.llFilterTypes);
            linearLayoutUsageSolar = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutUsageSolar);
            noDataResponse = view.FindViewById<LinearLayout>(Resource.Id.noDataResponse);
            cbFilterTypes = view.FindViewById<CheckBox>(Resource.Id.cbFilterTypes);
            rvFilterTypes = view.FindViewById<RecyclerView>(Resource.Id.rvFilterTypes);
            noDataLinear = view.FindViewById<LinearLayout>(Resource.Id.noDataLinear);
            linearLayoutInvi = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutInvi);
            btnGotIt = view.FindViewById<Button>(Resource.Id.btnGotIt);
            relativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayout);
            linearLayoutUsageSolar = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutUsageSolar);
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.tab_layout);
            swipeViewPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager);
            linearLayout1 = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            linearLayout1Dummy = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1Dummy);
            monthlyHorizScrollView = view.FindViewById<HorizontalScrollView>(Resource.Id.monthlyHorizScrollView);
            rlChartParentDummy = view.FindViewById<RelativeLayout>(Resource.Id.rlChartParentDummy);
            tvDisclaimer = view.FindViewById<TextView>(Resource.Id.tvDisclaimer);

            // Every load path clears and fills these collections, so they are created before any
            // handler that can start a load is attached.
            monthlyBills = new ObservableCollection<UsageByToDate>();
            tempMonthlyBills = new ObservableCollection<UsageByToDate>();
            
            ltFilterTypes = new List<FilterTypes>();
            inviDataPoints = new List<Adapters.DataPoint>();
            solarDataPoints = new List<Adapters.DataPoint>();
            dataUsage = new List<StackedGraphDataPoint>();
            // Both grid adapters share one handler: a tapped day link in either grid opens the
            // daily view for that date through errorMsgCallback.
            inviGridViewAdapter = new GridViewAdapter(this.Activity);
            inviGridViewAdapter.DayViewLinkSelected += GridViewAdapter_DayViewLinkSelected;
            inviGridViewDataPoints.Adapter = inviGridViewAdapter;
            solarGridViewAdapter = new GridViewAdapter(this.Activity);
            solarGridViewAdapter.DayViewLinkSelected += GridViewAdapter_DayViewLinkSelected;
            solarGridViewDataPoints.Adapter = solarGridViewAdapter;
            
            // Vertical list for the filter dropdown that cbFilterTypes toggles.
            layoutManager = new LinearLayoutManager(this.Activity, LinearLayoutManager.Vertical, false);
            rvFilterTypes.SetLayoutManager(layoutManager);
            sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Context);
            filterTypesAdapter = new UsageFilterTypesAdapter(this.ltFilterTypes);
            // Handles choosing a filter. e.Position indexes ltFilterTypes, which holds only
            // unselected options, so the tapped option becomes selected and the old one returns to
            // the list. Unchecking the box hides the dropdown through CheckedChangeEvent. The
            // reload reads a different Session cache because IsEnergyFrom depends on
            // selectedFilterTypes. In manual mode the latest loader runs, and
            // BillsDetailsCollectionChanged still redraws the manual range.
            filterTypesAdapter.ItemClick += (sender, e) =>
            {
                selectedFilterTypes = ltFilterTypes[e.Position];
                SetDataToFilterTypes(selectedFilterTypes.Id);
                cbFilterTypes.Checked = false;
                linearLayoutUsageSolar.Visibility = ViewStates.Visible;
                // Cleared because it names a single selected day, which no longer applies after
                // the reload.
                monthlyDate.Text = "";
                if (isPreviousBillingCycleSelected)
                {
                    CheckAndLoadPreviousData();
                }
                else
                {
                    CheckAndLoadLatestData();
                }
            };
            rvFilterTypes.SetAdapter(filterTypesAdapter);
            cbFilterTypes.CheckedChange += CheckedChangeEvent;
            // Stores the string TRUE so the overlay check below hides the overlay on later views.
            btnGotIt.Click += delegate
            {
                var editor = sharedPreferences.Edit();
                editor.PutString("OVERLAYTAPPEDGOTIT", "TRUE");
                editor.Apply();
                relativeLayout.Visibility = ViewStates.Gone;
            };
            // Opens the range picker on top of the container and adds it to the back stack, so
            // Back removes it. errorMsgCallback is dereferenced here without a null check, so
            // SetFragmentCallback must run before the icon can be tapped. The picker gets this
            // fragment as its callback.
            selDateIcon.Click += delegate
            {
                if (ttBehavior != null)
                {
                    ttBehavior.Close();
                }
                
                errorMsgCallback.DismissErrorMsg();
                var monthlyDatePicker = new MonthlyDatePicker();
                monthlyDatePicker.SetFragmentCallback(this);
                FragmentTransaction ft = FragmentManager.BeginTransaction();
                ft.Add(Resource.Id.fragmentcontainer, monthlyDatePicker);
                ft.AddToBackStack(null);
                ft.Commit();
            };
            monthlyLeft.Click += MonthlyLeftArrowClick;
            monthlyRight.Click += MonthlyRightArrowClick;
            // Starts with filter id 1 selected. IsEnergyFrom turns that into the From caches when
            // a production meter number exists and into the To caches otherwise.
            SetDataToFilterTypes("1");
            // The overlay shows until the stored value is TRUE in any letter case. A missing key
            // yields the empty default, so the overlay shows.
            var isShow = sharedPreferences.GetString("OVERLAYTAPPEDGOTIT", string.Empty);
            if (string.IsNullOrEmpty(isShow) || isShow.ToUpper() != "TRUE")
            {
                relativeLayout.Visibility = ViewStates.Visible;
            }
            // Uses the child fragment manager because the pager's pages are nested in this
            // fragment. OffscreenPageLimit 2 keeps two pages on each side alive.
            adapterMonthly = new SwipeFragmentPagerAdapter(this.ChildFragmentManager);
            tabLayout.SetupWithViewPager(swipeViewPager, true);
            swipeViewPager.Adapter = adapterMonthly;
            swipeViewPager.SetCurrentItem(0, true);
            swipeViewPager.OffscreenPageLimit = 2;

            // Without a previous bill there is no previous cycle to step back to, and
            // DisplayPreviousBillData dereferences Session.PreviousBill, so the left arrow starts
            // hidden.
            if (Session.PreviousBill == null)
            {
                monthlyLeft.Visibility = ViewStates.Invisible;
            }

            // An empty production meter number selects the usage-only grid and hides the filter;
            // otherwise the solar grid and the filter show. The selection handler re-applies the
            // same choice each time a bar is tapped.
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
            // Scrolling in either direction closes an open tooltip, which would otherwise stay
            // above a bar that has moved.
            monthlyHorizScrollView.ScrollChange += MonthlyScrollView_ScrollChange;
            monthlyScrollView.ScrollChange += MonthlyScrollView_ScrollChange;
            return view;
        }
        public override bool UserVisibleHint
        {
            get => base.UserVisibleHint;
            // Starts the initial load. Each time the fragment becomes visible GetLatestData runs
            // again, and the loaders reuse a Session cache instead of running the command when its
            // loaded flag is set.
            set
            {
                base.UserVisibleHint = value;

                if (value == true)
                {
                    GetLatestData();
                }
            }
        }
        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Closes the tooltip so it is not left open across the redraw for the new
            // configuration.
            if (ttBehavior != null)
            {
                ttBehavior.Close();
            }
        }
        /// <summary>
        /// Rebuilds the two filter options, ids 0 and 1, with labels from the dictionary. The
        /// option matching SelectedItem becomes selectedFilterTypes and the checkbox text, and the
        /// rest refill ltFilterTypes in place before the adapter is notified. Passing 1 leaves only
        /// option 0 in the list. An id that matches neither option leaves selectedFilterTypes
        /// unchanged and puts both options in the list.
        /// </summary>
        private void SetDataToFilterTypes(string SelectedItem)
        {
            List<FilterTypes> ltFilterTypesUpdated = new List<FilterTypes>();
            FilterTypes filterUsageTo = new FilterTypes();
            filterUsageTo.Id = "0";
            filterUsageTo.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_ETAPS");
            ltFilterTypesUpdated.Add(filterUsageTo);
            FilterTypes filterUsageAll = new FilterTypes();
            filterUsageAll.Id = "1";
            filterUsageAll.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_EFAPS");
            ltFilterTypesUpdated.Add(filterUsageAll);
            ltFilterTypes.Clear();
            foreach (FilterTypes item in ltFilterTypesUpdated)
            {
                if (item.Id.Equals(SelectedItem))
                {
                    cbFilterTypes.Text = item.Name;
                    this.selectedFilterTypes = item;
                }
                else
                {
                    ltFilterTypes.Add(item);
                }
            }
            filterTypesAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Sets every static label from the data dictionary by key.
        /// </summary>
        private void SetDictionaryData(View view)
        {
            view.FindViewById<TextView>(Resource.Id.totalUsage).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG");
            view.FindViewById<TextView>(Resource.Id.kilowattHour).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            view.FindViewById<TextView>(Resource.Id.monthlykilowattHour).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            view.FindViewById<TextView>(Resource.Id.btnGotIt).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_GOTIT");
            view.FindViewById<TextView>(Resource.Id.noDataMessageTextview).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTA");
            view.FindViewById<TextView>(Resource.Id.noDataMessage).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_GARMENIX_RECENTLY");
            view.FindViewById<TextView>(Resource.Id.noDataMessageTextviewv).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTAVLBE");
            view.FindViewById<TextView>(Resource.Id.noDataMessagev).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_EMPTYBILLS");
            tvDisclaimer.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_GRPH_DISCLAIMER");
            // The disclaimer appears only when the lookup returns real text. An empty result or
            // the literal Data not found hides it.
            if (!string.IsNullOrEmpty(tvDisclaimer.Text) && tvDisclaimer.Text != "Data not found")
            {
                tvDisclaimer.Visibility = ViewStates.Visible;
            }
            else
            {
                tvDisclaimer.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Recomputes the cycle summary for monthlyBills and rebuilds the chart, so a Display
        /// method must fill monthlyBills first. Totals start at -1. When the formatter renders that
        /// sentinel as -1.00, the reload methods drop those rows, which is how an empty window
        /// shows no totals.
        /// </summary>
        private void SetMonthlyBillData()
        {
            float TotalOffPeakUsage = -1;
            float TotalOnPeakUsage = -1;
            float TotalOvernightPeakUsage = -1;
            float TotalTotalUsage = -1;
            float TotalOtherPeakUsage = -1;
            float TotalAverageTemp = -1;
            float TotalProdUsage = -1;
            // The sum is computed even for an empty list, but its tuple members are used only when
            // days exist. The last-but-one argument tells the helper whether a production meter
            // number exists.
            var SumDict = Utils.CaluculateSumForUsageView(null, this.monthlyBills, null, Constants.UsageViewType.MonthwiseUsage, string.IsNullOrEmpty(Utils.GetProdMeterNumber()) == false ? true : false, false);
            if (this.monthlyBills != null && monthlyBills.Count > 0)
            {
                TotalOnPeakUsage = SumDict.Item2;
                TotalOffPeakUsage = SumDict.Item3;
                TotalOvernightPeakUsage = SumDict.Item7;
                TotalTotalUsage = SumDict.Item1;
                TotalOtherPeakUsage = SumDict.Item4;
                TotalAverageTemp = SumDict.Item5;
                TotalProdUsage = SumDict.Item6;
                // A negative on-peak total also hides the off-peak total, so the two appear or
                // disappear together.
                if (TotalOnPeakUsage < 0)
                {
                    TotalOffPeakUsage = -1;
                }
            }
            // Null only if the helper returns null. In that case the grids keep their previous
            // rows while the chart below is still rebuilt.
            if (SumDict != null)
            {
                string kWh = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(TotalProdUsage) + kWh;
                strTxtTotalUsedVal = Utils.TrimFloatTo2DecimalPlaceString(TotalTotalUsage) + kWh;
                // The headline total never shows a negative value: a zero or -1 total prints 0.00.
                totalUsageKwh.Text = (TotalTotalUsage > 0 ? Utils.TrimFloatTo2DecimalPlaceString(TotalTotalUsage) : "0.00");
                strTextView1 = Utils.TrimFloatTo2DecimalPlaceString(TotalOnPeakUsage) + kWh;
                strTextView2 = Utils.TrimFloatTo2DecimalPlaceString(TotalOffPeakUsage) + kWh;
                strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOtherPeakUsage) + kWh;
                strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOvernightPeakUsage) + kWh;
                strTextOnPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOnPeakUsage) + kWh;
                strTextOffPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOffPeakUsage) + kWh;
                strTextOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOvernightPeakUsage) + kWh;
                strTextOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(TotalOtherPeakUsage) + kWh;
                // Temperature is printed with ToString rather than trimmed, so the -1 sentinel
                // shows as -1° and the -1.00 checks do not filter it. Only the temperature flags
                // keep it off the grids.
                strTextAvgTemp = TotalAverageTemp.ToString() + "°";
                strAvgTemperature = TotalAverageTemp.ToString() + "°";

                // Both grids get the summary; the user sees whichever one the production meter
                // layout chose. No date, estimate or missing flag is passed, so summary grids get
                // no estimated or missing row.
                ReloadInviDataPoints(strTextOnPeak, strTxtTotalUsedVal, strTextOffPeak, strTextOtherPeak, strTextOvernightPeak, strTextAvgTemp);
                ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, strAvgTemperature);
            }
            // A new list replaces the one built for the previous window. SetGraphDataPoints is
            // async but fills dataUsage before its first await, so the list is complete before the
            // padding and chart building below.
            dataUsage = new List<StackedGraphDataPoint>();
            SetGraphDataPoints(this.monthlyBills);
            // Pads with empty rows when fewer days exist than fit across the screen. See
            // SetEmptyBarsIfLessData for why those rows become bars only when there are no days at
            // all.
            int widthPixels = Resources.DisplayMetrics.WidthPixels;
            SetEmptyBarsIfLessData(this.monthlyBills.Count, widthPixels / barWidth);
            // The first build passes 0 as the axis maximum, which leaves label margins at 0.
            // OnTimedEvent rebuilds both charts once the real maximum can be read.
            InitializeStackedChart(0);
            InitializeDummyStackedChart(0);
        }
        /// <summary>
        /// Sizes the chart containers. With fewer days than visibleBarsCount the chart is
        /// screen-wide; otherwise each day gets barWidth pixels plus chartExtraWidth, so 30 days
        /// give 30 * 200 + 25 = 6025 px and the horizontal view scrolls. Convert.ToInt32 rounds to
        /// the nearest value with ties to even, so a 1100 px screen gives 5.5 -&gt; 6 here, while
        /// the integer division in SetMonthlyBillData gives 5.
        /// </summary>
        private void GraphWidth()
        {
            double displayWidth = Resources.DisplayMetrics.WidthPixels;
            int visibleBarsCount = Convert.ToInt32(displayWidth / barWidth);

            linearLayout1.LayoutParameters.Width = (int)displayWidth;
            monthlyHorizScrollView.LayoutParameters.Width = (int)displayWidth;
            linearLayout1Dummy.LayoutParameters.Width = (int)displayWidth;

            // Uses the real day count rather than dataUsage, so padding rows never widen the
            // chart.
            if (this.monthlyBills != null)
            {
                if (this.monthlyBills.Count < visibleBarsCount)
                {
                    monthlyHorizScrollView.LayoutParameters.Width = (int)displayWidth;
                }
                else
                {
                    monthlyHorizScrollView.LayoutParameters.Width = this.monthlyBills.Count * barWidth + chartExtraWidth;
                    linearLayout1.LayoutParameters.Width = this.monthlyBills.Count * barWidth + chartExtraWidth;
                    linearLayout1Dummy.LayoutParameters.Width = this.monthlyBills.Count * barWidth + chartExtraWidth;
                }
            }
            // Width changes on existing LayoutParameters take effect only after a layout pass,
            // which these calls request.
            linearLayout1.RequestLayout();
            monthlyHorizScrollView.RequestLayout();
            linearLayout1Dummy.RequestLayout();
            rlChartParentDummy.RequestLayout();
        }
        /// <summary>
        /// Turns each displayed day into a chart row and sets the estimated and missing flags for
        /// the banner. The code before the await runs synchronously inside the caller, so dataUsage
        /// is complete when SetMonthlyBillData continues; only the banner code runs later.
        /// </summary>
        private async void SetGraphDataPoints(ObservableCollection<UsageByToDate> monthlyBills)
        {
            // Name0 gets a 1-based position: the first day is 1 and the second is 2.
            var count = 1;
            isEstimatedReadPresent = false;
            isMissingReadPresent = false;
            foreach (UsageByToDate item in monthlyBills)
            {
                if (IsFullOrPartialEstimatedReadPresent(item))
                {
                    isEstimatedReadPresent = true;
                }

                if (IsFullOrPartialMissingReadPresent(item))
                {
                    // A missing read dated today does not raise the missing banner; any other date
                    // does. ParseExact throws if Date is not in yyyy-MM-dd form.
                    if (DateTime.Compare(DateTime.ParseExact(item.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date, DateTime.Now.Date) != 0)
                    {
                        isMissingReadPresent = true;
                    }
                }

                StackedGraphDataPoint stackedGraphDataPoint = new StackedGraphDataPoint();
                // Label is the MM/dd text that the chart groups by and the selection handler
                // matches against; Label1 keeps the raw yyyy-MM-dd date. A date that fails to
                // parse gives a null Label, and the chart builders skip rows without a label.
                stackedGraphDataPoint.Label = GetModifiedDate(item.Date, "yyyy-MM-dd", "MM/dd");
                stackedGraphDataPoint.Label1 = item.Date;
                stackedGraphDataPoint.Name0 = count.ToString();

                if (IsFullOrPartialEstimatedReadPresent(item))
                {
                    // Value4 is the estimated part: the sum of the four estimated fields, with
                    // nulls counted as 0.
                    stackedGraphDataPoint.Value4 = (item.OnPeakEstimated.HasValue ? (float)item.OnPeakEstimated.Value : 0) + (item.OffPeakEstimated.HasValue ? (float)item.OffPeakEstimated.Value : 0) + (item.OvernightPeakEstimated.HasValue ? (float)item.OvernightPeakEstimated.Value : 0) + (item.OtherPeakEstimated.HasValue ? (float)item.OtherPeakEstimated.Value : 0);
                }

                if (item.IsMissing)
                {
                    stackedGraphDataPoint.IsMissingRead = true;
                }

                // Missing usage values become 0 so the stack still adds up.
                stackedGraphDataPoint.Value1 = item.OnPeakUsage.HasValue ? (float)item.OnPeakUsage.Value : 0;
                stackedGraphDataPoint.Value0 = item.OffPeakUsage.HasValue ? (float)item.OffPeakUsage.Value : 0;
                stackedGraphDataPoint.ValueOvernightPeak = item.OvernightPeakUsage.HasValue ? (float)item.OvernightPeakUsage.Value : 0;
                stackedGraphDataPoint.Value2 = item.OtherPeakUsage.HasValue ? (float)item.OtherPeakUsage.Value : 0;
                // Total includes the estimated part. For example, on-peak 3, off-peak 2, overnight
                // 0, other 1 and estimated 0.5 give 6.5. The chart builders use Total to size the
                // transparent top segment.
                stackedGraphDataPoint.Total = stackedGraphDataPoint.Value0 + stackedGraphDataPoint.Value1 + stackedGraphDataPoint.ValueOvernightPeak + stackedGraphDataPoint.Value2 + stackedGraphDataPoint.Value4;
                dataUsage.Add(stackedGraphDataPoint);
                count = count + 1;
            }
            // The banner calls run after a 100 ms pause. The estimated or missing banner is added
            // only when the host reports tab 1 as current, while DisplayBanner(0) runs whenever a
            // callback exists.
            await Task.Delay(100);
            if (errorMsgCallback != null && errorMsgCallback.GetCurrentTabNumber() == 1)
            {
                ShowInfoBanner();
            }

            if (errorMsgCallback != null)
            {
                errorMsgCallback.DisplayBanner(0);
            }
        }
        /// <summary>
        /// Adds zero-valued rows until the row count reaches visibleBarsCount. Rows keep an empty
        /// Label unless barDataCount is 0, and the chart builders skip rows whose Label is empty,
        /// so padding becomes visible bars only when there is no data at all.
        /// </summary>
        private void SetEmptyBarsIfLessData(int barDataCount, int visibleBarsCount)
        {
            if (barDataCount < visibleBarsCount)
            {
                for (int i = 0; i < visibleBarsCount - barDataCount; i++)
                {
                    StackedGraphDataPoint stackedGraphDataPoint = new StackedGraphDataPoint();
                    stackedGraphDataPoint.Value0 = 0;
                    stackedGraphDataPoint.Value1 = 0;
                    stackedGraphDataPoint.ValueOvernightPeak = 0;
                    stackedGraphDataPoint.Value2 = 0;
                    stackedGraphDataPoint.Value3 = 0;
                    stackedGraphDataPoint.Value4 = 0;
                    stackedGraphDataPoint.Label = "";

                    if (barDataCount == 0)
                    {
                        // With no data, the padding rows are labelled with the preceding days. For
                        // visibleBarsCount 5, i runs from 0 to 4 and AddDays gets -5 to -1, five
                        // days ending yesterday. The slash in a custom format is the culture's
                        // date separator, so dashes are replaced, and the first five characters
                        // keep MM/dd.
                        string dateVal = DateTime.Now.AddDays((i - visibleBarsCount)).ToString("MM/dd/yyyy").Replace("-", "/");
                        stackedGraphDataPoint.Label = dateVal.Substring(0, 5);
                    }
                    dataUsage.Add(stackedGraphDataPoint);
                }
            }
        }
        /// <summary>
        /// Builds the colored, interactive chart in linearLayout1 from dataUsage. yAxisMaxValue is
        /// 0 on the first build and the axis maximum read by OnTimedEvent on the rebuild; only a
        /// nonzero value produces label margins.
        /// </summary>
        private void InitializeStackedChart(double yAxisMaxValue)
        {
            monthlyHorizScrollView.ScrollX = 0;
            var data = new List<StackedGraphDataPoint>();
            double maxTemp = 0;
            // Finds the tallest stacked total across all rows, padding included.
            foreach (var temp in dataUsage)
            {
                if (temp.Total > maxTemp)
                {
                    maxTemp = temp.Total;
                }
            }

            // Value5 tops each bar up to the tallest total with a transparent segment, so every
            // bar has the same height. Totals 4, 10 and 7 give Value5 values of 6, unchanged and
            // 3. When every total is 0, as with padding only, each row gets 10 so the empty bars
            // still have height.
            foreach (var temp in dataUsage)
            {
                if (maxTemp != 0)
                {
                    if (temp.Total < maxTemp)
                    {
                        temp.Value5 = (maxTemp - temp.Total);
                    }
                }
                else
                {
                    temp.Value5 = 10;
                }
                if (temp.IsMissingRead)
                {
                    _ = DateTime.Compare(DateTime.ParseExact(temp.Label1, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date, DateTime.Now.Date);
                }
            }
            // A new chart replaces whatever linearLayout1 held. GraphWidth runs here because the
            // container widths depend on the current monthlyBills.
            chartView = new RadCartesianChartView(base.Context);
            linearLayout1.RemoveAllViews();
            chartView.RefreshDrawableState();
            chartView.EmptyContent = "";
            GraphWidth();
            barSeries = new BarSeries();
            barSeries1 = new BarSeries();
            barSeriesOvernight = new BarSeries();
            barSeries2 = new BarSeries();
            barSeries3 = new BarSeries();
            barSeries4 = new BarSeries();
            emptyBarSeries = new BarSeries();
            monthResults = new Java.Util.ArrayList();
            double yaxisMaxValue = yAxisMaxValue;
            double labelMargin = 0.0;
            // Only labelled rows become data points. With a nonzero axis maximum, each point's
            // labelMargin is half the space above its stack: a maximum of 12 and a stacked sum of
            // 10 give (12 - 10) / 2 = 1. With 0 the margin stays 0.
            foreach (var temp in dataUsage)
            {
                if (!string.IsNullOrEmpty(temp.Label))
                {
                    if (yaxisMaxValue != 0)
                    {
                        var value = (temp.Value0 + temp.Value1 + temp.Value2 + temp.Value3 + temp.Value4 + temp.Value5 + temp.ValueOvernightPeak);
                        labelMargin = (yaxisMaxValue - value) / 2;
                    }
                    monthResults.Add(new Garmenix.Com.Droid.GraphResult(temp.Label, temp.Value0, temp.Value1, temp.ValueOvernightPeak, temp.Value2, temp.Value3, temp.Value4, temp.Value5, temp.Label1, temp.Name0, temp.IsMissingRead, temp.Total, labelMargin));
                }
            }
            var hAxis = new CategoricalAxis();
            var vAxis = new LinearAxis();
            int count = 0;
            // A cloned palette is edited here and assigned back after all series are added. The
            // entry index count and the series position advance together, so a new or moved series
            // block must keep them in step.
            var palette = chartView.Palette.ClonePalette();
            var list = palette.GetEntry("Bar");

            // 1.Green
            var entry = palette.GetEntry("Bar", count);
            entry.Fill = Color.Argb(255, 73, 169, 66).ToArgb();
            entry.Stroke = Color.White.ToArgb();
            entry.StrokeWidth = 0;
            // The stack follows the order in which series are added: off-peak Value0 at the
            // bottom, then Value1, overnight, Value2 and the estimated Value4, with the
            // transparent Value5 and EmptyBar on top. Selected colors match the fills, so a
            // selected bar keeps its colors and only gains a 5 px stroke.
            barSeries.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries.LegendTitle = "Value0";
            barSeries.CategoryBinding = new GraphDataBinding("Label");
            barSeries.ValueBinding = new GraphDataBinding("Value0");
            barSeries.SelectedFillColor = Color.Argb(255, 73, 169, 66).ToArgb();
            barSeries.SelectedStrokeColor = Color.Argb(255, 73, 169, 66).ToArgb();
            barSeries.SelectedStrokeWidth = 5;
            barSeries.Data = monthResults;
            chartView.Series.Add(barSeries);
            count++;

            // 2.Medium blue
            var entry1 = palette.GetEntry("Bar", count);
            entry1.Fill = Color.Argb(255, 0, 115, 177).ToArgb();
            entry1.Stroke = Color.White.ToArgb();
            entry1.StrokeWidth = 0;
            barSeries1.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries1.LegendTitle = "Value1";
            barSeries1.CategoryBinding = new GraphDataBinding("Label");
            barSeries1.ValueBinding = new GraphDataBinding("Value1");
            barSeries1.SelectedFillColor = Color.Argb(255, 0, 115, 177).ToArgb();
            barSeries1.SelectedStrokeColor = Color.Argb(255, 0, 115, 177).ToArgb();
            barSeries1.SelectedStrokeWidth = 5;
            barSeries1.Data = monthResults;
            chartView.Series.Add(barSeries1);
            count++;

            // 3. Purpule
            var entry3 = palette.GetEntry("Bar", count);
            entry3.Fill = Color.Argb(255, 89, 26, 142).ToArgb();
            entry3.Stroke = Color.White.ToArgb();
            entry3.StrokeWidth = 0;
            barSeriesOvernight.CombineMode = ChartSeriesCombineMode.Stack;
            barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
            barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
            barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
            barSeriesOvernight.SelectedFillColor = Color.Argb(255, 89, 26, 142).ToArgb();
            barSeriesOvernight.SelectedStrokeColor = Color.Argb(255, 89, 26, 142).ToArgb();
            barSeriesOvernight.SelectedStrokeWidth = 5;
            barSeriesOvernight.Data = monthResults;
            chartView.Series.Add(barSeriesOvernight);
            count++;

            // 4.Orange
            var entry4 = palette.GetEntry("Bar", count);
            entry4.Fill = Color.Argb(255, 244, 123, 32).ToArgb();
            entry4.Stroke = Color.White.ToArgb();
            entry4.StrokeWidth = 0;
            barSeries2.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries2.LegendTitle = "Value2";
            barSeries2.CategoryBinding = new GraphDataBinding("Label");
            barSeries2.ValueBinding = new GraphDataBinding("Value2");
            barSeries2.SelectedFillColor = Color.Argb(255, 244, 123, 32).ToArgb();
            barSeries2.SelectedStrokeColor = Color.Argb(255, 244, 123, 32).ToArgb();
            barSeries2.SelectedStrokeWidth = 5;
            barSeries2.Data = monthResults;
            chartView.Series.Add(barSeries2);
            count++;

            // 5.Light grey
            var entry2 = palette.GetEntry("Bar", count);
            entry2.Fill = Color.Argb(255, 220, 220, 220).ToArgb();
            entry2.Stroke = Color.White.ToArgb();
            entry2.StrokeWidth = 0;
            barSeries3.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries3.LegendTitle = "Value4";
            barSeries3.CategoryBinding = new GraphDataBinding("Label");
            barSeries3.ValueBinding = new GraphDataBinding("Value4");
            barSeries3.SelectedFillColor = Color.Argb(255, 220, 220, 220).ToArgb();
            barSeries3.SelectedStrokeColor = Color.Argb(255, 220, 220, 220).ToArgb();
            barSeries3.SelectedStrokeWidth = 5;
            barSeries3.Data = monthResults;
            chartView.Series.Add(barSeries3);
            count++;

            // Fully transparent fill. This segment holds Value5, the top-up to the tallest bar, so
            // every column reaches the same height without showing the extra part.
            var entry5 = palette.GetEntry("Bar", count);
            entry5.Fill = Color.Argb(0, 0, 0, 0).ToArgb();
            entry5.Stroke = Color.White.ToArgb();
            entry5.StrokeWidth = 0;
            barSeries4.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries4.LegendTitle = "Value5";
            barSeries4.CategoryBinding = new GraphDataBinding("Label");
            barSeries4.ValueBinding = new GraphDataBinding("Value5");
            barSeries4.SelectedFillColor = Color.Argb(0, 0, 0, 0).ToArgb();
            barSeries4.SelectedStrokeColor = Color.Argb(0, 0, 0, 0).ToArgb();
            barSeries4.SelectedStrokeWidth = 5;
            barSeries4.Data = monthResults;
            chartView.Series.Add(barSeries4);
            count++;

            // A second transparent series, bound to EmptyBar on each GraphResult.
            var entry6 = palette.GetEntry("Bar", count);
            entry6.Fill = Color.Argb(0, 0, 0, 0).ToArgb();
            entry6.Stroke = Color.White.ToArgb();
            entry6.StrokeWidth = 0;
            emptyBarSeries.CombineMode = ChartSeriesCombineMode.Stack;
            emptyBarSeries.LegendTitle = "EmptyBar";
            emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
            emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
            emptyBarSeries.SelectedFillColor = Color.Argb(0, 0, 0, 0).ToArgb();
            emptyBarSeries.SelectedStrokeColor = Color.Argb(0, 0, 0, 0).ToArgb();
            emptyBarSeries.SelectedStrokeWidth = 5;
            emptyBarSeries.Data = monthResults;
            chartView.Series.Add(emptyBarSeries);
            chartView.Palette = palette;

            // The tooltip and single-point selection behaviors are attached only to this chart. A
            // selection runs SelectionBehavior_SelectionChange, which opens ttBehavior on the
            // chosen point.
            ttBehavior = new MonthlyUsageToolTipBehavior(Context);
            ttBehavior.SetContentAdapter(new CustomTooltipContentAdapter(this.Activity));
            chartView.Behaviors.Add(ttBehavior);

            selectionBehavior = new ChartSelectionBehavior();
            selectionBehavior.DataPointsSelectionMode = ChartSelectionMode.Single;
            selectionBehavior.SelectionChange += SelectionBehavior_SelectionChange;
            chartView.Behaviors.Add(selectionBehavior);

            // The vertical axis is hidden here, while the dummy chart's axis stays visible.
            // Horizontal ticks are transparent, and GapLength 0.4 sets the spacing between
            // categories.
            chartView.HorizontalAxis = hAxis;
            hAxis.LabelTextColor = Color.Black.ToArgb();
            hAxis.TickColor = Color.Transparent.ToArgb();
            hAxis.GapLength = 0.4f;
            hAxis.LabelMargin = 25;
            chartView.VerticalAxis = vAxis;
            vAxis.LabelTextColor = Color.Black.ToArgb();
            vAxis.LabelFormat = "%.0f";
            vAxis.LabelMargin = 0;
            chartView.VerticalAxis.Visible = false;

            linearLayout1.AddView(chartView);
        }
        /// <summary>
        /// Builds an all-white twin of the chart in linearLayout1Dummy from the same dataUsage,
        /// with a visible horizontal axis line, transparent category labels and a visible vertical
        /// axis, but no tooltip or selection behavior. It overwrites chartView, the series fields
        /// and monthResults, and runs GraphWidth again. Every caller runs it right after
        /// InitializeStackedChart with the same argument.
        /// </summary>
        private void InitializeDummyStackedChart(double yAxisMaxValue)
        {
            monthlyHorizScrollView.ScrollX = 0;
            var data = new List<StackedGraphDataPoint>();
            double maxTemp = 0;
            foreach (var temp in dataUsage)
            {
                if (temp.Total > maxTemp)
                {
                    maxTemp = temp.Total;
                }
            }

            foreach (var temp in dataUsage)
            {
                if (maxTemp != 0)
                {
                    // Same top-up as in the colored chart. Value5 is already set by that build, so
                    // recomputing it here yields the same values.
                    if (temp.Total < maxTemp)
                    {
                        temp.Value5 = (maxTemp - temp.Total);
                    }
                }
                else
                {
                    temp.Value5 = 10;
                }
                if (temp.IsMissingRead)
                {
                    _ = DateTime.Compare(DateTime.ParseExact(temp.Label1, "yyyy-MM-dd", CultureInfo.InvariantCulture).Date, DateTime.Now.Date);
                }
            }
            chartView = new RadCartesianChartView(base.Context);
            linearLayout1Dummy.RemoveAllViews();
            chartView.RefreshDrawableState();
            chartView.EmptyContent = "";
            GraphWidth();
            barSeries = new BarSeries();
            barSeries1 = new BarSeries();
            barSeriesOvernight = new BarSeries();
            barSeries2 = new BarSeries();
            barSeries3 = new BarSeries();
            barSeries4 = new BarSeries();
            emptyBarSeries = new BarSeries();
            monthResults = new Java.Util.ArrayList();
            double yaxisMaxValue = yAxisMaxValue;
            double labelMargin = 0.0;
            foreach (var temp in dataUsage)
            {
                if (!string.IsNullOrEmpty(temp.Label))
                {
                    // Margins are computed the same way as in the colored chart, so both charts
                    // receive identical GraphResult values.
                    if (yaxisMaxValue != 0)
                    {
                        var value = (temp.Value0 + temp.Value1 + temp.Value2 + temp.Value3 + temp.Value4 + temp.Value5 + temp.ValueOvernightPeak);
                        labelMargin = (yaxisMaxValue - value) / 2;
                    }
                    monthResults.Add(new Garmenix.Com.Droid.GraphResult(temp.Label, temp.Value0, temp.Value1, temp.ValueOvernightPeak, temp.Value2, temp.Value3, temp.Value4, temp.Value5, temp.Label1, temp.Name0, temp.IsMissingRead, temp.Total, labelMargin));
                }
            }
            var hAxis = new CategoricalAxis();
            var vAxis = new LinearAxis();
            int count = 0;
            var palette = chartView.Palette.ClonePalette();
            var list = palette.GetEntry("Bar");

            var entry = palette.GetEntry("Bar", count);
            entry.Fill = Color.White.ToArgb();
            entry.Stroke = Color.White.ToArgb();
            entry.StrokeWidth = 0;
            barSeries.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries.LegendTitle = "Value0";
            barSeries.CategoryBinding = new GraphDataBinding("Label");
            barSeries.ValueBinding = new GraphDataBinding("Value0");
            barSeries.SelectedFillColor = Color.White.ToArgb();
            barSeries.SelectedStrokeColor = Color.White.ToArgb();
            barSeries.SelectedStrokeWidth = 0;
            barSeries.Data = monthResults;
            chartView.Series.Add(barSeries);
            count++;

            var entry1 = palette.GetEntry("Bar", count);
            entry1.Fill = Color.White.ToArgb();
            entry1.Stroke = Color.White.ToArgb();
            entry1.StrokeWidth = 0;
            barSeries1.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries1.LegendTitle = "Value1";
            barSeries1.CategoryBinding = new GraphDataBinding("Label");
            barSeries1.ValueBinding = new GraphDataBinding("Value1");
            barSeries1.SelectedFillColor = Color.White.ToArgb();
            barSeries1.SelectedStrokeColor = Color.White.ToArgb();
            barSeries1.SelectedStrokeWidth = 0;
            barSeries1.Data = monthResults;
            chartView.Series.Add(barSeries1);
            count++;

            var entry3 = palette.GetEntry("Bar", count);
            entry3.Fill = Color.White.ToArgb();
            entry3.Stroke = Color.White.ToArgb();
            entry3.StrokeWidth = 0;
            barSeriesOvernight.CombineMode = ChartSeriesCombineMode.Stack;
            barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
            barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
            barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
            barSeriesOvernight.SelectedFillColor = Color.White.ToArgb();
            barSeriesOvernight.SelectedStrokeColor = Color.White.ToArgb();
            barSeriesOvernight.SelectedStrokeWidth = 0;
            barSeriesOvernight.Data = monthResults;
            chartView.Series.Add(barSeriesOvernight);
            count++;

            var entry4 = palette.GetEntry("Bar", count);
            entry4.Fill = Color.White.ToArgb();
            entry4.Stroke = Color.White.ToArgb();
            entry4.StrokeWidth = 0;
            barSeries2.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries2.LegendTitle = "Value2";
            barSeries2.CategoryBinding = new GraphDataBinding("Label");
            barSeries2.ValueBinding = new GraphDataBinding("Value2");
            barSeries2.SelectedFillColor = Color.White.ToArgb();
            barSeries2.SelectedStrokeColor = Color.White.ToArgb();
            barSeries2.SelectedStrokeWidth = 0;
            barSeries2.Data = monthResults;
            chartView.Series.Add(barSeries2);
            count++;

            var entry2 = palette.GetEntry("Bar", count);
            entry2.Fill = Color.White.ToArgb();
            entry2.Stroke = Color.White.ToArgb();
            entry2.StrokeWidth = 0;
            barSeries3.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries3.LegendTitle = "Value4";
            barSeries3.CategoryBinding = new GraphDataBinding("Label");
            barSeries3.ValueBinding = new GraphDataBinding("Value4");
            barSeries3.SelectedFillColor = Color.White.ToArgb();
            barSeries3.SelectedStrokeColor = Color.White.ToArgb();
            barSeries3.SelectedStrokeWidth = 0;
            barSeries3.Data = monthResults;
            chartView.Series.Add(barSeries3);
            count++;

            var entry5 = palette.GetEntry("Bar", count);
            entry5.Fill = Color.White.ToArgb();
            entry5.Stroke = Color.White.ToArgb();
            entry5.StrokeWidth = 0;
            barSeries4.CombineMode = ChartSeriesCombineMode.Stack;
            barSeries4.LegendTitle = "Value5";
            barSeries4.CategoryBinding = new GraphDataBinding("Label");
            barSeries4.ValueBinding = new GraphDataBinding("Value5");
            barSeries4.SelectedFillColor = Color.White.ToArgb();
            barSeries4.SelectedStrokeColor = Color.White.ToArgb();
            barSeries4.SelectedStrokeWidth = 0;
            barSeries4.Data = monthResults;
            chartView.Series.Add(barSeries4);
            count++;

            var entry6 = palette.GetEntry("Bar", count);
            entry6.Fill = Color.White.ToArgb();
            entry6.Stroke = Color.White.ToArgb();
            entry6.StrokeWidth = 0;
            emptyBarSeries.CombineMode = ChartSeriesCombineMode.Stack;
            emptyBarSeries.LegendTitle = "EmptyBar";
            emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
            emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
            emptyBarSeries.SelectedFillColor = Color.White.ToArgb();
            emptyBarSeries.SelectedStrokeColor = Color.White.ToArgb();
            emptyBarSeries.SelectedStrokeWidth = 0;
            emptyBarSeries.Data = monthResults;
            chartView.Series.Add(emptyBarSeries);
            chartView.Palette = palette;

            chartView.HorizontalAxis = hAxis;
            hAxis.LabelTextColor = Color.Black.ToArgb();
            hAxis.GapLength = 0.4f;
            hAxis.LabelMargin = 25;
            // The axis line is shown, while the second LabelTextColor assignment makes the labels
            // transparent, replacing the black set above.
            hAxis.ShowLine = true;
            hAxis.LabelTextColor = Color.Transparent.ToArgb();

            chartView.VerticalAxis = vAxis;
            vAxis.LabelTextColor = Color.Black.ToArgb();
            vAxis.LabelFormat = "%.0f";
            vAxis.LabelMargin = 25;

            linearLayout1Dummy.AddView(chartView);
        }
        /// <summary>
        /// Handles a tap on a bar of the colored chart: it positions and opens the tooltip, then
        /// shows the tapped day in the grid. Deselection gives a null point and returns. Any
        /// exception, such as a missing property in the reflection lookups, ends the handler
        /// silently.
        /// </summary>
        private void SelectionBehavior_SelectionChange(object sender, ChartSelectionChangeEventArgs e)
        {
            try
            {
                e.P0.SelectionBehavior().SelectedDataPoints();

                ChartDataPoint selectedDataPoint = e.P0.SelectedDataPoint();
                if (selectedDataPoint == null)
                {
                    return;
                }
                Session.IsUpwardImage = false;
                // Reads ActualRange.Maximum from chartView's vertical axis by reflection;
                // chartView is the dummy chart at this point.
                var visibleRangeMax = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
                yMaxValue = Convert.ToDouble(visibleRangeMax.GetType().GetProperty("Maximum").GetValue(visibleRangeMax, null));
                Bitmap.CreateScaledBitmap(((BitmapDrawable)ContextCompat.GetDrawable(this.Activity, Resource.Drawable.myseartoottip2us)).Bitmap, 140, 118, false);
                Bitmap.CreateScaledBitmap(((BitmapDrawable)ContextCompat.GetDrawable(this.Activity, Resource.Drawable.myseartoottip2)).Bitmap, 140, 118, false);
                var pemTooltip = selectedDataPoint.DataItem;
                object value1 = pemTooltip.GetType().GetProperty("Value1").GetValue(pemTooltip, null);
                object value0 = pemTooltip.GetType().GetProperty("Value0").GetValue(pemTooltip, null);
                object valueOvernightPeak = pemTooltip.GetType().GetProperty("ValueOvernightPeak").GetValue(pemTooltip, null);
                object value2 = pemTooltip.GetType().GetProperty("Value2").GetValue(pemTooltip, null);
                object value4 = pemTooltip.GetType().GetProperty("Value4").GetValue(pemTooltip, null);
                var selectedDate = pemTooltip.GetType().GetProperty("Label").GetValue(pemTooltip, null).ToString();
                // The visible stack height leaves out the transparent segments and counts only
                // Value0, Value1, overnight, Value2 and Value4.
                double TotalValue = (Convert.ToDouble(value1) + Convert.ToDouble(value0) + Convert.ToDouble(valueOvernightPeak) + Convert.ToDouble(value2) + Convert.ToDouble(value4));
                // Converts the tapped total to a pixel offset. A measured height of 785 gives
                // ttHeight 600. With an axis maximum of 12 and a total of 6, the bar spans 600 /
                // 12 * 6 = 300 px, and yMaxValue becomes 600 - 300 + 70 = 370.
                var ttHeight = chartView.MeasuredHeight - 185;
                var ChartHeightValue = ttHeight / yMaxValue * TotalValue;
                yMaxValue = (ttHeight - ChartHeightValue) + 70;
                ttBehavior.Open(selectedDataPoint);
                // The label is the bar's MM/dd text. The loop formats each displayed day the same
                // way and uses the first match, so in a range covering the same month and day in
                // two years the earlier listed day wins.
                string lable = pemTooltip.GetType().GetProperty("Label").GetValue(pemTooltip, null).ToString();
                if (dataUsage == null || dataUsage.Count == 0)
                {
                    return;
                }
                // Allows temperature rows from this point on, so the detail grids include the
                // day's average temperature.
                linearTempShow = true;
                solarTempShow = true;
                string a = lable;
                foreach (var item in this.monthlyBills)
                {
                    var date = GetModifiedDate(item.Date, "yyyy-MM-dd", "MM/dd");
                    if (date == a)
                    {
                        if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
                        {
                            ShowDetailsForNonMeteredUsage(item);
                        }
                        else
                        {
                            ShowDetailsForMeteredUsage(item);
                        }
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fills the usage-only grid with one day's values. Absent values become -1 and then an
        /// empty string, which the reload skips. Other-peak uses &gt; 0, so an other-peak of 0 is
        /// hidden, while on-peak, off-peak and overnight values of 0 still show as 0.00 with the
        /// unit.
        /// </summary>
        private void ShowDetailsForNonMeteredUsage(UsageByToDate item)
        {
            linearLayoutInvi.Visibility = ViewStates.Visible;
            linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Gone;
            string kWh = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            float OffPeakUsage = item.OffPeakUsage.HasValue ? (float)item.OffPeakUsage.Value : -1;
            float OnPeakUsage = item.OnPeakUsage.HasValue ? (float)item.OnPeakUsage.Value : -1;
            float OvernightPeakUsage = item.OvernightPeakUsage.HasValue ? (float)item.OvernightPeakUsage.Value : -1;
            float OtherPeakUsage = item.OtherPeakUsage.HasValue ? (float)item.OtherPeakUsage.Value : -1;
            float TotalUsage = item.TotalUsage.HasValue ? (float)item.TotalUsage.Value : -1;
            float AvgTemp = item.AvgTemp.HasValue ? (float)item.AvgTemp.Value : -1;
            // Sums the estimated parts with nulls as 0. When the formatter renders a zero result
            // as 0.00, the reload treats it as no estimate.
            float EstimatedAmount = (item.OnPeakEstimated.HasValue ? (float)item.OnPeakEstimated.Value : 0) + (item.OffPeakEstimated.HasValue ? (float)item.OffPeakEstimated.Value : 0) + (item.OvernightPeakEstimated.HasValue ? (float)item.OvernightPeakEstimated.Value : 0) + (item.OtherPeakEstimated.HasValue ? (float)item.OtherPeakEstimated.Value : 0);

            totalUsageKwh.Text = (TotalUsage > 0 ? Utils.TrimFloatTo2DecimalPlaceString(TotalUsage) : "0.00");
            strTxtTotalUsedVal = Garmenix.Com.Helpers.Utils.TrimFloatTo2DecimalPlaceString(TotalUsage) + kWh;
            string estimatedAmountVal = Garmenix.Com.Helpers.Utils.TrimFloatTo2DecimalPlaceString(EstimatedAmount) + kWh;
            strTextView1 = OnPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnPeakUsage) + kWh : "";
            strTextOnPeak = OnPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnPeakUsage) + kWh : "";
            strTextView2 = OffPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffPeakUsage) + kWh : "";
            strTextOffPeak = OffPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffPeakUsage) + kWh : "";
            strTextOvernightPeak = OvernightPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakUsage) + kWh : "";
            strOvernightPeak = OvernightPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakUsage) + kWh : "";
            strOtherPeak = OtherPeakUsage > 0 ? Utils.TrimFloatTo2DecimalPlaceString(OtherPeakUsage) + kWh : "";
            strTextOtherPeak = OtherPeakUsage > 0 ? Utils.TrimFloatTo2DecimalPlaceString(OtherPeakUsage) + kWh : "";
            // Average temperature is not hidden when absent: a null becomes -1 and prints as -1°.
            strTextAvgTemp = AvgTemp.ToString() + "°";

            ReloadInviDataPoints(strTextOnPeak, strTxtTotalUsedVal, strTextOffPeak, strTextOtherPeak, strTextOvernightPeak, strTextAvgTemp, estimatedAmountVal, item.Date, item.IsMissing);
            // Refreshes the solar grid too. This method does not reassign the produced-total and
            // temperature strings, so they come from the last summary or metered call.
            ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, strAvgTemperature, estimatedAmountVal, item.Date, item.IsMissing);
            System.DateTime formattedMonth = System.DateTime.ParseExact(item.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // The heading shows the tapped day. Cycle and filter changes clear monthlyDate.
            monthlyDate.Text = DateFormatUtils.ToString(formattedMonth.AddDays(0), "MMM. dnn, yyyy", true);
        }
        /// <summary>
        /// Solar-layout counterpart of ShowDetailsForNonMeteredUsage. It adds the produced total,
        /// uses &gt;= 0 for every component including other-peak, and refreshes only the solar
        /// grid. An absent production total becomes -1, and the -1.00 check drops its row.
        /// </summary>
        private void ShowDetailsForMeteredUsage(UsageByToDate item)
        {
            linearLayoutInvi.Visibility = ViewStates.Invisible;
            linearLayoutUsageSolar.Visibility = ViewStates.Visible;
            llFilterTypes.Visibility = ViewStates.Visible;
            string kWh = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            float OffPeakUsage = item.OffPeakUsage.HasValue ? (float)item.OffPeakUsage.Value : -1;
            float OnPeakUsage = item.OnPeakUsage.HasValue ? (float)item.OnPeakUsage.Value : -1;
            float OvernightPeakUsage = item.OvernightPeakUsage.HasValue ? (float)item.OvernightPeakUsage.Value : -1;
            float OtherPeakUsage = item.OtherPeakUsage.HasValue ? (float)item.OtherPeakUsage.Value : -1;
            float TotalUsage = item.TotalUsage.HasValue ? (float)item.TotalUsage.Value : -1;
            float AvgTemp = item.AvgTemp.HasValue ? (float)item.AvgTemp.Value : -1;
            float ProdMeterTotalUsage = item.ProdMeterTotalUsage.HasValue ? (float)item.ProdMeterTotalUsage.Value : -1;
            float EstimatedAmount = (item.OnPeakEstimated.HasValue ? (float)item.OnPeakEstimated.Value : 0) + (item.OffPeakEstimated.HasValue ? (float)item.OffPeakEstimated.Value : 0) + (item.OvernightPeakEstimated.HasValue ? (float)item.OvernightPeakEstimated.Value : 0) + (item.OtherPeakEstimated.HasValue ? (float)item.OtherPeakEstimated.Value : 0);

            totalUsageKwh.Text = TotalUsage > 0 ? Utils.TrimFloatTo2DecimalPlaceString(TotalUsage) : "0.00";
            strTxtTotalUsedVal = Utils.TrimFloatTo2DecimalPlaceString(TotalUsage) + kWh;
            strTxtTotalProducedVal = Garmenix.Com.Helpers.Utils.TrimFloatTo2DecimalPlaceString(ProdMeterTotalUsage) + kWh;
            string estimatedAmountVal = Garmenix.Com.Helpers.Utils.TrimFloatTo2DecimalPlaceString(EstimatedAmount) + kWh;
            strTextView1 = OnPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OnPeakUsage) + kWh : "";
            strTextView2 = OffPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OffPeakUsage) + kWh : "";
            strOvernightPeak = OvernightPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OvernightPeakUsage) + kWh : "";
            strOtherPeak = OtherPeakUsage >= 0 ? Utils.TrimFloatTo2DecimalPlaceString(OtherPeakUsage) + kWh : "";
            strAvgTemperature = AvgTemp.ToString() + "°";

            ReloadSolarDataPoints(strTxtTotalProducedVal, strTxtTotalUsedVal, strTextView1, strTextView2, strOtherPeak, strOvernightPeak, strAvgTemperature, estimatedAmountVal, item.Date, item.IsMissing);
            System.DateTime formattedMonth = System.DateTime.ParseExact(item.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            monthlyDate.Text = DateFormatUtils.ToString(formattedMonth.AddDays(0), "MMM. dnn, yyyy", true);
        }
        /// <summary>
        /// Rebuilds the usage-only grid from preformatted strings in a fixed order: on-peak, total,
        /// off-peak, overnight, other-peak, estimate or missing note, temperature. A value is
        /// dropped when it is blank or starts with -1.00. The estimated, date and missing arguments
        /// default to null, null and false, as in the summary call.
        /// </summary>
        private void ReloadInviDataPoints(string textOnPeak, string txtTotalUsedVal, string textOffPeak, string textOtherPeak, string textOvernightPeak, string textAvgTemp = null, string estimatedAmountVal = null, string date = null, bool isMissing = false)
        {
            this.inviDataPoints.Clear();
            // The other-peak label depends on the rate plan code of the Session.SASpDetails entry
            // whose SaId equals Session.SAID. One specific code gets USG_LBL_REM. Any other code,
            // no session data, or no matching entry gets USG_LBL_SUP.
            string energyServiceForOtherPeak = (Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaRatePlancCode ?? "").Equals("E-32L SP") ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_REM") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP");
            if (!string.IsNullOrWhiteSpace(textOnPeak) && !textOnPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(textOnPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073b1", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(txtTotalUsedVal) && !txtTotalUsedVal.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(txtTotalUsedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTLUSG"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textOffPeak) && !textOffPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(textOffPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#49a942", null, null, null));
            }
            if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(textOvernightPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OVRNGT"), "#591A8E", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textOtherPeak) && !textOtherPeak.StartsWith("-1.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(textOtherPeak, energyServiceForOtherPeak, "#f47b20", null, null, null));
            }
            // Adds at most one note row. An estimate together with a missing read gives the
            // combined title with the estimate link, the day's date and the missing description;
            // an estimate alone gives the estimate title and link; a missing read alone gives the
            // missing title and description. An estimate string starting with 0.00 counts as no
            // estimate, so 0.00 kWh with isMissing true yields the missing row.
            if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00") && isMissing)
            {
                inviDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATEDMISSING_SELECTED"), null, "#dcdcdc", DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_ESTIMATED_SELECTED_HOUR_LINK"), date, DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED")));
            }
            else if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00"))
            {
                inviDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATED_SELECTED"), null, "#dcdcdc", DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_ESTIMATED_SELECTED_HOUR_LINK"), date, null));
            }
            else if (isMissing)
            {
                inviDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_MISSING_SELECTED"), DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED"), "#ffffff", null, null, null));
            }
            // Temperature is added only after a bar selection has set linearTempShow.
            if (linearTempShow && !string.IsNullOrWhiteSpace(textAvgTemp))
            {
                inviDataPoints.Add(new Adapters.DataPoint(textAvgTemp, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"), "#ffffff", null, null, null));
            }
            this.inviGridViewAdapter.UpdateData(inviDataPoints);
        }
        /// <summary>
        /// Builds the solar-layout grid with the same rules as ReloadInviDataPoints, led by the
        /// produced total. The overnight row uses the literal label Overnight instead of a
        /// dictionary entry, and the off-peak color differs slightly from the usage-only grid.
        /// </summary>
        private void ReloadSolarDataPoints(string txtTotalProducedVal, string txtTotalUsedVal, string textView1, string textView2, string otherPeak, string textOvernightPeak, string avgTemperature = null, string estimatedAmountVal = null, string date = null, bool isMissing = false)
        {
            this.solarDataPoints.Clear();
            string energyServiceForOtherPeak = (Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID)?.SaRatePlancCode ?? "").Equals("E-32L SP") ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_REM") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP");
            if (!string.IsNullOrWhiteSpace(txtTotalProducedVal) && !txtTotalProducedVal.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(txtTotalProducedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTL_PRO"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(txtTotalUsedVal) && !txtTotalUsedVal.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(txtTotalUsedVal, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTLUSG"), "#ffffff", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textView1) && !textView1.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(textView1, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073B1", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(textView2) && !textView2.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(textView2, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#5DA942", null, null, null));
            }
            if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(textOvernightPeak, "Overnight", "#591A8E", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(otherPeak) && !otherPeak.StartsWith("-1.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(otherPeak, energyServiceForOtherPeak, "#f47b20", null, null, null));
            }
            if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00") && isMissing)
            {
                solarDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATEDMISSING_SELECTED"), null, "#dcdcdc", DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_ESTIMATED_SELECTED_HOUR_LINK"), date, DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED")));
            }
            else if (!string.IsNullOrWhiteSpace(estimatedAmountVal) && !estimatedAmountVal.StartsWith("0.00"))
            {
                solarDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_ESTIMATED_SELECTED"), null, "#dcdcdc", DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_ESTIMATED_SELECTED_HOUR_LINK"), date, null));
            } else if (isMissing)
            {
                solarDataPoints.Add(new Adapters.DataPoint(DataDictionary.GetShortSiteCoreDescription("LBL_TITLE_MISSING_SELECTED"), DataDictionary.GetShortSiteCoreDescription("LBL_DESCR_MISSING_SELECTED"), "#ffffff", null, null, null));
            }
            // Shown only after a bar selection has set solarTempShow.
            if (solarTempShow && !string.IsNullOrWhiteSpace(avgTemperature))
            {
                solarDataPoints.Add(new Adapters.DataPoint(avgTemperature, DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"), "#ffffff", null, null, null));
            }
            this.solarGridViewAdapter.UpdateData(solarDataPoints);
        }
        /// <summary>
        /// Reformats a date string with ICU SimpleDateFormat patterns, for example from yyyy-MM-dd
        /// to MM/dd, so an input ending in -03-05 gives 03/05. On a parse failure it prints the
        /// stack trace and returns null, which leaves the chart row without a label.
        /// </summary>
        private string GetModifiedDate(string dateVal, string inpformat, string outFormat)
        {
            SimpleDateFormat sim = new SimpleDateFormat(inpformat);
            SimpleDateFormat result = new SimpleDateFormat(outFormat);
            Java.Util.Date startDate;
            string formattedDate = null;
            try
            {
                startDate = sim.Parse(dateVal);
                formattedDate = result.Format(startDate);
            }
            catch (Java.Text.ParseException e)
            {
                e.PrintStackTrace();
            }
            return formattedDate;
        }
        /// <summary>
        /// Adds at most one banner, choosing combined first, then estimated, then missing; with
        /// neither flag set nothing is added. The second argument is a key passed to the host along
        /// with the text.
        /// </summary>
        private void ShowInfoBanner()
        {
            if (isEstimatedReadPresent && isMissingReadPresent)
            {
                errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_ESTIMATEDMISSING"), "ESTIMATEDMISSING", 1);
            }
            else if (isEstimatedReadPresent)
            {
                errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_ESTIMATED"), "ESTIMATED", 1);
            }
            else if (isMissingReadPresent)
            {
                errorMsgCallback.AddBannerMsg(DataDictionary.GetShortSiteCoreDescription("LBL_INFO_MISSING"), "MISSING", 1);
            }
        }
        /// <summary>
        /// A day counts as estimated if any estimated field is non-null, even one holding 0. A day
        /// with OnPeakEstimated 0 therefore sets the banner flag while adding 0 to Value4.
        /// </summary>
        private bool IsFullOrPartialEstimatedReadPresent(UsageByToDate dayData)
        {
            return (dayData.OnPeakEstimated != null || dayData.OffPeakEstimated != null || dayData.OtherPeakEstimated != null || dayData.OvernightPeakEstimated != null);
        }
        /// <summary>
        /// Only the IsMissing flag decides; usage values are not checked.
        /// </summary>
        private bool IsFullOrPartialMissingReadPresent(UsageByToDate dayData)
        {
            return dayData.IsMissing;
        }
        /// <summary>
        /// Scales by display density and truncates to int: 10 dp at density 2.75 gives 27 px.
        /// </summary>
        private int ConvertDpToPx(Context context, int dp)
        {
            return (int)(dp * context.Resources.DisplayMetrics.Density);
        }
        /// <summary>
        /// Chooses between the From and To caches. Filter id 1 gives true with a production meter
        /// number and false without one; filter id 0 gives false with one and true without.
        /// selectedFilterTypes must be set, which the SetDataToFilterTypes call during view
        /// creation ensures.
        /// </summary>
        private bool IsEnergyFrom()
        {
            return ((selectedFilterTypes.Id.Equals("1")) ? (string.IsNullOrEmpty(Utils.GetProdMeterNumber()) == false ? true : false) : (string.IsNullOrEmpty(Utils.GetProdMeterNumber()) == false ? false : true));
        }
        /// <summary>
        /// Filters tempMonthlyBills to the current cycle, which ends the day before
        /// LatestBillDateMonthly. days is the loaded row count unless billing days are given, in
        /// which case they are parsed as a float and rounded. With 30 billing days the window runs
        /// from 30 days before that date through 1 day before it, both ends inclusive, 30 days in
        /// all. The From and To labels show those bounds.
        /// </summary>
        private void DisplayCurrentBillData()
        {
            int days = this.tempMonthlyBills.Count;
            if (!string.IsNullOrEmpty(Session.LatestBillDetails.BillPeriodBillingDays))
            {
                days = Convert.ToInt32(float.Parse(Session.LatestBillDetails.BillPeriodBillingDays));
            }
            var stdate = DateTime.ParseExact(Session.LatestBillDateMonthly, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            fromDate.Text = stdate.AddDays(-days).ToString("MM/dd/yyyy").Replace("-", "/");
            toDate.Text = stdate.AddDays(-1).ToString("MM/dd/yyyy").Replace("-", "/");
            monthlyBills.Clear();
            foreach (var temp in this.tempMonthlyBills)
            {
                var date = DateTime.ParseExact(temp.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (DateTime.Compare(stdate.AddDays(-1), date) >= 0 && DateTime.Compare(stdate.AddDays(-days), date) <= 0)
                {
                    monthlyBills.Add(temp);
                }
            }
            SetMonthlyBillData();
        }
        /// <summary>
        /// Filters to the previous cycle, starting at Session.MonthlyStartDate and lasting days
        /// days inclusive: 31 billing days give start through start + 30. Requires a non-null
        /// Session.PreviousBill; only the left arrow enters this mode, and it starts hidden without
        /// one.
        /// </summary>
        private void DisplayPreviousBillData()
        {
            int days = this.tempMonthlyBills.Count;
            if (!string.IsNullOrEmpty(Session.PreviousBill.BillingDays))
            {
                days = Convert.ToInt32(float.Parse(Session.PreviousBill.BillingDays));
            }
            var stdate = DateTime.ParseExact(Session.MonthlyStartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var endDate = stdate.AddDays(days - 1);
            fromDate.Text = stdate.ToString("MM/dd/yyyy").Replace("-", "/");
            toDate.Text = endDate.ToString("MM/dd/yyyy").Replace("-", "/");
            monthlyBills.Clear();
            foreach (var temp in tempMonthlyBills)
            {
                var date = DateTime.ParseExact(temp.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (DateTime.Compare(endDate, date) >= 0 && DateTime.Compare(stdate, date) <= 0)
                {
                    monthlyBills.Add(temp);
                }
            }
            SetMonthlyBillData();
        }
        /// <summary>
        /// Shows the hand-picked range. With fewer than two dates it returns without redrawing.
        /// Otherwise it rebuilds tempMonthlyBills from both cycle caches of the current filter,
        /// previous cycle first, and keeps the rows from the start date through the end date
        /// inclusive. Both caches must be non-null; an empty one contributes nothing.
        /// </summary>
        private void DisplayManualDateData()
        {
            // Stops calls made before a range is chosen or after ResetDate empties the list.
            if (manuallySelectedDateTimes.Count <= 1)
            {
                return;
            }
            ObservableCollection<IntervalUsageModelResponse> previousBillingCycleUsageCache = new ObservableCollection<IntervalUsageModelResponse>();
            ObservableCollection<IntervalUsageModelResponse> latestBillingCycleUsageCache = new ObservableCollection<IntervalUsageModelResponse>();
            if (IsEnergyFrom())
            {
                previousBillingCycleUsageCache = Session.MonthlyIntervalUsagePreviousFromResponseCache;
                latestBillingCycleUsageCache = Session.MonthlyIntervalUsageLatestFromResponseCache;
            }
            else
            {
                previousBillingCycleUsageCache = Session.MonthlyIntervalUsagePreviousToResponseCache;
                latestBillingCycleUsageCache = Session.MonthlyIntervalUsageLatestToResponseCache;
            }
            tempMonthlyBills = new ObservableCollection<UsageByToDate>();
            if (previousBillingCycleUsageCache.Count > 0)
            {
                var billingCycleData = previousBillingCycleUsageCache[0].IntervalUsageModelResponseDataObj.UsageByDate;
                if (billingCycleData != null && billingCycleData.Count > 0)
                {
                    billingCycleData.ToList().ForEach(tempMonthlyBills.Add);
                }
            }
            if (latestBillingCycleUsageCache.Count > 0)
            {
                var billingCycleData = latestBillingCycleUsageCache[0].IntervalUsageModelResponseDataObj.UsageByDate;
                if (billingCycleData != null && billingCycleData.Count > 0)
                {
                    billingCycleData.ToList().ForEach(tempMonthlyBills.Add);
                }
            }
            monthlyBills.Clear();
            foreach (var temp in tempMonthlyBills)
            {
                var date = DateTime.ParseExact(temp.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (DateTime.Compare(manuallySelectedDateTimes[1], date) >= 0 && DateTime.Compare(manuallySelectedDateTimes[0], date) <= 0)
                {
                    monthlyBills.Add(temp);
                }
            }
            SetMonthlyBillData();
        }
        private void MonthlyScrollView_ScrollChange(object sender, View.ScrollChangeEventArgs e)
        {
            CloseMonthlyToolTip();
        }
        /// <summary>
        /// Chooses how to load when the fragment becomes visible. With full latest bill data it
        /// derives the previous cycle's start and loads the latest cycle. Without it, but with
        /// billed usage history and a service start date, the window starts at that date and
        /// LatestBillDateMonthly becomes tomorrow, so a window ending the day before it ends today;
        /// IsBillAvailable is then passed as False. Otherwise the no-data preview shows.
        /// </summary>
        private void GetLatestData()
        {
            if (Session.LatestBillDetails != null && Session.LatestBill != null && !string.IsNullOrEmpty(Session.LatestBillDateMonthly))
            {
                SetMonthlyStartDate();
                CheckAndLoadLatestData();
            }
            else if (Session.BilledUsageHistoryResponseCache.Count > 0 && !string.IsNullOrEmpty(Session.saStartDate))
            {
                Session.MonthlyStartDate = Session.saStartDate;
                var date = System.DateTime.Now;
                date = date.AddDays(1);
                Session.LatestBillDateMonthly = date.ToString("yyyy-MM-dd");
                CheckAndLoadLatestData("False");
            }
            else
            {
                ShowNoDataPreview();
            }
        }
        /// <summary>
        /// Sets Session.MonthlyStartDate, the previous cycle's start. With a previous bill it takes
        /// the cycle start of the matching bill in LastestBillItems and stops; without one each
        /// item overwrites the value, so the last item's start wins. If nothing was found it falls
        /// back to bill date minus billing days, so a previous bill with 30 days gives its date
        /// minus 30. Any exception keeps whatever value was set, which may be empty.
        /// </summary>
        private void SetMonthlyStartDate()
        {
            try
            {
                Session.MonthlyStartDate = string.Empty;
                if (Session.LastestBillItems.Count > 0)
                {
                    foreach (Bill b in Session.LastestBillItems)
                    {
                        if (Session.PreviousBill != null && b.BillID.Equals(Session.PreviousBill.BillID))
                        {
                            Session.MonthlyStartDate = b.BillCycleStartDate;
                            break;
                        }
                        else if (Session.PreviousBill == null)
                        {
                            Session.MonthlyStartDate = b.BillCycleStartDate;
                        }
                    }
                }
                if (string.IsNullOrEmpty(Session.MonthlyStartDate))
                {
                    if (Session.PreviousBill != null)
                    {
                        var date = DateTime.ParseExact(Session.PreviousBill.BillDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        var days = Convert.ToInt32(float.Parse(Session.PreviousBill.BillingDays));
                        Session.MonthlyStartDate = date.AddDays(-days).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        var date = DateTime.ParseExact(Session.LatestBill.BillDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        var days = Convert.ToInt32(float.Parse(Session.LatestBill.BillingDays));
                        Session.MonthlyStartDate = date.AddDays(-days).ToString("yyyy-MM-dd");
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Loads the latest cycle for the current filter. When Session reports that cache as
        /// loaded, the handler runs directly with null arguments. Otherwise the loader shows and
        /// the view model command runs with display type M and IsCurrentCycle true. On that path
        /// only BillsDetailsCollectionChanged and ErrorOccurredCollectionChanged, wired in
        /// OnCreate, hide the loader again.
        /// </summary>
        private void CheckAndLoadLatestData(string isBillAvailable="true")
        {
            bool isEnergyFrom = IsEnergyFrom();
            if ((isEnergyFrom && Session.IsMonthlyIntervalUsageLatestFromApiLoaded) || (!isEnergyFrom && Session.IsMonthlyIntervalUsageLatestToApiLoaded))
            {
                BillsDetailsCollectionChanged(null, null);
            }
            else
            {
                monthlyViewLoader.Visibility = ViewStates.Visible;
                monthlyScrollView.Visibility = ViewStates.Gone;
                BillAndMonthlyIntervalUsageViewModel.GetIntervalUsageDetailsnCommand.Execute(new Dictionary<string, string> { { "DisplayType", "M" }, { "IsEnergyFrom", (isEnergyFrom ? "true" : "false") }, { "IsBillAvailable", isBillAvailable }, { "IsCurrentCycle", "true" } });
            }
        }
        /// <summary>
        /// Works like CheckAndLoadLatestData for the previous cycle. The previous-cycle loaded
        /// flags decide whether to reuse the cache, IsCurrentCycle is false, and IsBillAvailable is
        /// always true.
        /// </summary>
        private void CheckAndLoadPreviousData()
        {
            bool isEnergyFrom = IsEnergyFrom();
            if ((isEnergyFrom && Session.IsMonthlyIntervalUsagePreviousFromApiLoaded) || (!isEnergyFrom && Session.IsMonthlyIntervalUsagePreviousToApiLoaded))
            {
                BillsDetailsCollectionChanged(null, null);
            }
            else
            {
                monthlyViewLoader.Visibility = ViewStates.Visible;
                monthlyScrollView.Visibility = ViewStates.Gone;
                BillAndMonthlyIntervalUsageViewModel.GetIntervalUsageDetailsnCommand.Execute(new Dictionary<string, string> { { "DisplayType", "M" }, { "IsEnergyFrom", (isEnergyFrom ? "true" : "false") }, { "IsBillAvailable", "true" }, { "IsCurrentCycle", "false" } });
            }
        }
        /// <summary>
        /// Used when there is neither bill data nor usage history. It hides both grids and the
        /// filter, disables the date picker and both arrows, and draws padding bars labelled with
        /// the days before today.
        /// </summary>
        private void ShowNoDataPreview()
        {
            noDataLinear.Visibility = ViewStates.Visible;
            linearLayoutInvi.Visibility = ViewStates.Invisible;
            linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Invisible;
            selDateIcon.Clickable = false;
            selDateIcon.Enabled = false;
            monthlyLeft.Clickable = false;
            monthlyRight.Clickable = false;
            monthlyRight.Enabled = false;
            monthlyLeft.Enabled = false;
            int widthPixels = Resources.DisplayMetrics.WidthPixels;
            SetEmptyBarsIfLessData(0, widthPixels / barWidth);
            InitializeStackedChart(0);
            InitializeDummyStackedChart(0);
            monthlyViewLoader.Visibility = ViewStates.Gone;
            monthlyScrollView.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Central redraw, run when the view model's data changes or called directly with nulls;
        /// neither argument is read. It takes the cache for the current cycle and filter only when
        /// its loaded flag is set. With no cache or an empty one nothing below runs and the loader
        /// stays as it is. In manual mode the latest-cycle cache is checked here, even though
        /// DisplayManualDateData reads both caches.
        /// </summary>
        private void BillsDetailsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            bool isEnergyFrom = IsEnergyFrom();
            ObservableCollection<IntervalUsageModelResponse> billingCycleUsageCache = new ObservableCollection<IntervalUsageModelResponse>();
            if (isPreviousBillingCycleSelected)
            {
                if (isEnergyFrom && Session.IsMonthlyIntervalUsagePreviousFromApiLoaded)
                {
                    billingCycleUsageCache = Session.MonthlyIntervalUsagePreviousFromResponseCache;
                }
                else if (!isEnergyFrom && Session.IsMonthlyIntervalUsagePreviousToApiLoaded)
                {
                    billingCycleUsageCache = Session.MonthlyIntervalUsagePreviousToResponseCache;
                }
            }
            else
            {
                if (isEnergyFrom && Session.IsMonthlyIntervalUsageLatestFromApiLoaded)
                {
                    billingCycleUsageCache = Session.MonthlyIntervalUsageLatestFromResponseCache;
                }
                else if (!isEnergyFrom && Session.IsMonthlyIntervalUsageLatestToApiLoaded)
                {
                    billingCycleUsageCache = Session.MonthlyIntervalUsageLatestToResponseCache;
                }
            }
            if (billingCycleUsageCache.Count > 0)
            {
                // Discards chart rows before refilling, so rows from the previous window cannot
                // remain.
                this.dataUsage.Clear();
                var billingCycleData = billingCycleUsageCache[0].IntervalUsageModelResponseDataObj.UsageByDate;
                if (billingCycleData != null && billingCycleData.Count > 0)
                {
                    noDataLinear.Visibility = ViewStates.Invisible;
                    tempMonthlyBills = new ObservableCollection<UsageByToDate>();
                    billingCycleData.ToList().ForEach(tempMonthlyBills.Add);
                    dataUsage = new List<StackedGraphDataPoint>();
                    // Manual mode takes precedence over the previous-cycle flag. Each branch
                    // filters tempMonthlyBills into monthlyBills and calls SetMonthlyBillData.
                    if (isDateManuallySelected)
                    {
                        DisplayManualDateData();
                    }
                    else if (isPreviousBillingCycleSelected)
                    {
                        DisplayPreviousBillData();
                    }
                    else
                    {
                        DisplayCurrentBillData();
                    }
                }
                else
                {
                    // A loaded cache without days shows the no-response panel and an empty chart.
                    // monthlyBills still holds the last window, so its count decides the padding.
                    noDataResponse.Visibility = ViewStates.Visible;
                    linearLayoutInvi.Visibility = ViewStates.Invisible;
                    int widthPixels = Resources.DisplayMetrics.WidthPixels;
                    SetEmptyBarsIfLessData(this.monthlyBills.Count, widthPixels / barWidth);
                    InitializeStackedChart(0);
                    InitializeDummyStackedChart(0);
                }
                // Restarts the one-shot rebuild: the old timer is stopped and a new one fires
                // after 500 ms. OnTimedEvent disables it on its first tick, so it does not fire
                // again despite AutoReset.
                aTimer?.Stop();
                aTimer = new System.Timers.Timer();
                aTimer.Interval = 500d;
                aTimer.Elapsed += OnTimedEvent;
                aTimer.AutoReset = true;
                aTimer.Enabled = true;
                monthlyViewLoader.Visibility = ViewStates.Gone;
                monthlyScrollView.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread, so the chart work is posted to the main thread. It reads
        /// the dummy chart's vertical axis maximum through reflection and rebuilds both charts with
        /// it, which gives the data points nonzero label margins. The local yMaxValue hides the
        /// static field, which stays unchanged. Any failure, such as a missing property, skips the
        /// rebuild silently.
        /// </summary>
        private void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            aTimer.Enabled = false;
            MainThread.BeginInvokeOnMainThread(delegate
            {
                try
                {
                    var visibleRangeMax = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
                    double yMaxValue = Convert.ToDouble(visibleRangeMax.GetType().GetProperty("Maximum").GetValue(visibleRangeMax, null));
                    InitializeStackedChart(yMaxValue);
                    InitializeDummyStackedChart(yMaxValue);
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Runs when the view model reports errors: it clears the shown days and rows, hides the
        /// loader and draws an empty chart. Only the first error is examined, because the loop
        /// breaks after one pass. The errorFor500And503 code or the no-internet message hides the
        /// no-data panel and goes to the host; anything else, including an empty string, shows the
        /// no-data panel. Exceptions are logged as an analytics event keyed by the message.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            try
            {
                ObservableCollection<string> errorResponses = BillAndMonthlyIntervalUsageViewModel.ErrorResponse;
                if (errorResponses.Count > 0)
                {
                    if (this.monthlyBills != null)
                    {
                        this.monthlyBills.Clear();
                    }
                    if (this.dataUsage != null)
                    {
                        this.dataUsage.Clear();
                    }

                    monthlyViewLoader.Visibility = ViewStates.Gone;
                    monthlyScrollView.Visibility = ViewStates.Visible;
                    linearLayoutInvi.Visibility = ViewStates.Invisible;
                    int widthPixels = Resources.DisplayMetrics.WidthPixels;
                    SetEmptyBarsIfLessData(0, widthPixels / barWidth);
                    InitializeStackedChart(0);
                    InitializeDummyStackedChart(0);

                    foreach (string error in errorResponses)
                    {
                        if (!string.IsNullOrEmpty(error) && (error.Equals(Constants.ErrorCodes.errorFor500And503) || error.Equals(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"))))
                        {
                            noDataLinear.Visibility = ViewStates.Invisible;
                            errorMsgCallback?.ErrorMsg(error);
                        }
                        else
                        {
                            noDataLinear.Visibility = ViewStates.Visible;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Analytics.TrackEvent("Monthly Usage", new Dictionary<string, string> { { ex.Message, "Exception occured on Monthly Usage screen" } });
            }
        }
        /// <summary>
        /// The adapter is expected to supply the date string as sender; anything else becomes null,
        /// which is still passed on to open the daily view.
        /// </summary>
        private void GridViewAdapter_DayViewLinkSelected(object sender, EventArgs e)
        {
            string dateStr = sender as string;
            errorMsgCallback.LaunchDailyViewForSelectedDate(dateStr);
        }
        /// <summary>
        /// Switches to the previous cycle. It closes the tooltip, hides temperature rows until a
        /// bar is tapped, leaves manual mode, swaps the arrow visibility, and loads or reuses the
        /// previous-cycle cache.
        /// </summary>
        private void MonthlyLeftArrowClick(object sender, EventArgs e)
        {
            if (ttBehavior != null)
            {
                ttBehavior.Close();
            }
            linearTempShow = false;
            solarTempShow = false;
            isPreviousBillingCycleSelected = true;
            isDateManuallySelected = false;
            monthlyRight.Visibility = ViewStates.Visible;
            monthlyLeft.Visibility = ViewStates.Invisible;
            monthlyDate.Text = "";
            CheckAndLoadPreviousData();
        }
        /// <summary>
        /// Returns to the latest cycle with the mirror-image state changes. The right arrow is
        /// removed from the layout with Gone rather than Invisible.
        /// </summary>
        private void MonthlyRightArrowClick(object sender, EventArgs e)
        {
            if (ttBehavior != null)
            {
                ttBehavior.Close();
            }
            linearTempShow = false;
            solarTempShow = false;
            isPreviousBillingCycleSelected = false;
            isDateManuallySelected = false;
            monthlyRight.Visibility = ViewStates.Gone;
            monthlyLeft.Visibility = ViewStates.Visible;
            monthlyDate.Text = "";
            CheckAndLoadLatestData("true");
        }
        /// <summary>
        /// The checkbox works as a dropdown toggle for the filter list. The item click handler
        /// unchecks it, which hides the list.
        /// </summary>
        private void CheckedChangeEvent(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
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
        /// The host passes its error and banner interface here. Several paths call it without a
        /// null check, so it must be set before the user interacts.
        /// </summary>
        public void SetFragmentCallback(IUsageErrorMessage callback)
        {
            errorMsgCallback = callback;
        }
        /// <summary>
        /// Hides the selected-day heading in landscape and restores it in portrait. The null checks
        /// cover calls made before OnCreateView.
        /// </summary>
        public void OrientationChangedToLandscape(bool isTrue)
        {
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
        /// <summary>
        /// Receives the picked range. No dates shows a toast, and a single date does nothing. Two
        /// dates are accepted only when the start is strictly earlier than the end; otherwise the
        /// host shows an error. The range is placed relative to the current cycle start,
        /// LatestBillDateMonthly minus billing days: a start on or after it needs the latest cache,
        /// a range wholly before it needs the previous cache, and a range that straddles it needs
        /// both. Session.LatestBillDetails must be non-null.
        /// </summary>
        public void Dateselection(List<System.DateTime> dateTimes)
        {
            if (dateTimes.Count == 0)
            {
                Toast.MakeText(this.Activity, "Start date cannot be Max date", ToastLength.Short).Show();
                return;
            }
            if (dateTimes.Count > 1)
            {
                var startdate = dateTimes[0];
                var lastdate = dateTimes[1];
                if (DateTime.Compare(startdate, lastdate) < 0)
                {
                    monthlyDate.Text = "";
                    monthlyLeft.Visibility = ViewStates.Invisible;
                    monthlyRight.Visibility = ViewStates.Invisible;
                    isDateManuallySelected = true;
                    isPreviousBillingCycleSelected = false;
                    fromDate.Text = startdate.ToString("MM/dd/yy").Replace("-", "/");
                    toDate.Text = lastdate.ToString("MM/dd/yy").Replace("-", "/");
                    manuallySelectedDateTimes = new List<System.DateTime>() {startdate, lastdate};
                    var days = Convert.ToInt32(float.Parse(Session.LatestBillDetails.BillPeriodBillingDays));
                    var stdate = DateTime.ParseExact(Session.LatestBillDateMonthly, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    // For example, with the cycle starting on day C, a range from C + 2 to C + 9
                    // loads the latest cycle, C - 20 to C - 3 loads the previous one, and C - 5 to
                    // C + 3 straddles the start.
                    if (DateTime.Compare(stdate.AddDays(-days), startdate) <= 0)
                    {
                        CheckAndLoadLatestData();
                    }
                    else if (DateTime.Compare(stdate.AddDays(-days), startdate) > 0 && DateTime.Compare(stdate.AddDays(-days), lastdate) > 0)
                    {
                        CheckAndLoadPreviousData();
                    }
                    else
                    {
                        // For a straddling range with both caches loaded it redraws at once;
                        // otherwise it loads only the first missing cache. That load's handler
                        // still redraws the manual range, using whatever both caches hold at that
                        // time.
                        if (IsEnergyFrom())
                        {
                            if (Session.IsMonthlyIntervalUsageLatestFromApiLoaded && Session.IsMonthlyIntervalUsagePreviousFromApiLoaded)
                            {
                                BillsDetailsCollectionChanged(null, null);
                            }
                            else if (!Session.IsMonthlyIntervalUsageLatestFromApiLoaded)
                            {
                                CheckAndLoadLatestData();
                            }
                            else if (!Session.IsMonthlyIntervalUsagePreviousFromApiLoaded)
                            {
                                CheckAndLoadPreviousData();
                            }
                        }
                        else
                        {
                            if (Session.IsMonthlyIntervalUsageLatestToApiLoaded && Session.IsMonthlyIntervalUsagePreviousToApiLoaded)
                            {
                                BillsDetailsCollectionChanged(null, null);
                            }
                            else if (!Session.IsMonthlyIntervalUsageLatestToApiLoaded)
                            {
                                CheckAndLoadLatestData();
                            }
                            else if (!Session.IsMonthlyIntervalUsagePreviousToApiLoaded)
                            {
                                CheckAndLoadPreviousData();
                            }
                        }
                    }
                }
                else
                {
                    errorMsgCallback.ErrorMsg("End date can't be prior to the Max date");
                }
            }
        }
        /// <summary>
        /// Leaves manual mode and returns to the latest cycle. It empties the manual dates and
        /// chart rows, hides the right arrow, and shows the left arrow only when a previous bill
        /// exists.
        /// </summary>
        public void ResetDate()
        {
            monthlyRight.Visibility = ViewStates.Invisible;
            isPreviousBillingCycleSelected = false;
            isDateManuallySelected = false;
            this.manuallySelectedDateTimes = new List<System.DateTime>();
            this.dataUsage.Clear();
            CheckAndLoadLatestData();
            if (Session.PreviousBill != null)
            {
                monthlyLeft.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Forwards errors to the host; errorMsgCallback must be set.
        /// </summary>
        public void ErrorMsg(string error)
        {
            errorMsgCallback.ErrorMsg(error);
        }
        /// <summary>
        /// Also used by the scroll handlers. It does nothing before the first chart build, because
        /// ttBehavior is null until then.
        /// </summary>
        public void CloseMonthlyToolTip()
        {
            if (ttBehavior != null)
            {
                ttBehavior.Close();
            }
        }
    }
}
