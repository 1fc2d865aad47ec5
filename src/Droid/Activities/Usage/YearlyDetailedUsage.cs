/*
 * Shows one year of billed energy use as a horizontally scrollable stacked bar chart, with one bar
 * per bill plus padding bars, and a grid of per-period totals for a single bill. OnCreateView
 * binds the views and handlers. SetupData splits the session's cached bill history into buckets
 * for the current year and up to two years before it. ShowData then picks the bucket for
 * selectedYear through SetYearlyDataForYear, which rebuilds dataUsage, fills the detail grid from
 * the year's last bill and redraws both charts. Two charts are drawn from the same dataUsage: a
 * colored one in linearLayout1 that carries the tooltip and selection behaviors, and an all-white
 * one in linearLayout1Dummy that shows the axis line and the vertical-axis labels. Selecting a bar
 * finds the bills with the same cycle date in the session cache and refills the grid through the
 * solar or non-solar path; that path is chosen by whether a production meter number exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Timers;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.Models.Usage;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.Series.Combination;
using Com.Telerik.Widget.Chart.Visualization.Behaviors;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Axes;
using Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Com.Telerik.Widget.Palettes;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using ChartDataPoint = Com.Telerik.Widget.Chart.Engine.DataPoints.DataPoint;

namespace Garmenix.Com.Droid.Activities.Usage;

public class YearlyDetailedUsage : BaseFragment
{
    /// <summary>
    /// Year whose bucket is charted. The arrows set it to the year in fromDate plus or minus one.
    /// SetupData sets it to the latest year that has bills and leaves it at 0 when none of the
    /// three buckets gets a bill.
    /// </summary>
    private int selectedYear;

    /// <summary>
    /// True only after the filter entry with Id "1" is picked. In solar mode it switches every bar
    /// and the detail grid to the credit fields of each bill instead of the usage fields.
    /// </summary>
    private bool isCreditFrom;

    /// <summary>
    /// Formatted strings for the solar detail grid, each a number trimmed to two decimals followed
    /// by a unit label. ReloadSolarDataPoints drops any of them that is empty or starts with
    /// "-1.00".
    /// </summary>
    private string strTxtTotalProducedVal;

    private string strTextView1;

    private string strTextview2;

    private string strTextOtherPeak;

    private string strOtherPeak;

    private string strPeakInterval;

    private string strTextOffPeak;

    /// <summary>
    /// Formatted strings for the non-solar detail grid. ReloadInviDataPoints skips them by the same
    /// empty or "-1.00" test.
    /// </summary>
    private string strTextOnPeak;

    private string strTextPeakIntervalDemand;

    private string strTextOvernightPeak;

    private string strOvernightPeak;

    /// <summary>
    /// Set through SetFragmentCallback. ShowData calls DisplayBanner(0) on it after each redraw,
    /// but only when it is set.
    /// </summary>
    private IUsageErrorMessage errorMsgCallback;

    /// <summary>
    /// Points that feed both charts. SetYearlyDataForYear replaces it with one point per bill, and
    /// SetGraphForNilValues appends zero-valued padding points to it.
    /// </summary>
    private List<StackedGraphDataPoint> dataUsage;

    private TextView totalUsagekWh;

    private TextView monthlyDate;

    /// <summary>
    /// Holds selectedYear as text. The arrow handlers parse it back with int.Parse, so it must stay
    /// a plain integer or "0".
    /// </summary>
    private TextView fromDate;

    private TextView tvDisclaimer;

    private ImageView leftArrow;

    private ImageView rightArrow;

    private View dropdownTopSeparator;

    /// <summary>
    /// Backs the dropdown list and holds only the filter types that are not currently selected. The
    /// selected one is shown as the checkbox text instead.
    /// </summary>
    private List<FilterTypes> ltFilterTypes;

    private FilterTypes selectedFilterTypes;

    private UsageFilterTypesAdapter filterTypesAdapter;

    private CheckBox cbFilterTypes;

    private RecyclerView rvFilterTypes;

    private HorizontalScrollView yearlyHorizScrollView;

    private ScrollView yearlyScrollView;

    private RecyclerView.LayoutManager layoutManager;

    /// <summary>
    /// Grid of detail entries for accounts without a production meter. solarGridViewDataPoints is
    /// the grid used when a production meter number exists.
    /// </summary>
    private GridView inviGridViewDataPoints;

    private GridView solarGridViewDataPoints;

    private List<DataPoint> inviDataPoints;

    private List<DataPoint> solarDataPoints;

    private GridViewAdapter inviGridViewAdapter;

    private GridViewAdapter solarGridViewAdapter;

    /// <summary>
    /// Bills whose BillCycleDate contains the current year. UsageBills1 and UsageBills2 hold the
    /// previous year and the year before that. YearlyBills points at whichever of the three is
    /// being charted.
    /// </summary>
    private ObservableCollection<Bill> UsageBills0 { get; set; }

    private ObservableCollection<Bill> UsageBills1 { get; set; }

    private ObservableCollection<Bill> UsageBills2 { get; set; }

    /// <summary>
    /// The bucket currently charted, shared by reference with one of the UsageBills collections. It
    /// keeps its old value when no bucket matches the requested year.
    /// </summary>
    private ObservableCollection<Bill> YearlyBills { get; set; }

    private LinearLayout noDataLinear;

    private LinearLayout linearLayoutInvi;

    private LinearLayout linearLayoutUsageSolar;

    private LinearLayout llFilterTypes;

    private LinearLayout linearLayout1;

    /// <summary>
    /// Container for the white copy of the chart, which shows the axis line and the vertical-axis
    /// labels.
    /// </summary>
    private LinearLayout linearLayout1Dummy;

    /// <summary>
    /// Reassigned by both chart initializers. Because every caller runs InitializeDummyStackedChart
    /// last, after a redraw this field refers to the white chart, and the selection handler reads
    /// its vertical axis from there.
    /// </summary>
    private RadCartesianChartView chartView;

    /// <summary>
    /// Series fields are recreated by each initializer, so after a redraw they also refer to the
    /// white chart's series.
    /// </summary>
    private BarSeries barSeries;

    private BarSeries barSeries1;

    private BarSeries barSeriesOvernight;

    private BarSeries barSeries2;

    private BarSeries barSeries3;

    private BarSeries barSeries4;

    private BarSeries emptyBarSeries;

    private ChartSelectionBehavior selectionBehavior;

    /// <summary>
    /// Tooltip behavior attached to the most recent colored chart. It is closed on scroll and on
    /// configuration change.
    /// </summary>
    private YearlyUsageToolTipBehavior ttBehavior;

    /// <summary>
    /// GraphResult rows bound to every series of the most recently built chart, one row per
    /// dataUsage point in the same order.
    /// </summary>
    private ArrayList monthResults;

    /// <summary>
    /// OnTimedEvent sets Enabled to false before it schedules a chart rebuild.
    /// </summary>
    private static System.Timers.Timer aTimer;

    /// <summary>
    /// Written by the selection handler. It first holds the vertical axis maximum and is then
    /// overwritten with a pixel offset computed for the tooltip. It is public and static, so it is
    /// shared by every instance.
    /// </summary>
    public static double yMaxValue;

    private static ChartDataPoint dataPoint;

    /// <summary>
    /// Pixels per bar. Screen width divided by this gives the minimum bar count: 1080 / 200 is 5
    /// with integer division, so a year with fewer bills is padded to 5 bars.
    /// </summary>
    private int barWidth = 200;

    /// <summary>
    /// Extra pixels added to the chart width when the bills need more room than the screen
    /// provides.
    /// </summary>
    private int chartExtraWidth = 25;

    /// <summary>
    /// Inflates the layout, finds every view, and wires the filter list, the arrows and the scroll
    /// handlers. It then loads data right away for non-AMI meters; AMI meters wait until the page
    /// becomes visible.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        View view = inflater.Inflate(Resource.Layout.usage_monthly_layout, container, attachToRoot: false);
        inviGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.grid_view_invi_datapoints);
        solarGridViewDataPoints = view.FindViewById<GridView>(Resource.Id.grid_view_solar_datapoints);
        monthlyDate = view.FindViewById<TextView>(Resource.Id.monthlytxtDate);
        fromDate = view.FindViewById<TextView>(Resource.Id.txtFromDate);
        totalUsagekWh = view.FindViewById<TextView>(Resource.Id.txtTotalUsagekWh);
        leftArrow = view.FindViewById<ImageView>(Resource.Id.leftArrow);
        rightArrow = view.FindViewById<ImageView>(Resource.Id.rightArrow);
        noDataLinear = view.FindViewById<LinearLayout>(Resource.Id.no_data_linear);
        linearLayoutInvi = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_invi_detail);
        linearLayoutUsageSolar = view.FindViewById<LinearLayout>(Resource.Id.linear_layout_usage_solar_detail);
        dropdownTopSeparator = view.FindViewById<View>(Resource.Id.dropdown_top_separator);
        llFilterTypes = view.FindViewById<LinearLayout>(Resource.Id.ll_filter_types);
        cbFilterTypes = view.FindViewById<CheckBox>(Resource.Id.cb_filter_types);
        rvFilterTypes = view.FindViewById<RecyclerView>(Resource.Id.rv_filter_types);
        linearLayout1 = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
        linearLayout1Dummy = view.FindViewById<LinearLayout>(Resource.Id.linearLayout1Dummy);
        yearlyHorizScrollView = view.FindViewById<HorizontalScrollView>(Resource.Id.yearlyHorizScrollView);
        yearlyScrollView = view.FindViewById<ScrollView>(Resource.Id.yearlyScrollView);
        tvDisclaimer = view.FindViewById<TextView>(Resource.Id.tvDisclaimer);
        isCreditFrom = false;
        dataUsage = new List<StackedGraphDataPoint>();
        ltFilterTypes = new List<FilterTypes>();
        inviDataPoints = new List<DataPoint>();
        solarDataPoints = new List<DataPoint>();
        inviGridViewAdapter = new GridViewAdapter(base.Activity);
        inviGridViewDataPoints.Adapter = inviGridViewAdapter;
        solarGridViewAdapter = new GridViewAdapter(base.Activity);
        solarGridViewDataPoints.Adapter = solarGridViewAdapter;
        // Vertical linear layout for the filter dropdown list, not reversed.
        layoutManager = new LinearLayoutManager(base.Activity, 1, reverseLayout: false);
        rvFilterTypes.SetLayoutManager(layoutManager);
        filterTypesAdapter = new UsageFilterTypesAdapter(ltFilterTypes);
        // Picking a filter moves it into the checkbox text and closes the list. It then sets
        // isCreditFrom before ShowData, because the bar values and grid strings are built from
        // that flag.
        filterTypesAdapter.ItemClick += delegate(object sender, UsageClickEventArgs e)
        {
            // e.Position indexes ltFilterTypes, which is the list the adapter shows, so it must be
            // read before SetDataToFilterTypes rebuilds that list.
            selectedFilterTypes = ltFilterTypes[e.Position];
            SetDataToFilterTypes(selectedFilterTypes.Id);
            // Unchecking fires CheckedChangeEvent, which hides the dropdown list.
            cbFilterTypes.Checked = false;
            isCreditFrom = selectedFilterTypes.Id.Equals("1");
            linearLayoutUsageSolar.Visibility = ViewStates.Visible;
            ShowData();
        };
        rvFilterTypes.SetAdapter(filterTypesAdapter);
        cbFilterTypes.CheckedChange += CheckedChangeEvent;
        leftArrow.Click += delegate
        {
            // Does nothing when no year has been shown yet, that is, when the text is blank or
            // "0". For example, "2024" becomes 2023. ShowData returns early when the cache is
            // empty, and SetYearlyDataForYear keeps the current bucket if no bucket matches.
            if (!string.IsNullOrWhiteSpace(fromDate.Text) && !(fromDate.Text == "0"))
            {
                selectedYear = int.Parse(fromDate.Text) - 1;
                ShowData();
            }
        };
        rightArrow.Click += delegate
        {
            if (!string.IsNullOrWhiteSpace(fromDate.Text) && !(fromDate.Text == "0"))
            {
                // Same as the left arrow but one year forward. The arrow is only made visible when
                // IsDataExistsForThisYear finds that year.
                selectedYear = int.Parse(fromDate.Text) + 1;
                ShowData();
            }
        };
        // Starts with Id "0" selected, so the dropdown initially lists only the Id "1" entry.
        SetDataToFilterTypes("0");
        // No production meter number means the non-solar grid is shown and the filter dropdown is
        // removed. Otherwise the solar grid and the dropdown are shown.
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
        // A latest-bill record with an empty BillId switches to the no-data state. Both grids and
        // the left arrow are hidden, and the charts show placeholder bars only.
        if (Session.LatestBillDetails != null && string.IsNullOrEmpty(Session.LatestBillDetails.BillId))
        {
            noDataLinear.Visibility = ViewStates.Visible;
            linearLayoutInvi.Visibility = ViewStates.Invisible;
            linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Invisible;
            leftArrow.Clickable = false;
            leftArrow.Visibility = ViewStates.Invisible;
            // Padding count is screen width over barWidth. For example, 1080 / 200 gives 5 empty
            // bars labeled with the five months before the current one.
            int widthPixels = Resources.DisplayMetrics.WidthPixels;
            // InitializeStackedChart's GraphWidth reads YearlyBills.Count, so an empty collection
            // is created to give a count of 0.
            if (YearlyBills == null)
            {
                YearlyBills = new ObservableCollection<Bill>();
            }
            SetGraphForNilValues(0, widthPixels / barWidth);
            InitializeStackedChart(0.0);
            InitializeDummyStackedChart(0.0);
        }
        // Fills the fixed labels from the data dictionary before any data is shown.
        SetDataDictionaryData(view);
        // Non-AMI meters load as soon as the view exists. AMI meters load through the
        // UserVisibleHint setter instead.
        if (!Utils.isAMIMeter() && Session.LatestBillDetails != null && !string.IsNullOrEmpty(Session.LatestBillDetails.BillId))
        {
            SetupData();
            ShowData();
        }
        // Either scroll view moving closes the tooltip so it does not stay over a bar that has
        // moved.
        yearlyHorizScrollView.ScrollChange += YearlyScrollView_ScrollChange;
        yearlyScrollView.ScrollChange += YearlyScrollView_ScrollChange;
        return view;
    }

    /// <summary>
    /// When the page becomes visible for an AMI meter with a latest bill, it rebuilds the buckets
    /// and redraws. Each such load runs SetupData again, which resets selectedYear to the latest
    /// year.
    /// </summary>
    public override bool UserVisibleHint
    {
        get
        {
            return base.UserVisibleHint;
        }
        set
        {
            base.UserVisibleHint = value;
            bool isAmiMeter = Utils.isAMIMeter();
            if (value && isAmiMeter && Session.LatestBillDetails != null && !string.IsNullOrEmpty(Session.LatestBillDetails.BillId))
            {
                SetupData();
                ShowData();
            }
        }
    }

    /// <summary>
    /// Closes the open tooltip, which belongs to the chart about to be replaced. It then rebuilds
    /// both charts with no axis maximum, so every EmptyBar value stays 0.
    /// </summary>
    public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        if (ttBehavior != null)
        {
            ttBehavior.Close();
        }
        InitializeStackedChart(0.0);
        InitializeDummyStackedChart(0.0);
    }

    /// <summary>
    /// Builds the two fixed filter entries with Ids "0" and "1". The entry matching selectedItem
    /// becomes the checkbox text and selectedFilterTypes, and the other goes into ltFilterTypes.
    /// For example, "1" leaves only the Id "0" entry in the list. An unknown Id puts both in the
    /// list and leaves the checkbox unchanged.
    /// </summary>
    private void SetDataToFilterTypes(string selectedItem)
    {
        List<FilterTypes> list = new List<FilterTypes>();
        FilterTypes deliveredType = new FilterTypes();
        deliveredType.Id = "0";
        deliveredType.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_EFAPS");
        list.Add(deliveredType);
        FilterTypes receivedType = new FilterTypes();
        receivedType.Id = "1";
        receivedType.Name = DataDictionary.GetShortSiteCoreDescription("USG_LBL_CRAPS");
        list.Add(receivedType);
        // Cleared in place rather than replaced, because filterTypesAdapter was built over this
        // same list object.
        ltFilterTypes.Clear();
        foreach (FilterTypes item in list)
        {
            if (item.Id.Equals(selectedItem))
            {
                cbFilterTypes.Text = item.Name;
                selectedFilterTypes = item;
            }
            else
            {
                ltFilterTypes.Add(item);
            }
        }
        filterTypesAdapter.NotifyDataSetChanged();
    }

    /// <summary>
    /// Sets the static captions from data dictionary keys and decides whether the disclaimer is
    /// shown.
    /// </summary>
    private void SetDataDictionaryData(View view)
    {
        view.FindViewById<TextView>(Resource.Id.txtHeaderTotalUsage).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG");
        view.FindViewById<TextView>(Resource.Id.txtUsageType).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
        view.FindViewById<TextView>(Resource.Id.txtTotalUnit).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
        view.FindViewById<TextView>(Resource.Id.txtNoData).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_NODTA");
        view.FindViewById<TextView>(Resource.Id.txtUsageData).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_GARMENIX_RECENTLY");
        tvDisclaimer.Text = DataDictionary.GetShortSiteCoreDescription("USG_GRPH_DISCLAIMER");
        // The disclaimer is shown only when the lookup returns text other than an empty string or
        // "Data not found".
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
    /// Sorts the cached bill history into year buckets and picks the latest year that has bills. It
    /// does nothing until the history has loaded, and it leaves selectedYear unchanged when the
    /// cache is empty.
    /// </summary>
    private void SetupData()
    {
        if (!Session.IsBilledUsageHistoryApiLoaded)
        {
            return;
        }
        UsageBills0 = new ObservableCollection<Bill>();
        UsageBills1 = new ObservableCollection<Bill>();
        UsageBills2 = new ObservableCollection<Bill>();
        YearlyBills = new ObservableCollection<Bill>();
        ObservableCollection<Bill> billedUsageHistoryResponseCache = Session.BilledUsageHistoryResponseCache;
        // An empty cache leaves all four collections new and empty, so ShowData and the arrows
        // find nothing to show.
        if (billedUsageHistoryResponseCache.Count <= 0)
        {
            return;
        }
        // Buckets are matched by the year text appearing anywhere in BillCycleDate. The current
        // year is tested first, then the year before, then two years back.
        int year = DateTime.Now.Year;
        selectedYear = 0;
        foreach (Bill item in billedUsageHistoryResponseCache)
        {
            if (item.BillCycleDate.Contains(year.ToString()))
            {
                UsageBills0.Add(item);
                // Keeps the latest matching year. For example, with the current year 2024 and
                // bills from 2023 and 2022 only, selectedYear ends as 2023.
                selectedYear = ((selectedYear < year) ? year : selectedYear);
            }
            else if (item.BillCycleDate.Contains((year - 1).ToString()))
            {
                UsageBills1.Add(item);
                selectedYear = ((selectedYear < year - 1) ? (year - 1) : selectedYear);
            }
            else if (item.BillCycleDate.Contains((year - 2).ToString()) && UsageBills0.Count == 0)
            {
                UsageBills2.Add(item);
                selectedYear = ((selectedYear < year - 2) ? (year - 2) : selectedYear);
            }
        }
        // Any current-year bill empties the two-years-back bucket, so at most two adjacent years
        // stay navigable.
        if (UsageBills0.Count > 0)
        {
            UsageBills2.Clear();
        }
    }

    /// <summary>
    /// Charts the bucket for selectedYear and shows each arrow only when the year next to it has a
    /// bucket. It returns early until the history is loaded and non-empty.
    /// </summary>
    private void ShowData()
    {
        if (!Session.IsBilledUsageHistoryApiLoaded || Session.BilledUsageHistoryResponseCache.Count <= 0)
        {
            return;
        }
        // Neighbor years are checked before the redraw. With buckets for 2024 and 2023 and
        // selectedYear 2024, the left arrow shows and the right one hides.
        bool hasPreviousYear = IsDataExistsForThisYear(selectedYear - 1);
        bool hasNextYear = IsDataExistsForThisYear(selectedYear + 1);
        SetYearlyDataForYear(selectedYear);
        if (leftArrow != null)
        {
            leftArrow.Visibility = ((!hasPreviousYear) ? ViewStates.Invisible : ViewStates.Visible);
        }
        if (rightArrow != null)
        {
            rightArrow.Visibility = ((!hasNextYear) ? ViewStates.Invisible : ViewStates.Visible);
        }
        // Written after the redraw because the arrow handlers read the year back from this text.
        fromDate.Text = selectedYear.ToString();
        if (errorMsgCallback != null)
        {
            errorMsgCallback.DisplayBanner(0);
        }
    }

    /// <summary>
    /// Tests only the first bill of each bucket, since all bills in a bucket were matched to the
    /// same year. A null or empty bucket never matches.
    /// </summary>
    private bool IsDataExistsForThisYear(int year)
    {
        if (UsageBills0 != null && UsageBills0.Count > 0 && UsageBills0[0].BillCycleDate.Contains(year.ToString()))
        {
            return true;
        }
        if (UsageBills1 != null && UsageBills1.Count > 0 && UsageBills1[0].BillCycleDate.Contains(year.ToString()))
        {
            return true;
        }
        if (UsageBills2 != null && UsageBills2.Count > 0 && UsageBills2[0].BillCycleDate.Contains(year.ToString()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Points YearlyBills at the bucket for the year and fills the detail grid from its last bill.
    /// It then turns every bill into a stacked chart point, pads the point list to fill the screen,
    /// and rebuilds both charts.
    /// </summary>
    private void SetYearlyDataForYear(int year)
    {
        if (UsageBills0 != null && UsageBills0.Count > 0 && UsageBills0[0].BillCycleDate.Contains(year.ToString()))
        {
            YearlyBills = UsageBills0;
        }
        else if (UsageBills1 != null && UsageBills1.Count > 0 && UsageBills1[0].BillCycleDate.Contains(year.ToString()))
        {
            YearlyBills = UsageBills1;
        }
        else if (UsageBills2 != null && UsageBills2.Count > 0 && UsageBills2[0].BillCycleDate.Contains(year.ToString()))
        {
            YearlyBills = UsageBills2;
        }
        // With no usable bucket it returns before touching dataUsage or the charts.
        if (YearlyBills == null || YearlyBills.Count == 0)
        {
            return;
        }
        dataUsage = new List<StackedGraphDataPoint>();
        // The grid shows the bucket's last bill, so which bill that is follows the cache order.
        Bill bill = YearlyBills[YearlyBills.Count - 1];
        // Non-solar accounts get the single grid and no filter dropdown.
        if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
        {
            dropdownTopSeparator.Visibility = ViewStates.Gone;
            linearLayoutInvi.Visibility = ViewStates.Visible;
            linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
            llFilterTypes.Visibility = ViewStates.Gone;
            if (bill != null)
            {
                ObservableCollection<Bill> usageBills = new ObservableCollection<Bill> { bill };
                // Sums are computed over just this one bill. The tuple is read as Item2 on-peak,
                // Item3 off-peak, Item4 other peak, Item5 peak interval and Item7 overnight.
                Tuple<float, float, float, float, float, float, float> sums = Utils.CaluculateSumForUsageView(null, null, usageBills, Constants.UsageViewType.Yearly, !string.IsNullOrEmpty(Utils.GetProdMeterNumber()), isCreditFrom);
                // -1 stays in place when no sums come back.
                float offPeak = -1f;
                float onPeak = -1f;
                float otherPeak = -1f;
                float overnightPeak = -1f;
                float peakInterval = -1f;
                if (YearlyBills.Count > 0 && sums != null)
                {
                    onPeak = sums.Item2;
                    offPeak = sums.Item3;
                    otherPeak = sums.Item4;
                    overnightPeak = sums.Item7;
                    peakInterval = sums.Item5;
                }
                strTextOnPeak = Utils.TrimFloatTo2DecimalPlaceString(onPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTextOffPeak = Utils.TrimFloatTo2DecimalPlaceString(offPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTextPeakIntervalDemand = Utils.TrimFloatTo2DecimalPlaceString(peakInterval) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                strTextOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(otherPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTextOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(overnightPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                // A missing TotalUsg becomes -1, and the next line shows any negative total as 0.
                float totalUsage = ((!string.IsNullOrEmpty(bill.TotalUsg)) ? float.Parse(bill.TotalUsg) : (-1f));
                totalUsagekWh.Text = Utils.TrimFloatTo2DecimalPlaceString((totalUsage < 0f) ? 0f : totalUsage);
                // BillCycleDate must be exactly yyyy-MM-dd, or ParseExact throws a
                // FormatException. The first three characters of the "MMM dd, yyyy" text are the
                // month part, for example "2024-03-15" gives "Mar".
                string formattedDate = DateTime.ParseExact(bill.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy");
                monthlyDate.Text = formattedDate.Substring(0, 3);
                ReloadInviDataPoints(strTextOnPeak, strTextOffPeak, strTextPeakIntervalDemand, strTextOtherPeak, strTextOvernightPeak);
            }
        }
        else
        {
            // Solar accounts show the solar grid and the filter dropdown. Item1 of the sums feeds
            // the total line.
            linearLayoutInvi.Visibility = ViewStates.Invisible;
            linearLayoutUsageSolar.Visibility = ViewStates.Visible;
            llFilterTypes.Visibility = ViewStates.Visible;
            if (bill != null)
            {
                ObservableCollection<Bill> usageBills2 = new ObservableCollection<Bill> { bill };
                Tuple<float, float, float, float, float, float, float> solarSums = Utils.CaluculateSumForUsageView(null, null, usageBills2, Constants.UsageViewType.Yearly, !string.IsNullOrEmpty(Utils.GetProdMeterNumber()), isCreditFrom);
                float offPeak = -1f;
                float onPeak = -1f;
                float otherPeak = -1f;
                float overnightPeak = -1f;
                float peakInterval = -1f;
                float totalProduced = -1f;
                if (YearlyBills.Count > 0 && solarSums != null)
                {
                    onPeak = solarSums.Item2;
                    offPeak = solarSums.Item3;
                    otherPeak = solarSums.Item4;
                    overnightPeak = solarSums.Item7;
                    peakInterval = solarSums.Item5;
                    totalProduced = solarSums.Item1;
                }
                strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(totalProduced) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTextView1 = Utils.TrimFloatTo2DecimalPlaceString(onPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTextview2 = Utils.TrimFloatTo2DecimalPlaceString(offPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strPeakInterval = Utils.TrimFloatTo2DecimalPlaceString(peakInterval) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(otherPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(overnightPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                // The headline total here is the summed Item1 rather than the bill's TotalUsg,
                // with negatives shown as 0.
                totalUsagekWh.Text = Utils.TrimFloatTo2DecimalPlaceString((totalProduced < 0f) ? 0f : totalProduced);
                string formattedDate2 = DateTime.ParseExact(bill.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy");
                monthlyDate.Text = formattedDate2.Substring(0, 3);
                ReloadSolarDataPoints(strTxtTotalProducedVal, strTextView1, strTextview2, strOtherPeak, strOvernightPeak, strPeakInterval);
            }
        }
        // Name0 numbers the bars from 1 in bucket order.
        int index = 1;
        foreach (Bill item in YearlyBills)
        {
            float onPeakUsage = -1f;
            float offPeakUsage = -1f;
            float totalUsage = -1f;
            float demandUsage = -1f;
            float superOffPeakUsage;
            float overnightUsage;
            StackedGraphDataPoint point = new StackedGraphDataPoint
            {
                Label = DateTime.ParseExact(item.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy").Substring(0, 3)
            };
            // Demand is stacked on every bar and reads 0 when absent.
            demandUsage = (string.IsNullOrEmpty(item.DemandUsg) ? 0f : float.Parse(item.DemandUsg));
            // Credit fields are used only when the credit filter is on and a production meter
            // exists. In that case the super off-peak and overnight parts are 0.
            if (isCreditFrom && !string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
            {
                superOffPeakUsage = 0f;
                overnightUsage = 0f;
                offPeakUsage = (string.IsNullOrEmpty(item.OffPeakCreditkWh) ? (-1f) : float.Parse(item.OffPeakCreditkWh));
                onPeakUsage = (string.IsNullOrEmpty(item.OnPeakCreditkWh) ? (-1f) : float.Parse(item.OnPeakCreditkWh));
                totalUsage = (string.IsNullOrEmpty(item.TotalCreditkWh) ? (-1f) : float.Parse(item.TotalCreditkWh));
            }
            else
            {
                // Missing super off-peak or overnight values count as 0. Missing off-peak, on-peak
                // or total values become -1 so the next steps can tell them apart.
                superOffPeakUsage = ((!string.IsNullOrEmpty(item.SuperOffPeakUsg)) ? float.Parse(item.SuperOffPeakUsg) : 0f);
                overnightUsage = ((!string.IsNullOrEmpty(item.OvernightPeakUsg)) ? float.Parse(item.OvernightPeakUsg) : 0f);
                offPeakUsage = (string.IsNullOrEmpty(item.OffPeakUsg) ? (-1f) : float.Parse(item.OffPeakUsg));
                onPeakUsage = (string.IsNullOrEmpty(item.OnPeakUsg) ? (-1f) : float.Parse(item.OnPeakUsg));
                totalUsage = (string.IsNullOrEmpty(item.TotalUsg) ? (-1f) : float.Parse(item.TotalUsg));
            }
            // A missing on-peak value contributes nothing to the stack.
            if (onPeakUsage < 0f)
            {
                onPeakUsage = 0f;
            }
            // A missing or zero off-peak value is derived as the remainder of the total. For
            // example, total 900 with on-peak 300, super off-peak 100 and overnight 50 gives 450.
            if (offPeakUsage <= 0f)
            {
                offPeakUsage = totalUsage - (onPeakUsage + superOffPeakUsage + overnightUsage);
            }
            point.Label1 = item.BillCycleDate;
            point.Value0 = offPeakUsage;
            point.Value1 = onPeakUsage;
            point.Value2 = superOffPeakUsage;
            point.ValueOvernightPeak = overnightUsage;
            point.Value3 = demandUsage;
            // Value4 is always 0 here. It still enters the stack height and the empty-bar
            // calculation.
            point.Value4 = 0.0;
            point.Name0 = index.ToString();
            // Total is kept separately because the chart initializers compare totals to set
            // Value5.
            point.Total = totalUsage;
            dataUsage.Add(point);
            index++;
        }
        // Pads dataUsage with zero bars when the year has fewer bills than fit on screen. Padding
        // bars get empty labels because the count is not 0.
        int widthPixels = Resources.DisplayMetrics.WidthPixels;
        SetGraphForNilValues(YearlyBills.Count, widthPixels / barWidth);
        InitializeStackedChart(0.0);
        InitializeDummyStackedChart(0.0);
    }

    /// <summary>
    /// Sizes the scroll view and both chart containers. They are first set to screen width, then
    /// widened to bills times barWidth plus chartExtraWidth when the bills do not fit.
    /// </summary>
    private void GraphWidth()
    {
        double widthPixels = Resources.DisplayMetrics.WidthPixels;
        // Convert.ToInt32 rounds to nearest with ties to even, unlike the integer division used
        // for padding. A 1100 px screen gives 6 here but 5 padding bars.
        int visibleBars = Convert.ToInt32(widthPixels / (double)barWidth);
        yearlyHorizScrollView.LayoutParameters.Width = (int)widthPixels;
        linearLayout1.LayoutParameters.Width = (int)widthPixels;
        linearLayout1Dummy.LayoutParameters.Width = (int)widthPixels;
        if (YearlyBills != null)
        {
            if (YearlyBills.Count < visibleBars)
            {
                yearlyHorizScrollView.LayoutParameters.Width = (int)widthPixels;
            }
            else
            {
                // For example, 12 bills give 12 * 200 + 25 = 2425 px for all three views, so the
                // chart scrolls sideways.
                yearlyHorizScrollView.LayoutParameters.Width = YearlyBills.Count * barWidth + chartExtraWidth;
                linearLayout1.LayoutParameters.Width = YearlyBills.Count * barWidth + chartExtraWidth;
                linearLayout1Dummy.LayoutParameters.Width = YearlyBills.Count * barWidth + chartExtraWidth;
            }
        }
        // Layout changes take effect only after these requests.
        linearLayout1.RequestLayout();
        yearlyHorizScrollView.RequestLayout();
        linearLayout1Dummy.RequestLayout();
    }

    /// <summary>
    /// Disables the timer, then on the main thread reads the vertical axis ActualRange.Maximum by
    /// reflection and rebuilds both charts with it, so each bar gets an EmptyBar value. Any
    /// exception leaves the current charts as they are.
    /// </summary>
    private void OnTimedEvent(object sender, ElapsedEventArgs e)
    {
        aTimer.Enabled = false;
        MainThread.BeginInvokeOnMainThread(delegate
        {
            try
            {
                object actualRange = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
                double value = Convert.ToDouble(actualRange.GetType().GetProperty("Maximum").GetValue(actualRange, null));
                InitializeStackedChart(value);
                InitializeDummyStackedChart(value);
            }
            catch (Exception)
            {
            }
        });
    }

    /// <summary>
    /// Appends graphCount-to-number zero bars to dataUsage without clearing it. It adds nothing
    /// when graphCount already reaches number.
    /// </summary>
    private void SetGraphForNilValues(int graphCount, int number)
    {
        if (graphCount >= number)
        {
            return;
        }
        for (int i = 0; i < number - graphCount; i++)
        {
            StackedGraphDataPoint item = new StackedGraphDataPoint
            {
                Value0 = 0.0,
                Value1 = 0.0,
                Value2 = 0.0,
                Value3 = 0.0,
                Value4 = 0.0,
                ValueOvernightPeak = 0.0,
                Label = ""
            };
            // Labels are only made when there are no bills at all. With number 5, i from 0 to 4
            // gives AddMonths(-5) through AddMonths(-1), oldest month first.
            if (graphCount == 0)
            {
                string empty = string.Empty;
                DateTime now = DateTime.Now;
                now = now.AddMonths(i - number);
                empty = now.ToString("MMM dd, yyyy");
                item.Label = empty.Substring(0, 3);
            }
            dataUsage.Add(item);
        }
    }

    /// <summary>
    /// Builds the colored chart in linearLayout1 from dataUsage and attaches the tooltip and
    /// single-selection behaviors. yAxisMaxValue of 0 leaves every EmptyBar at 0.
    /// </summary>
    private void InitializeStackedChart(double yAxisMaxValue)
    {
        // Each rebuild scrolls back to the first bar.
        yearlyHorizScrollView.ScrollX = 0;
        double maxTotal = 0.0;
        foreach (StackedGraphDataPoint point in dataUsage)
        {
            if (point.Total > maxTotal)
            {
                maxTotal = point.Total;
            }
        }
        // When no total is above 0, every point gets Value5 of 10, so the transparent series still
        // takes height. Otherwise points below the largest total get 0, and points equal to it
        // keep the Value5 they already had.
        foreach (StackedGraphDataPoint point2 in dataUsage)
        {
            if (maxTotal != 0.0)
            {
                if (point2.Total < maxTotal)
                {
                    point2.Value5 = 0.0;
                }
            }
            else
            {
                point2.Value5 = 10.0;
            }
        }
        // A new chart replaces the old one on each call. Because of that, the behaviors and series
        // below are recreated each time as well.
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
        monthResults = new ArrayList();
        // For example, with yMax 1000 and a stack summing to 600, EmptyBar is (1000 - 600) / 2 =
        // 200.
        double yMax = yAxisMaxValue;
        double emptyBarValue = 0.0;
        foreach (StackedGraphDataPoint point3 in dataUsage)
        {
            if (yMax != 0.0)
            {
                double barTotal = point3.Value0 + point3.Value1 + point3.Value2 + point3.Value3 + point3.Value4 + point3.Value5 + point3.ValueOvernightPeak;
                emptyBarValue = (yMax - barTotal) / 2.0;
            }
            monthResults.Add(new GraphResult(point3.Label, point3.Value0, point3.Value1, point3.ValueOvernightPeak, point3.Value2, point3.Value3, point3.Value4, point3.Value5, point3.Label1, point3.Name0, point3.IsMissingRead, point3.Total, emptyBarValue));
        }
        CategoricalAxis categoricalAxis = new CategoricalAxis();
        LinearAxis verticalAxis = new LinearAxis();
        int paletteIndex = 0;
        // Palette entries are set at indices 0 to 6 in the same order the series are added. The
        // last two entries use alpha 0, so those series take space without being seen.
        ChartPalette chartPalette = chartView.Palette.ClonePalette();
        chartPalette.GetEntry("Bar");
        PaletteEntry entry = chartPalette.GetEntry("Bar", paletteIndex);
        entry.Fill = (int)Color.Argb(255, 73, 169, 66);
        entry.Stroke = (int)Color.White;
        entry.StrokeWidth = 0f;
        // Every series uses Stack mode. Each bar is therefore Value0, Value1, overnight, Value2,
        // Value3, Value5 and EmptyBar piled in that order.
        barSeries.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries.LegendTitle = "Value0";
        barSeries.CategoryBinding = new GraphDataBinding("Label");
        barSeries.ValueBinding = new GraphDataBinding("Value0");
        barSeries.SelectedFillColor = (int)Color.Argb(255, 73, 169, 66);
        barSeries.SelectedStrokeColor = (int)Color.Argb(255, 73, 169, 66);
        barSeries.SelectedStrokeWidth = 5f;
        barSeries.Data = monthResults;
        chartView.Series.Add(barSeries);
        paletteIndex++;
        PaletteEntry entry2 = chartPalette.GetEntry("Bar", paletteIndex);
        entry2.Fill = (int)Color.Argb(255, 0, 115, 177);
        entry2.Stroke = (int)Color.White;
        entry2.StrokeWidth = 0f;
        barSeries1.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries1.LegendTitle = "Value1";
        barSeries1.CategoryBinding = new GraphDataBinding("Label");
        barSeries1.ValueBinding = new GraphDataBinding("Value1");
        barSeries1.SelectedFillColor = (int)Color.Argb(255, 0, 115, 177);
        barSeries1.SelectedStrokeColor = (int)Color.Argb(255, 0, 115, 177);
        barSeries1.SelectedStrokeWidth = 5f;
        barSeries1.Data = monthResults;
        chartView.Series.Add(barSeries1);
        paletteIndex++;
        PaletteEntry entry3 = chartPalette.GetEntry("Bar", paletteIndex);
        entry3.Fill = (int)Color.Argb(255, 89, 26, 142);
        entry3.Stroke = (int)Color.White;
        entry3.StrokeWidth = 0f;
        barSeriesOvernight.CombineMode = ChartSeriesCombineMode.Stack;
        barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
        barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
        barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
        barSeriesOvernight.SelectedFillColor = (int)Color.Argb(255, 89, 26, 142);
        barSeriesOvernight.SelectedStrokeColor = (int)Color.Argb(255, 89, 26, 142);
        barSeriesOvernight.SelectedStrokeWidth = 5f;
        barSeriesOvernight.Data = monthResults;
        chartView.Series.Add(barSeriesOvernight);
        paletteIndex++;
        PaletteEntry entry4 = chartPalette.GetEntry("Bar", paletteIndex);
        entry4.Fill = (int)Color.Argb(255, 244, 123, 32);
        entry4.Stroke = (int)Color.White;
        entry4.StrokeWidth = 0f;
        barSeries2.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries2.LegendTitle = "Value2";
        barSeries2.CategoryBinding = new GraphDataBinding("Label");
        barSeries2.ValueBinding = new GraphDataBinding("Value2");
        barSeries2.SelectedFillColor = (int)Color.Argb(255, 244, 123, 32);
        barSeries2.SelectedStrokeColor = (int)Color.Argb(255, 244, 123, 32);
        barSeries2.SelectedStrokeWidth = 5f;
        barSeries2.Data = monthResults;
        chartView.Series.Add(barSeries2);
        paletteIndex++;
        PaletteEntry entry5 = chartPalette.GetEntry("Bar", paletteIndex);
        entry5.Fill = (int)Color.Argb(150, 255, 255, 0);
        entry5.Stroke = (int)Color.White;
        entry5.StrokeWidth = 0f;
        barSeries3.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries3.LegendTitle = "Value3";
        barSeries3.CategoryBinding = new GraphDataBinding("Label");
        barSeries3.ValueBinding = new GraphDataBinding("Value3");
        barSeries3.SelectedFillColor = (int)Color.Argb(150, 255, 255, 0);
        barSeries3.SelectedStrokeColor = (int)Color.Argb(150, 255, 255, 0);
        barSeries3.SelectedStrokeWidth = 5f;
        barSeries3.Data = monthResults;
        chartView.Series.Add(barSeries3);
        paletteIndex++;
        PaletteEntry entry6 = chartPalette.GetEntry("Bar", paletteIndex);
        entry6.Fill = (int)Color.Argb(0, 0, 0, 0);
        entry6.Stroke = (int)Color.White;
        entry6.StrokeWidth = 0f;
        barSeries4.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries4.LegendTitle = "Value5";
        barSeries4.CategoryBinding = new GraphDataBinding("Label");
        barSeries4.ValueBinding = new GraphDataBinding("Value5");
        barSeries4.SelectedFillColor = (int)Color.Argb(0, 0, 0, 0);
        barSeries4.SelectedStrokeColor = (int)Color.Argb(0, 0, 0, 0);
        barSeries4.SelectedStrokeWidth = 5f;
        barSeries4.Data = monthResults;
        chartView.Series.Add(barSeries4);
        paletteIndex++;
        PaletteEntry entry7 = chartPalette.GetEntry("Bar", paletteIndex);
        entry7.Fill = (int)Color.Argb(0, 0, 0, 0);
        entry7.Stroke = (int)Color.White;
        entry7.StrokeWidth = 0f;
        emptyBarSeries.CombineMode = ChartSeriesCombineMode.Stack;
        emptyBarSeries.LegendTitle = "EmptyBar";
        emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
        emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
        emptyBarSeries.SelectedFillColor = (int)Color.Argb(0, 0, 0, 0);
        emptyBarSeries.SelectedStrokeColor = (int)Color.Argb(0, 0, 0, 0);
        emptyBarSeries.SelectedStrokeWidth = 5f;
        emptyBarSeries.Data = monthResults;
        chartView.Series.Add(emptyBarSeries);
        paletteIndex++;
        chartView.Palette = chartPalette;
        // Tooltip and selection are attached only to this chart. The white chart has no behaviors.
        ttBehavior = new YearlyUsageToolTipBehavior(base.Context);
        ttBehavior.SetContentAdapter(new CustomTooltipContentAdapter(base.Activity));
        chartView.Behaviors.Add(ttBehavior);
        selectionBehavior = new ChartSelectionBehavior();
        selectionBehavior.DataPointsSelectionMode = ChartSelectionMode.Single;
        selectionBehavior.SelectionChange += SelectionBehavior_SelectionChange;
        chartView.Behaviors.Add(selectionBehavior);
        chartView.HorizontalAxis = categoricalAxis;
        categoricalAxis.LabelTextColor = (int)Color.Black;
        categoricalAxis.TickColor = (int)Color.Transparent;
        // GapLength 0.4 leaves 40 percent of each category slot empty between bars.
        categoricalAxis.GapLength = 0.4f;
        categoricalAxis.LabelMargin = 25f;
        chartView.VerticalAxis = verticalAxis;
        verticalAxis.LabelTextColor = (int)Color.Black;
        verticalAxis.LabelFormat = "%.0f";
        verticalAxis.LabelMargin = 0f;
        // The vertical axis is hidden here because the white chart underneath draws its labels.
        chartView.VerticalAxis.Visible = false;
        linearLayout1.AddView(chartView);
    }

    /// <summary>
    /// Builds the white copy of the chart in linearLayout1Dummy from the same data and with the
    /// same Value5 pass. All of its fills are white and its category labels are transparent, so
    /// only its axis line and vertical-axis labels are seen. It assigns chartView and the series
    /// fields last, so those fields refer to this chart afterwards.
    /// </summary>
    private void InitializeDummyStackedChart(double yAxisMaxValue)
    {
        yearlyHorizScrollView.ScrollX = 0;
        double maxTotal = 0.0;
        foreach (StackedGraphDataPoint point in dataUsage)
        {
            if (point.Total > maxTotal)
            {
                maxTotal = point.Total;
            }
        }
        foreach (StackedGraphDataPoint point2 in dataUsage)
        {
            if (maxTotal != 0.0)
            {
                if (point2.Total < maxTotal)
                {
                    point2.Value5 = 0.0;
                }
            }
            else
            {
                point2.Value5 = 10.0;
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
        monthResults = new ArrayList();
        double yMax = yAxisMaxValue;
        double emptyBarValue = 0.0;
        foreach (StackedGraphDataPoint point3 in dataUsage)
        {
            if (yMax != 0.0)
            {
                double barTotal = point3.Value0 + point3.Value1 + point3.Value2 + point3.Value3 + point3.Value4 + point3.Value5 + point3.ValueOvernightPeak;
                emptyBarValue = (yMax - barTotal) / 2.0;
            }
            monthResults.Add(new GraphResult(point3.Label, point3.Value0, point3.Value1, point3.ValueOvernightPeak, point3.Value2, point3.Value3, point3.Value4, point3.Value5, point3.Label1, point3.Name0, point3.IsMissingRead, point3.Total, emptyBarValue));
        }
        CategoricalAxis categoricalAxis = new CategoricalAxis();
        LinearAxis verticalAxis = new LinearAxis();
        int paletteIndex = 0;
        ChartPalette chartPalette = chartView.Palette.ClonePalette();
        chartPalette.GetEntry("Bar");
        PaletteEntry entry = chartPalette.GetEntry("Bar", paletteIndex);
        entry.Fill = (int)Color.White;
        entry.Stroke = (int)Color.White;
        entry.StrokeWidth = 0f;
        barSeries.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries.LegendTitle = "Value0";
        barSeries.CategoryBinding = new GraphDataBinding("Label");
        barSeries.ValueBinding = new GraphDataBinding("Value0");
        barSeries.SelectedFillColor = (int)Color.White;
        barSeries.SelectedStrokeColor = (int)Color.White;
        barSeries.SelectedStrokeWidth = 0f;
        barSeries.Data = monthResults;
        chartView.Series.Add(barSeries);
        paletteIndex++;
        PaletteEntry entry2 = chartPalette.GetEntry("Bar", paletteIndex);
        entry2.Fill = (int)Color.White;
        entry2.Stroke = (int)Color.White;
        entry2.StrokeWidth = 0f;
        barSeries1.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries1.LegendTitle = "Value1";
        barSeries1.CategoryBinding = new GraphDataBinding("Label");
        barSeries1.ValueBinding = new GraphDataBinding("Value1");
        barSeries1.SelectedFillColor = (int)Color.White;
        barSeries1.SelectedStrokeColor = (int)Color.White;
        barSeries1.SelectedStrokeWidth = 0f;
        barSeries1.Data = monthResults;
        chartView.Series.Add(barSeries1);
        paletteIndex++;
        PaletteEntry entry3 = chartPalette.GetEntry("Bar", paletteIndex);
        entry3.Fill = (int)Color.White;
        entry3.Stroke = (int)Color.White;
        entry3.StrokeWidth = 0f;
        barSeriesOvernight.CombineMode = ChartSeriesCombineMode.Stack;
        barSeriesOvernight.LegendTitle = "ValueOvernightPeak";
        barSeriesOvernight.CategoryBinding = new GraphDataBinding("Label");
        barSeriesOvernight.ValueBinding = new GraphDataBinding("ValueOvernightPeak");
        barSeriesOvernight.SelectedFillColor = (int)Color.White;
        barSeriesOvernight.SelectedStrokeColor = (int)Color.White;
        barSeriesOvernight.SelectedStrokeWidth = 0f;
        barSeriesOvernight.Data = monthResults;
        chartView.Series.Add(barSeriesOvernight);
        paletteIndex++;
        PaletteEntry entry4 = chartPalette.GetEntry("Bar", paletteIndex);
        entry4.Fill = (int)Color.White;
        entry4.Stroke = (int)Color.White;
        entry4.StrokeWidth = 0f;
        barSeries2.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries2.LegendTitle = "Value2";
        barSeries2.CategoryBinding = new GraphDataBinding("Label");
        barSeries2.ValueBinding = new GraphDataBinding("Value2");
        barSeries2.SelectedFillColor = (int)Color.White;
        barSeries2.SelectedStrokeColor = (int)Color.White;
        barSeries2.SelectedStrokeWidth = 0f;
        barSeries2.Data = monthResults;
        chartView.Series.Add(barSeries2);
        paletteIndex++;
        PaletteEntry entry5 = chartPalette.GetEntry("Bar", paletteIndex);
        entry5.Fill = (int)Color.White;
        entry5.Stroke = (int)Color.White;
        entry5.StrokeWidth = 0f;
        barSeries3.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries3.LegendTitle = "Value3";
        barSeries3.CategoryBinding = new GraphDataBinding("Label");
        barSeries3.ValueBinding = new GraphDataBinding("Value3");
        barSeries3.SelectedFillColor = (int)Color.White;
        barSeries3.SelectedStrokeColor = (int)Color.White;
        barSeries3.SelectedStrokeWidth = 0f;
        barSeries3.Data = monthResults;
        chartView.Series.Add(barSeries3);
        paletteIndex++;
        PaletteEntry entry6 = chartPalette.GetEntry("Bar", paletteIndex);
        entry6.Fill = (int)Color.White;
        entry6.Stroke = (int)Color.White;
        entry6.StrokeWidth = 0f;
        barSeries4.CombineMode = ChartSeriesCombineMode.Stack;
        barSeries4.LegendTitle = "Value5";
        barSeries4.CategoryBinding = new GraphDataBinding("Label");
        barSeries4.ValueBinding = new GraphDataBinding("Value5");
        barSeries4.SelectedFillColor = (int)Color.White;
        barSeries4.SelectedStrokeColor = (int)Color.White;
        barSeries4.SelectedStrokeWidth = 0f;
        barSeries4.Data = monthResults;
        chartView.Series.Add(barSeries4);
        paletteIndex++;
        PaletteEntry entry7 = chartPalette.GetEntry("Bar", paletteIndex);
        entry7.Fill = (int)Color.White;
        entry7.Stroke = (int)Color.White;
        entry7.StrokeWidth = 0f;
        emptyBarSeries.CombineMode = ChartSeriesCombineMode.Stack;
        emptyBarSeries.LegendTitle = "EmptyBar";
        emptyBarSeries.CategoryBinding = new GraphDataBinding("Label");
        emptyBarSeries.ValueBinding = new GraphDataBinding("EmptyBar");
        emptyBarSeries.SelectedFillColor = (int)Color.White;
        emptyBarSeries.SelectedStrokeColor = (int)Color.White;
        emptyBarSeries.SelectedStrokeWidth = 0f;
        emptyBarSeries.Data = monthResults;
        chartView.Series.Add(emptyBarSeries);
        chartView.Palette = chartPalette;
        chartView.HorizontalAxis = categoricalAxis;
        categoricalAxis.LabelTextColor = (int)Color.Black;
        categoricalAxis.GapLength = 0.4f;
        categoricalAxis.LabelMargin = 25f;
        // The axis line is drawn on this chart, while its labels are hidden by the transparent
        // text color set on the next line.
        categoricalAxis.ShowLine = true;
        categoricalAxis.LabelTextColor = (int)Color.Transparent;
        chartView.VerticalAxis = verticalAxis;
        verticalAxis.LabelTextColor = (int)Color.Black;
        verticalAxis.LabelFormat = "%.0f";
        // Unlike the colored chart, this vertical axis stays visible with a 25 px label margin.
        verticalAxis.LabelMargin = 25f;
        linearLayout1Dummy.AddView(chartView);
    }

    /// <summary>
    /// On a bar selection it computes a vertical pixel offset for the tooltip into yMaxValue and
    /// opens the tooltip. It then refills the detail grid for the bill whose cycle date is stored
    /// in the bar's Label1. Any exception is swallowed, which leaves the grid as it was.
    /// </summary>
    private void SelectionBehavior_SelectionChange(object sender, ChartSelectionChangeEventArgs e)
    {
        try
        {
            e.P0.SelectionBehavior().SelectedDataPoints();
            ChartDataPoint selectedPoint = e.P0.SelectedDataPoint();
            if (selectedPoint == null)
            {
                return;
            }
            // Cleared before the tooltip opens.
            Session.IsUpwardImage = false;
            // Reads ActualRange.Maximum by reflection from chartView, which at this point is the
            // white chart built last.
            object actualRange = chartView.VerticalAxis.GetType().GetProperty("ActualRange").GetValue(chartView.VerticalAxis, null);
            yMaxValue = Convert.ToDouble(actualRange.GetType().GetProperty("Maximum").GetValue(actualRange, null));
            Bitmap.CreateScaledBitmap(((BitmapDrawable)ContextCompat.GetDrawable(base.Activity, Resource.Drawable.usage_bargraph_icon_rhombus)).Bitmap, 140, 118, filter: false);
            Bitmap.CreateScaledBitmap(((BitmapDrawable)ContextCompat.GetDrawable(base.Activity, Resource.Drawable.usage_bargraph_icon)).Bitmap, 140, 118, filter: false);
            // Bar values are read by reflection from the GraphResult behind the selected point.
            Java.Lang.Object dataItem = selectedPoint.DataItem;
            object onPeakValue = dataItem.GetType().GetProperty("Value1").GetValue(dataItem, null);
            object offPeakValue = dataItem.GetType().GetProperty("Value0").GetValue(dataItem, null);
            object overnightValue = dataItem.GetType().GetProperty("ValueOvernightPeak").GetValue(dataItem, null);
            object superOffPeakValue = dataItem.GetType().GetProperty("Value2").GetValue(dataItem, null);
            object demandValue = dataItem.GetType().GetProperty("Value3").GetValue(dataItem, null);
            dataItem.GetType().GetProperty("Label").GetValue(dataItem, null).ToString();
            // The stack height used here excludes Value5, Value4 and EmptyBar.
            double barTotal = Convert.ToDouble(onPeakValue) + Convert.ToDouble(offPeakValue) + Convert.ToDouble(overnightValue) + Convert.ToDouble(superOffPeakValue) + Convert.ToDouble(demandValue);
            // For example, a MeasuredHeight of 885 gives 700. With an axis maximum of 1000 and a
            // bar sum of 500, the bar is 350 px high, and the tooltip offset becomes 700 - 350 +
            // 70 = 420.
            int chartHeight = chartView.MeasuredHeight - 185;
            double barHeight = chartHeight / yMaxValue * barTotal;
            yMaxValue = chartHeight - barHeight + 70.0;
            ttBehavior.Open(selectedPoint);
            // Label1 holds the bill's BillCycleDate, set in SetYearlyDataForYear. It is matched
            // exactly against the cache below.
            string selectedDate = dataItem.GetType().GetProperty("Label1").GetValue(dataItem, null).ToString();
            if (Session.BilledUsageHistoryResponseCache.Count > 0)
            {
                if (string.IsNullOrEmpty(Utils.GetProdMeterNumber()))
                {
                    ShowDetailsForNonSolar(selectedDate);
                }
                else
                {
                    ShowDetailsForSolar(selectedDate);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Shows the non-solar grid and fills it from every cached bill whose BillCycleDate equals
    /// selectedDate. Each match overwrites the strings and the grid.
    /// </summary>
    private void ShowDetailsForNonSolar(string selectedDate)
    {
        linearLayoutInvi.Visibility = ViewStates.Visible;
        linearLayoutUsageSolar.Visibility = ViewStates.Invisible;
        llFilterTypes.Visibility = ViewStates.Gone;
        foreach (Bill item in Session.BilledUsageHistoryResponseCache)
        {
            if (!(selectedDate == item.BillCycleDate))
            {
                continue;
            }
            // OffPeakUsg, OnPeakUsg, TotalUsg and DemandUsg are read through Length here, so they
            // must not be null. An empty value becomes -1.
            float offPeak = ((item.OffPeakUsg.Length != 0) ? float.Parse(item.OffPeakUsg) : (-1f));
            float onPeak = ((item.OnPeakUsg.Length != 0) ? float.Parse(item.OnPeakUsg) : (-1f));
            float total = ((item.TotalUsg.Length != 0) ? float.Parse(item.TotalUsg) : (-1f));
            float demand = ((item.DemandUsg.Length != 0) ? float.Parse(item.DemandUsg) : (-1f));
            float superOffPeak = ((!string.IsNullOrEmpty(item.SuperOffPeakUsg)) ? float.Parse(item.SuperOffPeakUsg) : (-1f));
            float overnight = ((!string.IsNullOrEmpty(item.OvernightPeakUsg)) ? float.Parse(item.OvernightPeakUsg) : (-1f));
            strTextOnPeak = Utils.TrimFloatTo2DecimalPlaceString(onPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strTextOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(superOffPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strTextPeakIntervalDemand = Utils.TrimFloatTo2DecimalPlaceString(demand) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
            strTextOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(overnight) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            // A missing or zero off-peak value is derived from the total minus the non-negative
            // other parts. For example, total 900, on-peak 300, no overnight and super off-peak
            // 100 give 500. A missing total keeps it at -1.
            if (offPeak <= 0f)
            {
                float onPeakPart = ((onPeak >= 0f) ? onPeak : 0f);
                float overnightPart = ((overnight >= 0f) ? overnight : 0f);
                float superOffPeakPart = ((superOffPeak >= 0f) ? superOffPeak : 0f);
                float otherParts = onPeakPart + overnightPart + superOffPeakPart;
                offPeak = ((!(total < 0f)) ? (total - otherParts) : (-1f));
            }
            strTextOffPeak = Utils.TrimFloatTo2DecimalPlaceString(offPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            // The headline shows 0 rather than a negative total.
            totalUsagekWh.Text = Utils.TrimFloatTo2DecimalPlaceString((total < 0f) ? 0f : total);
            string formattedDate = DateTime.ParseExact(item.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy");
            monthlyDate.Text = formattedDate.Substring(0, 3);
            ReloadInviDataPoints(strTextOnPeak, strTextOffPeak, strTextPeakIntervalDemand, strTextOtherPeak, strTextOvernightPeak);
        }
    }

    /// <summary>
    /// Shows the solar grid. Without the credit filter it uses the same usage fields and off-peak
    /// derivation as the non-solar path. With the filter on, it uses the credit fields, whose super
    /// off-peak and overnight values are fixed at -1.
    /// </summary>
    private void ShowDetailsForSolar(string selectedDate)
    {
        linearLayoutInvi.Visibility = ViewStates.Invisible;
        linearLayoutUsageSolar.Visibility = ViewStates.Visible;
        llFilterTypes.Visibility = ViewStates.Visible;
        if (!isCreditFrom)
        {
            foreach (Bill item2 in Session.BilledUsageHistoryResponseCache)
            {
                if (!(selectedDate == item2.BillCycleDate))
                {
                    continue;
                }
                float offPeak = ((item2.OffPeakUsg.Length != 0) ? float.Parse(item2.OffPeakUsg) : (-1f));
                float onPeak = ((item2.OnPeakUsg.Length != 0) ? float.Parse(item2.OnPeakUsg) : (-1f));
                float total = ((item2.TotalUsg.Length != 0) ? float.Parse(item2.TotalUsg) : (-1f));
                float demand = ((item2.DemandUsg.Length != 0) ? float.Parse(item2.DemandUsg) : (-1f));
                float superOffPeak = ((!string.IsNullOrEmpty(item2.SuperOffPeakUsg)) ? float.Parse(item2.SuperOffPeakUsg) : (-1f));
                float overnight = ((!string.IsNullOrEmpty(item2.OvernightPeakUsg)) ? float.Parse(item2.OvernightPeakUsg) : (-1f));
                strTextView1 = Utils.TrimFloatTo2DecimalPlaceString(onPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(superOffPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strPeakInterval = Utils.TrimFloatTo2DecimalPlaceString(demand) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                if (offPeak <= 0f)
                {
                    float onPeakPart = ((onPeak >= 0f) ? onPeak : 0f);
                    float overnightPart = ((overnight >= 0f) ? overnight : 0f);
                    float superOffPeakPart = ((superOffPeak >= 0f) ? superOffPeak : 0f);
                    float otherParts = onPeakPart + overnightPart + superOffPeakPart;
                    offPeak = ((!(total < 0f)) ? (total - otherParts) : (-1f));
                }
                strTextview2 = Utils.TrimFloatTo2DecimalPlaceString(offPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(overnight) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(total) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                totalUsagekWh.Text = Utils.TrimFloatTo2DecimalPlaceString((total < 0f) ? 0f : total);
                string formattedDate = DateTime.ParseExact(item2.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy");
                monthlyDate.Text = formattedDate.Substring(0, 3);
                ReloadSolarDataPoints(strTxtTotalProducedVal, strTextView1, strTextview2, strOtherPeak, strOvernightPeak, strPeakInterval);
            }
            // Returns so the credit loop below only runs when isCreditFrom is set.
            return;
        }
        foreach (Bill item3 in Session.BilledUsageHistoryResponseCache)
        {
            if (!(selectedDate == item3.BillCycleDate))
            {
                continue;
            }
            // The credit fields and DemandUsg are read through Length, so they must not be null
            // here.
            float offPeakCredit = ((item3.OffPeakCreditkWh.Length != 0) ? float.Parse(item3.OffPeakCreditkWh) : (-1f));
            float onPeakCredit = ((item3.OnPeakCreditkWh.Length != 0) ? float.Parse(item3.OnPeakCreditkWh) : (-1f));
            float totalCredit = ((item3.TotalCreditkWh.Length != 0) ? float.Parse(item3.TotalCreditkWh) : (-1f));
            float demand = ((item3.DemandUsg.Length != 0) ? float.Parse(item3.DemandUsg) : (-1f));
            // Credit bills carry no super off-peak or overnight values. Setting them to -1 keeps
            // them out of the derived off-peak value.
            float superOffPeak = -1f;
            float overnight = -1f;
            strTextView1 = Utils.TrimFloatTo2DecimalPlaceString(onPeakCredit) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strOtherPeak = Utils.TrimFloatTo2DecimalPlaceString(superOffPeak) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strPeakInterval = Utils.TrimFloatTo2DecimalPlaceString(demand) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
            if (offPeakCredit <= 0f)
            {
                float onPeakPart = ((onPeakCredit >= 0f) ? onPeakCredit : 0f);
                float overnightPart = ((overnight >= 0f) ? overnight : 0f);
                float superOffPeakPart = ((superOffPeak >= 0f) ? superOffPeak : 0f);
                float otherParts = onPeakPart + overnightPart + superOffPeakPart;
                offPeakCredit = ((!(totalCredit < 0f)) ? (totalCredit - otherParts) : (-1f));
            }
            strTextview2 = Utils.TrimFloatTo2DecimalPlaceString(offPeakCredit) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strOvernightPeak = Utils.TrimFloatTo2DecimalPlaceString(overnight) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            strTxtTotalProducedVal = Utils.TrimFloatTo2DecimalPlaceString(totalCredit) + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            totalUsagekWh.Text = Utils.TrimFloatTo2DecimalPlaceString((totalCredit < 0f) ? 0f : totalCredit);
            string formattedDate2 = DateTime.ParseExact(item3.BillCycleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture).ToString("MMM dd, yyyy");
            monthlyDate.Text = formattedDate2.Substring(0, 3);
            ReloadSolarDataPoints(strTxtTotalProducedVal, strTextView1, strTextview2, strOtherPeak, strOvernightPeak, strPeakInterval);
        }
    }

    /// <summary>
    /// Rebuilds the non-solar grid in a fixed order: on-peak, off-peak, peak interval, overnight,
    /// then the last entry. Empty strings or strings starting with "-1.00" are skipped.
    /// </summary>
    private void ReloadInviDataPoints(string textOnPeak, string textOffPeak, string textPeakIntervalDemand, string textotherpeak, string textOvernightPeak)
    {
        // The rate plan code comes from the session service agreement whose SaId equals
        // Session.SAID. It is empty when the session lacks that data, and null when no agreement
        // matches.
        string rateName = ((Session.SAID == null || Session.SASpDetails == null || Session.SASpDetails.Count == 0) ? "" : Session.SASpDetails.FirstOrDefault((SASPDetails item) => item.SaId == Session.SAID)?.SaRatePlancCode);
        inviDataPoints.Clear();
        if (!string.IsNullOrEmpty(textOnPeak) && !textOnPeak.StartsWith("-1.00"))
        {
            inviDataPoints.Add(new DataPoint(textOnPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073b1", null, null, null));
        }
        if (!string.IsNullOrEmpty(textOffPeak) && !textOffPeak.StartsWith("-1.00"))
        {
            inviDataPoints.Add(new DataPoint(textOffPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#49a942", null, null, null));
        }
        // Peak interval is left out when the rate plan code is "R-TOU-E".
        if (!string.IsNullOrEmpty(textPeakIntervalDemand) && !textPeakIntervalDemand.StartsWith("-1.00") && rateName != "R-TOU-E")
        {
            inviDataPoints.Add(new DataPoint(textPeakIntervalDemand, DataDictionary.GetShortSiteCoreDescription("USG_LBL_PK_INUSG"), "#FFFF00", null, null, null));
        }
        if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
        {
            inviDataPoints.Add(new DataPoint(textOvernightPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OVRNGT"), "#591A8E", null, null, null));
        }
        if (!string.IsNullOrEmpty(textotherpeak) && !textotherpeak.StartsWith("-1.00"))
        {
            inviDataPoints.Add(new DataPoint(textotherpeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP"), "#f47b20", null, null, null));
        }
        inviGridViewAdapter.UpdateData(inviDataPoints);
    }

    /// <summary>
    /// Rebuilds the solar grid in a fixed order: total, on-peak, off-peak, overnight, super
    /// off-peak, then peak interval. Entries are skipped by the same empty or "-1.00" test. The
    /// total's caption depends on isCreditFrom.
    /// </summary>
    private void ReloadSolarDataPoints(string txtTotalProducedVal, string textView1, string textView2, string otherPeak, string textOvernightPeak, string peakInterval, string textotherpeak = null)
    {
        solarDataPoints.Clear();
        string title = (isCreditFrom ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTL_RECVD") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_TTL_DLRD"));
        if (!string.IsNullOrEmpty(txtTotalProducedVal) && !txtTotalProducedVal.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(txtTotalProducedVal, title, "#ffffff", null, null, null));
        }
        if (!string.IsNullOrEmpty(textView1) && !textView1.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(textView1, DataDictionary.GetShortSiteCoreDescription("USG_LBL_ONPK"), "#0073B1", null, null, null));
        }
        if (!string.IsNullOrEmpty(textView2) && !textView2.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(textView2, DataDictionary.GetShortSiteCoreDescription("USG_LBL_OFPK"), "#5DA942", null, null, null));
        }
        if (!string.IsNullOrEmpty(textOvernightPeak) && !textOvernightPeak.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(textOvernightPeak, "Overnight", "#591A8E", null, null, null));
        }
        if (!string.IsNullOrEmpty(otherPeak) && !otherPeak.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(otherPeak, DataDictionary.GetShortSiteCoreDescription("USG_LBL_SUP"), "#f47b20", null, null, null));
        }
        if (!string.IsNullOrEmpty(peakInterval) && !peakInterval.StartsWith("-1.00"))
        {
            solarDataPoints.Add(new DataPoint(peakInterval, "Peak Interval", "#FFFF00", null, null, null));
        }
        solarGridViewAdapter.UpdateData(solarDataPoints);
    }

    /// <summary>
    /// Handles both the horizontal and the vertical scroll view.
    /// </summary>
    private void YearlyScrollView_ScrollChange(object sender, View.ScrollChangeEventArgs e)
    {
        CloseYearlyToolTip();
    }

    /// <summary>
    /// The dropdown list is shown only while the checkbox is checked.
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
    /// Registers the callback that ShowData notifies with DisplayBanner(0).
    /// </summary>
    public void SetFragmentCallback(IUsageErrorMessage callback)
    {
        errorMsgCallback = callback;
    }

    /// <summary>
    /// Hides the month label in landscape and shows it again otherwise. It does nothing before the
    /// view is created.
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
        else if (monthlyDate != null)
        {
            monthlyDate.Visibility = ViewStates.Visible;
        }
    }

    /// <summary>
    /// Safe to call before any chart exists, since it checks for a tooltip first.
    /// </summary>
    public void CloseYearlyToolTip()
    {
        if (ttBehavior != null)
        {
            ttBehavior.Close();
        }
    }
}
