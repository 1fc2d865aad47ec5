/*
 * Shows a summary of the latest bill: total energy, an optional doughnut split by usage period,
 * charges, average daily cost or credited energy, peak-hour figures and temperature, each against
 * the same month a year earlier. OnCreate subscribes to three view models. OnViewCreated binds
 * views, resets state and calls LoadEnergyUsageData, which chains account dashboard, billed usage
 * history and bill details, calling handlers directly when Session flags show a cached response.
 * ShowUsageLandingPageData (success) or ShowMinimalUsageData (error) fills fields and
 * Session.CurrentSession strings, which FillEnergyUsageDetailsList packs and
 * FillAndCalculateTotalUsageData writes to views. A value of -1 marks missing data and hides its
 * tile.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android.Graphics;
using Android.App;
using Garmenix.Com.Helpers;
using Garmenix.Com.ViewModels;
using Android.Preferences;
using Garmenix.Com.Models.Dashboard;
using Garmenix.Com.ViewModels.Dashboard;
using Garmenix.Com.ViewModels.Usage;
using Garmenix.Com.Models.Usage;
using Com.Telerik.Widget.Chart.Visualization.PieChart;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Activities.Usage;
using Garmenix.Com.Droid.Fragments.Webview;
using Garmenix.Com.Models.ViewBill;
using static Com.Telerik.Widget.Chart.Visualization.PieChart.PieSeries;
using Android.Graphics.Drawables;
using Com.Telerik.Widget.Chart.Engine.Databinding;
using Com.Telerik.Widget.Chart.Engine.DataPoints;
using Com.Telerik.Widget.Chart.Visualization.Common;
using Java.Util;
using ArrayList = Java.Util.ArrayList;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Screen state lives in the private fields below plus static Session values. Every handler
    /// writes to the same view fields, so the handlers must run only after OnViewCreated has looked
    /// those views up.
    /// </summary>
    public class EnergyUsageDummyFragment : BaseFragment
    {
        #region Private Fields AndProperties
        /// <summary>
        /// The Bundle is empty and nothing in this class reads Arguments. It only ensures Arguments
        /// is not null for a caller that adds values later.
        /// </summary>
        public static EnergyUsageDummyFragment NewInstance()
        {
            return new EnergyUsageDummyFragment { Arguments = new Bundle() };
        }
        /// <summary>
        /// Assigned in OnViewCreated before LoadEnergyUsageData runs.
        /// FillAndCalculateTotalUsageData reads the "OVERLAYTAPPED" flag from it on every fill, so
        /// it must be set before any data path can reach that method.
        /// </summary>
        private ISharedPreferences sharedPreferences;
        /// <summary>
        /// Holds "YES" or "NO", the only values assigned here. ShowUsageLandingPageData sets "NO"
        /// only when the matching bill has both OnPeakUsg and OffPeakUsg empty, and
        /// ShowMinimalUsageData always forces "NO". The value picks the EnergyUsageDetails branch
        /// and decides whether the doughnut is drawn or the progress ring replaces it.
        /// </summary>
        private string isOnPeakOffPeakAvailable = "YES";
        /// <summary>
        /// Taken from the matching history bill. When that is empty it falls back to
        /// LatestBill.BillingDays, then LatestBillDetails.BillPeriodBillingDays. An empty value
        /// blanks the date and duration line.
        /// </summary>
        private string billingDays;
        /// <summary>
        /// Only ShowMinimalUsageData assigns this. A 5.5 degree rise gives "+ 5.5°" and a 2.25
        /// degree drop gives "-2.25°". It stays empty when there is no previous-year temperature.
        /// </summary>
        private string AvgTempratureDiff = string.Empty;
        /// <summary>
        /// -1 means no bill has been matched yet. Convert.ToInt32(-1f) stays -1 in
        /// EnergyUsageDetails, and FillAndCalculateTotalUsageData then hides the whole chart card.
        /// </summary>
        private float totalUsage = -1;
        /// <summary>
        /// Previous-year total, subtracted from totalUsage to build
        /// Session.CurrentSession.DiffTotalUsage. A previous bill with an empty TotalKWHUsg counts
        /// as 0.
        /// </summary>
        private float oldTotalUsage = -1;
        /// <summary>
        /// True when Utils.GetProdMeterNumber() returns a non-empty string. It switches the total
        /// caption to delivered energy, the fourth tile to credited kWh, and the fifth layout in
        /// place of the fourth.
        /// </summary>
        private Boolean isSolarEnabled;
        /// <summary>
        /// Raw float readings for the four usage periods. They are zeroed whenever no peak split
        /// exists. The extra doughnut slices and legends test these fields, not the rounded copies
        /// in EnergyUsageDetails.
        /// </summary>
        private float onPeakUsage, offPeakUsage, superOffPeakUsage, overnightPeakUsage;
        /// <summary>
        /// Current minus previous-year values. Each is -1 when either side is missing, and the
        /// matching Session string is then empty.
        /// </summary>
        private float differenceTotalUsage, differencePeakIntervalUsage, differencePeakIntervalCharges;
        /// <summary>
        /// Demand usage and demand charge for the current and previous-year bills. Each is -1 when
        /// the bill field is empty.
        /// </summary>
        private float peakIntervalUsage, peakIntervalCharges, OldPeakIntervalUsage, OldPeakIntervalCharges;
        /// <summary>
        /// For solar accounts, TotalCreditkWh rounded to an int, or -1 if empty. Non-solar accounts
        /// get 0. The solar branches show it as the fourth tile, and a negative value hides that
        /// tile.
        /// </summary>
        private float totalDelivered = -1;
        /// <summary>
        /// Filled only by ShowMinimalUsageData and copied as strings into
        /// Session.CurrentSession.TotalChargeCost and Temprature.
        /// </summary>
        private float totalChargeCost, temprature;
        /// <summary>
        /// The pairs use opposite naming. avgDailyChargeAmount is the raw current value and
        /// avgDailyCharge its copy rounded to cents. oldAvgDailyCharge is the raw previous value
        /// and oldAvgDailyChargeAmount its rounded copy. All four are -1 when the bill field is
        /// empty.
        /// </summary>
        private double avgDailyCharge, oldAvgDailyChargeAmount, differenceAvgDailyCostPerDay, oldAvgDailyCharge, avgDailyChargeAmount;
        #region Intialize Labels and PieChart

        private TextView txtTotalEnergyUsageCaption, txtTotalEnergyUsageValue, txtTotalEnergyUsageAvg;
        private TextView blueCircleIcon, txtOnPeakValue;
        private TextView greenCircleIcon, txtOffPeakValue;
        private TextView txtDateAndDuration;
        private TextView txtServicePlanId;
        private TextView txtServicePlanShortDesc, txtServicePlanLongDesc;
        private TextView txtTotalChargeCost, txtTotalChargeCaption;
        private TextView avgTotalChargeCost, avgCostPerDayValue, avgCostPerDayCaption, avgExceededValueForCostPerDay;
        private TextView txtpeakHrOrIntrvlUsgVal, txtpeakHrOrIntrvlUsgCaption, txtAvgpeakHrOrIntrvlUsg;
        private TextView txtpeakHrUsgOrChrgsCost, txtpeakHrUsgOrChrgsCaption, txtAvgpeakHrUsgOrChrgs;
        private TextView txtTempratureVal, txtTempratureCaption, txtTempratureDiff;
        private TextView strokeLast, tvError1, planLinkText;
        private TextView orangeCircleIcon;
        private TextView purpleCircleIcon;
        private TextView txtSuperOffPeakValue, txtOvernightPeakValue;
        /// <summary>
        /// Shown in place of the doughnut whenever there is no on-peak or off-peak split, or no
        /// cached bill history at all.
        /// </summary>
        private ProgressBar circularProgressbarWithoutpeak;
        /// <summary>
        /// Both chart objects are rebuilt on every fill in FillAndCalculateTotalUsageData and
        /// appended to doughnutChartHolder.
        /// </summary>
        private DoughnutSeries doughnutSeries;
        private RadPieChartView doughnutChartView;
        private Button btnGotIt, btntooltip, btnClose;
        private RelativeLayout relativeLayout, servicePlanContent;
        private RelativeLayout firstCardHeader;
        private LinearLayout options_layout1, llPlanComparison, options_layout2, fourthLayout, fifthLayout;
        private LinearLayout firstCard;
        private LinearLayout firstCardLoader;
        private LinearLayout detailedUsageLoader;
        private LinearLayout doughnutChartHolder, superOffPeakAndOvernightHolder, superOffPeakCircularLegendHolder;
        /// <summary>
        /// A new instance is created per fragment in OnCreate. Its bill-details response and error
        /// collections drive the detailed-usage entry and its error message.
        /// </summary>
        private IdamLoginViewModel IdamViewModel { get; set; }
        /// <summary>
        /// Static, so every instance of this fragment shares one reference. Each OnCreate replaces
        /// it with a fresh model and subscribes this instance's handlers. The error handler reads
        /// whatever model the property holds at that moment.
        /// </summary>
        private static GetBillUsageHistoryViewModel BillUsageHistoryModel { get; set; }
        /// <summary>
        /// Static like BillUsageHistoryModel. AccountDetailsErrorCollectionChanged counts the
        /// ErrorResponse of the model currently stored here.
        /// </summary>
        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }
        #endregion
        #endregion

        #region  OnCreate
        /// <summary>
        /// Only creates models and wires events. No request starts until LoadEnergyUsageData runs
        /// from OnViewCreated, so every handler finds the view fields already bound.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            BillUsageHistoryModel = new GetBillUsageHistoryViewModel();
            // Every change to Bills raises this. The handler itself checks
            // Session.IsBilledUsageHistoryApiLoaded, so item-by-item add events before that flag
            // is set do nothing.
            BillUsageHistoryModel.Bills.CollectionChanged += BilledUsageCollectionChanged;
            BillUsageHistoryModel.ErrorResponse.CollectionChanged += BilledUsageErrorCollectionChanged;
            IdamViewModel = new IdamLoginViewModel();
            // Leads to OnBillDetailsApiDataLoaded. That handler reveals the detailed-usage entry
            // only once billed usage history has loaded too.
            IdamViewModel.IDAMLoginBillDetailsResponse.CollectionChanged += OnBillDetailsApiDataLoaded;
            IdamViewModel.IDAMLoginBillDetailsErrorResponse.CollectionChanged += OnBillDetailsErrorCollectionChanged;
            AccountDashboardViewModel = new AccountDashboardViewModel();
            // Leads to AccountDetailsLoaded. That handler starts the billed-usage and bill-detail
            // requests, so it is the head of the data chain.
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += AccountDetailsLoaded;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += AccountDetailsErrorCollectionChanged;
        }
        #endregion OnCreate

        #region OnCreateView
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.fragment_Energy_usage_main, container, false);
        }
        #endregion OnCreateView

        #region OnViewCreated
        /// <summary>
        /// Order matters here. Views are looked up first because SetDataDictionaryData and every
        /// data handler write to these fields. sharedPreferences must be set before
        /// LoadEnergyUsageData, since a cached session can reach FillAndCalculateTotalUsageData
        /// synchronously inside that call.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            doughnutChartHolder = view.FindViewById<LinearLayout>(Resource.Id.tabLayoutPieChTemplate);
            circularProgressbarWithoutpeak = view.FindViewById<ProgressBar>(Resource.Id.pbWithoutpeak);
            blueCircleIcon = view.FindViewById<TextView>(Resource.Id.blueCircleIcon);
            txtOnPeakValue = view.FindViewById<TextView>(Resource.Id.txtOnPeakValue);
            greenCircleIcon = view.FindViewById<TextView>(Resource.Id.greenCircleIcon);
            orangeCircleIcon = view.FindViewById<TextView>(Resource.Id.orangeCircleIcon);
            purpleCircleIcon = view.FindViewById<TextView>(Resource.Id.purpleCircleIcon);
            txtOffPeakValue = view.FindViewById<TextView>(Resource.Id.txtOffPeakValue);
            txtSuperOffPeakValue = view.FindViewById<TextView>(Resource.Id.txtSuperOffPeakValue);
            txtOvernightPeakValue = view.FindViewById<TextView>(Resource.Id.txtOvernightPeakValue);
            superOffPeakAndOvernightHolder = view.FindViewById<LinearLayout>(Resource.Id.superOffPeakAndOvernightHolder);
            superOffPeakCircularLegendHolder = view.FindViewById<LinearLayout>(Resource.Id.superOffPeakCircularLegendHolder);
            txtDateAndDuration = view.FindViewById<TextView>(Resource.Id.txtDuration);
            txtTotalEnergyUsageCaption = view.FindViewById<TextView>(Resource.Id.txtTotalEnergyUsageCaption);
            txtTotalEnergyUsageValue = view.FindViewById<TextView>(Resource.Id.txtTotalEnergyUsageValue);
            txtTotalEnergyUsageAvg = view.FindViewById<TextView>(Resource.Id.txtTotalEnergyUsageAvg);
            relativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.Relativelayoutoverlay);
            btnGotIt = view.FindViewById<Button>(Resource.Id.btngotit);
            txtServicePlanId = view.FindViewById<TextView>(Resource.Id.txtServicePlanId);
            txtTempratureDiff = view.FindViewById<TextView>(Resource.Id.txtTempratureDiff);
            fourthLayout = view.FindViewById<LinearLayout>(Resource.Id.fourthLayout);
            fifthLayout = view.FindViewById<LinearLayout>(Resource.Id.fifthLayout);
            btntooltip = view.FindViewById<Button>(Resource.Id.btntooltip);
            txtServicePlanShortDesc = view.FindViewById<TextView>(Resource.Id.txtServicePlanShortDesc);
            txtServicePlanLongDesc = view.FindViewById<TextView>(Resource.Id.txtServicePlanLongDesc);
            options_layout2 = view.FindViewById<LinearLayout>(Resource.Id.options_layout2);
            llPlanComparison = view.FindViewById<LinearLayout>(Resource.Id.llPlanComparison);
            options_layout1 = view.FindViewById<LinearLayout>(Resource.Id.options_layout1);
            txtTotalChargeCost = view.FindViewById<TextView>(Resource.Id.txtTotalChargeCost);
            txtTotalChargeCaption = view.FindViewById<TextView>(Resource.Id.txtTotalChargeCaption);
            avgTotalChargeCost = view.FindViewById<TextView>(Resource.Id.avgTotalChargeCost);
            avgCostPerDayValue = view.FindViewById<TextView>(Resource.Id.avgCostPerDayValue);
            avgCostPerDayCaption = view.FindViewById<TextView>(Resource.Id.avgCostPerDayCaption);
            avgExceededValueForCostPerDay = view.FindViewById<TextView>(Resource.Id.avgExceededValueForCostPerDay);
            txtpeakHrOrIntrvlUsgVal = view.FindViewById<TextView>(Resource.Id.txtpeakHrOrIntrvlUsgVal);
            txtpeakHrOrIntrvlUsgCaption = view.FindViewById<TextView>(Resource.Id.txtpeakHrOrIntrvlUsgCaption);
            txtAvgpeakHrOrIntrvlUsg = view.FindViewById<TextView>(Resource.Id.txtAvgpeakHrOrIntrvlUsg);
            txtpeakHrUsgOrChrgsCost = view.FindViewById<TextView>(Resource.Id.txtpeakHrUsgOrChrgsCost);
            txtpeakHrUsgOrChrgsCaption = view.FindViewById<TextView>(Resource.Id.txtpeakHrUsgOrChrgsCaption);
            txtAvgpeakHrUsgOrChrgs = view.FindViewById<TextView>(Resource.Id.txtAvgpeakHrUsgOrChrgs);
            txtTempratureVal = view.FindViewById<TextView>(Resource.Id.txtTempratureVal);
            txtTempratureCaption = view.FindViewById<TextView>(Resource.Id.txtTempratureCaption);
            tvError1 = view.FindViewById<TextView>(Resource.Id.tvError1);
            planLinkText = view.FindViewById<TextView>(Resource.Id.txtPlanLinkText);
            strokeLast = view.FindViewById<TextView>(Resource.Id.strokeLast);
            servicePlanContent = view.FindViewById<RelativeLayout>(Resource.Id.servicePlanContent);
            btnClose = view.FindViewById<Button>(Resource.Id.btnClose);
            firstCardLoader = view.FindViewById<LinearLayout>(Resource.Id.firstCardLoader);
            firstCardHeader = view.FindViewById<RelativeLayout>(Resource.Id.firstCardHeader);
            firstCard = view.FindViewById<LinearLayout>(Resource.Id.firstCard);
            detailedUsageLoader = view.FindViewById<LinearLayout>(Resource.Id.detailedUsageLoader);
            // Computed once per view creation, before any fill, because ShowUsageLandingPageData
            // and every later method branch on it.
            isSolarEnabled = !string.IsNullOrEmpty(Utils.GetProdMeterNumber());
            // Resets the numeric state so a rebuilt view does not show figures from an earlier
            // one. Totals go back to -1, which means no data, and the rest go to 0.
            totalUsage = -1;
            oldTotalUsage = -1;
            onPeakUsage = 0;
            offPeakUsage = 0;
            superOffPeakUsage = 0;
            overnightPeakUsage = 0;
            differenceTotalUsage = 0;
            differenceAvgDailyCostPerDay = 0;
            differencePeakIntervalUsage = 0;
            differencePeakIntervalCharges = 0;

            avgDailyCharge = 0;
            avgDailyChargeAmount = 0;
            oldAvgDailyCharge = 0;
            oldAvgDailyChargeAmount = 0;
            peakIntervalUsage = 0;
            peakIntervalCharges = 0;
            OldPeakIntervalUsage = 0;
            OldPeakIntervalCharges = 0;
            // Cleared until a fill writes the year-over-year difference.
            txtTotalEnergyUsageAvg.Text = "";
            // Must follow the lookups above, because it writes directly to txtOnPeakValue,
            // txtOffPeakValue, btnGotIt and the other bound fields.
            SetDataDictionaryData(view);
            // Both overlays start hidden. FillAndCalculateTotalUsageData may show relativeLayout
            // again when the stored flag is not "TRUE".
            servicePlanContent.Visibility = ViewStates.Gone;
            relativeLayout.Visibility = ViewStates.Gone;
            sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Context);
            // May run the whole fill synchronously if the Session flags show cached responses.
            // Otherwise it only starts the account dashboard request.
            LoadEnergyUsageData();
            // Stores "OVERLAYTAPPED" as "TRUE" with Apply, an asynchronous write. Later fills
            // compare the flag case-insensitively and no longer open the overlay on their own.
            btnGotIt.Click += delegate
            {
                ISharedPreferencesEditor editor = sharedPreferences.Edit();
                editor.PutString("OVERLAYTAPPED", "TRUE");
                editor.Apply();
                relativeLayout.Visibility = ViewStates.Gone;
            };
            // Reopens the same overlay on demand without touching the stored flag.
            btntooltip.Click += delegate
            {
                relativeLayout.Visibility = ViewStates.Visible;

            };
            // Undoes the plan-panel click below: it hides the panel and brings the tooltip button
            // back.
            btnClose.Click += delegate
            {
                servicePlanContent.Visibility = ViewStates.Gone; ;
                btntooltip.Visibility = ViewStates.Visible;
            };
            // Opens the service plan panel. The long description comes from the data dictionary
            // keyed by the account's rate plan code, and is hidden when the lookup returns "" or
            // "Data not found". The short heading comes from GetRatePlanName. The tooltip button
            // is hidden while the panel is open.
            txtServicePlanId.Click += delegate
            {
                // With no SAID the code is "", and that empty key is passed to the
                // long-description lookup.
                string servicePlanToUse = Session.SAID == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
                string str = DataDictionary.GetLongSiteCoreDescription(servicePlanToUse);
                if (str == "" || str.Equals("Data not found"))
                {
                    txtServicePlanLongDesc.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtServicePlanLongDesc.Text = str;
                    txtServicePlanLongDesc.Visibility = ViewStates.Visible;
                }
                txtServicePlanShortDesc.Text = GetRatePlanName();
                servicePlanContent.Visibility = ViewStates.Visible;
                btntooltip.Visibility = ViewStates.Gone;
            };

            // Shows DetailedUsage in fl_detailed_usage_container with an unnamed back-stack entry,
            // so Back returns here. The entry is made visible only once both billed usage history
            // and bill details have loaded.
            options_layout1.Click += delegate
            {
                Fragment fragment = new DetailedUsage();
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.fl_detailed_usage_container, fragment);
                transaction.AddToBackStack(null);
                transaction.Commit();
            };

            // Only when online, opens LoadWebUrl with ShowPage 2 in the detailed-usage container,
            // and names the back-stack entry after the LoadWebUrl type. Offline, the no-internet
            // text goes to tvError1 and nothing is navigated.
            llPlanComparison.Click += delegate
            {
                if (IsOnline(Activity))
                {
                    LoadWebUrl fragment = LoadWebUrl.NewInstance();
                    fragment.ShowPage = 2;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.fl_detailed_usage_container, fragment);
                    transaction.AddToBackStack(typeof(LoadWebUrl).Name);
                    transaction.Commit();
                }
                else
                {
                    ShowError(tvError1, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                }
            };

            // Same flow as llPlanComparison but with ShowPage 1.
            options_layout2.Click += delegate
            {
                if (IsOnline(Activity))
                {
                    LoadWebUrl fragment = LoadWebUrl.NewInstance();
                    fragment.ShowPage = 1;
                    FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    transaction.Replace(Resource.Id.fl_detailed_usage_container, fragment);
                    transaction.AddToBackStack(typeof(LoadWebUrl).Name);
                    transaction.Commit();
                }
                else
                {
                    ShowError(tvError1, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                }

            };
        }
        #endregion OnViewCreated

        #region DataDict
        /// <summary>
        /// Sets the fixed captions from data dictionary keys before any data arrives. The four
        /// period labels get only their unit text here. A successful fill later overwrites them
        /// with the value in front, and replaces the single-key peak captions with two-line
        /// captions.
        /// </summary>
        private void SetDataDictionaryData(View view)
        {
            // page 1 text
            view.FindViewById<TextView>(Resource.Id.txtTotalEnergy).Text = (DataDictionary.GetShortSiteCoreDescription("BIL_LBL_EUSG"));
            view.FindViewById<TextView>(Resource.Id.txtServicePlan).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_SRV_PLN") + " ";
            view.FindViewById<TextView>(Resource.Id.txtTotalEnergyUsageCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG");
            view.FindViewById<TextView>(Resource.Id.kWhValue).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            txtOnPeakValue.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_ONPK");
            txtOffPeakValue.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OFPK");
            txtSuperOffPeakValue.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_SPROFFPK");
            txtOvernightPeakValue.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OVRNGT");
            view.FindViewById<TextView>(Resource.Id.avgCostPerDayCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG");
            view.FindViewById<TextView>(Resource.Id.txtTotalChargeCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL");
            view.FindViewById<TextView>(Resource.Id.txtpeakHrOrIntrvlUsgCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR");
            view.FindViewById<TextView>(Resource.Id.txtpeakHrUsgOrChrgsCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR");
            btnGotIt.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_GOTIT");
            view.FindViewById<TextView>(Resource.Id.txtTempratureCaption).Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP");
            view.FindViewById<TextView>(Resource.Id.txtPlanLink).Text = DataDictionary.GetShortSiteCoreDescription("TITLE_LBL_PLNCMPN");
            view.FindViewById<Button>(Resource.Id.detailedUsageButton).Text = "Your detailed energy usage";
        }
        #endregion

        #region GetRatePlanName
        /// <summary>
        /// Returns the display name of the current plan. For the seven listed rate codes it uses
        /// the data dictionary entry keyed by the code itself. Any other code falls back to
        /// Session.CurrentSession.usageChoice, trimmed, which AccountDetailsLoaded fills from
        /// SaRatePlanDescription. An empty or null usageChoice gives string.Empty.
        /// </summary>
        private string GetRatePlanName()
        {
            string serviceRateNameToDisplay;
            // Both SAID and SASpDetails are checked here. If either is null the code is "", which
            // matches none of the listed codes, so the usageChoice fallback is used.
            string ratePlanCode = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
            if (ratePlanCode == "E-221 AT" || ratePlanCode == "E-221-8T" ||
                ratePlanCode == "RTOUE47" || ratePlanCode == "R3-47" ||
                ratePlanCode == "E-32L SP" || ratePlanCode == "REV-47" ||
                ratePlanCode == "REV47")
            {
                serviceRateNameToDisplay = DataDictionary.GetShortSiteCoreDescription(ratePlanCode);
            }
            else
            {
                serviceRateNameToDisplay = string.IsNullOrEmpty(Session.CurrentSession.usageChoice) ? string.Empty : Session.CurrentSession.usageChoice.Trim();

            }
            return serviceRateNameToDisplay;
        }
        #endregion GetRatePlanNameMethod

        #region MakeGarmenixSpannable

        /// <summary>
        /// Builds the plan link text and colours its link part with GarmenixSpanColor. The
        /// residential case joins two dictionary parts with a space and colours from the end of the
        /// left part to the end of the text, which includes the joining space. The business case
        /// depends on whether the plan code has a long description. This uses the same test as the
        /// plan panel and the link click handler, so the text and the link target stay in step.
        /// </summary>
        private void MakeGARMENIXSpannable()
        {
            //if residential 
            if (Utils.IsResidentialCustomer())
            {
                string leftString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_GARMENIX");
                string rightString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_GARMENIX_LINK");

                Android.Text.SpannableString finalString = new Android.Text.SpannableString(leftString + " " + rightString);
                finalString.SetSpan(new Android.Text.Style.ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.GarmenixSpanColor))), leftString.Length, finalString.Length(), 0);
                planLinkText.TextFormatted = finalString;
            }
            else //it is business
            {
                // The business test looks up the plan code for SAID. It gives "" when SAID is
                // null.
                string selectedServicePlanId = Session.SAID == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
                string businessVisitGarmenixLinkText = DataDictionary.GetLongSiteCoreDescription(selectedServicePlanId);
                if (businessVisitGarmenixLinkText == "" || businessVisitGarmenixLinkText.Equals("Data not found"))
                {
                    string leftString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_BIZAPS_PART1");
                    string middleString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_BIZAPS_PART2");
                    string lastString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_BIZAPS_PART3");

                    // Three parts with two joining spaces, and only the middle part is coloured.
                    // With left "Visit" (5 characters) and middle "our site" (8), the span runs
                    // from 5 to 14 and covers " our site", including the first space.
                    Android.Text.SpannableString finalString = new Android.Text.SpannableString(leftString + " " + middleString + " " + lastString);
                    finalString.SetSpan(new Android.Text.Style.ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.GarmenixSpanColor))), leftString.Length, leftString.Length + middleString.Length + 1, 0);
                    planLinkText.TextFormatted = finalString;
                }
                else
                {
                    // The business plan has its own long description, so this two-part form is
                    // used. Like the residential text, it is coloured from the end of the left
                    // part to the end.
                    string leftString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_BIZAPS");
                    string rightString = DataDictionary.GetShortSiteCoreDescription("USG_LBL_VISIT_BIZAPS_LINK");
                    Android.Text.SpannableString finalString = new Android.Text.SpannableString(leftString + " " + rightString);
                    finalString.SetSpan(new Android.Text.Style.ForegroundColorSpan(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.GarmenixSpanColor))), leftString.Length, finalString.Length(), 0);
                    planLinkText.TextFormatted = finalString;
                }

            }

            // Adds the click handler each time this method runs. The handler shows a confirmation
            // dialog and then opens the chosen plans page.
            planLinkText.Click += GarmenixPlansLinkClicked;
        }
        #endregion Make

        #region FillEnergyUsageDetailsList
        /// <summary>
        /// Packs the fields and Session.CurrentSession strings into a single EnergyUsageDetails for
        /// FillAndCalculateTotalUsageData. The branch depends on solar status and on whether a peak
        /// split exists. The list holds one element whenever the flag is "YES" or "NO", the only
        /// values assigned to it here. An empty list would leave every view untouched.
        /// </summary>
        private List<EnergyUsageDetails> FillEnergyUsageDetailsList()
        {
            List<EnergyUsageDetails> energyUsageDetailList = new List<EnergyUsageDetails>();
            double previousYearChargeCost = 0;
            double diffTotalChargesCost = 0;
            // This plan code decides whether peak-hour usage is suppressed through
            // Constants.RateCodes.ResNonDemandRates.
            string selectedServicePlanId = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
            if (Session.LatestBill != null && !string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt))
            {
                // The previous-year charge counts as 0 when that bill or its amount is missing.
                // The difference string is still blank in that case, because DiffTotalChargesCost
                // checks PreviousYearSameMonthBill itself.
                previousYearChargeCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? 0 : float.Parse(Session.PreviousYearSameMonthBill.TotalChargeAmt)) : 0;
                // The difference is rounded to cents. A latest bill of 120.50 against 100.25 gives
                // 20.25, shown as "+$20.25". A bill of 90 against 100 gives -10, and N2 gives
                // "-10.00", which becomes "-$10.00" once the minus is stripped and "-$" is put in
                // front. A value that is not a number makes float.Parse throw out of this method.
                diffTotalChargesCost = Math.Round(((string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? 0 : float.Parse(Session.LatestBill.TotalChargeAmt)) - previousYearChargeCost), 2);
            }
            // Solar with a peak split. The fourth tile shows credited kWh (totalDelivered, or "-1"
            // to hide it) with DiffPeakIntervalUsageAmount as its difference.
            // PeakHourOrIntervalCharges is left null, so the charges tile is hidden. PeakHourUsage
            // is never null here, because both callers set it before building this list.
            if (isSolarEnabled && isOnPeakOffPeakAvailable == "YES")
            {
                // Peak usage is "-1" for codes in ResNonDemandRates, which hides the tile.
                // Otherwise it is PeakHourUsage, or "0" when that is empty. The temperature is
                // formatted "0.##" with a degree sign, so "72.456" becomes "72.46°".
                EnergyUsageDetails avgDaily = new EnergyUsageDetails
                {
                    ServiceChoicePlan = Session.CurrentSession.usageChoice,
                    TotalenergyUsage = Convert.ToInt32(totalUsage),
                    TotalEnergyUsageText = isSolarEnabled ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_DELRED") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG"),
                    AverageEnergyUsage = Session.CurrentSession.DiffTotalUsage,
                    OnPeakUsage = Convert.ToInt32(onPeakUsage),
                    OnPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_ONPK"),
                    OffPeakUsage = Convert.ToInt32(offPeakUsage),
                    OffPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OFPK"),
                    SuperOffPeakUsage = Convert.ToInt32(superOffPeakUsage),
                    SuperOffPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_SPROFFPK"),
                    OvernightPeakUsage = Convert.ToInt32(overnightPeakUsage),
                    OvernightPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OVRNGT"),
                    TotalChargesCost = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? "" : ("$" + AdjustDecimal(Session.LatestBill.TotalChargeAmt))) : "",
                    TotalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffTotalChargesCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? "" : (diffTotalChargesCost >= 0 ? ("+$" + $"{diffTotalChargesCost:N2}") : ("-$" + $"{diffTotalChargesCost:N2}".Replace("-", "")))) : "",
                    AvgTemprature = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? "" : string.Format("{0}°", float.Parse(Session.LatestBill.AverageOutdoorTemperature).ToString("0.##"))) : "",
                    AvgTempratureText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"),
                    AvgTempratureDiff = AvgTempratureDiff,
                    PeakHourOrIntervalUsg = Constants.RateCodes.ResNonDemandRates.Contains(selectedServicePlanId) ? "-1" : (Session.CurrentSession.PeakHourUsage.Length == 0 ? "0" : Session.CurrentSession.PeakHourUsage),
                    PeakHourOrIntervalUsgText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_USG"),
                    DiffPeakHourOrIntervalUsg = string.IsNullOrEmpty(Session.CurrentSession.DiffPeakHourUsageAmount) ? "" : (Session.CurrentSession.DiffPeakHourUsageAmount + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE")),
                    AverageCostValue = totalDelivered >= 0 ? totalDelivered.ToString() : "-1",
                    AverageCostText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CREDTED"),
                    DifferenceUsage = Session.CurrentSession.DiffPeakIntervalUsageAmount,
                };
                energyUsageDetailList.Add(avgDaily);
            }
            else if (isSolarEnabled && isOnPeakOffPeakAvailable == "NO")
            {
                // Solar without a peak split. It matches the branch above but leaves the four
                // period values at 0, and their captions at null.
                EnergyUsageDetails avgDaily = new EnergyUsageDetails
                {
                    ServiceChoicePlan = Session.CurrentSession.usageChoice,
                    TotalenergyUsage = Convert.ToInt32(totalUsage),
                    TotalEnergyUsageText = isSolarEnabled ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_DELRED") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG"),
                    AverageEnergyUsage = Session.CurrentSession.DiffTotalUsage,
                    TotalChargesCost = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? "" : ("$" + AdjustDecimal(Session.LatestBill.TotalChargeAmt))) : "",
                    TotalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffTotalChargesCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? "" : (diffTotalChargesCost >= 0 ? ("+$" + $"{diffTotalChargesCost:N2}") : ("-$" + $"{diffTotalChargesCost:N2}".Replace("-", "")))) : "",
                    AvgTemprature = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? "" : string.Format("{0}°", float.Parse(Session.LatestBill.AverageOutdoorTemperature).ToString("0.##"))) : "",
                    AvgTempratureText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"),
                    AvgTempratureDiff = AvgTempratureDiff,
                    PeakHourOrIntervalUsg = Constants.RateCodes.ResNonDemandRates.Contains(selectedServicePlanId) ? "-1" : (Session.CurrentSession.PeakHourUsage.Length == 0 ? "0" : Session.CurrentSession.PeakHourUsage),
                    PeakHourOrIntervalUsgText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_USG"),
                    DiffPeakHourOrIntervalUsg = string.IsNullOrEmpty(Session.CurrentSession.DiffPeakHourUsageAmount) ? "" : (Session.CurrentSession.DiffPeakHourUsageAmount + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE")),
                    AverageCostValue = totalDelivered >= 0 ? totalDelivered.ToString() : "-1",
                    AverageCostText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CREDTED"),
                    DifferenceUsage = Session.CurrentSession.DiffPeakIntervalUsageAmount,
                };
                energyUsageDetailList.Add(avgDaily);
            }
            else if (isOnPeakOffPeakAvailable == "YES")
            {
                // Non-solar with a peak split. The fourth tile becomes "$" plus
                // AvgDailyChargeAmount. If that amount is empty the value is "$" alone, which
                // fails to parse later and hides the tile. The peak charges tile gets "$" plus
                // PeakHourCharges, with DiffPeakHourChargesAmount as its difference.
                EnergyUsageDetails avgDaily = new EnergyUsageDetails
                {
                    ServiceChoicePlan = Session.CurrentSession.usageChoice,
                    TotalenergyUsage = Convert.ToInt32(totalUsage),
                    TotalEnergyUsageText = isSolarEnabled ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_DELRED") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG"),
                    AverageEnergyUsage = Session.CurrentSession.DiffTotalUsage,
                    OnPeakUsage = Convert.ToInt32(onPeakUsage),
                    OnPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_ONPK"),
                    OffPeakUsage = Convert.ToInt32(offPeakUsage),
                    OffPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OFPK"),
                    SuperOffPeakUsage = Convert.ToInt32(superOffPeakUsage),
                    SuperOffPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_SPROFFPK"),
                    OvernightPeakUsage = Convert.ToInt32(overnightPeakUsage),
                    OvernightPeakUsageText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OVRNGT"),
                    TotalChargesCost = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? "" : ("$" + AdjustDecimal(Session.LatestBill.TotalChargeAmt))) : "",
                    TotalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffTotalChargesCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? "" : (diffTotalChargesCost >= 0 ? ("+$" + $"{diffTotalChargesCost:N2}") : ("-$" + $"{diffTotalChargesCost:N2}".Replace("-", "")))) : "",
                    AvgTemprature = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? "" : string.Format("{0}°", float.Parse(Session.LatestBill.AverageOutdoorTemperature).ToString("0.##"))) : "",
                    AvgTempratureText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"),
                    AvgTempratureDiff = AvgTempratureDiff,
                    AverageCostValue = "$" + Session.CurrentSession.AvgDailyChargeAmount,
                    AverageCostText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CSTDAY"),
                    DifferenceUsage = Session.CurrentSession.DiffAvgDailyChargeAmount,
                    PeakHourOrIntervalUsg = Constants.RateCodes.ResNonDemandRates.Contains(selectedServicePlanId) ? "-1" : (Session.CurrentSession.PeakHourUsage.Length == 0 ? "0" : Session.CurrentSession.PeakHourUsage),
                    PeakHourOrIntervalUsgText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_USG"),
                    DiffPeakHourOrIntervalUsg = string.IsNullOrEmpty(Session.CurrentSession.DiffPeakHourUsageAmount) ? "" : (Session.CurrentSession.DiffPeakHourUsageAmount + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE")),
                    PeakHourOrIntervalCharges = "$" + Session.CurrentSession.PeakHourCharges,
                    PeakHourOrIntervalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffPeakHourOrIntervalCharges = Session.CurrentSession.DiffPeakHourChargesAmount,
                };
                energyUsageDetailList.Add(avgDaily);
            }
            else if (isOnPeakOffPeakAvailable == "NO")
            {
                // Non-solar without a peak split. It has the same cost and peak fields as the
                // branch above, with no per-period usage.
                EnergyUsageDetails avgDaily = new EnergyUsageDetails
                {
                    ServiceChoicePlan = Session.CurrentSession.usageChoice,
                    TotalenergyUsage = Convert.ToInt32(totalUsage),
                    TotalEnergyUsageText = isSolarEnabled ? DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_DELRED") : DataDictionary.GetShortSiteCoreDescription("USG_LBL_TL_ENGYUSG"),
                    AverageEnergyUsage = Session.CurrentSession.DiffTotalUsage,
                    TotalChargesCost = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? "" : ("$" + AdjustDecimal(Session.LatestBill.TotalChargeAmt))) : "",
                    TotalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffTotalChargesCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? "" : (diffTotalChargesCost >= 0 ? ("+$" + $"{diffTotalChargesCost:N2}") : ("-$" + $"{diffTotalChargesCost:N2}".Replace("-", "")))) : "",
                    AvgTemprature = Session.LatestBill != null ? (string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? "" : string.Format("{0}°", float.Parse(Session.LatestBill.AverageOutdoorTemperature).ToString("0.##"))) : "",
                    AvgTempratureText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP"),
                    AvgTempratureDiff = AvgTempratureDiff,
                    AverageCostValue = "$" + Session.CurrentSession.AvgDailyChargeAmount,
                    AverageCostText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CSTDAY"),
                    DifferenceUsage = Session.CurrentSession.DiffAvgDailyChargeAmount,
                    PeakHourOrIntervalUsg = Constants.RateCodes.ResNonDemandRates.Contains(selectedServicePlanId) ? "-1" : (Session.CurrentSession.PeakHourUsage.Length == 0 ? "0" : Session.CurrentSession.PeakHourUsage),
                    PeakHourOrIntervalUsgText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_USG"),
                    DiffPeakHourOrIntervalUsg = string.IsNullOrEmpty(Session.CurrentSession.DiffPeakHourUsageAmount) ? "" : (Session.CurrentSession.DiffPeakHourUsageAmount + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE")),
                    PeakHourOrIntervalCharges = "$" + Session.CurrentSession.PeakHourCharges,
                    PeakHourOrIntervalChargesText = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES"),
                    DiffPeakHourOrIntervalCharges = Session.CurrentSession.DiffPeakHourChargesAmount,
                };
                energyUsageDetailList.Add(avgDaily);
            }
            return energyUsageDetailList;
        }

        #endregion
        #region FillAndCalculateTotalUsageData
        /// <summary>
        /// Writes each EnergyUsageDetails to the views. Every difference label is set before its
        /// colour is chosen, because the colour test reads the label text back. Tiles whose values
        /// are negative, null or unparseable are hidden by collapsing their parent layout.
        /// </summary>
        private void FillAndCalculateTotalUsageData(List<EnergyUsageDetails> energyUsageDetailsList)
        {
            string dialogvisibleornot = sharedPreferences.GetString("OVERLAYTAPPED", string.Empty);
            // The overlay opens on every fill until the stored flag equals "TRUE" in any letter
            // case. That value is written only by the Got it button.
            if (string.IsNullOrEmpty(dialogvisibleornot) || dialogvisibleornot.ToUpper() != "TRUE")
            {
                relativeLayout.Visibility = ViewStates.Visible;
            }

            foreach (var energyUsageDetails in energyUsageDetailsList)
            {
                // A total of -1 means no history bill matched, so the chart card's parent, assumed
                // to be a RelativeLayout, is collapsed.
                if (energyUsageDetails.TotalenergyUsage == -1)
                {
                    (doughnutChartHolder.Parent as RelativeLayout).Visibility = ViewStates.Gone;
                }

                //Add graphs and labels
                txtTotalEnergyUsageValue.Text = energyUsageDetails.TotalenergyUsage.ToString();
                // Solar accounts get the delivered caption here; the others get the total energy
                // usage caption.
                txtTotalEnergyUsageCaption.Text = energyUsageDetails.TotalEnergyUsageText;
                // Shows for example "+50.00" plus the kWh label. A single space is shown when no
                // year-over-year value exists.
                txtTotalEnergyUsageAvg.Text = string.IsNullOrEmpty(Session.CurrentSession.DiffTotalUsage) ? " " : Session.CurrentSession.DiffTotalUsage + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH"); ;
                txtTotalEnergyUsageAvg.TextAlignment = TextAlignment.Center;
                // Any "-" in the text turns it green (73,169,66). Everything else turns red
                // (237,0,29), including the blank single space.
                if (!string.IsNullOrEmpty(txtTotalEnergyUsageAvg.Text) && txtTotalEnergyUsageAvg.Text.Contains("-"))
                {
                    txtTotalEnergyUsageAvg.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    txtTotalEnergyUsageAvg.SetTextColor(Color.Rgb(237, 0, 29));
                }
                if (isOnPeakOffPeakAvailable == "YES")
                {
                    // Off-peak is derived when the bill gives none. If OffPeakUsage is not
                    // positive but OnPeakUsage is, off-peak becomes total minus on-peak, so total
                    // 800 with on-peak 300 gives 500. With both at 0 it stays 0.
                    energyUsageDetails.OffPeakUsage = energyUsageDetails.OffPeakUsage > 0 ? energyUsageDetails.OffPeakUsage : (energyUsageDetails.OnPeakUsage > 0 ? (energyUsageDetails.TotalenergyUsage - energyUsageDetails.OnPeakUsage) : energyUsageDetails.OffPeakUsage);

                    txtOnPeakValue.Text = energyUsageDetails.OnPeakUsage.ToString() + " " + energyUsageDetails.OnPeakUsageText;
                    txtOffPeakValue.Text = energyUsageDetails.OffPeakUsage.ToString() + " " + energyUsageDetails.OffPeakUsageText;
                    txtSuperOffPeakValue.Text = energyUsageDetails.SuperOffPeakUsage.ToString() + " " + energyUsageDetails.SuperOffPeakUsageText;
                    txtOvernightPeakValue.Text = energyUsageDetails.OvernightPeakUsage.ToString() + " " + energyUsageDetails.OvernightPeakUsageText;

                    //Init doughnut chart 
                    doughnutChartView = new RadPieChartView(Context);

                    //Init doughnut chart series 
                    doughnutSeries = new DoughnutSeries();
                    // Labels are off and the inner radius is 90% of the outer, which draws a thin
                    // ring. The binding names the Value property that each CategoricalDataPoint
                    // carries.
                    doughnutSeries.ShowLabels = false;
                    doughnutSeries.InnerRadiusFactor = 0.90F;
                    doughnutSeries.ValueBinding = new CircularGraphDataBinding("Value");
                    ArrayList chartdata = new ArrayList();
                    List<SliceStyle> sliceStyles = new List<SliceStyle>();
                    // Slice styles are matched to data points by position. Each Add to chartdata
                    // must therefore be paired, in the same order, with an Add to sliceStyles:
                    // blue for on-peak, green for off-peak.
                    chartdata.Add(new CategoricalDataPoint { Category = "OnPeak", Value = energyUsageDetails.OnPeakUsage });
                    chartdata.Add(new CategoricalDataPoint { Category = "OffPeak", Value = energyUsageDetails.OffPeakUsage });
                    SliceStyle sliceStyle1 = new SliceStyle();
                    sliceStyle1.FillColor = Color.Argb(255, 0, 115, 177);
                    sliceStyles.Add(sliceStyle1);
                    SliceStyle sliceStyle2 = new SliceStyle();
                    sliceStyle2.FillColor = Color.Argb(255, 73, 169, 66);
                    sliceStyles.Add(sliceStyle2);
                    // This test reads the float field, but the slice takes the rounded int from
                    // EnergyUsageDetails. A reading of 0.4 kWh passes the test and adds a slice of
                    // 0.
                    if (superOffPeakUsage > 0)
                    {
                        chartdata.Add(new CategoricalDataPoint { Category = "SuperOffPeak", Value = energyUsageDetails.SuperOffPeakUsage });
                        SliceStyle sliceStyle3 = new SliceStyle();
                        sliceStyle3.FillColor = Color.Argb(255, 244, 123, 32);
                        sliceStyles.Add(sliceStyle3);
                    }
                    else
                    {
                        // With no super-off-peak value its legend row is hidden. The purple icon
                        // is then given the very same LayoutParams object as the blue icon, which
                        // is assumed to hold LinearLayout params.
                        superOffPeakCircularLegendHolder.Visibility = ViewStates.Gone;
                        var lp = (Android.Widget.LinearLayout.LayoutParams)blueCircleIcon.LayoutParameters;
                        purpleCircleIcon.LayoutParameters = lp;
                    }
                    // The overnight slice is added last and styled purple, so it keeps its place
                    // after the optional super-off-peak slice.
                    if (overnightPeakUsage > 0)
                    {
                        chartdata.Add(new CategoricalDataPoint { Category = "OvernightPeak", Value = energyUsageDetails.OvernightPeakUsage });
                        SliceStyle sliceStyle4 = new SliceStyle();
                        sliceStyle4.FillColor = Color.Argb(255, 89, 26, 142);
                        sliceStyles.Add(sliceStyle4);
                    }
                    doughnutSeries.Data = chartdata;
                    // The cast succeeds because List<SliceStyle> implements IList<SliceStyle>.
                    doughnutSeries.SliceStyles = (IList<global::Com.Telerik.Widget.Chart.Visualization.PieChart.SliceStyle>)sliceStyles;

                    //Add chart series to doughnut chart 
                    doughnutChartView.Series.Add(doughnutSeries);
                    // A new chart view is created on every fill and appended to the holder.
                    doughnutChartHolder.AddView(doughnutChartView);
                }
                else
                {
                    // With no peak split, the progress ring replaces the chart and every period
                    // legend is hidden. The date line stays visible.
                    doughnutChartHolder.Visibility = ViewStates.Invisible;
                    circularProgressbarWithoutpeak.Visibility = ViewStates.Visible;
                    blueCircleIcon.Visibility = ViewStates.Invisible;
                    txtOnPeakValue.Visibility = ViewStates.Invisible;
                    greenCircleIcon.Visibility = ViewStates.Invisible;
                    orangeCircleIcon.Visibility = ViewStates.Invisible;
                    purpleCircleIcon.Visibility = ViewStates.Invisible;
                    txtOffPeakValue.Visibility = ViewStates.Invisible;
                    txtSuperOffPeakValue.Visibility = ViewStates.Invisible;
                    txtOvernightPeakValue.Visibility = ViewStates.Invisible;
                    txtDateAndDuration.Visibility = ViewStates.Visible;
                    superOffPeakAndOvernightHolder.Visibility = ViewStates.Invisible;

                }
                // TotalChargesCost is "" when LatestBill or its amount is missing. The check just
                // below then collapses the whole tile.
                txtTotalChargeCost.Text = energyUsageDetails.TotalChargesCost;
                txtTotalChargeCaption.Text = energyUsageDetails.TotalChargesText;
                avgTotalChargeCost.Text = energyUsageDetails.DiffTotalChargesCost;

                //for US_USE_25
                if (Session.LatestBill == null || string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt))
                {
                    (txtTotalChargeCost.Parent as LinearLayout).Visibility = ViewStates.Gone;
                }

                // Solar accounts show credited kWh with a unit label here. The others show the
                // money string, which already starts with "$".
                if (isSolarEnabled)
                {
                    avgCostPerDayValue.Text = AdjustDecimal(energyUsageDetails.AverageCostValue) + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                }
                else
                {
                    avgCostPerDayValue.Text = AdjustDecimal(energyUsageDetails.AverageCostValue);
                }

                avgCostPerDayCaption.Text = energyUsageDetails.AverageCostText;
                // Solar accounts show the peak-interval usage difference here; the others show the
                // average daily charge difference.
                avgExceededValueForCostPerDay.Text = AdjustDecimal(energyUsageDetails.DifferenceUsage);
                // Hides the tile when the value is null, parses as negative, or fails to parse.
                // "-1" is negative, and "$" alone becomes "" after Trim('$'), which throws and is
                // caught. A value such as "$4.50" stays visible.
                try
                {
                    if (energyUsageDetails.AverageCostValue != null)
                    {
                        if (double.Parse(energyUsageDetails.AverageCostValue.Trim('$')) < 0)
                        {
                            (avgCostPerDayValue.Parent as LinearLayout).Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        (avgCostPerDayValue.Parent as LinearLayout).Visibility = ViewStates.Gone;
                    }

                }
                catch (System.Exception)
                {
                    (avgCostPerDayValue.Parent as LinearLayout).Visibility = ViewStates.Gone;
                }

                // A null or empty value is left as it is. Anything else gets the kW label
                // appended, including "-1", whose tile the check below then hides.
                txtpeakHrOrIntrvlUsgVal.Text = string.IsNullOrEmpty(energyUsageDetails.PeakHourOrIntervalUsg) ? energyUsageDetails.PeakHourOrIntervalUsg : energyUsageDetails.PeakHourOrIntervalUsg + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWTITLE");
                txtpeakHrOrIntrvlUsgCaption.Text = energyUsageDetails.PeakHourOrIntervalUsgText;
                txtAvgpeakHrOrIntrvlUsg.Text = string.IsNullOrEmpty(energyUsageDetails.DiffPeakHourOrIntervalUsg) ? energyUsageDetails.DiffPeakHourOrIntervalUsg : energyUsageDetails.DiffPeakHourOrIntervalUsg;
                // The same hiding rule applies to peak usage. "-1" from a non-demand rate code
                // collapses the tile.
                try
                {
                    if (energyUsageDetails.PeakHourOrIntervalUsg != null)
                    {
                        if (double.Parse(energyUsageDetails.PeakHourOrIntervalUsg.Trim('$')) < 0)
                        {
                            (txtpeakHrOrIntrvlUsgVal.Parent as LinearLayout).Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        (txtpeakHrOrIntrvlUsgVal.Parent as LinearLayout).Visibility = ViewStates.Gone;
                    }

                }
                catch (System.Exception)
                {
                    (txtpeakHrOrIntrvlUsgVal.Parent as LinearLayout).Visibility = ViewStates.Gone;
                }
                // Solar branches leave PeakHourOrIntervalCharges null, and the else branch below
                // then collapses the charges tile.
                txtpeakHrUsgOrChrgsCost.Text = AdjustDecimal(energyUsageDetails.PeakHourOrIntervalCharges);
                txtpeakHrUsgOrChrgsCaption.Text = energyUsageDetails.PeakHourOrIntervalChargesText;
                // Holds DiffPeakHourChargesAmount, for example "+$2.10" or "-$0.75", or empty when
                // either bill lacks a demand charge.
                txtAvgpeakHrUsgOrChrgs.Text = AdjustDecimal(energyUsageDetails.DiffPeakHourOrIntervalCharges);
                try
                {
                    if (energyUsageDetails.PeakHourOrIntervalCharges != null)
                    {
                        if (double.Parse(energyUsageDetails.PeakHourOrIntervalCharges.Trim('$')) < 0)
                        {
                            (txtpeakHrUsgOrChrgsCost.Parent as LinearLayout).Visibility = ViewStates.Gone;
                        }
                    }
                    else
                    {
                        (txtpeakHrUsgOrChrgsCost.Parent as LinearLayout).Visibility = ViewStates.Gone;
                    }
                }
                catch (System.Exception)
                {
                    (txtpeakHrUsgOrChrgsCost.Parent as LinearLayout).Visibility = ViewStates.Gone;
                }
                // The difference string comes from AvgTempratureDiff, which only the minimal path
                // computes.
                txtTempratureVal.Text = energyUsageDetails.AvgTemprature;
                txtTempratureCaption.Text = energyUsageDetails.AvgTempratureText;
                txtTempratureDiff.Text = energyUsageDetails.AvgTempratureDiff;
                //for US_USE_25
                if (Session.LatestBill == null || string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature))
                {
                    (txtTempratureVal.Parent as LinearLayout).Visibility = ViewStates.Gone;
                }
                // Solar accounts hide the fourth layout and the last stroke and show the fifth
                // layout. They also give the fourth layout LayoutParams of width 0 and height 85
                // pixels.
                if (isSolarEnabled)
                {
                    fourthLayout.Visibility = ViewStates.Invisible;
                    strokeLast.Visibility = ViewStates.Invisible;
                    fifthLayout.Visibility = ViewStates.Visible;
                    LinearLayout.LayoutParams lparams = new LinearLayout.LayoutParams(0, 85);
                    fourthLayout.LayoutParameters = lparams;
                }
                // Every difference label below follows the same rule. A "-" anywhere in the text
                // turns it green, and anything else, including an empty label, turns it red.
                if (!string.IsNullOrEmpty(avgTotalChargeCost.Text) && avgTotalChargeCost.Text.Contains("-"))
                {
                    avgTotalChargeCost.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    avgTotalChargeCost.SetTextColor(Color.Rgb(237, 0, 29));
                }
                if (!string.IsNullOrEmpty(avgExceededValueForCostPerDay.Text) && avgExceededValueForCostPerDay.Text.Contains("-"))
                {
                    avgExceededValueForCostPerDay.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    avgExceededValueForCostPerDay.SetTextColor(Color.Rgb(237, 0, 29));
                }
                if (!string.IsNullOrEmpty(txtAvgpeakHrOrIntrvlUsg.Text) && txtAvgpeakHrOrIntrvlUsg.Text.Contains("-"))
                {
                    txtAvgpeakHrOrIntrvlUsg.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    txtAvgpeakHrOrIntrvlUsg.SetTextColor(Color.Rgb(237, 0, 29));
                }
                if (!string.IsNullOrEmpty(txtAvgpeakHrUsgOrChrgs.Text) && txtAvgpeakHrUsgOrChrgs.Text.Contains("-"))
                {
                    txtAvgpeakHrUsgOrChrgs.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    txtAvgpeakHrUsgOrChrgs.SetTextColor(Color.Rgb(237, 0, 29));
                }
                if (!string.IsNullOrEmpty(txtTempratureDiff.Text) && txtTempratureDiff.Text.Contains("-"))
                {
                    txtTempratureDiff.SetTextColor(Color.Rgb(73, 169, 66));
                }
                else
                {
                    txtTempratureDiff.SetTextColor(Color.Rgb(237, 0, 29));
                }
            }
        }
        #endregion FillAndCalculateTotalUsageData

        #region LoadEnergyUsageData
        /// <summary>
        /// If the Session flag shows the dashboard response is cached, the success handler runs at
        /// once with null arguments, which it ignores. Otherwise the command runs and
        /// SuccessResponse raises the same handler later.
        /// </summary>
        private void LoadEnergyUsageData()
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                AccountDetailsLoaded(null, null);
            }
            else
            {
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }
        }
        #endregion
        #region AccountDetailsLoaded
        /// <summary>
        /// Runs only when the dashboard flag is set. It builds the plan link, then handles billed
        /// usage history and bill details in turn, each either from cache by a direct handler call
        /// or by starting its request. The response events call the same handlers, so every handler
        /// also re-checks the Session flags.
        /// </summary>
        private void AccountDetailsLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                // Runs before any usage fill, because the link text depends only on account type
                // and plan code.
                MakeGARMENIXSpannable();
                if (Session.IsBilledUsageHistoryApiLoaded)
                {
                    BilledUsageCollectionChanged(null, null);
                }
                else
                {
                    // The break leaves only the inner loop, so a later premise whose SASP matches
                    // SAID overwrites usageChoice. This must happen before the request below,
                    // because GetRatePlanName falls back on usageChoice during the fill.
                    foreach (PremiseDetails premiseItem in Session.premiseDetailsLists)
                    {
                        foreach (SASPDetails sasp in premiseItem.SASPDetailList)
                        {
                            if (sasp.SaId == Session.SAID)
                            {
                                Session.CurrentSession.usageChoice = sasp.SaRatePlanDescription;
                                break;
                            }
                        }
                    }
                    BillUsageHistoryModel.GetBilledUsageHistoryCommand.Execute(null);
                }
                if (Session.IsBillDetailsApiLoaded)
                {
                    //show Detailed Usage
                    OnBillDetailsApiDataLoaded(null, null);
                }
                else
                {
                    //it will inturn call the OnBillDetailsApiDataLoaded and then set show Detailed Usage true
                    IdamViewModel.GetBillDetail();
                }

            }

        }
        #endregion
        #region AccountDetailsErrorCollectionChanged
        /// <summary>
        /// Any entry in the dashboard model's error collection shows the dashboard API error text
        /// in tvError1. The first card is left in its loading state.
        /// </summary>
        private void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AccountDashboardViewModel.ErrorResponse.Count > 0)
            {
                ShowError(tvError1, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
            }
        }
        #endregion

        #region BilledUsageCollectionChanged
        /// <summary>
        /// Fills the landing data and then swaps the first-card loader for the card. The
        /// detailed-usage entry is shown here only if bill details have already loaded; otherwise
        /// OnBillDetailsApiDataLoaded shows it. If the fill throws, for example on a number that
        /// fails to parse, the exception is only logged and the loader stays visible.
        /// </summary>
        private void BilledUsageCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (Session.IsBilledUsageHistoryApiLoaded)
            {
                try
                {
                    ShowUsageLandingPageData();
                    firstCardLoader.Visibility = ViewStates.Gone;
                    firstCardHeader.Visibility = ViewStates.Visible;
                    firstCard.Visibility = ViewStates.Visible;
                    if (Session.IsBillDetailsApiLoaded)
                    {
                        detailedUsageLoader.Visibility = ViewStates.Gone;
                        options_layout1.Visibility = ViewStates.Visible;
                    }

                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex); // added to just log exception to resolve compile time warning
                }


            }


        }
        #endregion

        #region ShowUsageLandingPageData

        /// <summary>
        /// With cached history, it finds the bill whose BillID equals LatestBillDetails.BillId and
        /// reads its usage, then computes year-over-year strings from LatestBill and
        /// PreviousYearSameMonthBill and runs the fill. With an empty cache it builds a single rate
        /// plan entry for today and shows "--" placeholders without calling the fill.
        /// </summary>
        private void ShowUsageLandingPageData()
        {
            if (Session.BilledUsageHistoryResponseCache.Count > 0)
            {
                // Rebuilt from the whole cache before the loop, so the list reflects every cached
                // bill and not just the matched one.
                Session.RatePlanDetailList = Utils.GetRatePlanDetailList(Session.BilledUsageHistoryResponseCache);
                // Cleared and refilled in cache order, so LastestBillItems mirrors the cache
                // exactly after each run.
                Session.LastestBillItems.Clear();
                foreach (Bill item in Session.BilledUsageHistoryResponseCache)
                {
                    Session.LastestBillItems.Add(item);
                    if (item.BillID.Equals(Session.LatestBillDetails.BillId))
                    {
                        // Convert.ToInt32 rounds halves to the even number, so "12.5" credited kWh
                        // gives 12 and "13.5" gives 14. An empty solar value gives -1, which hides
                        // the tile. Non-solar accounts always get 0.
                        totalDelivered = isSolarEnabled ? (string.IsNullOrEmpty(item.TotalCreditkWh) ? -1 : Convert.ToInt32(float.Parse(item.TotalCreditkWh))) : 0;
                        totalUsage = string.IsNullOrEmpty(item.TotalUsg) ? 0 : float.Parse(item.TotalUsg);
                        // "NO" only when both period fields are empty. OnPeakUsg "300" with an
                        // empty OffPeakUsg still gives "YES" with off-peak 0, and the fill later
                        // derives off-peak from the total.
                        isOnPeakOffPeakAvailable = (string.IsNullOrEmpty(item.OnPeakUsg) && string.IsNullOrEmpty(item.OffPeakUsg)) ? "NO" : "YES";
                        if (isOnPeakOffPeakAvailable.ToUpper() == "YES")
                        {
                            onPeakUsage = string.IsNullOrEmpty(item.OnPeakUsg) ? 0 : float.Parse(item.OnPeakUsg);
                            offPeakUsage = string.IsNullOrEmpty(item.OffPeakUsg) ? 0 : float.Parse(item.OffPeakUsg);
                            superOffPeakUsage = string.IsNullOrEmpty(item.SuperOffPeakUsg) ? 0 : float.Parse(item.SuperOffPeakUsg);
                            overnightPeakUsage = string.IsNullOrEmpty(item.OvernightPeakUsg) ? 0 : float.Parse(item.OvernightPeakUsg);
                            doughnutChartHolder.Visibility = ViewStates.Visible;
                            circularProgressbarWithoutpeak.Visibility = ViewStates.Invisible;
                            blueCircleIcon.Visibility = ViewStates.Visible;
                            txtOnPeakValue.Visibility = ViewStates.Visible;
                            greenCircleIcon.Visibility = ViewStates.Visible;
                            // The orange and purple legends appear only for a positive reading,
                            // which keeps the legend in step with the optional slices.
                            orangeCircleIcon.Visibility = superOffPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                            purpleCircleIcon.Visibility = overnightPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                            txtOffPeakValue.Visibility = ViewStates.Visible;
                            txtSuperOffPeakValue.Visibility = superOffPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                            txtOvernightPeakValue.Visibility = overnightPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                            txtDateAndDuration.Visibility = ViewStates.Visible;
                            // The extra legend row is hidden only when neither optional period has
                            // usage.
                            if (superOffPeakUsage <= 0 && overnightPeakUsage <= 0)
                            {
                                superOffPeakAndOvernightHolder.Visibility = ViewStates.Invisible;
                            }
                        }
                        else if (isOnPeakOffPeakAvailable == "NO")
                        {
                            onPeakUsage = 0;
                            offPeakUsage = 0;
                            superOffPeakUsage = 0;
                            overnightPeakUsage = 0;
                            doughnutChartHolder.Visibility = ViewStates.Invisible;
                            circularProgressbarWithoutpeak.Visibility = ViewStates.Visible;
                            blueCircleIcon.Visibility = ViewStates.Invisible;
                            txtOnPeakValue.Visibility = ViewStates.Invisible;
                            greenCircleIcon.Visibility = ViewStates.Invisible;
                            orangeCircleIcon.Visibility = ViewStates.Invisible;
                            purpleCircleIcon.Visibility = ViewStates.Invisible;
                            txtOffPeakValue.Visibility = ViewStates.Invisible;
                            txtSuperOffPeakValue.Visibility = ViewStates.Invisible;
                            txtOvernightPeakValue.Visibility = ViewStates.Invisible;
                            txtDateAndDuration.Visibility = ViewStates.Visible;
                            superOffPeakAndOvernightHolder.Visibility = ViewStates.Invisible;
                        }
                        billingDays = item.BillingDays;
                        // Called after usageChoice may have been set in AccountDetailsLoaded,
                        // which the fallback name depends on.
                        txtServicePlanId.Text = GetRatePlanName();
                        Session.LatestBillDateMonthly = item.BillCycleEndDate;
                        // Formats the range as "start - end" followed by the days caption, with
                        // billingDays filling its {0} slot. The whole line is blank when the bill
                        // has no billing days.
                        txtDateAndDuration.Text = string.IsNullOrEmpty(billingDays) ? "" : DateFormatUtils.PassCalenderDateEnd(item.BillCycleStartDate)
                         + " - " + DateFormatUtils.PassCalenderDateEnd(item.BillCycleEndDate) + " " + string.Format(DataDictionary.GetShortSiteCoreDescription("USG_LBL_DAYS"), billingDays);
                    }
                }
                // Covers both no matching bill and a match with empty days.
                if (string.IsNullOrEmpty(billingDays))
                {
                    billingDays = string.IsNullOrEmpty(Session.LatestBill.BillingDays) ? Session.LatestBillDetails.BillPeriodBillingDays : Session.LatestBill.BillingDays;
                }
                // A total of 850 against 800 gives 50, stored as "+50.00". 800 against 830 gives
                // "-30.00", since N2 keeps the minus. 0 gives "0.00" with no plus sign. With no
                // previous-year bill, DiffTotalUsage keeps whatever Session.CurrentSession already
                // held.
                if (Session.PreviousYearSameMonthBill != null)
                {
                    oldTotalUsage = string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalKWHUsg) ? 0 : float.Parse(Session.PreviousYearSameMonthBill.TotalKWHUsg);
                    differenceTotalUsage = totalUsage - oldTotalUsage;
                    if (differenceTotalUsage > 0)
                    {
                        Session.CurrentSession.DiffTotalUsage = "+" + string.Format("{0:N2}", differenceTotalUsage);
                    }
                    else
                    {
                        Session.CurrentSession.DiffTotalUsage = string.Format("{0:N2}", differenceTotalUsage);
                    }
                }
                var bill = Session.LatestBill;
                var oldbill = Session.PreviousYearSameMonthBill;

                txtTotalEnergyUsageAvg.Text = string.IsNullOrEmpty(Session.CurrentSession.DiffTotalUsage) ? " " : Session.CurrentSession.DiffTotalUsage + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
                // Each figure becomes -1 when its bill field is empty. With a null LatestBill they
                // keep their values from OnViewCreated, which is 0, and so format as zero rather
                // than empty.
                if (bill != null)
                {
                    avgDailyChargeAmount = string.IsNullOrEmpty(bill.averageDailyChargeAmt) ? -1 : double.Parse(bill.averageDailyChargeAmt);
                    peakIntervalUsage = string.IsNullOrEmpty(bill.DemandUsg) ? -1 : float.Parse(bill.DemandUsg);
                    peakIntervalCharges = string.IsNullOrEmpty(bill.DemandChargeAmt) ? -1 : float.Parse(bill.DemandChargeAmt);
                }
                // Negative sentinels become empty strings here. FillEnergyUsageDetailsList turns
                // an empty PeakHourUsage into "0", and an empty charge into "$" alone, which hides
                // its tile.
                Session.CurrentSession.AvgDailyChargeAmount = avgDailyChargeAmount >= 0 ? Utils.GetDecimalPointValue(avgDailyChargeAmount) : "";
                Session.CurrentSession.PeakHourUsage = peakIntervalUsage >= 0 ? string.Format("{0:N2}", peakIntervalUsage) : "";
                Session.CurrentSession.PeakHourCharges = peakIntervalCharges >= 0 ? string.Format("{0:N2}", peakIntervalCharges) : "";
                // Both daily charges are rounded to cents, away from zero, so 4.125 becomes 4.13.
                // Each difference is computed only when both sides are non-negative; otherwise it
                // is -1 and the Session string is empty. For example 4.50 against 5.25 gives
                // -0.75, whose formatted value loses its minus and gains a "-$" prefix.
                if (oldbill != null)
                {
                    oldAvgDailyCharge = string.IsNullOrEmpty(oldbill.averageDailyChargeAmt) ? -1 : double.Parse(oldbill.averageDailyChargeAmt);
                    OldPeakIntervalUsage = string.IsNullOrEmpty(oldbill.DemandUsg) ? -1 : float.Parse(oldbill.DemandUsg);
                    OldPeakIntervalCharges = string.IsNullOrEmpty(oldbill.DemandChargeAmt) ? -1 : float.Parse(oldbill.DemandChargeAmt);
                    avgDailyCharge = Math.Round(avgDailyChargeAmount, 2, MidpointRounding.AwayFromZero);
                    oldAvgDailyChargeAmount = Math.Round(oldAvgDailyCharge, 2, MidpointRounding.AwayFromZero);
                    differenceAvgDailyCostPerDay = ((avgDailyCharge >= 0 && oldAvgDailyChargeAmount >= 0) ? (avgDailyCharge - oldAvgDailyChargeAmount) : -1);
                    differencePeakIntervalUsage = ((peakIntervalUsage >= 0 && OldPeakIntervalUsage >= 0) ? (peakIntervalUsage - OldPeakIntervalUsage) : -1);
                    differencePeakIntervalCharges = ((peakIntervalCharges >= 0 && OldPeakIntervalCharges >= 0) ? (peakIntervalCharges - OldPeakIntervalCharges) : -1);
                    Session.CurrentSession.DiffAvgDailyChargeAmount = ((avgDailyCharge >= 0 && oldAvgDailyChargeAmount >= 0) ? (differenceAvgDailyCostPerDay >= 0 ? ("+$" + Utils.GetDecimalPointValue(differenceAvgDailyCostPerDay)) : ("-$" + Utils.GetDecimalPointValue(differenceAvgDailyCostPerDay).Replace("-", ""))) : "");
                    // Usage differences carry no currency sign. Non-negative values get "+", and
                    // negative ones keep the sign from Utils.GetDecimalPointValue.
                    Session.CurrentSession.DiffPeakHourUsageAmount = ((peakIntervalUsage >= 0 && OldPeakIntervalUsage >= 0) ? (differencePeakIntervalUsage >= 0 ? ("+" + Utils.GetDecimalPointValue(differencePeakIntervalUsage)) : Utils.GetDecimalPointValue(differencePeakIntervalUsage)) : "");
                    Session.CurrentSession.DiffPeakHourChargesAmount = ((peakIntervalCharges >= 0 && OldPeakIntervalCharges >= 0) ? (differencePeakIntervalCharges >= 0 ? ("+$" + Utils.GetDecimalPointValue(differencePeakIntervalCharges)) : ("-$" + Utils.GetDecimalPointValue(differencePeakIntervalCharges).Replace("-", ""))) : "");
                }


                // Runs only after every Session.CurrentSession string above is set, because the
                // builder reads them directly.
                List<EnergyUsageDetails> energyUsageDetailList = FillEnergyUsageDetailsList();
                FillAndCalculateTotalUsageData(energyUsageDetailList);

            }
            else
            {
                // Without cached bills the rate plan list gets one entry, running from the plan's
                // effective date to today. ParseExact needs an exact "yyyy-MM-dd" date. With no
                // SAID it receives "" and throws, and BilledUsageCollectionChanged catches and
                // logs that.
                string ratePlanCode = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
                DateTime ratePlanStartDate = DateTime.ParseExact(Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlanEffDate, "yyyy-MM-dd"
                    , System.Globalization.CultureInfo.InvariantCulture);
                Session.RatePlanDetailList = new List<RatePlanDetails>
                {
                    new RatePlanDetails()
                    {
                        servicePlan = ratePlanCode, startDate = ratePlanStartDate.ToString("yyyy-MM-dd"),
                        endDate = DateTime.Today.ToString("yyyy-MM-dd")
                    }
                };
                txtServicePlanId.Text = GetRatePlanName();
                // Placeholders take the place of the period values, because this path never calls
                // the fill.
                txtOnPeakValue.Text = "-- " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_ONPK");
                txtOffPeakValue.Text = "-- " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OFPK");
                txtSuperOffPeakValue.Text = "-- " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_SPROFFPK");
                txtOvernightPeakValue.Text = "-- " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH_OVRNGT");
                txtTotalChargeCaption.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_TOTAL") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES");
                avgCostPerDayCaption.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CSTDAY");
                txtpeakHrOrIntrvlUsgCaption.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_USG");
                txtpeakHrUsgOrChrgsCaption.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_PEK_HR") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_CHRGES");
                txtTempratureCaption.Text = DataDictionary.GetShortSiteCoreDescription("USG_LBL_AVG") + "\n" + DataDictionary.GetShortSiteCoreDescription("USG_LBL_TEMP");

                // The progress ring replaces the chart. On-peak and off-peak legends stay visible
                // with their placeholders. The optional legends follow the current field values,
                // which are 0 after the OnViewCreated reset, and the date line is removed.
                doughnutChartHolder.Visibility = ViewStates.Invisible;
                circularProgressbarWithoutpeak.Visibility = ViewStates.Visible;
                blueCircleIcon.Visibility = ViewStates.Visible;
                greenCircleIcon.Visibility = ViewStates.Visible;
                orangeCircleIcon.Visibility = superOffPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                purpleCircleIcon.Visibility = overnightPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                txtOnPeakValue.Visibility = ViewStates.Visible;
                txtOffPeakValue.Visibility = ViewStates.Visible;
                txtSuperOffPeakValue.Visibility = superOffPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                txtOvernightPeakValue.Visibility = overnightPeakUsage > 0 ? ViewStates.Visible : ViewStates.Invisible;
                txtDateAndDuration.Visibility = ViewStates.Gone;
                if (superOffPeakUsage <= 0 && overnightPeakUsage <= 0)
                {
                    superOffPeakAndOvernightHolder.Visibility = ViewStates.Invisible;
                }
            }

        }

        #endregion ShowUsageLandingPageData
        #region BilledUsageErrorCollectionChanged
        /// <summary>
        /// Handles only the first error in the collection. The 500/503 code is shown and nothing
        /// else happens. Any other error, including null, draws the minimal summary from the latest
        /// bill and shows the card. The message appears only for the no-internet text, or when
        /// neither LatestBill nor LatestBillDetails exists. If the minimal fill throws, the loop
        /// stops silently and the loader stays.
        /// </summary>
        private void BilledUsageErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<string> test = BillUsageHistoryModel.ErrorResponse;
            if (test.Count > 0)
            {
                foreach (string error in test)
                {
                    if (!string.IsNullOrEmpty(error) && error.Equals(Constants.ErrorCodes.errorFor500And503))
                    {
                        ShowError(tvError1, error);
                        return;
                    }
                    try
                    {
                        // Runs before the message is chosen, so a partial summary appears even
                        // when an error is also displayed.
                        ShowMinimalUsageData();
                        if (!string.IsNullOrEmpty(error))
                        {
                            if (error.Equals(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET")))
                            {
                                ShowError(tvError1, error);
                            }
                            else if (Session.LatestBill == null && Session.LatestBillDetails == null)
                            {
                                ShowError(tvError1, error);
                            }
                        }
                        firstCardLoader.Visibility = ViewStates.Gone;
                        firstCardHeader.Visibility = ViewStates.Visible;
                        firstCard.Visibility = ViewStates.Visible;
                        break;
                    }
                    catch (System.Exception)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the summary from Session.LatestBill and PreviousYearSameMonthBill alone, without
        /// a history bill. It forces "NO", so there is never a period split or doughnut. Beyond the
        /// landing path it also computes the total-charge and temperature differences into
        /// Session.CurrentSession and AvgTempratureDiff before running the same fill.
        /// </summary>
        private void ShowMinimalUsageData()
        {
            isOnPeakOffPeakAvailable = "NO";
            var bill = Session.LatestBill;
            var oldbill = Session.PreviousYearSameMonthBill;

            if (bill != null)
            {
                // This path reads TotalKWHUsg from LatestBill, while the history path reads
                // TotalUsg from the matched bill.
                totalUsage = string.IsNullOrEmpty(bill.TotalKWHUsg) ? 0 : float.Parse(bill.TotalKWHUsg);
                billingDays = string.IsNullOrEmpty(bill.BillingDays) ? string.Empty : bill.BillingDays;
                txtServicePlanId.Text = GetRatePlanName();
                // Falls back to LatestBillDetails.BillDate when the bill's own date is empty.
                Session.LatestBillDateMonthly = string.IsNullOrEmpty(bill.BillDate) ? Session.LatestBillDetails.BillDate : bill.BillDate;
                // This shows a single bill date plus the days caption, not a start–end range. It
                // is blank when billing days are empty.
                txtDateAndDuration.Text = string.IsNullOrEmpty(billingDays) ? "" : DateFormatUtils.PassCalenderDateEnd(string.IsNullOrEmpty(bill.BillDate) ? Session.LatestBillDetails.BillDate : bill.BillDate) + " " + string.Format(DataDictionary.GetShortSiteCoreDescription("USG_LBL_DAYS"), billingDays);
            }
            else
            {
                // No latest bill means zero usage and an empty date line. The plan name still
                // comes from the rate plan lookup.
                totalUsage = 0;
                billingDays = string.Empty;
                txtServicePlanId.Text = GetRatePlanName();
                txtDateAndDuration.Text = string.Empty;
            }
            // The flag was set to "NO" at the top, so this block always runs and shows the
            // progress ring in place of the chart.
            if (isOnPeakOffPeakAvailable == "NO")
            {
                onPeakUsage = 0;
                offPeakUsage = 0;
                superOffPeakUsage = 0;
                overnightPeakUsage = 0;
                doughnutChartHolder.Visibility = ViewStates.Invisible;
                circularProgressbarWithoutpeak.Visibility = ViewStates.Visible;
                blueCircleIcon.Visibility = ViewStates.Invisible;
                txtOnPeakValue.Visibility = ViewStates.Invisible;
                greenCircleIcon.Visibility = ViewStates.Invisible;
                orangeCircleIcon.Visibility = ViewStates.Invisible;
                purpleCircleIcon.Visibility = ViewStates.Invisible;
                txtOffPeakValue.Visibility = ViewStates.Invisible;
                txtSuperOffPeakValue.Visibility = ViewStates.Invisible;
                txtOvernightPeakValue.Visibility = ViewStates.Invisible;
                txtDateAndDuration.Visibility = ViewStates.Visible;
                superOffPeakAndOvernightHolder.Visibility = ViewStates.Invisible;
            }

            // Same sign rule as the landing path: 850 against 800 gives "+50.00", and a drop keeps
            // its own minus.
            if (Session.PreviousYearSameMonthBill != null)
            {
                oldTotalUsage = string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalKWHUsg) ? 0 : float.Parse(Session.PreviousYearSameMonthBill.TotalKWHUsg);
                differenceTotalUsage = totalUsage - oldTotalUsage;
                if (differenceTotalUsage > 0)
                {
                    Session.CurrentSession.DiffTotalUsage = "+" + $"{differenceTotalUsage:N2}";
                }
                else
                {
                    Session.CurrentSession.DiffTotalUsage = $"{differenceTotalUsage:N2}";
                }
                txtTotalEnergyUsageAvg.Text = string.IsNullOrEmpty(Session.CurrentSession.DiffTotalUsage) ? " " : Session.CurrentSession.DiffTotalUsage + " " + DataDictionary.GetShortSiteCoreDescription("USG_LBL_KWH");
            }

            if (bill != null)
            {
                avgDailyChargeAmount = string.IsNullOrEmpty(bill.averageDailyChargeAmt) ? -1 : double.Parse(bill.averageDailyChargeAmt);
                peakIntervalUsage = string.IsNullOrEmpty(bill.DemandUsg) ? -1 : float.Parse(bill.DemandUsg);
                peakIntervalCharges = string.IsNullOrEmpty(bill.DemandChargeAmt) ? -1 : float.Parse(bill.DemandChargeAmt);
            }
            else
            {
                // With no latest bill every figure is -1, which empties the Session strings below
                // and hides their tiles.
                avgDailyChargeAmount = -1;
                peakIntervalUsage = -1;
                peakIntervalCharges = -1;
            }
            Session.CurrentSession.AvgDailyChargeAmount = avgDailyChargeAmount >= 0 ? Utils.GetDecimalPointValue(avgDailyChargeAmount) : "";
            // Unlike the landing path, which uses N2, both peak strings here go through
            // Utils.GetDecimalPointValue.
            Session.CurrentSession.PeakHourUsage = peakIntervalUsage >= 0 ? Utils.GetDecimalPointValue(peakIntervalUsage) : "";
            Session.CurrentSession.PeakHourCharges = peakIntervalCharges >= 0 ? Utils.GetDecimalPointValue(peakIntervalCharges) : "";

            // Same rules as the landing path. A difference is computed only when both sides are
            // non-negative, and rounding to cents happens before subtraction.
            if (oldbill != null)
            {
                OldPeakIntervalUsage = string.IsNullOrEmpty(oldbill.DemandUsg) ? -1 : float.Parse(oldbill.DemandUsg);
                OldPeakIntervalCharges = string.IsNullOrEmpty(oldbill.DemandChargeAmt) ? -1 : float.Parse(oldbill.DemandChargeAmt);
                oldAvgDailyCharge = string.IsNullOrEmpty(oldbill.averageDailyChargeAmt) ? -1 : double.Parse(oldbill.averageDailyChargeAmt);

                avgDailyCharge = Math.Round(avgDailyChargeAmount, 2, MidpointRounding.AwayFromZero);
                oldAvgDailyChargeAmount = Math.Round(oldAvgDailyCharge, 2, MidpointRounding.AwayFromZero);

                differencePeakIntervalUsage = ((peakIntervalUsage >= 0 && OldPeakIntervalUsage >= 0) ? (peakIntervalUsage - OldPeakIntervalUsage) : -1);
                differencePeakIntervalCharges = ((peakIntervalCharges >= 0 && OldPeakIntervalCharges >= 0) ? (peakIntervalCharges - OldPeakIntervalCharges) : -1);
                differenceAvgDailyCostPerDay = ((avgDailyCharge >= 0 && oldAvgDailyChargeAmount >= 0) ? (avgDailyCharge - oldAvgDailyChargeAmount) : -1);
                Session.CurrentSession.DiffAvgDailyChargeAmount = ((avgDailyCharge >= 0 && oldAvgDailyChargeAmount >= 0) ? (differenceAvgDailyCostPerDay >= 0 ? ("+$" + Utils.GetDecimalPointValue(differenceAvgDailyCostPerDay)) : ("-$" + Utils.GetDecimalPointValue(differenceAvgDailyCostPerDay).Replace("-", ""))) : "");
                Session.CurrentSession.DiffPeakHourUsageAmount = ((peakIntervalUsage >= 0 && OldPeakIntervalUsage >= 0) ? (differencePeakIntervalUsage >= 0 ? ("+" + Utils.GetDecimalPointValue(differencePeakIntervalUsage)) : Utils.GetDecimalPointValue(differencePeakIntervalUsage)) : "");
                Session.CurrentSession.DiffPeakHourChargesAmount = ((peakIntervalCharges >= 0 && OldPeakIntervalCharges >= 0) ? (differencePeakIntervalCharges >= 0 ? ("+$" + Utils.GetDecimalPointValue(differencePeakIntervalCharges)) : ("-$" + Utils.GetDecimalPointValue(differencePeakIntervalCharges).Replace("-", ""))) : "");
            }

            double previousYearChargeCost = 0;
            double diffTotalChargesCost = 0;
            if (Session.LatestBill != null && !string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt))
            {
                // A missing previous-year charge counts as 0, so the difference then equals the
                // whole current charge.
                previousYearChargeCost = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.TotalChargeAmt) ? 0 : float.Parse(Session.PreviousYearSameMonthBill.TotalChargeAmt)) : 0;
                diffTotalChargesCost = Math.Round(((string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? 0 : float.Parse(Session.LatestBill.TotalChargeAmt)) - previousYearChargeCost), 2);
            }
            float previousYearTemperature = 0;
            float diffTemperature = 0;
            string strDiffTemperature = string.Empty;
            // Temperature difference: 75.5 against 70 gives 5.5 and 68 against 70.25 gives -2.25.
            // The ToString/Parse round trip followed by "0.##" keeps at most two decimals.
            if (Session.LatestBill != null && !string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature))
            {
                previousYearTemperature = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.AverageOutdoorTemperature) ? 0 : float.Parse(Session.PreviousYearSameMonthBill.AverageOutdoorTemperature)) : 0;
                diffTemperature = (string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? 0 : float.Parse(Session.LatestBill.AverageOutdoorTemperature)) - previousYearTemperature;
                strDiffTemperature = float.Parse(diffTemperature.ToString()).ToString("0.##");
            }
            // Copied as strings into Session.CurrentSession.
            if (Session.LatestBill != null)
            {
                totalChargeCost = string.IsNullOrEmpty(Session.LatestBill.TotalChargeAmt) ? 0 : float.Parse(Session.LatestBill.TotalChargeAmt);
                temprature = string.IsNullOrEmpty(Session.LatestBill.AverageOutdoorTemperature) ? 0 : float.Parse(Session.LatestBill.AverageOutdoorTemperature);
                Session.CurrentSession.TotalChargeCost = totalChargeCost.ToString();
                Session.CurrentSession.Temprature = temprature.ToString();
            }
            // Always assigned. Without a latest charge amount the difference stays 0 and reads
            // "+$0.00".
            Session.CurrentSession.DiffTotalChargeCost = (diffTotalChargesCost >= 0 ? ("+$" + $"{diffTotalChargesCost:N2}") : ("-$" + $"{diffTotalChargesCost:N2}".Replace("-", "")));
            // Non-negative differences get "+ " with a space, so 5.5 reads "+ 5.5°". Negative ones
            // read like "-2.25°". It is empty when the previous-year bill or its temperature is
            // missing.
            AvgTempratureDiff = Session.PreviousYearSameMonthBill != null ? (string.IsNullOrEmpty(Session.PreviousYearSameMonthBill.AverageOutdoorTemperature) ? "" : (diffTemperature >= 0 ? ("+ " + string.Format("{0}°", strDiffTemperature)) : string.Format("{0}°", strDiffTemperature))) : "";
            // Runs last, because FillEnergyUsageDetailsList reads every Session string and field
            // set above.
            List<EnergyUsageDetails> energyUsageDetailList = FillEnergyUsageDetailsList();
            FillAndCalculateTotalUsageData(energyUsageDetailList);
        }
        #endregion
        #region Idam Event
        /// <summary>
        /// Shows the detailed-usage entry only when both bill details and billed usage history are
        /// loaded. BilledUsageCollectionChanged applies the same check, so whichever response
        /// arrives second reveals it.
        /// </summary>
        private void OnBillDetailsApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsBillDetailsApiLoaded && Session.IsBilledUsageHistoryApiLoaded)
            {
                detailedUsageLoader.Visibility = ViewStates.Gone;
                options_layout1.Visibility = ViewStates.Visible;
            }
        }
        #endregion
        #region OnBillDetailsErrorCollectionChanged
        /// <summary>
        /// Any entry in the bill-details error collection shows a fixed English message in
        /// tvError1. The detailed-usage loader is left as it is.
        /// </summary>
        private void OnBillDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IdamViewModel.IDAMLoginBillDetailsErrorResponse.Count >= 1)
            {
                //show some error
                ShowError(tvError1, "Failed to load Bill details.");
            }
        }
        #endregion
        #region GarmenixPlansLinkClicked
        /// <summary>
        /// Chooses the target from account type and, for business accounts, from the
        /// long-description test. It then asks for confirmation: OK dismisses the dialog and starts
        /// an ACTION_VIEW intent for the chosen URI, and Cancel only dismisses.
        /// </summary>
        void GarmenixPlansLinkClicked(object sender, EventArgs e)
        {
            Android.Net.Uri x;
            //if residential
            if (Utils.IsResidentialCustomer())
            {
                x = Android.Net.Uri.Parse("http://www.utility.example/plans");
            }
            else //it is business
            {
                // Uses the same rate plan lookup and "Data not found" test as
                // MakeGARMENIXSpannable. That keeps the link target in step with the text that was
                // coloured. An entry whose SaId equals Session.SAID is expected whenever SAID is
                // set.
                string selectedServicePlanId = Session.SAID == null ? "" : Session.SASpDetails.FirstOrDefault(item => item.SaId == Session.SAID).SaRatePlancCode;
                string businessVisitGarmenixLinkText = DataDictionary.GetLongSiteCoreDescription(selectedServicePlanId);

                if (businessVisitGarmenixLinkText == "" || businessVisitGarmenixLinkText.Equals("Data not found"))
                {
                    x = Android.Net.Uri.Parse("https://www.utility.example/en/Utility/Regulatory-and-Legal/Rates-Schedules-and-Adjustors#Business");
                }
                else
                {
                    x = Android.Net.Uri.Parse("http://www.utility.example/bizplans");
                }
            }

            // Both button lambdas capture this variable. It is assigned before Show, so it is not
            // null when a button is tapped.
            AlertDialog dialog = null;
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(Resources.GetString(Resource.String.dialog_title_app));
            builder.SetMessage(Resources.GetString(Resource.String.energy_usage_lable));
            builder.SetPositiveButton(Resources.GetString(Resource.String.common_button_ok), (senderAlert, args) =>
            {
                if (dialog != null && dialog.IsShowing)
                {
                    dialog.Dismiss();
                }
                // Android resolves the ACTION_VIEW intent to an app able to open the URI, usually
                // a browser.
                Intent intent = new Intent(Intent.ActionView, x);
                StartActivity(intent);
            });
            builder.SetNegativeButton(Resources.GetString(Resource.String.common_button_cancel), (senderAlert, args) =>
            {
                if (dialog != null && dialog.IsShowing)
                {
                    dialog.Dismiss();
                }
            });
            dialog = builder.Create();
            dialog.Show();
        }

        #endregion GarmenixPlansLinkClicked

        #region EnergyUsageDetails
        /// <summary>
        /// One instance per fill, built by FillEnergyUsageDetailsList. Strings arrive already
        /// formatted for display. A value of -1 or "-1", or a null, tells
        /// FillAndCalculateTotalUsageData to collapse that tile.
        /// </summary>
        public class EnergyUsageDetails
        {
            public string TotalEnergyUsageText { get; set; }
            /// <summary>
            /// Rounded from the float total with Convert.ToInt32, so halves go to even. -1 hides
            /// the chart card.
            /// </summary>
            public int TotalenergyUsage { get; set; }
            public string AverageEnergyUsage { get; set; }
            /// <summary>
            /// The four period values are rounded the same way as the total, and stay 0 in the
            /// branches with no period split.
            /// </summary>
            public int OnPeakUsage { get; set; }
            public int OffPeakUsage { get; set; }
            public int SuperOffPeakUsage { get; set; }
            public int OvernightPeakUsage { get; set; }
            public string OnPeakUsageText { get; set; }
            public string OffPeakUsageText { get; set; }
            public string SuperOffPeakUsageText { get; set; }
            public string OvernightPeakUsageText { get; set; }
            public string ServiceChoicePlan { get; set; }
            public string TotalChargesCost { get; set; }
            public string DiffTotalChargesCost { get; set; }
            public string TotalChargesText { get; set; }
            /// <summary>
            /// For solar accounts this is credited kWh or "-1". For the others it is "$" plus the
            /// average daily charge, and "$" alone when that charge is missing.
            /// </summary>
            public string AverageCostValue { get; set; }
            public string AverageCostText { get; set; }
            /// <summary>
            /// Holds DiffPeakIntervalUsageAmount for solar accounts and DiffAvgDailyChargeAmount
            /// for the others. Either may be empty.
            /// </summary>
            public string DifferenceUsage { get; set; }
            /// <summary>
            /// "-1" for rate codes in ResNonDemandRates, and "0" when the current bill has no
            /// demand usage.
            /// </summary>
            public string PeakHourOrIntervalUsg { get; set; }
            public string PeakHourOrIntervalUsgText { get; set; }
            public string DiffPeakHourOrIntervalUsg { get; set; }
            /// <summary>
            /// Left null in the solar branches, which hides the peak charges tile.
            /// </summary>
            public string PeakHourOrIntervalCharges { get; set; }
            public string PeakHourOrIntervalChargesText { get; set; }
            public string DiffPeakHourOrIntervalCharges { get; set; }
            public string AvgTemprature { get; set; }
            public string AvgTempratureText { get; set; }
            public string AvgTempratureDiff { get; set; }
            public string EnergyReceived { get; set; }
            public string Debit { get; set; }
        }

        #endregion EnergyUsageDetails
    }
}
