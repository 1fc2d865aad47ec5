/*
 * Runs the account home dashboard. It inflates the layout, binds each card, and fills the cards
 * from view models whose success and error collections raise CollectionChanged. The handlers read
 * their data from the shared Session, not from the event arguments. LoadAndDisplayDashboardDetails
 * and LoadAndDisplayAddressSpecificDetails check a Session.Is…Loaded flag for each API: when the
 * flag is set they replay the handler with null arguments, and otherwise they start the call so
 * the same handler runs later. The account-level dashboard result then starts the address-level
 * loads and rebuilds the account and address pickers, while a new selection clears the matching
 * flags and runs the loads again.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using Garmenix.Com.Droid.Fragments.Usage;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Fragments.AutoPay;
using Garmenix.Com.Droid.Fragments.ContactInfo;
using Garmenix.Com.Droid.Fragments.OutageAlert;
using Garmenix.Com.Droid.Fragments.Settings;
using Garmenix.Com.Droid.Fragments.Webview;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.BillPayment;
using Garmenix.Com.ViewModels.BudgetEnrolment;
using Garmenix.Com.ViewModels.Dashboard;
using Garmenix.Com.ViewModels.ReportOutage;
using Garmenix.Com.ViewModels.Usage;
using AndroidX.RecyclerView.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Microsoft.Maui;
using Android.Text;
using Android.Graphics;
using Android.Text.Style;
using Microsoft.Maui.ApplicationModel;

namespace Garmenix.Com.Droid.Fragments
{
    public class DummyHomeFragment : BaseFragment, Droid.Helpers.IViewPdf, Garmenix.Com.Droid.Helpers.ICallbackHelper, ViewTreeObserver.IOnScrollChangedListener
    {
        // Overview
        private int activeBlackAlertsCount; // when it gets to 0 need to reset the primary color.
        /// <summary>
        /// Index of the bill history page last selected in the pager. ViewPager_PageSelected sets
        /// it, and ShowBillHistory uses it to colour the matching dot when the history is reopened
        /// after a PDF view.
        /// </summary>
        public int position;
        /// <summary>
        /// Height in pixels of every bill analysis bar. Each bar's width is computed separately,
        /// but all of them use this same height.
        /// </summary>
        private int barHeight = 100;
        /// <summary>
        /// Static, so it outlives this instance. When it is true, OnResume reopens the bill history
        /// on page `position`, and ShowBillHistory sets it back to false after it has drawn the
        /// pager.
        /// </summary>
        public static bool isFromPDFFrag = false;
        /// <summary>
        /// Key/value pairs for the account picker, static and shared by all instances.
        /// UpdateAccountAndAddressInfo empties it, and RefreshAccountInfo refills it from
        /// Session.accountLists. While a search is running it holds only the filtered matches, so
        /// item-click positions index into the filtered list.
        /// </summary>
        private static List<KeyValuePair<string, string>> AccountsInfo = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Key/value pairs for the service address picker, handled like AccountsInfo. The key goes
        /// into Session.sAID and the value is the address text that is displayed.
        /// </summary>
        private static List<KeyValuePair<string, string>> ServiceAddressesInfo = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Bill cycle date of the same month last year, or the "0001-01-01" sentinel when that bill
        /// is missing. CheckAndDisplayBillComparisonData writes it and
        /// SetBillAnalysisThirdBillVisibility reads it to decide whether the third row is shown.
        /// </summary>
        private string previousYearSameMonthBillBillCycleDate;

        /// <summary>
        /// Text of the delinquent-amount banner, built in ShowBillInformation. ShowDueAmountAlert
        /// draws nothing while it is empty.
        /// </summary>
        private string dueAmtAlert;

        // BillHistory
        private bool isBillHistoryExpanded = false;
        /// <summary>
        /// Full bill/payment history list taken from the cached bill history response.
        /// AddDotsIndicator uses its count to work out how many page dots to show.
        /// </summary>
        private List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList> itemsList = new List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList>();
        /// <summary>
        /// Buffer that collects up to four history items before they are wrapped into one pager
        /// page.
        /// </summary>
        private List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList> tempList = new List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList>();
        /// <summary>
        /// Pages of the bill history pager, each one a BillHistoryFragment holding at most four
        /// items.
        /// </summary>
        private List<AndroidX.Fragment.App.Fragment> fragments = new List<AndroidX.Fragment.App.Fragment>();

        // Account and Service Address Search Params
        private bool isAccountSelectionExpanded = false;
        /// <summary>
        /// Tracks whether the address dropdown is open, so a second tap on the selector closes it.
        /// </summary>
        private bool isAddressSelectorExpanded = false;

        // Account and Service Address Declaration
        private RecyclerView rvAccountsList, rvAddressesList;
        /// <summary>
        /// Adapter for the account list. RefreshAccountInfo recreates it, so ShowList and
        /// AccountTextChanged depend on the dashboard data having loaded first; AddressTextChanged
        /// also checks that it is not null before it updates the address adapter.
        /// </summary>
        private AccountListAdapter listadapter;
        private AddressListAdapter addressListadapter;

        // Overview
        private RelativeLayout MAIN_REL_VIEW, estimatedChargesLoaderCard, rlBillHistoryHeader, llInvisible;
        private LinearLayout showAlerts, showAlerts1, estimatedCharges, overviewLoaderCard, overviewTopCard, llDataUnavailable, llDashboardMain,
            llContactUs, llGARMENIXNews, llOutageAlert, llViewOutageMap, llDashboardAlerts, llEnrollInBB, llEnrollBBHelp, llCompareAndChangePlan,
            btnMakePayment, btnCurrentBill, llEnrolledAutoPay, llScheduledPayment, llPaymentArrangement, llBbAmountChange, myPlanInfoLoaderCard,
            llMyPlan, estimatedChargesUnavailableCard, billHistoryInfoLoaderCard, llBillHistory, billHistoryIndicator, billHistoryUnavail,
            billAnalysisInfoLoaderCard, llBillAnalysis, billAnalysisUnavail, row1NegativeLayout, row1PositiveLayout, row2NegativeLayout,
            row2PositiveLayout, row3NegativeLayout, row3PositiveLayout, row3, llBillAnalysisGraph, llAccounts, llAddressSelector, llAddresses,
            llDueAmountAlert;
        private TextView tvError, currentAccountNum, tvNickname, paymentTotal, tvCashBudgetType, tvBalanceDue, dueDate, estimateHeading,
            estimateBillDays, defaultServiceAddress, tvSetUpAutoPay, estimateBillDaysValue, estimateTotalCharge, estimateTotalChargeValue,
            estimateAverageCost, estimateAverageCostValue, estimateDisclaimer, estimatedChargeUnavailableText, tvDataError,
            tvOutageAlert, tvEnrolledAutoPay, tvScheduledPayment, tvPaymentArrangement, tvMoreTimeToPay, tvBbAmountChangeContent,
            tvEnrollinBB, tvMyPlan, tvPlanName,
            row1NegativeLayoutAmount, row2NegativeLayoutAmount, row3NegativeLayoutAmount,
            row1PositiveLayoutAmount, row2PositiveLayoutAmount, row3PositiveLayoutAmount,
            row1NegativeBarOutsideText, row2NegativeBarOutsideText, row3NegativeBarOutsideText,
            row1NegativeBarInsideText, row2NegativeBarInsideText, row3NegativeBarInsideText,
            row1PositiveBarOutsideText, row2PositiveBarOutsideText, row3PositiveBarOutsideText,
            row1PositiveBarInsideText, row2PositiveBarInsideText, row3PositiveBarInsideText,
            tvCurrentBillMonth, tvLastBillMonth, tvLastYearBillMonth, tvBillAnalysis, tvBillAnalysisLoader, tvbillAnalysisUnavail,
            tvNoAccountData, tvNoAddressData;
        private ScrollView activityHome;
        public ImageView ivOutageAlertClose, imgEnrollinBB, ivBBHelpClose, ivBillHistoryExpand, ivBillHistoryCloseUp, ivAccountExpand,
            ivAccountCloseUp, ivAddressSearch, ivAddressCloseUp;
        private View statusBarLine, setUpAutoPayTopSpacing, row1NegativeLayoutBar, row1PositiveLayoutBar, row2NegativeLayoutBar,
            row2PositiveLayoutBar, row3NegativeLayoutBar, row3PositiveLayoutBar, row1NegativeLayoutView, row2NegativeLayoutView, row3NegativeLayoutView;
        private AndroidX.ViewPager.Widget.ViewPager billHistoryViewPager;
        private EditText searchAccountText, searchAddressText;

        /// <summary>
        /// Layout parameters of the last sized bars, one per row and sign.
        /// DisplayBillAnalysisBarLabels and SetBillAnalysisThirdBillVisibility read them after
        /// sizing. They stay null until a branch of DisplayBillComparisonData assigns them, and a
        /// later call that takes a different branch leaves the old values in place.
        /// </summary>
        private RelativeLayout.LayoutParams row1PositiveLayoutParams = null;
        private RelativeLayout.LayoutParams row2PositiveLayoutParams = null;
        private RelativeLayout.LayoutParams row3PositiveLayoutParams = null;

        private RelativeLayout.LayoutParams row1NegativeLayoutParams = null;
        private RelativeLayout.LayoutParams row2NegativeLayoutParams = null;
        private RelativeLayout.LayoutParams row3NegativeLayoutParams = null;

        /// <summary>
        /// Factory that gives the fragment an empty Bundle as Arguments. No options are passed in.
        /// </summary>
        public static DummyHomeFragment NewInstance()
        {
            var frag = new DummyHomeFragment { Arguments = new Bundle() };
            return frag;
        }

        /// <summary>
        /// The first four view models are static properties, so the last created instance is shared
        /// across fragment instances. The outage, budget and bill history view models are per
        /// instance.
        /// </summary>
        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }
        private static IdamLoginViewModel IdamViewModel { get; set; }
        private static CcbAlertsViewModel CcbAlertsViewModel { get; set; }
        private static ReadProcessPaymentViewModel ReadProcessPaymentViewModel { get; set; }
        private ReportOutageViewModel OutageViewModel { get; set; }
        private BudgetEnrolmentDetailsViewModel BudgetEnrolmentDetailsViewModel { get; set; }
        private GetPreviousBillsViewModel BillHistoryViewModel { get; set; }

        /// <summary>
        /// Creates every view model and subscribes a success and an error handler to each one's
        /// observable collections. This has to happen before OnCreateView starts any call,
        /// otherwise a fast response would raise CollectionChanged with nothing listening.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            #region OnCreateBlock
            base.OnCreate(savedInstanceState);
            SetPrimaryStatusBarColor();
            AccountDashboardViewModel = new AccountDashboardViewModel();
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += OnDashboardApiDataLoaded;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += OnAccountDashboardErrorCollectionChanged;

            CcbAlertsViewModel = new CcbAlertsViewModel();
            CcbAlertsViewModel.CcbAlertsResponse.CollectionChanged += OnCcbAlertsApiDataLoaded;
            CcbAlertsViewModel.ErrorResponse.CollectionChanged += OnCcbAlertsErrorCollectionChanged;

            IdamViewModel = new IdamLoginViewModel();
            IdamViewModel.IDAMLoginPaymentScheduleResponse.CollectionChanged += OnReadPaymentScheduleApiDataLoaded;
            IdamViewModel.IDAMLoginPaymentScheduleErrorResponse.CollectionChanged += OnPaymentScheduleErrorCollectionChanged;

            IdamViewModel.IDAMLoginEstimatedChargesResponse.CollectionChanged += OnEstimatedChargesApiDataLoaded;
            IdamViewModel.IDAMLoginEstimatedChargesErrorResponse.CollectionChanged += OnEstimatedChargesErrorCollectionChanged;

            IdamViewModel.IDAMLoginBillDetailsResponse.CollectionChanged += OnBillDetailsApiDataLoaded;
            IdamViewModel.IDAMLoginBillDetailsErrorResponse.CollectionChanged += OnBillDetailsErrorCollectionChanged;

            ReadProcessPaymentViewModel = new ReadProcessPaymentViewModel();
            ReadProcessPaymentViewModel.CheckPAStatusResponses.CollectionChanged += CheckPAStatusResponsesChanged;
            ReadProcessPaymentViewModel.CheckPAStatusErrorResponse.CollectionChanged += CheckPAStatusErrorResponseChanged;

            OutageViewModel = new ReportOutageViewModel();
            OutageViewModel.OutageStatusResponse.CollectionChanged += OutageStatusCollectionChanged;
            OutageViewModel.ErrorResponse.CollectionChanged += OutageStatusErrorCollectionChanged;

            BudgetEnrolmentDetailsViewModel = new BudgetEnrolmentDetailsViewModel();
            BudgetEnrolmentDetailsViewModel.SuccessResponse.CollectionChanged += BudgetEnrolmentCollectionChanged;
            BudgetEnrolmentDetailsViewModel.ErrorResponse.CollectionChanged += BudgetEnrolmentErrorCollectionChanged;

            BillHistoryViewModel = new GetPreviousBillsViewModel();
            BillHistoryViewModel.BillHistorySuccessResponse.CollectionChanged += BillHistoryCollectionChanged;
            BillHistoryViewModel.BillHistoryErrorResponse.CollectionChanged += BillHistoryErrorCollectionChanged;
            #endregion
        }

        /// <summary>
        /// Inflates the layout and caches every view in a field. It wires the click, text and
        /// scroll handlers, then fills the static labels. Finally it either jumps straight to the
        /// payment screen for the pay-without-login flow or starts loading the dashboard.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.FragmentDummyHome, container, false);
            overviewLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.overviewLoaderCard);
            overviewTopCard = view.FindViewById<LinearLayout>(Resource.Id.overviewTopCard);
            estimatedChargesLoaderCard = view.FindViewById<RelativeLayout>(Resource.Id.estimatedChargesLoaderCard);
            estimatedCharges = view.FindViewById<LinearLayout>(Resource.Id.estimatedCharges);
            estimatedChargesUnavailableCard = view.FindViewById<LinearLayout>(Resource.Id.estimatedChargesUnavailableCard);
            activityHome = view.FindViewById<ScrollView>(Resource.Id.activityHome);
            MAIN_REL_VIEW = view.FindViewById<RelativeLayout>(Resource.Id.MAIN_REL_VIEW);
            showAlerts = view.FindViewById<LinearLayout>(Resource.Id.showAlerts);
            showAlerts1 = view.FindViewById<LinearLayout>(Resource.Id.showAlerts1);
            tvNickname = view.FindViewById<TextView>(Resource.Id.tvNickname);
            currentAccountNum = view.FindViewById<TextView>(Resource.Id.currentAccountNum);
            paymentTotal = view.FindViewById<TextView>(Resource.Id.paymentTotal);
            tvCashBudgetType = view.FindViewById<TextView>(Resource.Id.tvCashBudgetType);
            tvBalanceDue = view.FindViewById<TextView>(Resource.Id.tvBalanceDue);
            dueDate = view.FindViewById<TextView>(Resource.Id.dueDate);
            btnMakePayment = view.FindViewById<LinearLayout>(Resource.Id.btnMakePayment);
            btnCurrentBill = view.FindViewById<LinearLayout>(Resource.Id.btnCurrentBill);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            estimateHeading = view.FindViewById<TextView>(Resource.Id.estimateHeading);
            estimateBillDays = view.FindViewById<TextView>(Resource.Id.estimateBillDays);
            estimateBillDaysValue = view.FindViewById<TextView>(Resource.Id.estimateBillDaysValue);
            estimateTotalCharge = view.FindViewById<TextView>(Resource.Id.estimateTotalCharge);
            estimateTotalChargeValue = view.FindViewById<TextView>(Resource.Id.estimateTotalChargeValue);
            estimateAverageCost = view.FindViewById<TextView>(Resource.Id.estimateAverageCost);
            estimateAverageCostValue = view.FindViewById<TextView>(Resource.Id.estimateAverageCostValue);
            estimateDisclaimer = view.FindViewById<TextView>(Resource.Id.estimateDisclaimer);
            estimatedChargeUnavailableText = view.FindViewById<TextView>(Resource.Id.estimatedChargeUnavailableText);
            tvDataError = view.FindViewById<TextView>(Resource.Id.tvDataError);
            statusBarLine = view.FindViewById<View>(Resource.Id.statusBarLine);
            llDashboardMain = view.FindViewById<LinearLayout>(Resource.Id.llDashboardMain);
            llDataUnavailable = view.FindViewById<LinearLayout>(Resource.Id.llDataUnavailable);
            llContactUs = view.FindViewById<LinearLayout>(Resource.Id.llContactUs);
            tvOutageAlert = view.FindViewById<TextView>(Resource.Id.tvOutageAlert);
            llOutageAlert = view.FindViewById<LinearLayout>(Resource.Id.llOutageAlert);
            llViewOutageMap = view.FindViewById<LinearLayout>(Resource.Id.llViewOutageMap);
            llDashboardAlerts = view.FindViewById<LinearLayout>(Resource.Id.llDashboardAlerts);
            ivOutageAlertClose = view.FindViewById<ImageView>(Resource.Id.ivOutageAlertClose);
            llGARMENIXNews = view.FindViewById<LinearLayout>(Resource.Id.llGARMENIXNews);
            llEnrollInBB = view.FindViewById<LinearLayout>(Resource.Id.llEnrollInBB);
            llEnrollBBHelp = view.FindViewById<LinearLayout>(Resource.Id.llEnrollBBHelp);
            llCompareAndChangePlan = view.FindViewById<LinearLayout>(Resource.Id.llCompareAndChangePlan);
            llEnrolledAutoPay = view.FindViewById<LinearLayout>(Resource.Id.llEnrolledAutoPay);
            llScheduledPayment = view.FindViewById<LinearLayout>(Resource.Id.llScheduledPayment);
            llPaymentArrangement = view.FindViewById<LinearLayout>(Resource.Id.llPaymentArrangement);
            llBbAmountChange = view.FindViewById<LinearLayout>(Resource.Id.llBbAmountChange);
            tvEnrolledAutoPay = view.FindViewById<TextView>(Resource.Id.tvEnrolledAutoPay);
            tvScheduledPayment = view.FindViewById<TextView>(Resource.Id.tvScheduledPayment);
            tvPaymentArrangement = view.FindViewById<TextView>(Resource.Id.tvPaymentArrangement);
            tvMoreTimeToPay = view.FindViewById<TextView>(Resource.Id.tvMoreTimeToPay);
            tvBbAmountChangeContent = view.FindViewById<TextView>(Resource.Id.tvBbAmountChangeContent);
            ivBBHelpClose = view.FindViewById<ImageView>(Resource.Id.ivBBHelpClose);
            tvSetUpAutoPay = view.FindViewById<TextView>(Resource.Id.tvSetUpAutoPay);
            setUpAutoPayTopSpacing = view.FindViewById<View>(Resource.Id.setUpAutoPayTopSpacing);
            tvEnrollinBB = view.FindViewById<TextView>(Resource.Id.tvEnrollinBB);
            imgEnrollinBB = view.FindViewById<ImageView>(Resource.Id.imgEnrollinBB);
            tvMyPlan = view.FindViewById<TextView>(Resource.Id.tvMyPlan);
            tvPlanName = view.FindViewById<TextView>(Resource.Id.tvPlanName);
            myPlanInfoLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.myPlanInfoLoaderCard);
            llMyPlan = view.FindViewById<LinearLayout>(Resource.Id.llMyPlan);
            billHistoryInfoLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.billHistoryInfoLoaderCard);
            llBillHistory = view.FindViewById<LinearLayout>(Resource.Id.llBillHistory);
            ivBillHistoryExpand = view.FindViewById<ImageView>(Resource.Id.ivBillHistoryExpand);
            ivBillHistoryCloseUp = view.FindViewById<ImageView>(Resource.Id.ivBillHistoryCloseUp);
            billHistoryViewPager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.billHistoryViewPager);
            billHistoryIndicator = view.FindViewById<LinearLayout>(Resource.Id.billHistoryIndicator);
            billHistoryUnavail = view.FindViewById<LinearLayout>(Resource.Id.billHistoryUnavail);
            rlBillHistoryHeader = view.FindViewById<RelativeLayout>(Resource.Id.rlBillHistoryHeader);
            billAnalysisInfoLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.billAnalysisInfoLoaderCard);
            billAnalysisUnavail = view.FindViewById<LinearLayout>(Resource.Id.billAnalysisUnavail);
            llBillAnalysis = view.FindViewById<LinearLayout>(Resource.Id.llBillAnalysis);
            llBillAnalysisGraph = view.FindViewById<LinearLayout>(Resource.Id.llBillAnalysisGraph);
            tvBillAnalysis = view.FindViewById<TextView>(Resource.Id.tvBillAnalysis);
            tvBillAnalysisLoader = view.FindViewById<TextView>(Resource.Id.tvBillAnalysisLoader);
            row1NegativeLayoutBar = view.FindViewById<View>(Resource.Id.row1NegativeLayoutBar);
            row1PositiveLayoutBar = view.FindViewById<View>(Resource.Id.row1PositiveLayoutBar);
            row2NegativeLayoutBar = view.FindViewById<View>(Resource.Id.row2NegativeLayoutBar);
            row2PositiveLayoutBar = view.FindViewById<View>(Resource.Id.row2PositiveLayoutBar);
            row3NegativeLayoutBar = view.FindViewById<View>(Resource.Id.row3NegativeLayoutBar);
            row3PositiveLayoutBar = view.FindViewById<View>(Resource.Id.row3PositiveLayoutBar);
            row1NegativeLayout = view.FindViewById<LinearLayout>(Resource.Id.row1NegativeLayout);
            row1PositiveLayout = view.FindViewById<LinearLayout>(Resource.Id.row1PositiveLayout);
            row2NegativeLayout = view.FindViewById<LinearLayout>(Resource.Id.row2NegativeLayout);
            row2PositiveLayout = view.FindViewById<LinearLayout>(Resource.Id.row2PositiveLayout);
            row3NegativeLayout = view.FindViewById<LinearLayout>(Resource.Id.row3NegativeLayout);
            row3PositiveLayout = view.FindViewById<LinearLayout>(Resource.Id.row3PositiveLayout);
            row1NegativeLayoutAmount = view.FindViewById<TextView>(Resource.Id.row1NegativeLayoutAmount);
            row2NegativeLayoutAmount = view.FindViewById<TextView>(Resource.Id.row2NegativeLayoutAmount);
            row3NegativeLayoutAmount = view.FindViewById<TextView>(Resource.Id.row3NegativeLayoutAmount);
            row1PositiveLayoutAmount = view.FindViewById<TextView>(Resource.Id.row1PositiveLayoutAmount);
            row2PositiveLayoutAmount = view.FindViewById<TextView>(Resource.Id.row2PositiveLayoutAmount);
            row3PositiveLayoutAmount = view.FindViewById<TextView>(Resource.Id.row3PositiveLayoutAmount);
            row1NegativeBarInsideText = view.FindViewById<TextView>(Resource.Id.row1NegativeBarInsideText);
            row1NegativeBarOutsideText = view.FindViewById<TextView>(Resource.Id.row1NegativeBarOutsideText);
            row1PositiveBarInsideText = view.FindViewById<TextView>(Resource.Id.row1PositiveBarInsideText);
            row1PositiveBarOutsideText = view.FindViewById<TextView>(Resource.Id.row1PositiveBarOutsideText);
            row2NegativeBarInsideText = view.FindViewById<TextView>(Resource.Id.row2NegativeBarInsideText);
            row2NegativeBarOutsideText = view.FindViewById<TextView>(Resource.Id.row2NegativeBarOutsideText);
            row2PositiveBarInsideText = view.FindViewById<TextView>(Resource.Id.row2PositiveBarInsideText);
            row2PositiveBarOutsideText = view.FindViewById<TextView>(Resource.Id.row2PositiveBarOutsideText);
            row3NegativeBarInsideText = view.FindViewById<TextView>(Resource.Id.row3NegativeBarInsideText);
            row3NegativeBarOutsideText = view.FindViewById<TextView>(Resource.Id.row3NegativeBarOutsideText);
            row3PositiveBarInsideText = view.FindViewById<TextView>(Resource.Id.row3PositiveBarInsideText);
            row3PositiveBarOutsideText = view.FindViewById<TextView>(Resource.Id.row3PositiveBarOutsideText);
            row1NegativeLayoutView = view.FindViewById<View>(Resource.Id.row1NegativeLayoutView);
            row2NegativeLayoutView = view.FindViewById<View>(Resource.Id.row2NegativeLayoutView);
            row3NegativeLayoutView = view.FindViewById<View>(Resource.Id.row3NegativeLayoutView);
            tvCurrentBillMonth = view.FindViewById<TextView>(Resource.Id.tvCurrentBillMonth);
            tvLastBillMonth = view.FindViewById<TextView>(Resource.Id.tvLastBillMonth);
            tvLastYearBillMonth = view.FindViewById<TextView>(Resource.Id.tvLastYearBillMonth);
            row3 = view.FindViewById<LinearLayout>(Resource.Id.row3);
            ivAccountExpand = view.FindViewById<ImageView>(Resource.Id.ivAccountExpand);
            ivAccountCloseUp = view.FindViewById<ImageView>(Resource.Id.ivAccountCloseUp);
            llAccounts = view.FindViewById<LinearLayout>(Resource.Id.llAccounts);
            searchAccountText = view.FindViewById<EditText>(Resource.Id.searchAccountText);
            tvNoAccountData = view.FindViewById<TextView>(Resource.Id.tvNoAccountData);
            rvAccountsList = view.FindViewById<RecyclerView>(Resource.Id.rvAccountsList);
            llInvisible = view.FindViewById<RelativeLayout>(Resource.Id.llInvisible);
            llAddresses = view.FindViewById<LinearLayout>(Resource.Id.llAddresses);
            rvAddressesList = view.FindViewById<RecyclerView>(Resource.Id.rvAddressesList);
            searchAddressText = view.FindViewById<EditText>(Resource.Id.searchAddressText);
            tvNoAddressData = view.FindViewById<TextView>(Resource.Id.tvNoAddressData);
            ivAddressCloseUp = view.FindViewById<ImageView>(Resource.Id.ivAddressCloseUp);
            ivAddressSearch = view.FindViewById<ImageView>(Resource.Id.ivAddressSearch);
            llAddressSelector = view.FindViewById<LinearLayout>(Resource.Id.llAddressSelector);
            defaultServiceAddress = view.FindViewById<TextView>(Resource.Id.defaultServiceAddress);
            llDueAmountAlert = view.FindViewById<LinearLayout>(Resource.Id.llDueAmountAlert);
            // Registers this fragment as the scroll listener of the main ScrollView;
            // OnScrollChanged toggles the status bar divider.
            activityHome.ViewTreeObserver.AddOnScrollChangedListener(this);
            view.FindViewById<LinearLayout>(Resource.Id.llAccountSelector).Click += AccountSelector_Click;
            btnCurrentBill.Click += DownloadBill_Click;
            btnMakePayment.Click += GoToPayBillFragment;
            llGARMENIXNews.Click += GotoGarmenixArticle;
            llContactUs.Click += GotoContactUS;
            ivOutageAlertClose.Click += OutageAlertClose_Click;
            llViewOutageMap.Click += ViewOutageMap_Click;
            llPaymentArrangement.Click += PaymentArrangement_Click;
            tvEnrollinBB.Click += EnrollBB_Click;
            imgEnrollinBB.Click += EnrollBBToolTip_Click;
            ivBBHelpClose.Click += EnrollBBHelpClose_Click;
            llCompareAndChangePlan.Click += CompareAndChangePlan_Click;
            llEnrolledAutoPay.Click += GoToUpdateAutoPay;
            llScheduledPayment.Click += ScheduledPayment_Click;
            rlBillHistoryHeader.Click += BillHistory_Click;
            billHistoryViewPager.PageSelected += ViewPager_PageSelected;
            tvSetUpAutoPay.Click += GoToEnrollAutoPay;
            searchAccountText.TextChanged += AccountTextChanged;
            llInvisible.Click += LLInvisible_Click;// Hide the account search area
            llAddressSelector.Click += AddressSelector_Click;
            searchAddressText.TextChanged += AddressTextChanged;
            // The labels must be filled before any data arrives. DisplayBillComparisonData
            // measures the inside bar texts that are set here, and the measured widths decide
            // whether each label fits inside its bar.
            SetDataDictionaryValues(view);
            SetMaxWidthsForOverviewMsgs();
            showAlerts.Visibility = ViewStates.Gone;
            estimatedCharges.Visibility = ViewStates.Gone;
            estimatedChargesUnavailableCard.Visibility = ViewStates.Gone;
            // Starts from a clean state: the alert strip, the estimate cards and any shown error
            // view are hidden until a load result decides what to display.
            HideErrorView();

            // The offline banner is only shown here. The loads below still start, and their own
            // error handlers deal with failures.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                showAlerts.Visibility = ViewStates.Visible;
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }

            // This must run before the loads below. It compares the stored selection with the
            // active account and address and clears stale data flags, so the gate in
            // LoadAndDisplayDashboardDetails fetches again instead of replaying cached data for
            // the wrong account.
            UpdateAccountAndAddressInfo();

            // One-shot deep link: the flag is cleared before navigating so the redirect happens
            // only once. The dashboard loads are skipped on this path.
            if (Session.IsPayFlowWithoutLogin)
            {
                Session.IsPayFlowWithoutLogin = false;
                ReplaceFrag(BillPaymentFragment.NewInstance());
                ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(1);
            }
            else
            {
                DisplayAccountInContext();
                LoadAndDisplayDashboardDetails();
            }
            return view;
        }

        /// <summary>
        /// The bottom menu is put back on the home item and the account header is refreshed,
        /// because the selection may have changed on another screen.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(0);
            DisplayAccountInContext();
            // When coming back from the PDF viewer, the expanded flag is forced to false so that
            // ShowBillHistory takes its expand branch and rebuilds the pager on the stored page.
            if (isFromPDFFrag)
            {
                isBillHistoryExpanded = false;
                ShowBillHistory();
            }
        }

        /// <summary>
        /// Fills the fixed labels from the content dictionary, using one key per label. All three
        /// rows' inside and outside bar labels are set on both the positive and negative sides,
        /// because either side may be shown later.
        /// </summary>
        private void SetDataDictionaryValues(View view)
        {
            estimateHeading.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_CHRG_TODATE");
            estimateBillDays.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_BILLDAYS");
            estimateAverageCost.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_DAILY_COST");
            estimateTotalCharge.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_TOTAL_CHRG");
            estimateDisclaimer.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_DISCLAIMER");
            estimatedChargeUnavailableText.Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_UNAVAILABLE");
            tvEnrollinBB.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BB_ENROLL_LNK");
            tvSetUpAutoPay.Text = DataDictionary.GetShortSiteCoreDescription("LBL_AUTOPAY_SETUP");
            tvMyPlan.Text = DataDictionary.GetShortSiteCoreDescription("DBD_MYPLAN");
            tvBillAnalysis.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_TITLE");
            tvBillAnalysisLoader.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_TITLE");
            searchAccountText.Hint = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_SEL_HINT");
            tvNoAccountData.Text = tvNoAddressData.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_SEL_NOMATCH");
            row1PositiveBarOutsideText.Text = row1PositiveBarInsideText.Text = row1NegativeBarOutsideText.Text = row1NegativeBarInsideText.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_CBILL");
            row2PositiveBarOutsideText.Text = row2PositiveBarInsideText.Text = row2NegativeBarOutsideText.Text = row2NegativeBarInsideText.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_LBILL");
            row3PositiveBarOutsideText.Text = row3PositiveBarInsideText.Text = row3NegativeBarOutsideText.Text = row3NegativeBarInsideText.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_LYBILL");
            view.FindViewById<TextView>(Resource.Id.estimateCostToDateHeading).Text = DataDictionary.GetShortSiteCoreDescription("EST_LBL_CHRG_TODATE");
            view.FindViewById<TextView>(Resource.Id.tvOutageMap).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BTN_APSNEWS");
            view.FindViewById<TextView>(Resource.Id.tvDataUnavailable).Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_INFO_NOTAVAIL1");
            view.FindViewById<TextView>(Resource.Id.tvNotAnOutage).Text = DataDictionary.GetShortSiteCoreDescription("DBD_ALT_VIEWOTG");
            view.FindViewById<TextView>(Resource.Id.tvCurrentBillDownloadBtn).Text = DataDictionary.GetShortSiteCoreDescription("DBD_DWNLDBILL_BTN");
            view.FindViewById<TextView>(Resource.Id.tvMakePaymentBtn).Text = DataDictionary.GetShortSiteCoreDescription("DBD_PAY_BTN");
            view.FindViewById<TextView>(Resource.Id.tvBbAmountChange).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BB_AMT_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvEnrollBBMsg).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BB_ENROLL_DSC");
            view.FindViewById<TextView>(Resource.Id.lblCompareOrSwitch).Text = DataDictionary.GetShortSiteCoreDescription("DBD_MYPLAN_COMPARE");
            view.FindViewById<TextView>(Resource.Id.lblqhhb).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BH_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvBillHistory).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BH_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvBillHistoryUnavail).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BH_NOTAVAIL");
            view.FindViewById<TextView>(Resource.Id.tvBillAnalysisUnavail).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BA_UNAVAIL");
            searchAddressText.Hint = DataDictionary.GetShortSiteCoreDescription("DBD_ADDR_SEL_HINT");
        }

        /// <summary>
        /// Caps the overview message widths at 90% of the screen width minus 22dp. Example: a
        /// 1080px wide screen at density 3 gives a 66px margin, so 1014 × 0.9 = 912.6, which is
        /// truncated to 912px.
        /// </summary>
        private void SetMaxWidthsForOverviewMsgs()
        {
            int screenWidth = CommonViewControls.GetScreenWidth();
            int topCardLeftAndRightMargin = (int)(22 * Resources.DisplayMetrics.Density);
            int viewWidth = screenWidth - topCardLeftAndRightMargin;
            tvEnrolledAutoPay.SetMaxWidth((int)(viewWidth * 0.9));
            tvScheduledPayment.SetMaxWidth((int)(viewWidth * 0.9));
            tvPaymentArrangement.SetMaxWidth((int)(viewWidth * 0.9));
        }

        /// <summary>
        /// Cache-or-fetch gate for the account-level cards. Each block replays its handler with
        /// null arguments when Session already has the data, and otherwise starts the call. The
        /// dashboard block comes first so that its loader state is set before the payment and
        /// budget handlers run; those handlers also check IsAccountDetailsDashboardApiLoaded.
        /// </summary>
        private void LoadAndDisplayDashboardDetails()
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                OnDashboardApiDataLoaded(null, null);
            }
            else
            {
                LoadAccountDetailsDashboardApiData();
            }

            if (Session.IsReadPaymentScheduleApiLoaded)
            {
                OnReadPaymentScheduleApiDataLoaded(null, null);
            }
            else
            {
                LoadPaymentScheduleApiData();
            }

            if (Session.IsCcbAlertsApiLoaded)
            {
                OnCcbAlertsApiDataLoaded(null, null);
            }
            else
            {
                LoadCcbAlertsApiData();
            }

            if (Session.IsBudgetEnrolmentApiLoaded)
            {
                BudgetEnrolmentCollectionChanged(null, null);
            }
            else
            {
                LoadBudgetEnrolmentDetails();
            }

            if (Session.IsBillHistoryApiLoaded)
            {
                BillHistoryCollectionChanged(null, null);
            }
            else
            {
                LoadBillHistoryDetails();
            }
        }

        /// <summary>
        /// Same cache-or-fetch gate for data that depends on the selected service address.
        /// OnDashboardApiDataLoaded calls it, so it only runs after the account data exists.
        /// </summary>
        private void LoadAndDisplayAddressSpecificDetails()
        {
            if (Session.IsGetActiveIncidentsApiLoaded)
            {
                OutageStatusCollectionChanged(null, null);
            }
            else if (!String.IsNullOrWhiteSpace(Session.SPID) && !String.IsNullOrWhiteSpace(Session.Address))
            {
                // Outage status is only requested when both the SPID and the address are present.
                // With either one blank, the outage card keeps its current state.
                OutageViewModel.CheckOutageStatusCommand.Execute(null);
            }

            if (Session.IsEstimatedChargesApiLoaded)
            {
                OnEstimatedChargesApiDataLoaded(null, null);
            }
            else
            {
                LoadEstimatedChargesApiData();
            }

            if (Session.IsBillDetailsApiLoaded)
            {
                OnBillDetailsApiDataLoaded(null, null);
            }
            else
            {
                // Shows the bill analysis loader before the request. The success and error
                // handlers swap it for the chart or for the unavailable card.
                billAnalysisInfoLoaderCard.Visibility = ViewStates.Visible;
                llBillAnalysis.Visibility = ViewStates.Gone;
                billAnalysisUnavail.Visibility = ViewStates.Gone;
                IdamViewModel.GetBillDetail();
            }
        }

        /// <summary>
        /// If the stored account key differs from the active account ID, both selections are
        /// cleared and all account data is reloaded. Otherwise, if only the address key differs,
        /// just the address data is reloaded. The account check wins, so an account change never
        /// also runs the address-only reload.
        /// </summary>
        private void UpdateAccountAndAddressInfo()
        {
            // Leave the selection unchanged if the current Account/Address is returned in the Select Another Account/Address Section.
            if (Session.selectedAccountKey != null && Session.selectedAccountKey != Session.AccountId)
            {
                ClearSelectedAccount();
                ClearSelectedServiceAddress();
                UpdateDashboardAccount();
            }
            else if (Session.selectedServicAddressKey != null && Session.selectedServicAddressKey != Session.SAID)
            {
                // The address selection is cleared before the reload so that
                // OnDashboardApiDataLoaded shows Session.Address and not the old picked text.
                ClearSelectedServiceAddress();
                UpdateDashboardAddress();
            }

            // Both picker lists are emptied so that RefreshAccountInfo and RefreshAddressInfo
            // rebuild them from the current session lists. Until then, AccountSelector_Click sees
            // zero entries and ignores taps.
            AccountsInfo.Clear();// clear the accounts list to have a fresh list
            ServiceAddressesInfo.Clear();// clear the service addresses list to have a fresh list
        }

        /// <summary>
        /// Clears the remembered account choice so that UpdateAccountAndAddressInfo treats the
        /// active account as current.
        /// </summary>
        private void ClearSelectedAccount()
        {
            Session.selectedAccountKey = null;
            Session.selectedAccountValue = null;
        }

        /// <summary>
        /// Clears the remembered address choice; OnDashboardApiDataLoaded then falls back to
        /// Session.Address for the address label.
        /// </summary>
        private void ClearSelectedServiceAddress()
        {
            Session.selectedServicAddressKey = null;
            Session.selectedServicAddress = null;
        }

        /// <summary>
        /// Marks every account-scoped cache as stale, including the usage data used by other
        /// screens. It also reopens the dismissed outage and due-amount banners, then reloads the
        /// dashboard. Any flag left out here would make the gate replay data from the previous
        /// account.
        /// </summary>
        private void UpdateDashboardAccount()
        {
            Session.IsCompleteAccountDetailsApiLoaded = false;
            Session.IsAccountDetailsDashboardApiLoaded = false;
            Session.IsReadPaymentScheduleApiLoaded = false;
            Session.IsCcbAlertsApiLoaded = false;
            Session.IsEstimatedChargesApiLoaded = false;
            Session.IsBillDetailsApiLoaded = false;
            //usage
            Session.IsBilledUsageHistoryApiLoaded = false;
            Session.IsDailyIntervalUsageFromApiLoaded = false;
            Session.IsDailyIntervalUsageToApiLoaded = false;
            Session.IsBillingReadUsageApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestFromApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousFromApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestToApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousToApiLoaded = false;
            //usage
            Session.IsGetActiveIncidentsApiLoaded = false;
            Session.IsPreferedPhnNumApiLoaded = false;
            Session.IsReadMailingAddrApiLoaded = false;
            Session.IsReadAutoPayApiLoaded = false;
            Session.IsReadPayArrangementApiLoaded = false;
            Session.IsBudgetEnrolmentApiLoaded = false;
            Session.IsBillHistoryApiLoaded = false;
            Session.IsOutageAlertClosed = false;
            Session.IsDueAmtAlertClosed = false;

            // Only the account-level gate runs here. The address-level loads follow once
            // OnDashboardApiDataLoaded sees the refreshed dashboard data.
            LoadAndDisplayDashboardDetails();
        }

        /// <summary>
        /// Narrower reset for a change of service address: only estimates, bill details, usage and
        /// outage are refreshed. Account-level data such as payments and alerts stays cached.
        /// </summary>
        private void UpdateDashboardAddress()
        {
            Session.IsEstimatedChargesApiLoaded = false;
            Session.IsBillDetailsApiLoaded = false;
            //usage
            Session.IsBilledUsageHistoryApiLoaded = false;
            Session.IsDailyIntervalUsageFromApiLoaded = false;
            Session.IsDailyIntervalUsageToApiLoaded = false;
            Session.IsBillingReadUsageApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestFromApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousFromApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestToApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousToApiLoaded = false;
            //usage
            Session.IsGetActiveIncidentsApiLoaded = false;
            Session.IsOutageAlertClosed = false;
            // Runs the address gate directly, because the account data is already loaded.
            LoadAndDisplayAddressSpecificDetails();
        }

        /// <summary>
        /// Header text: dictionary title plus the account ID, and " - nickname " only when a
        /// friendly name exists, so an account without one shows no dangling dash.
        /// </summary>
        private void DisplayAccountInContext()
        {
            currentAccountNum.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_TITLE") + ": " + Session.accountID;
            if (!string.IsNullOrEmpty(Session.FriendlyName))
            {
                tvNickname.Text = " - " + Session.FriendlyName + " ";
            }
            else
            {
                tvNickname.Text = "";
            }
        }

        #region Account and Service Address Search
        /// <summary>
        /// Fills the account or address dropdown, chosen by the label text passed in. An address
        /// label matches either the dictionary text or the string resource; the account label
        /// matches the resource or the dictionary key. Returns early when detached from the
        /// activity, because resources are needed.
        /// </summary>
        private void ShowList(string text)
        {
            if (Activity == null)
            {
                return;
            }

            // Address branch: the list is rebuilt from Session.SASpDetails with duplicates
            // removed, and the search box is shown only when there are four or more entries.
            if (text == DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCBUSSRCHSERVICEADDR") || text == Activity.GetString(Resource.String.DBD_LBL_ACCBUSSRCHSERVICEADDR))
            { // Change Address
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Change Address", "Click" } });
                ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
                // Example: three addresses show no search box, and four or more make it visible.
                // The box is never hidden again here; AddressSelector_Click only clears its text.
                if (ServiceAddressesInfo.Count >= 4)
                {
                    searchAddressText.Visibility = ViewStates.Visible;
                }

                addressListadapter.UpdateData(ServiceAddressesInfo);
            }
            else if (text == Activity.GetString(Resource.String.DBD_LBL_CHANGEACCBTN) || text == DataDictionary.GetShortSiteCoreDescription("DBD_LBL_SLCTACCLBL"))
            { // Change Account
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Change Account", "Click" } });
                AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                if (AccountsInfo.Count >= 4)
                {
                    searchAccountText.Visibility = ViewStates.Visible;

                    // With four or more accounts, the list is fixed at 150dp so that it scrolls
                    // inside the card. At density 2.625 that is 393.75, truncated to 393px.
                    LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)(Resources.DisplayMetrics.Density * 150));
                    rvAccountsList.LayoutParameters = layout;
                }

                listadapter.UpdateData(AccountsInfo);
            }
        }

        /// <summary>
        /// Rebuilds the account list and its adapter after the dashboard data arrives. The expand
        /// arrow is hidden when there is at most one account. The item click switches the active
        /// account and resets the open pickers and the bill history before reloading.
        /// </summary>
        private void RefreshAccountInfo()
        {
            AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
            // When there is at most one account, the expand arrow is hidden and
            // AccountSelector_Click ignores taps, so the account cannot be changed.
            if (AccountsInfo.Count <= 1)
            {
                ivAccountExpand.Visibility = ViewStates.Gone;
            }

            // A new adapter and a new click handler are created on every dashboard load. The
            // handler reads AccountsInfo at click time, so it sees any filtered list put there by
            // AccountTextChanged.
            listadapter = new AccountListAdapter(Activity, AccountsInfo);
            rvAccountsList.SetAdapter(listadapter);
            listadapter.ItemClick += (object _, ClickEventArgs e) =>
            {
                if (IsOnline(Activity))
                {
                    // The placeholder row "No results found!" is ignored, compared without regard
                    // to case.
                    if (!String.Equals(AccountsInfo[e.Position].Value, "No results found!", StringComparison.OrdinalIgnoreCase))
                    {
                        Session.accountID = AccountsInfo[e.Position].Key;
                        // The nickname is the text after the first '-', with leading spaces
                        // trimmed. Example: "12345 - Home" splits into "12345 " and " Home",
                        // giving "Home". A value with no dash gives "".
                        Session.friendlyName = AccountsInfo[e.Position].Value.Contains('-') ? AccountsInfo[e.Position].Value.Split("-")[1].TrimStart() : "";
                        // The App Center user ID is tagged with the user and the new account, so
                        // analytics events after this point are attributed to the selected
                        // account.
                        AppCenter.SetUserId(Session.userId + "-" + Session.accountID);
                        Session.selectedAccountKey = AccountsInfo[e.Position].Key;
                        // The person ID and user type are derived after Session.accountID is
                        // changed, because both read the current account.
                        Session.personID = Utils.GetCurrentPersonId();
                        Session.UserType = Utils.GetUserTypeForCurrentAccount();
                        ivBillHistoryExpand.Visibility = ViewStates.Visible;
                        ivBillHistoryCloseUp.Visibility = ViewStates.Gone;
                        billHistoryViewPager.Visibility = ViewStates.Gone;
                        billHistoryIndicator.Visibility = ViewStates.Gone;
                        isBillHistoryExpanded = false;
                        llAccounts.Visibility = ViewStates.Gone;
                        ivAccountCloseUp.Visibility = ViewStates.Gone;
                        llAddressSelector.Visibility = ViewStates.Gone;
                        ivAddressCloseUp.Visibility = ViewStates.Gone;
                        llAddresses.Visibility = ViewStates.Gone;
                        ivAccountExpand.Visibility = ViewStates.Visible;
                        searchAccountText.Text = string.Empty;
                        searchAddressText.Text = string.Empty;
                        isAccountSelectionExpanded = false;
                        isAddressSelectorExpanded = false;
                        // The address choice belongs to the old account and is cleared before the
                        // account-wide reload.
                        ClearSelectedServiceAddress();
                        // Clears all account flags and starts the reload; the new data arrives
                        // through OnDashboardApiDataLoaded.
                        UpdateDashboardAccount();
                        DisplayAccountInContext();
                        listadapter.NotifyDataSetChanged();
                    }
                }
            };
        }

        /// <summary>
        /// Rebuilds the address picker. With one address or none, the selector is hidden and no
        /// adapter is created, so addressListadapter keeps any earlier instance or stays null.
        /// </summary>
        private void RefreshAddressInfo()
        {
            ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
            if (ServiceAddressesInfo.Count <= 1)
            {
                llAddressSelector.Visibility = ViewStates.Gone;
                return;
            } else if (ServiceAddressesInfo.Count >= 2)
            {
                llAddressSelector.Visibility = ViewStates.Visible;
                ivAddressSearch.Visibility = ViewStates.Visible;
            }

            // The address adapter is built only when there are two or more addresses. The click
            // handler stores the chosen SA ID, address and premise, then reloads only the
            // address-level cards.
            addressListadapter = new AddressListAdapter(ServiceAddressesInfo);
            rvAddressesList.SetAdapter(addressListadapter);
            addressListadapter.ItemClick += (object _, ClickEventArgs e) =>
            {
                if (IsOnline(Activity))
                {
                    if (!String.Equals(ServiceAddressesInfo[e.Position].Value, "No results found!", StringComparison.OrdinalIgnoreCase))
                    {
                        Session.address = ServiceAddressesInfo[e.Position].Value;
                        Session.sAID = ServiceAddressesInfo[e.Position].Key;
                        // The premise ID is derived after Session.sAID is set, because it is
                        // looked up for the current SA ID.
                        Session.premiseID = Utils.GetPremiseIDOfCurrentSAID();
                        Session.selectedServicAddress = ServiceAddressesInfo[e.Position].Value;
                        Session.selectedServicAddressKey = ServiceAddressesInfo[e.Position].Key;
                        defaultServiceAddress.Text = ServiceAddressesInfo[e.Position].Value;
                        isAddressSelectorExpanded = false;
                        ivAddressCloseUp.Visibility = ViewStates.Gone;
                        llAddresses.Visibility = ViewStates.Gone;
                        searchAddressText.Text = string.Empty;
                        ivAddressSearch.Visibility = ViewStates.Visible;
                        // Re-checks whether the usage tab should be enabled, because that can
                        // differ between service addresses.
                        CommonViewControls.EnableDisableUsageTab(Activity);
                        UpdateDashboardAddress();
                        ShowPlanDetails();
                        addressListadapter.NotifyDataSetChanged();
                    }
                }
            };
        }
        #endregion

        /// <summary>
        /// Shows the account-data-unavailable panel and hides the dashboard. When the dictionary
        /// message is usable, two fixed character ranges in it are made bold and tappable to open
        /// the dialer.
        /// </summary>
        private void DisplayAccountInfoError()
        {
            if (tvDataError == null)
            {
                return;
            }

            string errorMsg = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_INFO_NOTAVAIL2");
            // Falls back to a plain retry message when the text is missing, is the "Data not
            // found" placeholder, or is shorter than 62 characters. The second link span ends at
            // index 61, so a shorter string would make SetSpan throw.
            if (string.IsNullOrEmpty(errorMsg) || errorMsg == "Data not found" || errorMsg.Length < 62)
            {
                tvDataError.Text = "Please try again later.";

                if (llDataUnavailable != null)
                {
                    llDataUnavailable.Visibility = ViewStates.Visible;
                }

                if (llDashboardMain != null)
                {
                    llDashboardMain.Visibility = ViewStates.Gone;
                }

                return;
            }

            // The spans cover [31, 44) and [48, 61), each 13 characters. The click handlers pass
            // the same ranges via Substring(31, 13) and Substring(48, 13), so the tapped text and
            // the dialed text stay aligned.
            var stringToSpan = new SpannableString(errorMsg);
            var linkedText = new SpannableStringBuilder();

            NumberClickableSpan clickableSpan1 = new NumberClickableSpan();
            NumberClickableSpan clickableSpan2 = new NumberClickableSpan();

            // Each span gets its own handler, so the two ranges dial different numbers.
            clickableSpan1.Click += v =>
            {
                // Open the phone number in the dialer with the number pre-filled
                OpenPhoneNumberInDialer(errorMsg.Substring(31, 13));
            };

            clickableSpan2.Click += v =>
            {
                // Open the phone number in the dialer with the number pre-filled
                OpenPhoneNumberInDialer(errorMsg.Substring(48, 13));
            };

            stringToSpan.SetSpan(new StyleSpan(TypefaceStyle.Bold), 31, 44, SpanTypes.ExclusiveExclusive);
            stringToSpan.SetSpan(new StyleSpan(TypefaceStyle.Bold), 48, 61, SpanTypes.ExclusiveExclusive);
            stringToSpan.SetSpan(clickableSpan1, 31, 44, SpanTypes.ExclusiveExclusive);
            stringToSpan.SetSpan(clickableSpan2, 48, 61, SpanTypes.ExclusiveExclusive);
            linkedText.Append(stringToSpan);
            // LinkMovementMethod is needed for ClickableSpan taps to reach their handlers; without
            // it the spans are drawn but do nothing.
            tvDataError.MovementMethod = LinkMovementMethod.Instance;
            tvDataError.SetText(linkedText, TextView.BufferType.Spannable);

            // Show data unavailable message
            if (llDataUnavailable != null)
            {
                llDataUnavailable.Visibility = ViewStates.Visible;
            }

            // Hide dashboard main content
            if (llDashboardMain != null)
            {
                llDashboardMain.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opens the phone dialer with the number filled in through a tel: URI. ACTION_DIAL does
        /// not place the call, so no call permission is needed.
        /// </summary>
        private void OpenPhoneNumberInDialer(string number)
        {
            Intent dialIntent = new Intent(Intent.ActionDial);
            global::Android.Net.Uri phoneNumberUri = global::Android.Net.Uri.Parse("tel:" + number);
            dialIntent.SetData(phoneNumberUri);
            StartActivity(dialIntent);
        }

        /// <summary>
        /// Redraws the page dots under the bill history pager, one dot per page of four items, and
        /// highlights the dot at pos. Example: 10 items leaves a remainder of 2, so 10 / 4 + 1 = 3
        /// dots; 8 items give 2; 4 or fewer give none, because there is only one page.
        /// </summary>
        private void AddDotsIndicator(int pos)
        {
            int dotscount = 0;

            // With four items or fewer there is a single page, so no dots are drawn.
            if (itemsList.Count <= 4)
            {
                dotscount = 0;
            }
            else if (itemsList.Count > 4 && itemsList.Count % 4 == 0)
            {
                dotscount = (int)itemsList.Count / 4;
            }
            else if (itemsList.Count > 4 && itemsList.Count % 4 != 0)
            {
                // Integer division rounds down, and one is added for the partial last page.
                dotscount = Convert.ToInt32((int)itemsList.Count / 4 + 1);
            }

            // The old dots are removed first so that a page change does not pile up new dots.
            TextView[] dots = new TextView[dotscount];

            billHistoryIndicator.RemoveAllViews();

            for (int i = 0; i < dotscount; i++)
            {
                dots[i] = new TextView(Context);
                dots[i].Text = Html.FromHtml("&#8226").ToString();
                dots[i].TextSize = 35;
                dots[i].SetTextColor(Color.Rgb(185, 222, 242));

                billHistoryIndicator.AddView(dots[i]);
            }

            // Only indexes the array when dots exist. The position must be below dotscount, which
            // holds while it comes from this same item list.
            if (dotscount > 0)
            {
                dots[pos].SetTextColor(Color.Rgb(2, 145, 222));
            }
        }

        /// <summary>
        /// Toggles the bill history section. When expanding, it cuts the cached history into pages
        /// of four, sizes the pager to fit, and attaches a new adapter; when collapsing, it only
        /// hides the views.
        /// </summary>
        private void ShowBillHistory()
        {
            if (!isBillHistoryExpanded)
            {
                ivBillHistoryExpand.Visibility = ViewStates.Gone;
                ivBillHistoryCloseUp.Visibility = ViewStates.Visible;
                billHistoryViewPager.Visibility = ViewStates.Visible;
                billHistoryIndicator.Visibility = ViewStates.Visible;

                // Without cached history, the pager gets the fragments list from the previous
                // build, or the empty initial list.
                if (Session.BillHistoryResponseCache != null && Session.BillHistoryResponseCache.Count > 0)
                {
                    tempList = new List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList>();
                    fragments = new List<AndroidX.Fragment.App.Fragment>();
                    // Only the first response in the cache is used. The list is taken as it is,
                    // with no copy.
                    itemsList = Session.BillHistoryResponseCache[0].GetPaymentHistoryResponse.GetPaymentHistoryRes.billPaymentHistoryList;

                    // Each item goes into tempList, and every fourth item closes a page. Example:
                    // 10 items give pages of 4, 4 and then a remainder of 2.
                    for (int i = 0; i < itemsList.Count; i++)
                    {
                        tempList.Add(itemsList[i]);

                        if (tempList.Count % 4 == 0)
                        {
                            fragments.Add(GetBillHistorySliderObj(tempList));
                            tempList = new List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList>();
                        }
                    }

                    // Adds the partial last page; when the count is an exact multiple of four the
                    // buffer is already empty and nothing is added.
                    if (tempList != null && tempList.Count > 0)
                    {
                        fragments.Add(GetBillHistorySliderObj(tempList));
                    }

                    // The pager height is sized in raw pixels at 290 per row. Example: 3 items
                    // give 870px. Longer lists are capped at 1160px, the height of four rows, and
                    // the extra items go onto the later pages.
                    if (itemsList != null && itemsList.Count <= 4)
                    {
                        LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, itemsList.Count * 290);
                        billHistoryViewPager.LayoutParameters = layout;
                    }
                    else
                    {
                        LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 1160);
                        billHistoryViewPager.LayoutParameters = layout;
                    }
                }

                // A new adapter is attached on every expand, so the pager shows the newly built
                // pages.
                billHistoryViewPager.Adapter = new BillHistoryPagerAdapter(ChildFragmentManager, fragments);

                // A fresh expand highlights the first dot. Returning from the PDF viewer
                // highlights the page stored in position.
                if (!isFromPDFFrag)
                {
                    AddDotsIndicator(0);
                }
                else
                {
                    AddDotsIndicator(position);
                }

                // The PDF flag is cleared here so that only the first expand after returning uses
                // the stored page.
                isBillHistoryExpanded = true;
                isFromPDFFrag = false;
            }
            else
            {
                // Collapsing keeps the built pages and adapter; they are replaced on the next
                // expand.
                ivBillHistoryExpand.Visibility = ViewStates.Visible;
                ivBillHistoryCloseUp.Visibility = ViewStates.Gone;
                billHistoryViewPager.Visibility = ViewStates.Gone;
                billHistoryIndicator.Visibility = ViewStates.Gone;
                isBillHistoryExpanded = false;
            }
        }

        /// <summary>
        /// Wraps one page of up to four items in a BillHistoryFragment. If the constructor throws,
        /// the failure is sent to analytics and an empty page is returned, so the page count stays
        /// the same.
        /// </summary>
        private Garmenix.Com.Droid.Fragments.BillHistoryFragment GetBillHistorySliderObj(List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList> billList)
        {
            try
            {
                return new Garmenix.Com.Droid.Fragments.BillHistoryFragment(billList);
            }
            catch (Exception)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Bill History", "Exception" } });
                return new Garmenix.Com.Droid.Fragments.BillHistoryFragment(new List<Garmenix.Com.Models.ViewBill.BillPaymentHistoryList>());
            }
        }

        /// <summary>
        /// Decides, for each bar, whether its label fits inside the bar or goes beside it.
        /// Measure(0, 0) gives each label its natural width; 20 is added for the margins and the
        /// result is compared with the bar width set in DisplayBillComparisonData.
        /// </summary>
        private void DisplayBillAnalysisBarLabels()
        {
            // Measuring with an unspecified size gives the width the text needs regardless of the
            // parent, so the comparison works before the layout pass.
            row1NegativeBarInsideText.Measure(0, 0);
            int row1NegativeBarTextInsideLength = row1NegativeBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins
            row1PositiveBarInsideText.Measure(0, 0);
            int row1PositiveBarTextInsideLength = row1PositiveBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins

            row2NegativeBarInsideText.Measure(0, 0);
            int row2NegativeBarTextInsideLength = row2NegativeBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins
            row2PositiveBarInsideText.Measure(0, 0);
            int row2PositiveBarTextInsideLength = row2PositiveBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins

            row3NegativeBarInsideText.Measure(0, 0);
            int row3NegativeBarTextInsideLength = row3NegativeBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins
            row3PositiveBarInsideText.Measure(0, 0);
            int row3PositiveBarTextInsideLength = row3PositiveBarInsideText.MeasuredWidth + 20; // including textview right and left 10 margins

            // A bar that was never sized hides both labels. The checks below use whatever
            // parameters the last sizing call left in these fields.
            if (row1PositiveLayoutParams == null)
            {
                row1PositiveBarInsideText.Visibility = ViewStates.Gone;
                row1PositiveBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                // Example: a 240px bar with a label measuring 110 + 20 = 130px shows the label
                // inside. A 100px bar hides it and shows the outside copy.
                row1PositiveBarInsideText.Visibility = (row1PositiveLayoutParams.Width) >= row1PositiveBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                // The outside label becomes Invisible rather than Gone when the inside one shows,
                // so it still takes up space and the row keeps its width.
                row1PositiveBarOutsideText.Visibility = row1PositiveBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (row2PositiveLayoutParams == null)
            {
                row2PositiveBarInsideText.Visibility = ViewStates.Gone;
                row2PositiveBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                row2PositiveBarInsideText.Visibility = (row2PositiveLayoutParams.Width) >= row2PositiveBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                row2PositiveBarOutsideText.Visibility = row2PositiveBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (row3PositiveLayoutParams == null)
            {
                row3PositiveBarInsideText.Visibility = ViewStates.Gone;
                row3PositiveBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                row3PositiveBarInsideText.Visibility = (row3PositiveLayoutParams.Width) >= row3PositiveBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                row3PositiveBarOutsideText.Visibility = row3PositiveBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (row1NegativeLayoutParams == null)
            {
                row1NegativeBarInsideText.Visibility = ViewStates.Gone;
                row1NegativeBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                row1NegativeBarInsideText.Visibility = (row1NegativeLayoutParams.Width) >= row1NegativeBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                row1NegativeBarOutsideText.Visibility = row1NegativeBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (row2NegativeLayoutParams == null)
            {
                row2NegativeBarInsideText.Visibility = ViewStates.Gone;
                row2NegativeBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                row2NegativeBarInsideText.Visibility = (row2NegativeLayoutParams.Width) >= row2NegativeBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                row2NegativeBarOutsideText.Visibility = row2NegativeBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (row3NegativeLayoutParams == null)
            {
                row3NegativeBarInsideText.Visibility = ViewStates.Gone;
                row3NegativeBarOutsideText.Visibility = ViewStates.Gone;
            }
            else
            {
                row3NegativeBarInsideText.Visibility = (row3NegativeLayoutParams.Width) >= row3NegativeBarTextInsideLength ? ViewStates.Visible : ViewStates.Gone;
                row3NegativeBarOutsideText.Visibility = row3NegativeBarInsideText.Visibility == ViewStates.Visible ? ViewStates.Invisible : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Tints the three rows, with each row using one colour for both its positive and negative
        /// bar. The tint is only applied when the bar background's current drawable is a
        /// GradientDrawable; any other background keeps its own colour.
        /// </summary>
        private void AddBillAnalysisBarColors()
        {
            (row1NegativeLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#005A8B"));
            (row1PositiveLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#005A8B"));
            (row2NegativeLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#80CAF2"));
            (row2PositiveLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#80CAF2"));
            (row3NegativeLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#D9D9D9"));
            (row3PositiveLayoutBar.Background?.Current as global::Android.Graphics.Drawables.GradientDrawable)?.SetColor(global::Android.Graphics.Color.ParseColor("#D9D9D9"));
        }

        /// <summary>
        /// With a real last-year date, row 3 is always shown. Otherwise it is hidden only when a
        /// sized row 3 bar has zero width; if neither parameter set is zero-width, the row keeps
        /// its earlier visibility.
        /// </summary>
        private void SetBillAnalysisThirdBillVisibility()
        {
            // If the user does not have enough previous billing data, we hide the third bar and the last year bill column header.
            if (!String.IsNullOrEmpty(previousYearSameMonthBillBillCycleDate) &&
                previousYearSameMonthBillBillCycleDate != "0001-01-01")
            {
                row3.Visibility = ViewStates.Visible;
            }
            else 
            {
                // The negative parameters are checked before the positive ones; either one at
                // width 0 hides the row.
                if (row3NegativeLayoutParams != null && row3NegativeLayoutParams.Width == 0)
                {
                    row3.Visibility = ViewStates.Gone;
                }
                else if (row3PositiveLayoutParams != null && row3PositiveLayoutParams.Width == 0)
                {
                    row3.Visibility = ViewStates.Gone;
                }
            }
        }

        #region Account Details Dashboard
        /// <summary>
        /// Puts the account cards into their loading state and starts the dashboard command. The
        /// overview, plan, estimate and bill analysis cards all show loaders until
        /// OnDashboardApiDataLoaded and the address-level handlers replace them.
        /// </summary>
        private void LoadAccountDetailsDashboardApiData()
        {
            // Handling Ui changes
            llOutageAlert.Visibility = ViewStates.Gone;
            // The old due-amount banner is removed so that one from the previous account does not
            // stay visible while the new data loads.
            llDueAmountAlert.RemoveAllViews();
            overviewTopCard.Visibility = ViewStates.Gone;
            llEnrollInBB.Visibility = ViewStates.Gone;
            llEnrollBBHelp.Visibility = ViewStates.Gone;
            setUpAutoPayTopSpacing.Visibility = ViewStates.Gone;
            tvSetUpAutoPay.Visibility = ViewStates.Gone;
            overviewLoaderCard.Visibility = ViewStates.Visible;

            llBillAnalysis.Visibility = ViewStates.Gone;
            billAnalysisUnavail.Visibility = ViewStates.Gone;
            billAnalysisInfoLoaderCard.Visibility = ViewStates.Visible;

            estimatedCharges.Visibility = ViewStates.Gone;
            estimatedChargesUnavailableCard.Visibility = ViewStates.Gone;
            estimatedChargesLoaderCard.Visibility = ViewStates.Visible;

            llMyPlan.Visibility = ViewStates.Gone;
            llCompareAndChangePlan.Visibility = ViewStates.Gone;
            myPlanInfoLoaderCard.Visibility = ViewStates.Visible;

            // The result comes back through OnDashboardApiDataLoaded, or through
            // OnAccountDashboardErrorCollectionChanged on failure.
            AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
        }

        /// <summary>
        /// Success handler for the dashboard call, also called directly with null arguments when
        /// cached. It does nothing until the Session flag is set, and returns early when the
        /// fragment is detached.
        /// </summary>
        private void OnDashboardApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                if (Activity == null)
                {
                    return;
                }

                CommonViewControls.EnableDisableUsageTab(Activity);

                // Pending deep link from a flow started before login: the flag is cleared, the
                // Settings screen opens on the contact info summary, and the method returns, so
                // the dashboard cards are not filled.
                if (Session.IsOutageFlowWithoutLogin)
                {
                    Session.IsOutageFlowWithoutLogin = false;
                    var fragment = SettingsFragment.NewInstance();
                    var bundle = new Bundle();
                    bundle.PutString("Settings_Input", typeof(ContactInfoSummary).Name);
                    fragment.Arguments = bundle;

                    ReplaceFrag(fragment);
                    ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(4);
                    return;
                }

                // Usage deep link: nothing happens for non-metered addresses. Otherwise either an
                // external usage page opens in the browser, or the usage screen opens when an SA
                // ID exists. Unlike the outage case, this falls through and still fills the
                // dashboard.
                if (Session.IsUsageFlowWithoutLogin)
                {
                    Session.IsUsageFlowWithoutLogin = false;
                    if (!Utils.IsNonMeteredAddress())
                    {
                        if (Utils.ShouldNavigateToAgentis())
                        {
                            global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(Utils.GetAgentisURL());
                            Intent intent = new Intent(Intent.ActionView, uri);
                            StartActivity(intent);
                        }
                        else if (Session.SAID != null)
                        {
                            ReplaceFrag(UsageWrapper.NewInstance());
                            ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(2);
                        }
                    }
                }

                // The address-level loads need the SA data that the dashboard call fills in, so
                // they are started only from here.
                LoadAndDisplayAddressSpecificDetails();
                ShowBillInformation();

                // The pickers are rebuilt after the address-level loads start. RefreshAddressInfo
                // must run before any address search, because it creates the adapter that
                // AddressTextChanged updates.
                RefreshAccountInfo();
                RefreshAddressInfo();
                ShowPlanDetails();

                // A picked address text wins over the session default, so the label matches the
                // user's last choice.
                if (Session.selectedServicAddress != null)
                {
                    defaultServiceAddress.Text = Session.selectedServicAddress;
                }
                else
                {
                    defaultServiceAddress.Text = Session.Address;
                }

                // The payment and budget results may have arrived before the dashboard. Their
                // handlers skip drawing until the dashboard flag is set, so the drawing is done
                // here.
                if (Session.IsReadPaymentScheduleApiLoaded)
                {
                    UpdatePaymentDetails();
                }

                if (Session.IsBudgetEnrolmentApiLoaded)
                {
                    DisplayBudgetEnrolmentMsg();
                }

                // The loader is swapped for the top card only at the end, after every field above
                // has been filled.
                overviewLoaderCard.Visibility = ViewStates.Gone;
                overviewTopCard.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Fills the balance, due date, the delinquent banner and the cash-only/budget badge.
        /// Number parsing errors inside the try fall back to the "no amount due" text.
        /// </summary>
        private void ShowBillInformation()
        {
            if (Session.CurrentBalance != string.Empty)
            {
                // Example: an adjusted balance of "-12.50" is shown as "-$12.50", and "45.00" as
                // "$45.00", so the minus sign always comes before the dollar sign.
                string intcurl = AdjustDecimal(Session.currentBalance);
                paymentTotal.Text = String.Format("{0}", intcurl.StartsWith("-", StringComparison.Ordinal) ? "-$" + intcurl.Substring(1) : "$" + intcurl);
                try
                {
                    // The due date is shown only for a positive, non-negative-signed balance with
                    // a latest bill and a non-empty due date; any other case shows the no-due
                    // text.
                    if (!Session.CurrentBalance.StartsWith("-") && Convert.ToDouble(Session.CurrentBalance) > 0 && Session.LatestBillDetails != null && Session.LatestBillDetails.BillDueDate != string.Empty)
                    {
                        tvBalanceDue.Text = DataDictionary.GetShortSiteCoreDescription("DBD_DUE_TEXT") + " ";
                        dueDate.Text = Utils.DateInMMMDDYYYY(Session.LatestBillDetails.BillDueDate);
                        dueDate.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        tvBalanceDue.Text = DataDictionary.GetShortSiteCoreDescription("DBD_NODUE_TEXT");
                        dueDate.Visibility = ViewStates.Gone;
                    }

                    // A positive delinquent amount rebuilds the banner text; the banner shows only
                    // while dueAmtAlert is non-empty and has not been dismissed.
                    if (Session.DelinquentDebit != string.Empty && Convert.ToDouble(Session.DelinquentDebit) > 0 && Session.LatestBillDetails != null)
                    {
                        dueAmtAlert = "";

                        // Rounded to cents. Example: a balance of 150.00 with 40.25 delinquent
                        // gives 109.75 remaining, which produces the two-part message with the
                        // remaining amount and the due date.
                        double remainingBalance = Math.Round((Convert.ToDouble(Session.CurrentBalance) - Convert.ToDouble(Session.DelinquentDebit)), 2);

                        if (!Session.CurrentBalance.StartsWith("-") && Convert.ToDouble(Session.CurrentBalance) > 0 && remainingBalance > 0)
                        {
                            dueAmtAlert = String.Format(DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESHAVEDELINQAMT") + " $" + AdjustDecimal(Session.DelinquentDebit)) + ", " +
                                String.Format((DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESRMNGBALANCE") + " $" + AdjustDecimal(remainingBalance.ToString()) + " " +
                                DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESISDUEON") + " " + Utils.ConvertDate(Session.LatestBillDetails.BillDueDate, "yyyy-MM-dd", "MM/dd/yyyy")));
                        }
                        else
                        {
                            // When nothing remains beyond the delinquent part, only the delinquent
                            // amount is stated. Example: a balance of 30 with 40 delinquent gives
                            // -10, which lands here.
                            dueAmtAlert = String.Format(DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESHAVEDELINQAMT") + " $" + AdjustDecimal(Session.DelinquentDebit)) + ".";
                        }

                        ShowDueAmountAlert();
                    }
                }
                catch (Exception)
                {
                    // If the balance or delinquent amount cannot be parsed, the no-due text is
                    // shown instead of letting the exception escape.
                    tvBalanceDue.Text = DataDictionary.GetShortSiteCoreDescription("DBD_NODUE_TEXT");
                    dueDate.Visibility = ViewStates.Gone;
                }
            }

            // Enrolled In Budget Billing
            tvCashBudgetType.Visibility = ViewStates.Gone;
            // The badge starts hidden. Budget enrolment sets its text first, and a cash-only flag
            // of "Y" then overwrites it, so cash-only wins when both apply.
            if (Session.IsEnrolledInBudget)
            {
                tvCashBudgetType.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BB_ENRLD") + " ";
                tvCashBudgetType.Visibility = ViewStates.Visible;
            }

            if (Session.CashOnly != null && Session.CashOnly == "Y")
            {
                tvCashBudgetType.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CASHONLY") + " ";
                tvCashBudgetType.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Shows the rate plan of the current SA ID. A fixed set of plan codes shows dictionary
        /// text keyed by the code, other plans show the SA plan description, and an empty plan name
        /// shows the unavailable title without the compare link.
        /// </summary>
        private void ShowPlanDetails()
        {
            // Both values come from the first SASpDetails entry whose SaId equals Session.SAID,
            // and are "" when the SA ID or the list is null.
            string planName = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.Where(item => item.SaId == Session.SAID).FirstOrDefault().SaRatePlanDescription;
            string planCode = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.Where(item => item.SaId == Session.SAID).FirstOrDefault().SaRatePlancCode;
            // Plan codes in this list are displayed through the dictionary with the code as the
            // key, not through the raw description.
            if (planCode == "E-221 AT" || planCode == "E-221-8T" || planCode == "RTOUE47" || planCode == "R3-47" || planCode == "E-32L SP" || planCode == "REV-47" || planCode == "REV47")
            {
                tvPlanName.Text = DataDictionary.GetShortSiteCoreDescription(planCode);
                tvPlanName.Visibility = ViewStates.Visible;
            }
            else if (!string.IsNullOrEmpty(planName))
            {
                tvPlanName.Text = planName;
                tvPlanName.Visibility = ViewStates.Visible;
            }
            else
            {
                tvMyPlan.Text = DataDictionary.GetShortSiteCoreDescription("DBD_MYPLAN_UNAVAIL");
                myPlanInfoLoaderCard.Visibility = ViewStates.Gone;
                tvPlanName.Visibility = ViewStates.Gone;
                llMyPlan.Visibility = ViewStates.Visible;
                return;
            }

            // 8dp top margin. The plan name is left-aligned next to the compare link for
            // residential customers, and centred when the link is hidden.
            float density = Resources.DisplayMetrics.Density;
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.SetMargins(0, (int)(density * 8), 0, 0);
            if (Utils.IsResidentialCustomer())
            {
                llCompareAndChangePlan.Visibility = ViewStates.Visible;
                layoutParams.Gravity = GravityFlags.Left;
            }
            else
            {
                llCompareAndChangePlan.Visibility = ViewStates.Gone;
                layoutParams.Gravity = GravityFlags.Center;
            }
            
            tvPlanName.LayoutParameters = layoutParams;
            myPlanInfoLoaderCard.Visibility = ViewStates.Gone;
            llMyPlan.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Rebuilds the due-amount banner from dueAmtAlert. It is skipped when detached, when the
        /// text is empty or was dismissed this session, or when another fragment is in front, so a
        /// late result does not draw on a hidden dashboard.
        /// </summary>
        private void ShowDueAmountAlert()
        {
            // The container is cleared first, so repeated calls replace the banner instead of
            // adding more.
            llDueAmountAlert.RemoveAllViews();
            if (Activity == null)
            {
                return;
            }
            if (dueAmtAlert == "" || Session.IsDueAmtAlertClosed)
            {
                return;
            }

            if (!((Activities.Home.HomePageDummyActivity)Activity).GetCurrentFragment().GetType().Name.Equals(typeof(DummyHomeFragment).Name))
            {
                return;
            }

            LayoutInflater inflater = LayoutInflater.From(Activity);
            var view = inflater.Inflate(Resource.Layout.CustomAlert, null);
            var alertText = view.FindViewById<TextView>(Resource.Id.alertMessage);
            var imgbtn = view.FindViewById<ImageView>(Resource.Id.ivClose);
            alertText.Text = dueAmtAlert;

            // Closing hides the banner and records the dismissal in Session. The flag stays set
            // until UpdateDashboardAccount clears it for a new account.
            imgbtn.Click += (_, _) =>
            {
                view.Visibility = ViewStates.Gone;
                Session.IsDueAmtAlertClosed = true;
            };

            llDueAmountAlert.AddView(view);
            llDueAmountAlert.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows the account-unavailable panel once the dashboard view model reports at least one
        /// error.
        /// </summary>
        private void OnAccountDashboardErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AccountDashboardViewModel == null)
            {
                return;
            }

            if (AccountDashboardViewModel.ErrorResponse is { Count: >= 1 })
            {
                DisplayAccountInfoError();
            }
        }
        #endregion

        #region Payment
        /// <summary>
        /// Hides the three payment rows before asking for the schedule, so old payment details are
        /// not shown during the reload.
        /// </summary>
        private void LoadPaymentScheduleApiData()
        {
            llEnrolledAutoPay.Visibility = ViewStates.Gone;
            tvSetUpAutoPay.Visibility = ViewStates.Gone;
            llScheduledPayment.Visibility = ViewStates.Gone;

            IdamViewModel.GetPaymentScheduleDetails();
        }

        /// <summary>
        /// The payment rows need dashboard data too, so drawing waits until both flags are set.
        /// OnDashboardApiDataLoaded covers the case where the schedule arrives first.
        /// </summary>
        private void OnReadPaymentScheduleApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsReadPaymentScheduleApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
            {
                UpdatePaymentDetails();
            }
        }

        /// <summary>
        /// Counts the scheduled payments and fills the autopay and scheduled payment rows. When
        /// non-autopay payments exist, the combined count decides between the "next payment on
        /// date" text and the "you have N payments" text.
        /// </summary>
        private void UpdatePaymentDetails()
        {
            // Scheduled payments count.
            if (Session.PaymentScheduleResponseCache != null && Session.PaymentScheduleResponseCache.Count > 0)
            {
                // Only the first cached schedule response is passed; any return value is not used,
                // and the counts below are read from Session.
                Utils.GetScheduledPaymentCount(Session.PaymentScheduleResponseCache[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails);
            }

            // The autopay row is drawn first so that the scheduled-payment block below can hide it
            // again.
            DisplayAutoPayMessage();
            if (Session.NonAutoPayScheduledPaymentCount > 0)
            {
                // Example: 1 autopay and 2 other payments make 3, giving the "you have 3 …"
                // wording. Exactly 1 in total shows the date of that payment as "MMM dd".
                int totalScheduledPaymentCount = Session.AutoPayScheduledPaymentCount + Session.NonAutoPayScheduledPaymentCount;

                if (totalScheduledPaymentCount == 1)
                {
                    tvScheduledPayment.Text = DataDictionary.GetShortSiteCoreDescription("DBD_NEXT_SP_TEXT") + " " + Utils.ConvertDate(Session.LastNonAutoPayScheduledPaymentDate, "yyyy-MM-dd", "MMM dd");
                }
                else
                {
                    tvScheduledPayment.Text = DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESUHAVE") + " " + totalScheduledPaymentCount.ToString() + " " + DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESSCHPAYMENTS");
                }

                llScheduledPayment.Visibility = ViewStates.Visible;

                // If there is only 1 schedule payment, there is no point showing which account that payment is scheduled (scheduled payment endpoint doesn't output account).
                if (Session.AutoPayScheduledPaymentCount > 0)
                {
                    llEnrolledAutoPay.Visibility = ViewStates.Gone;
                }
            }
        }

        private void DisplayAutoPayMessage()
        {
            // If eligible but not set up, only the setup link shows. If set up, the enrolled row
            // shows the plain enrolled text at 0 scheduled autopays, the date at 1, and the
            // multiple text at more than 1.
            if (Session.IsAutoPayEligibleAndEnabled)
            {
                tvSetUpAutoPay.Visibility = ViewStates.Visible;
            }
            else if (Session.IsAutoPaySetupAndEnabled)
            {
                tvSetUpAutoPay.Visibility = ViewStates.Gone;
                if (Session.AutoPayScheduledPaymentCount == 0)
                {
                    tvEnrolledAutoPay.Text = DataDictionary.GetShortSiteCoreDescription("LBL_AUTOPAY_ENRLD");
                    llEnrolledAutoPay.Visibility = ViewStates.Visible;
                }
                else if (Session.AutoPayScheduledPaymentCount == 1)
                {
                    tvEnrolledAutoPay.Text = DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCRESUHAVEAUTOPAYPAYMENTSSCHEDULEDON") + " " + Utils.ConvertDate(Session.LastAutoPayScheduledPaymentDate, "yyyy-MM-dd", "MMM dd");
                    llEnrolledAutoPay.Visibility = ViewStates.Visible;
                }
                else if (Session.AutoPayScheduledPaymentCount > 1)
                {
                    tvEnrolledAutoPay.Text = DataDictionary.GetShortSiteCoreDescription("LBL_MULT_AUTOPAY");
                    llEnrolledAutoPay.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// On a schedule error, the alert strip shows a fixed message. The autopay row is still
        /// drawn from the Session flags and the scheduled payment row is hidden.
        /// </summary>
        private void OnPaymentScheduleErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IdamViewModel != null && IdamViewModel.IDAMLoginPaymentScheduleErrorResponse is { Count: > 0 })
            {
                if (showAlerts != null)
                {
                    showAlerts.Visibility = ViewStates.Visible;
                }

                ShowError(tvError, "Failed to load AutoPay & Scheduled Payment details.");
                DisplayAutoPayMessage();
                llScheduledPayment.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clears the old alerts and hides the payment arrangement and budget amount rows before
        /// refetching the alerts.
        /// </summary>
        private void LoadCcbAlertsApiData()
        {
            llDashboardAlerts.RemoveAllViews();
            llPaymentArrangement.Visibility = ViewStates.Gone;
            llBbAmountChange.Visibility = ViewStates.Gone;

            CcbAlertsViewModel.GetCcbAlertsCommand.Execute(null);
        }

        /// <summary>
        /// Draws the dashboard alerts, the usage alerts with tag "DAL1", and then the payment
        /// arrangement and budget amount messages. It does nothing when detached, before the data
        /// is flagged as loaded, or when another fragment is in front.
        /// </summary>
        private void OnCcbAlertsApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Activity == null)
            {
                return;
            }

            if (!Session.IsCcbAlertsApiLoaded)
            {
                return;
            }

            if (!((Activities.Home.HomePageDummyActivity)Activity).GetCurrentFragment().GetType().Name.Equals(typeof(DummyHomeFragment).Name))
            {
                return;
            }

            // Cleared before drawing, so a cached replay never stacks duplicates.
            llDashboardAlerts.RemoveAllViews();
            if (Session.Alerts != null && Session.Alerts.Count > 0)
            {
                // Get the LayoutInflater instance.
                for (int i = 0; i < Session.Alerts.Count; i++)
                {
                    // One CustomAlert view is inflated for each alert. Its close button hides that
                    // view and removes the matching text from Session so that later replays skip
                    // it.
                    LayoutInflater inflater = LayoutInflater.From(Activity);
                    var view = inflater.Inflate(Resource.Layout.CustomAlert, null);
                    var alertText = view.FindViewById<TextView>(Resource.Id.alertMessage);
                    var imgbtn = view.FindViewById<ImageView>(Resource.Id.ivClose);
                    alertText.Text = Session.Alerts[i].ToString();
                    imgbtn.Click += (_, _) =>
                    {
                        view.Visibility = ViewStates.Gone;
                        // Removal is by the displayed text, so two alerts with the same text are
                        // removed one at a time, first match first.
                        RemoveAlertFromSession(alertText.Text);
                    };

                    llDashboardAlerts.AddView(view);
                }

                llDashboardAlerts.Visibility = ViewStates.Visible;
            }

            if (Session.UsageAlerts != null && Session.UsageAlerts.Count > 0)
            {
                foreach (Tuple<string, string> usg_alert in Session.UsageAlerts)
                {
                    // Only usage alerts tagged "DAL1" are drawn; others stay in Session without
                    // being shown here.
                    if (usg_alert.Item1 == "DAL1")
                    {
                        LayoutInflater inflater = LayoutInflater.From(Activity);
                        var view = inflater.Inflate(Resource.Layout.CustomAlert, null);
                        var alertText = view.FindViewById<TextView>(Resource.Id.alertMessage);
                        var imgbtn = view.FindViewById<ImageView>(Resource.Id.ivClose);
                        alertText.Text = usg_alert.Item2.ToString();
                        imgbtn.Click += (_, _) =>
                        {
                            view.Visibility = ViewStates.Gone;
                            RemoveAlertFromSession(alertText.Text);
                        };

                        llDashboardAlerts.AddView(view);
                    }
                }

                llDashboardAlerts.Visibility = ViewStates.Visible;
            }

            // Both follow-up messages depend on the alert lists just read from Session, so they
            // run after the loops.
            ShowPaAlertMessages();
            ShowBbAmtChangeMessage();
        }

        /// <summary>
        /// If payment arrangement alerts exist, either the cached arrangement status is replayed or
        /// the arrangement status command is started. The row is drawn in
        /// CheckPAStatusResponsesChanged.
        /// </summary>
        private void ShowPaAlertMessages()
        {
            if (Session.PaAlerts != null && Session.PaAlerts.Count > 0 && Activity != null)
            {
                if (Session.IsReadPayArrangementApiLoaded)
                {
                    CheckPAStatusResponsesChanged(null, null);
                }
                else
                {
                    ReadProcessPaymentViewModel.ReadProcessPaymentCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Shows the budget amount change row using the first budget alert. The amount is the token
        /// starting at its first '$', up to the next space. Example: "… is $85.50 from …" gives
        /// "$85.50" before AdjustDecimal. An alert without '$' makes IndexOf return -1 and
        /// Substring throw.
        /// </summary>
        private void ShowBbAmtChangeMessage()
        {
            if (Session.BudgetBillingAlerts != null && Session.BudgetBillingAlerts.Count > 0 && Activity != null)
            {
                string boldTextFirst = DataDictionary.GetShortSiteCoreDescription("DBD_BB_AMT1");
                string restOfText = DataDictionary.GetShortSiteCoreDescription("DBD_BB_AMT2");
                string tempAmtChgMsg = Session.BudgetBillingAlerts[0].ToString();
                string extractedAmount = Utils.AdjustDecimal((tempAmtChgMsg.Substring(tempAmtChgMsg.IndexOf('$')).Split(' ')[0]));
                // The bold span starts one character after the first part, to skip the joining
                // space, and covers exactly the amount. Example: a first part of 20 characters
                // with a 6-character amount bolds [21, 27).
                var formattedMessage = new SpannableString(boldTextFirst + " " + extractedAmount + " " + restOfText);
                // Set the amount to bold formatting.
                formattedMessage.SetSpan(new StyleSpan(TypefaceStyle.Bold), boldTextFirst.Length + 1, boldTextFirst.Length + 1 + extractedAmount.Length, SpanTypes.ExclusiveExclusive);

                tvBbAmountChangeContent.SetText(formattedMessage, TextView.BufferType.Spannable);
                llBbAmountChange.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Removes a dismissed alert by text from both the dashboard alert list and the usage alert
        /// tuples. A text found in neither list is ignored.
        /// </summary>
        private void RemoveAlertFromSession(string alertTxt)
        {
            int index = Session.Alerts.IndexOf(alertTxt);
            if (index >= 0)
            {
                Session.Alerts.RemoveAt(index);
            }

            Tuple<string, string> toBeRemoved = Session.UsageAlerts.FirstOrDefault(a => a.Item2 == alertTxt);
            if (toBeRemoved != null)
            {
                Session.UsageAlerts.Remove(toBeRemoved);
            }
        }
        /// <summary>
        /// Shows a black rate change banner for two plan codes when the plan's effective date plus
        /// 35 days is not yet past. Example: an effective date 30 days ago shows it, while 40 days
        /// ago does not. Parse errors, such as a blank date, are sent to analytics and show
        /// nothing.
        /// </summary>
        private void ShowRateChangePostAlert()
        {
            try
            {
                string planCode = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.Where(item => item.SaId == Session.SAID).FirstOrDefault().SaRatePlancCode;
                // The date must be in exact "yyyy-MM-dd" format. The empty string used when there
                // is no SA ID fails ParseExact, which goes to the catch.
                DateTime date = DateTime.ParseExact(Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.Where(item => item.SaId == Session.SAID).FirstOrDefault().SaRatePlanEffDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

                if (planCode == "R3-47" || planCode == "RTOUE47")
                {
                    if (date.AddDays(35) >= (DateTime.Today))
                    {
                        if (Activity != null)
                        {
                            LayoutInflater inflater = LayoutInflater.From(Activity);
                            var view = inflater.Inflate(Resource.Layout.custom_alert_message, null);
                            var relativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.alertlayout);
                            var logText = view.FindViewById<TextView>(Resource.Id.ticketNum);
                            var imgbtn = view.FindViewById<ImageButton>(Resource.Id.btnClose);

                            logText.Text = DataDictionary.GetShortSiteCoreDescription("ALT_POST_RCHG_INFO") + " " + date.ToString("MM/dd/yyyy") + ".";
                            logText.SetTextColor(global::Android.Graphics.Color.White);
                            relativeLayout.SetBackgroundColor(global::Android.Graphics.Color.Black);

                            imgbtn.Click += (_, _) =>
                            {
                                view.Visibility = ViewStates.Gone;
                                activeBlackAlertsCount--;
                                HandleAlertClosure();
                            };
                            // Each black banner adds one to the counter. HandleAlertClosure
                            // restores the normal status bar only once every banner has been
                            // closed.
                            activeBlackAlertsCount++;
                            showAlerts1.Visibility = ViewStates.Visible;
                            showAlerts1.AddView(view);
                        }
                    }
                }
            }
            catch (Exception postAlertExc)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { postAlertExc.Message, "Exception while displaying Rate change Post-transition alert" } });
            }
        }

        /// <summary>
        /// Shows the black pre-change banner for two other plan codes, using the same counting and
        /// closing path as the post-change banner.
        /// </summary>
        private void ShowRateChangePreAlert()
        {
            try
            {
                string planCode = Session.SAID == null || Session.SASpDetails == null ? "" : Session.SASpDetails.Where(item => item.SaId == Session.SAID).FirstOrDefault().SaRatePlancCode;
                if (planCode == "R-3" || planCode == "R-TOU-E")
                {
                    if (Activity != null)
                    {
                        LayoutInflater inflater = LayoutInflater.From(Activity);
                        var view = inflater.Inflate(Resource.Layout.custom_alert_message, null);
                        var relativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.alertlayout);
                        var logText = view.FindViewById<TextView>(Resource.Id.ticketNum);
                        var imgbtn = view.FindViewById<ImageButton>(Resource.Id.btnClose);

                        logText.Text = DataDictionary.GetShortSiteCoreDescription("ALT_LBL_RCHG_INFO");
                        logText.SetTextColor(global::Android.Graphics.Color.White);
                        relativeLayout.SetBackgroundColor(global::Android.Graphics.Color.Black);

                        imgbtn.Click += (_, _) =>
                        {
                            view.Visibility = ViewStates.Gone;
                            activeBlackAlertsCount--;
                            HandleAlertClosure();
                        };
                        activeBlackAlertsCount++;
                        showAlerts1.Visibility = ViewStates.Visible;
                        showAlerts1.AddView(view);
                    }
                }
            }
            catch (Exception preAlertExc)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { preAlertExc.Message, "Exception while displaying Rate change Pre-transition alert" } });
            }
        }

        /// <summary>
        /// Once the count of open black banners reaches zero, the strip is hidden and the primary
        /// status bar colour comes back. Otherwise the status bar stays black to match the banners
        /// that are still open.
        /// </summary>
        private void HandleAlertClosure()
        {
            if (activeBlackAlertsCount <= 0)
            {
                // Reset header and status bar colors
                showAlerts1.Visibility = ViewStates.Gone;
                SetPrimaryStatusBarColor();
            }
            else
            {
                Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(Activity, global::Android.Graphics.Color.Black);
            }
        }

        private void OnCcbAlertsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        #endregion

        #region EstimatedChargesApi
        /// <summary>
        /// Estimated charges are requested only for residential customers with an active SA and an
        /// AMI meter. For anyone else the cached details are cleared and all three estimate cards
        /// are hidden, so the section disappears.
        /// </summary>
        private void LoadEstimatedChargesApiData()
        {
            if (Utils.IsResidentialCustomer() && Utils.IsActiveSa() && Utils.isAMIMeter())
            {
                estimatedChargesLoaderCard.Visibility = ViewStates.Visible;
                estimatedCharges.Visibility = ViewStates.Gone;
                estimatedChargesUnavailableCard.Visibility = ViewStates.Gone;
                IdamViewModel.GetEstimatedCharges();
            }
            else 
            {
                // Clearing the details means a later replay through ShowEstimatedCharges shows the
                // unavailable card and not old figures.
                Session.EstimatedChargesDetails = null;
                estimatedChargesLoaderCard.Visibility = ViewStates.Gone;
                estimatedCharges.Visibility = ViewStates.Gone;
                estimatedChargesUnavailableCard.Visibility = ViewStates.Gone;
            }
        }

        private void OnEstimatedChargesApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsEstimatedChargesApiLoaded)
            {
                ShowEstimatedCharges();
            }
        }

        /// <summary>
        /// The figures show only when details exist, there are no ineligibility reasons, and
        /// BillingDays is not "0"; any other case shows the unavailable card.
        /// </summary>
        private void ShowEstimatedCharges()
        {
            if (Session.EstimatedChargesDetails != null && Session.EstimatedChargesDetails.IneligibleReasons.Count == 0 && Session.EstimatedChargesDetails.BillingDays != "0")
            {
                estimateBillDaysValue.Text = Session.EstimatedChargesDetails.BillingDays;
                estimateAverageCostValue.Text = String.Format("{0}", "$" + AdjustDecimal(Session.EstimatedChargesDetails.AvgDailyChargeAmt));
                estimateTotalChargeValue.Text = String.Format("{0}", "$" + AdjustDecimal(Session.EstimatedChargesDetails.TotalChargeAmt));
                estimatedChargesLoaderCard.Visibility = ViewStates.Gone;
                estimatedCharges.Visibility = ViewStates.Visible;
                estimatedChargesUnavailableCard.Visibility = ViewStates.Gone;
            }
            else
            {
                estimatedChargesLoaderCard.Visibility = ViewStates.Gone;
                estimatedCharges.Visibility = ViewStates.Gone;
                estimatedChargesUnavailableCard.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Any estimate error hides the loader and shows the unavailable card.
        /// </summary>
        private void OnEstimatedChargesErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IdamViewModel.IDAMLoginEstimatedChargesErrorResponse.Count >= 1)
            {
                estimatedChargesLoaderCard.Visibility = ViewStates.Gone;
                estimatedCharges.Visibility = ViewStates.Gone;
                estimatedChargesUnavailableCard.Visibility = ViewStates.Visible;
            }
        }
        #endregion

        private void OnBillDetailsApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsBillDetailsApiLoaded)
            {
                CheckAndDisplayBillComparisonData();
            }
        }

        /// <summary>
        /// Bill comparison needs both the latest and the previous bill with cycle dates. A missing
        /// last-year bill is replaced by the "0001-01-01" sentinel, and all three dates are
        /// validated before the chart is drawn; otherwise the whole section is hidden.
        /// </summary>
        private void CheckAndDisplayBillComparisonData()
        {
            if (Session.LatestBill != null && Session.LatestBill.BillCycleDate != String.Empty &&
                Session.PreviousBill != null && Session.PreviousBill.BillCycleDate != String.Empty)
            {
                previousYearSameMonthBillBillCycleDate = Session.PreviousYearSameMonthBill != null &&
                    Session.PreviousYearSameMonthBill.BillCycleDate != String.Empty ? Session.PreviousYearSameMonthBill.BillCycleDate : "0001-01-01";
                if (Utils.ValidateBillDates(Session.LatestBill.BillCycleDate, Session.PreviousBill.BillCycleDate, previousYearSameMonthBillBillCycleDate))
                {
                    DisplayBillComparisonData();
                }
                else
                {
                    HideBillComparisonCards();
                }
            }
            else
            {
                HideBillComparisonCards();
            }
        }

        /// <summary>
        /// Sizes the three bill comparison bars in pixels from the latest, previous and last-year
        /// totals. There are three layouts: all non-negative, mixed signs on a shared zero line,
        /// and all negative, where credits grow leftward.
        /// </summary>
        private void DisplayBillComparisonData()
        {
            // A missing last-year bill counts as 0.00, so the third bar has zero width and
            // SetBillAnalysisThirdBillVisibility can hide it.
            string lastYearTotalChargeAmt = Session.PreviousYearSameMonthBill != null ? Utils.TrimStringTo2DecimalPlaceString(Session.PreviousYearSameMonthBill.TotalChargeAmt) : "0.00";
            tvCurrentBillMonth.Text = Utils.DateInMMMYYYY(Session.LatestBill.BillCycleDate);
            tvLastBillMonth.Text = Utils.DateInMMMYYYY(Session.PreviousBill.BillCycleDate);
            if (Session.PreviousYearSameMonthBill != null && Session.PreviousYearSameMonthBill.BillCycleDate != String.Empty)
            {
                tvLastYearBillMonth.Text = Utils.DateInMMMYYYY(Session.PreviousYearSameMonthBill.BillCycleDate);
            }

            List<String> totalChargeAmts = new List<string>() { Utils.TrimStringTo2DecimalPlaceString(Session.LatestBill.TotalChargeAmt),
                Utils.TrimStringTo2DecimalPlaceString(Session.PreviousBill.TotalChargeAmt), lastYearTotalChargeAmt };
            // double.Parse uses the current culture here, so the decimal separator has to suit it.
            // maxVal and minVal are used by the all-positive and all-negative branches.
            List<double> totalChargeValues = totalChargeAmts.ConvertAll(double.Parse);
            double maxVal = totalChargeValues.Select(v => v).Max();
            double minVal = totalChargeValues.Select(v => v).Min();
            // Measured label widths per row. Zeros mean the label is not on that side.
            List<int> positiveBarTextSize = new List<int> { 0, 0, 0 };
            List<int> negativeBarTextSize = new List<int> { 0, 0, 0 };

            int screenWidth = Resources.DisplayMetrics.WidthPixels;
            // Example: a 1080px screen at density 2.625 gives margins of Convert.ToInt32(144.375)
            // = 144, so barMaxWidth = (1080 - 144) × 0.75 = 702px.
            int margins = Convert.ToInt32(55 * Resources.DisplayMetrics.Density);
            int barMaxWidth = Convert.ToInt32((screenWidth - margins) * .75);
            // All non-negative: bars scale against the largest total, after the widest amount
            // label is taken out of the track.
            if (totalChargeValues.All(x => x >= 0))
            {
                // All values are positive.
                negativeBarTextSize[0] = 0;
                negativeBarTextSize[1] = 0;
                negativeBarTextSize[2] = 0;

                row1PositiveLayoutAmount.Text = "$" + Utils.AdjustDecimal(totalChargeAmts[0]);
                row2PositiveLayoutAmount.Text = "$" + Utils.AdjustDecimal(totalChargeAmts[1]);
                row3PositiveLayoutAmount.Text = "$" + Utils.AdjustDecimal(totalChargeAmts[2]);

                // The amounts are measured after their text is set, so the widths match what will
                // be drawn.
                row1PositiveLayoutAmount.Measure(0, 0);
                positiveBarTextSize[0] = row1PositiveLayoutAmount.MeasuredWidth;
                row2PositiveLayoutAmount.Measure(0, 0);
                positiveBarTextSize[1] = row2PositiveLayoutAmount.MeasuredWidth;
                row3PositiveLayoutAmount.Measure(0, 0);
                positiveBarTextSize[2] = row3PositiveLayoutAmount.MeasuredWidth;

                // The widest label sets the free length for every bar, so all three rows share one
                // scale.
                int maxTextLength = Math.Max(positiveBarTextSize[0], Math.Max(positiveBarTextSize[1], positiveBarTextSize[2]));
                int availableBarLength = barMaxWidth - maxTextLength;

                // Hide negative charge blocks.
                row1NegativeLayout.Visibility = ViewStates.Gone;
                row2NegativeLayout.Visibility = ViewStates.Gone;
                row3NegativeLayout.Visibility = ViewStates.Gone;
                row1PositiveLayout.Visibility = ViewStates.Visible;
                row2PositiveLayout.Visibility = ViewStates.Visible;
                row3PositiveLayout.Visibility = ViewStates.Visible;

                // Example: totals 120, 80 and 0 with a 500px free length give widths of 500,
                // 80/120 × 500 = 333.33 rounded to 333, and 0. When all totals are zero, maxVal is
                // 0 and every width is forced to 0 instead of dividing by zero.
                row1PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(maxVal > 0 ? totalChargeValues[0] / maxVal * availableBarLength : 0), barHeight);
                row1PositiveLayoutBar.LayoutParameters = row1PositiveLayoutParams;

                row2PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(maxVal > 0 ? totalChargeValues[1] / maxVal * availableBarLength : 0), barHeight);
                row2PositiveLayoutBar.LayoutParameters = row2PositiveLayoutParams;

                row3PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(maxVal > 0 ? totalChargeValues[2] / maxVal * availableBarLength : 0), barHeight);
                row3PositiveLayoutBar.LayoutParameters = row3PositiveLayoutParams;
            }
            else if (totalChargeValues.Any(x => x >= 0) && totalChargeValues.Any(x => x < 0))
            {
                // Mixture of positive, negative.
                positiveBarTextSize[0] = 0;
                positiveBarTextSize[1] = 0;
                positiveBarTextSize[2] = 0;
                negativeBarTextSize[0] = 0;
                negativeBarTextSize[1] = 0;
                negativeBarTextSize[2] = 0;

                // Mixed signs: each row shows its amount on one side only. A "-" in the string
                // moves it to the negative side, and the row 3 positive amount is also left blank
                // for a "0" string.
                row1NegativeLayoutAmount.Text = totalChargeAmts[0].Contains("-") ? "-$" + Utils.AdjustDecimal(totalChargeAmts[0].Replace("-", "")) : String.Empty;
                row1PositiveLayoutAmount.Text = !totalChargeAmts[0].Contains("-") ? "$" + Utils.AdjustDecimal(totalChargeAmts[0]) : String.Empty;
                row2NegativeLayoutAmount.Text = totalChargeAmts[1].Contains("-") ? "-$" + Utils.AdjustDecimal(totalChargeAmts[1].Replace("-", "")) : String.Empty;
                row2PositiveLayoutAmount.Text = !totalChargeAmts[1].Contains("-") ? "$" + Utils.AdjustDecimal(totalChargeAmts[1]) : String.Empty;
                row3NegativeLayoutAmount.Text = totalChargeAmts[2].Contains("-") ? "-$" + Utils.AdjustDecimal(totalChargeAmts[2].Replace("-", "")) : String.Empty;
                row3PositiveLayoutAmount.Text = !totalChargeAmts[2].Contains("-") && totalChargeAmts[2] != "0" ? "$" + Utils.AdjustDecimal(totalChargeAmts[2]) : String.Empty;

                // Only the label that is shown is measured; the other side's width stays 0 in the
                // size lists.
                if (!String.IsNullOrEmpty(row1NegativeLayoutAmount.Text))
                {
                    row1NegativeLayoutAmount.Measure(0, 0);
                    negativeBarTextSize[0] = row1NegativeLayoutAmount.MeasuredWidth;
                }
                else
                {
                    row1PositiveLayoutAmount.Measure(0, 0);
                    positiveBarTextSize[0] = row1PositiveLayoutAmount.MeasuredWidth;
                }

                if (!String.IsNullOrEmpty(row2NegativeLayoutAmount.Text))
                {
                    row2NegativeLayoutAmount.Measure(0, 0);
                    negativeBarTextSize[1] = row2NegativeLayoutAmount.MeasuredWidth;
                }
                else
                {
                    row2PositiveLayoutAmount.Measure(0, 0);
                    positiveBarTextSize[1] = row2PositiveLayoutAmount.MeasuredWidth;
                }

                if (!String.IsNullOrEmpty(row3NegativeLayoutAmount.Text))
                {
                    row3NegativeLayoutAmount.Measure(0, 0);
                    negativeBarTextSize[2] = row3NegativeLayoutAmount.MeasuredWidth;
                }
                else if (row3PositiveLayoutAmount.Text == string.Empty)
                {
                    positiveBarTextSize[2] = 0;
                }
                else
                {
                    row3PositiveLayoutAmount.Measure(0, 0);
                    positiveBarTextSize[2] = row3PositiveLayoutAmount.MeasuredWidth;
                }

                // The reserved text width is one negative label plus one positive label, chosen
                // from the extreme rows rather than summing all three.
                int negValsCount = totalChargeValues.Count(n => n < 0);
                double negTotalTextSize = 0;
                double posTotalTextSize = 0;

                // One negative value: negTotalTextSize is that row's negative label width. The
                // loop also keeps the index of the largest non-negative total (the last one when
                // tied), and that row's positive label width becomes posTotalTextSize. Example:
                // totals 50, -20 and 30 pick row 2's negative label and row 1's positive label.
                if (negValsCount == 1)
                {
                    int negativeValIndex = 0;
                    double tempMinValue = 0.0;

                    for (int index = 0; index < 3; index++)
                    {
                        if (totalChargeValues[index] < 0)
                        {
                            negTotalTextSize = negativeBarTextSize[index];
                        }

                        if (totalChargeValues[index] >= tempMinValue)
                        {
                            tempMinValue = totalChargeValues[index];
                            negativeValIndex = index;
                        }
                    }

                    posTotalTextSize = positiveBarTextSize[negativeValIndex];
                }
                else if (negValsCount == 2)
                {
                    // Two negative values: the loop keeps the most negative row in
                    // positiveValIndex and uses that row's negative label width. posTotalTextSize
                    // is the positive label width of the only non-negative row.
                    int positiveValIndex = 0;
                    double tempMaxValue = 0.0;

                    for (int index = 0; index < 3; index++)
                    {
                        if (totalChargeValues[index] >= 0)
                        {
                            posTotalTextSize = positiveBarTextSize[index];
                        }

                        if (totalChargeValues[index] < tempMaxValue)
                        {
                            tempMaxValue = totalChargeValues[index];
                            positiveValIndex = index;
                        }
                    }

                    negTotalTextSize = negativeBarTextSize[positiveValIndex];
                }

                // The bar scale spans the range from the minimum to the maximum. Example: totals
                // 50, -20 and 30 with 400px free give a ratio of 400 / (50 + 20) ≈ 5.71px per
                // dollar.
                double totalTextSize = negTotalTextSize + posTotalTextSize;
                double availableBarLength = barMaxWidth - totalTextSize;

                double maxTotalChargeAmt = Math.Max(totalChargeValues[0], Math.Max(totalChargeValues[1], totalChargeValues[2]));
                double minTotalChargeAmt = Math.Min(totalChargeValues[0], Math.Min(totalChargeValues[1], totalChargeValues[2]));
                double ratio = availableBarLength / (maxTotalChargeAmt + System.Math.Abs(minTotalChargeAmt));

                // A negative row sizes its bar by the absolute value and hides its positive half.
                // A positive row hides its negative half with Invisible, not Gone, so the half
                // still takes up space and the zero line stays in the same place on every row.
                if (!String.IsNullOrEmpty(row1NegativeLayoutAmount.Text))
                {
                    row1NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(System.Math.Abs(totalChargeValues[0] * ratio)), barHeight);
                    row1NegativeLayoutBar.LayoutParameters = row1NegativeLayoutParams;
                    row1PositiveLayout.Visibility = ViewStates.Gone;
                    row1NegativeLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    row1PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[0] * ratio), barHeight);
                    row1PositiveLayoutBar.LayoutParameters = row1PositiveLayoutParams;
                    row1NegativeLayout.Visibility = ViewStates.Invisible;
                    row1PositiveLayout.Visibility = ViewStates.Visible;
                }

                if (!String.IsNullOrEmpty(row2NegativeLayoutAmount.Text))
                {
                    row2NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(System.Math.Abs(totalChargeValues[1]) * ratio), barHeight);
                    row2NegativeLayoutBar.LayoutParameters = row2NegativeLayoutParams;
                    row2PositiveLayout.Visibility = ViewStates.Gone;
                    row2NegativeLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    row2PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[1] * ratio), barHeight);
                    row2PositiveLayoutBar.LayoutParameters = row2PositiveLayoutParams;
                    row2NegativeLayout.Visibility = ViewStates.Invisible;
                    row2PositiveLayout.Visibility = ViewStates.Visible;
                }

                if (!String.IsNullOrEmpty(row3NegativeLayoutAmount.Text))
                {
                    row3NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(System.Math.Abs(totalChargeValues[2]) * ratio), barHeight);
                    row3NegativeLayoutBar.LayoutParameters = row3NegativeLayoutParams;
                    row3PositiveLayout.Visibility = ViewStates.Gone;
                    row3NegativeLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    row3PositiveLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[2] * ratio), barHeight);
                    row3PositiveLayoutBar.LayoutParameters = row3PositiveLayoutParams;
                    row3NegativeLayout.Visibility = ViewStates.Invisible;
                    row3PositiveLayout.Visibility = ViewStates.Visible;
                }

                // The bars constant position should start after the longest negative bar text.
                // We are calculating the available bar space based on the bar with the most text (instead of total text from all 3 bars).
                // to fix issues with one bar having lots of negative text and another bar having no negative text.
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(Convert.ToInt32(System.Math.Abs(minTotalChargeAmt * ratio) + negTotalTextSize), LinearLayout.LayoutParams.WrapContent);
                // All three negative halves share one width: the longest negative bar plus its
                // label width. That puts the zero line at the same x position on every row.
                row1NegativeLayout.LayoutParameters = layoutParams;
                row2NegativeLayout.LayoutParameters = layoutParams;
                row3NegativeLayout.LayoutParameters = layoutParams;
            }
            else
            {
                // All values are negative(probably Credit/Hardship).
                positiveBarTextSize[0] = 0;
                positiveBarTextSize[1] = 0;
                positiveBarTextSize[2] = 0;

                // Negative/credits appear with minus signs in front of numbers.
                row1NegativeLayoutAmount.Text = "-$" + Utils.AdjustDecimal(totalChargeAmts[0].Replace("-", ""));
                row2NegativeLayoutAmount.Text = "-$" + Utils.AdjustDecimal(totalChargeAmts[1].Replace("-", ""));
                row3NegativeLayoutAmount.Text = "-$" + Utils.AdjustDecimal(totalChargeAmts[2].Replace("-", ""));

                // All negative: every row is a leftward bar with a "-$" label, sized against the
                // most negative total.
                row1NegativeLayoutAmount.Measure(0, 0);
                negativeBarTextSize[0] = row1NegativeLayoutAmount.MeasuredWidth;
                row2NegativeLayoutAmount.Measure(0, 0);
                negativeBarTextSize[1] = row2NegativeLayoutAmount.MeasuredWidth;
                row3NegativeLayoutAmount.Measure(0, 0);
                negativeBarTextSize[2] = row3NegativeLayoutAmount.MeasuredWidth;

                // The widest negative label is taken out of the track, so all bars share one
                // scale.
                int maxTextLength = Math.Max(negativeBarTextSize[0], Math.Max(negativeBarTextSize[1], negativeBarTextSize[2]));
                int availableBarLength = barMaxWidth - maxTextLength;
                row1PositiveLayout.Visibility = ViewStates.Gone;
                row2PositiveLayout.Visibility = ViewStates.Gone;
                row3PositiveLayout.Visibility = ViewStates.Gone;
                row1NegativeLayout.Visibility = ViewStates.Visible;
                row2NegativeLayout.Visibility = ViewStates.Visible;
                row3NegativeLayout.Visibility = ViewStates.Visible;

                // Dividing by minVal, which is negative, gives positive fractions. Example: totals
                // -30, -60 and -15 with 500px free give widths of 250, 500 and 125.
                row1NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[0] / minVal * availableBarLength), barHeight);
                row1NegativeLayoutBar.LayoutParameters = row1NegativeLayoutParams;

                row2NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[1] / minVal * availableBarLength), barHeight);
                row2NegativeLayoutBar.LayoutParameters = row2NegativeLayoutParams;

                row3NegativeLayoutParams = new RelativeLayout.LayoutParams(Convert.ToInt32(totalChargeValues[2] / minVal * availableBarLength), barHeight);
                row3NegativeLayoutBar.LayoutParameters = row3NegativeLayoutParams;

                // A 1px-high spacer fills the rest of each row (track minus bar minus label), so
                // every bar ends at the same right edge.
                ViewGroup.LayoutParams viewParams = new LinearLayout.LayoutParams(Convert.ToInt32(barMaxWidth - row1NegativeLayoutParams.Width - negativeBarTextSize[0]), 1);
                row1NegativeLayoutView.LayoutParameters = viewParams;

                ViewGroup.LayoutParams viewParams2 = new LinearLayout.LayoutParams(Convert.ToInt32(barMaxWidth - row2NegativeLayoutParams.Width - negativeBarTextSize[1]), 1);
                row2NegativeLayoutView.LayoutParameters = viewParams2;

                ViewGroup.LayoutParams viewParams3 = new LinearLayout.LayoutParams(Convert.ToInt32(barMaxWidth - row3NegativeLayoutParams.Width - negativeBarTextSize[2]), 1);
                row3NegativeLayoutView.LayoutParameters = viewParams3;
            }

            // Adjust the size of the text inside of the bar dynamically.
            // If there isn't enough width for that bar, the text inside is hidden.
            DisplayBillAnalysisBarLabels();

            // Adding the bar colors.
            // The third bar is grey because we do not have that data available in our responses.
            AddBillAnalysisBarColors();

            // Show or Hide the Third Bill if Last Year Same Month Bill Info Not Returned.
            SetBillAnalysisThirdBillVisibility();

            // The chart is shown only after sizing, labels, colours and row 3 visibility are all
            // set, so a half-built chart never appears.
            billAnalysisInfoLoaderCard.Visibility = ViewStates.Gone;
            billAnalysisUnavail.Visibility = ViewStates.Gone;
            llBillAnalysis.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides all three bill analysis cards, including the unavailable card. Invalid or missing
        /// bill dates remove the section with no message; only a request error shows the
        /// unavailable card.
        /// </summary>
        private void HideBillComparisonCards()
        {
            billAnalysisInfoLoaderCard.Visibility = ViewStates.Gone;
            llBillAnalysis.Visibility = ViewStates.Gone;
            billAnalysisUnavail.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// A bill detail error swaps the loader for the unavailable card.
        /// </summary>
        private void OnBillDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IdamViewModel.IDAMLoginBillDetailsErrorResponse.Count > 0)
            {
                billAnalysisInfoLoaderCard.Visibility = ViewStates.Gone;
                llBillAnalysis.Visibility = ViewStates.Gone;
                billAnalysisUnavail.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Reads the first cached payment arrangement response and maps IsEligible to the
        /// indicator: "false" gives "Y" for an active arrangement, and any other non-empty value
        /// gives "N". An empty value draws nothing, and errors while reading the nested response
        /// are swallowed.
        /// </summary>
        private void CheckPAStatusResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<Garmenix.Com.Models.BillPayment.ProcessPayArrangementResponse> tempCache = Session.ReadPayArngmtResponseCache;
            if (tempCache != null && tempCache.Count > 0)
            {
                try
                {
                    Garmenix.Com.Models.BillPayment.ProcessPaymentArrangementRes obj = tempCache[0].ProcessPaymentArrangementResponse.ProcessPaymentArrangementRes;

                    if (obj.IsEligible != "")
                    {
                        if (obj.IsEligible == "false")
                        {
                            Session.paymentArrangementIndicator = "Y";
                        }
                        else
                        {
                            Session.paymentArrangementIndicator = "N";
                        }

                        DisplayPAMessage();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Fills the payment arrangement row: indicator "Y" shows the active text without the
        /// description, and any other value shows the apply text with the description. The row is
        /// made visible in both cases.
        /// </summary>
        private void DisplayPAMessage()
        {
            if (Session.paymentArrangementIndicator == "Y")
            {
                // Active PA
                tvPaymentArrangement.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACTV_PA");
                tvMoreTimeToPay.Visibility = ViewStates.Gone;
            }
            else
            {
                // Can Apply for PA
                String pa_message = DataDictionary.GetShortSiteCoreDescription("DBD_APPLY_PA_DSC");
                // The lookup's placeholder text is replaced by a built-in English sentence, so the
                // bold span below always has text to apply to.
                if (pa_message == "Data not found")
                {
                    pa_message = "You can have more time to pay your past due amount.";
                }

                var stringToSpan = new SpannableString(pa_message);
                // Characters [13, 29) are bold; in the fallback sentence that is "more time to
                // pay". A message shorter than 29 characters would make SetSpan throw.
                stringToSpan.SetSpan(new StyleSpan(TypefaceStyle.Bold), 13, 29, SpanTypes.ExclusiveExclusive);
                tvMoreTimeToPay.SetText(stringToSpan, TextView.BufferType.Spannable);
                tvMoreTimeToPay.Visibility = ViewStates.Visible;
                tvPaymentArrangement.Text = DataDictionary.GetShortSiteCoreDescription("DBD_APPLY_PA");
            }

            llPaymentArrangement.Visibility = ViewStates.Visible;
        }

        private void CheckPAStatusErrorResponseChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
        }

        /// <summary>
        /// The card is hidden first and shown again only when a first cached response has incident
        /// data and the user has not closed the card this session. The ExtendedOutageFlag, compared
        /// without regard to case with "true", chooses the extended-outage text over the normal
        /// active-outage text.
        /// </summary>
        private void OutageStatusCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            llOutageAlert.Visibility = ViewStates.Gone;
            ObservableCollection<Garmenix.Com.Models.ReportOutage.OutageStatusResponse> responses = Session.ActiveIncidentsResponseCache;

            if (responses.Count > 0 && !Session.IsOutageAlertClosed)
            {
                // No incident data means no active outage, so the card stays hidden.
                if (responses[0].ActiveIncidentCallReply == null)
                {
                    return;
                }

                if (responses[0].ActiveIncidentCallReply.ExtendedOutageFlag.ToLower() == "true")
                {
                    tvOutageAlert.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ALT_ACTVEXTDOTG");
                    llOutageAlert.Visibility = ViewStates.Visible;
                }
                else
                {
                    tvOutageAlert.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ALT_ACTVOTG");
                    llOutageAlert.Visibility = ViewStates.Visible;
                }
            }
        }

        private void OutageStatusErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #region Budget Enrolment
        /// <summary>
        /// Hides both budget billing rows before requesting the enrolment details.
        /// </summary>
        private void LoadBudgetEnrolmentDetails()
        {
            llEnrollInBB.Visibility = ViewStates.Gone;
            llEnrollBBHelp.Visibility = ViewStates.Gone;
            BudgetEnrolmentDetailsViewModel.GetBudgetEnrolmentDataCommand.Execute(null);
        }

        /// <summary>
        /// Like the payment handler, this waits for the dashboard data as well;
        /// OnDashboardApiDataLoaded draws the message when the budget result arrives first.
        /// </summary>
        private void BudgetEnrolmentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsBudgetEnrolmentApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
            {
                DisplayBudgetEnrolmentMsg();
            }
        }

        /// <summary>
        /// The enroll link shows only when the account is not yet on budget billing and the first
        /// cached response has EligibleForBudget equal to "true". In every other case with a
        /// response, the link and help are hidden, and the autopay spacer shows when the setup link
        /// is visible.
        /// </summary>
        private void DisplayBudgetEnrolmentMsg()
        {
            ObservableCollection<Garmenix.Com.Models.BudgetEnrolment.BudgetEnrolmentDetailsResponse> tempCache = Session.BudgetEnrolmentResponseCache;
            if (tempCache != null && tempCache.Count > 0)
            {
                string eligibleForBudget = tempCache[0].GetBudgetEnrolmentDetailsResponse.GetBudgetEnrolmentDetailsRes.EligibleForBudget;
                // Showing the enroll link removes the spacer above the autopay setup link, and
                // returns before the hide branch runs.
                if (!Session.IsEnrolledInBudget && eligibleForBudget == "true")
                {
                    llEnrollInBB.Visibility = ViewStates.Visible;
                    setUpAutoPayTopSpacing.Visibility = ViewStates.Gone;
                    return;
                }

                // Hide Enroll In BB Link.
                llEnrollInBB.Visibility = ViewStates.Gone;
                llEnrollBBHelp.Visibility = ViewStates.Gone;
                if (Session.IsAutoPayEligibleAndEnabled)
                {
                    setUpAutoPayTopSpacing.Visibility = ViewStates.Visible;
                }
            }
        }

        private void BudgetEnrolmentErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        #endregion

        #region Bill History
        /// <summary>
        /// Shows the loader in place of the history header and starts the history request.
        /// </summary>
        private void LoadBillHistoryDetails()
        {
            llBillHistory.Visibility = ViewStates.Gone;
            billHistoryUnavail.Visibility = ViewStates.Gone;
            billHistoryInfoLoaderCard.Visibility = ViewStates.Visible;
            BillHistoryViewModel.GetBillHistoryDetailsCommand.Execute(null);
        }

        private void BillHistoryCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsBillHistoryApiLoaded)
            {
                DisplayBillHistoryDetails();
            }
        }

        /// <summary>
        /// The header shows only when the first cached response has at least one history entry. An
        /// empty history hides the loader without showing the unavailable card, so the section
        /// disappears.
        /// </summary>
        private void DisplayBillHistoryDetails()
        {
            ObservableCollection<Garmenix.Com.Models.ViewBill.BillHistoryResponse> tempCache = Session.BillHistoryResponseCache;
            if (tempCache != null && tempCache.Count > 0 &&
                tempCache[0].GetPaymentHistoryResponse.GetPaymentHistoryRes.billPaymentHistoryList.Count > 0)
            {
                billHistoryInfoLoaderCard.Visibility = ViewStates.Gone;
                billHistoryUnavail.Visibility = ViewStates.Gone;
                llBillHistory.Visibility = ViewStates.Visible;
            }
            else
            {
                billHistoryInfoLoaderCard.Visibility = ViewStates.Gone;
                llBillHistory.Visibility = ViewStates.Gone;
                billHistoryUnavail.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// A history error swaps the loader for the unavailable card.
        /// </summary>
        private void BillHistoryErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (BillHistoryViewModel.BillHistoryErrorResponse is { Count: >= 1 })
            {
                billHistoryInfoLoaderCard.Visibility = ViewStates.Gone;
                llBillHistory.Visibility = ViewStates.Gone;
                billHistoryUnavail.Visibility = ViewStates.Visible;
            }
        }
        #endregion

        #region Clickevents
        /// <summary>
        /// The button is disabled until ViewPdfLoaded re-enables it, so repeated taps cannot open
        /// several PDF fragments. Offline, it is re-enabled at once.
        /// </summary>
        private void DownloadBill_Click(object sender, EventArgs e)
        {
            btnCurrentBill.Enabled = false;

            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Download Bill", "Click" } });
                // An empty bill ID is passed when there is no latest bill; the PDF fragment
                // receives the session PDF URL either way.
                string billID = "";

                if (Session.LatestBillDetails != null)
                {
                    billID = Session.LatestBillDetails.BillId;
                }

                var frag = new ViewBillingPdfFragment();
                // Registers this fragment as the callback so that ViewPdfLoaded can re-enable the
                // button.
                frag.SetCallback(this);
                var bundle = new Bundle();
                bundle.PutString("pdf-data", Session.BillPdfUrl);
                bundle.PutString("billid", billID);
                frag.Arguments = bundle;

                AddFrag(frag, typeof(ViewBillingPdfFragment).Name);
            }
            else
            {
                showAlerts.Visibility = ViewStates.Visible;
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                btnCurrentBill.Enabled = true;
            }
        }

        private void OnUnderstandBillClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Opens the news web page on page 0 with this fragment as caller. It checks network access
        /// directly instead of calling IsOnline, and shows the offline banner when there is no
        /// connection.
        /// </summary>
        private void GotoGarmenixArticle(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "GARMENIX News", "Click" } });
                LoadWebUrl frag = LoadWebUrl.NewInstance();
                frag.SetCaller(this);
                var bundle = new Bundle();
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;
                frag.ShowPage = 0;
                AddFrag(frag, typeof(LoadWebUrl).Name);
            }
            else
            {
                showAlerts.Visibility = ViewStates.Visible;
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        /// <summary>
        /// Opens help and support with the contact section chosen through the bundle flags, or
        /// shows the offline banner.
        /// </summary>
        private void GotoContactUS(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Contact Us", "Click" } });
                FragHelpSupport frag = FragHelpSupport.NewInstance();
                frag.SetCaller(this);
                var bundle = new Bundle();
                bundle.PutBoolean("isContactUs", true);
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;
                AddFrag(frag, typeof(FragHelpSupport).Name);
            }
            else
            {
                showAlerts.Visibility = ViewStates.Visible;
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        /// <summary>
        /// Filters the account list on every text change. An entry matches when its full text, or
        /// the part after the first '-', starts with the trimmed lower-case query. Example: "12345
        /// - Home" matches "ho" through the nickname and "123" through the number.
        /// </summary>
        private void AccountTextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Account Search", "Click" } });
            try
            {
                // The list is reset, so the fallback below always reloads the full account list.
                // Each keystroke therefore filters all accounts, not the previous matches.
                AccountsInfo = new List<KeyValuePair<string, string>>();

                string searchString = searchAccountText.Text;
                if (!string.IsNullOrEmpty(searchString))
                {
                    searchString = searchString.Trim().ToLower();
                }
                else
                {
                    searchString = "";
                }

                if (AccountsInfo == null || AccountsInfo.Count <= 0)
                {
                    AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                }

                var result = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, string> kvp in AccountsInfo)
                {
                    if (kvp.Value != null)
                    {
                        string postSecond = kvp.Value.Contains('-') ? kvp.Value.Split("-")[1].TrimStart() : "";

                        if ((kvp.Value.ToLower()).StartsWith(searchString) || (postSecond.ToLower()).StartsWith(searchString))
                        {
                            result.Add(kvp);
                        }
                    }
                }

                // No match shows the no-data text in place of the list.
                if (result.Count == 0)
                {
                    if (tvNoAccountData != null)
                    {
                        tvNoAccountData.Visibility = ViewStates.Visible;
                    }

                    if (rvAccountsList != null)
                    {
                        rvAccountsList.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    if (tvNoAccountData != null)
                    {
                        tvNoAccountData.Visibility = ViewStates.Gone;
                    }
                    if (rvAccountsList != null)
                    {
                        rvAccountsList.Visibility = ViewStates.Visible;
                    }
                }

                if (listadapter != null)
                {
                    // Up to three matches wrap their content; four or more fix the list at 150dp
                    // so it scrolls.
                    if (result.Count <= 3)
                    {
                        LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        rvAccountsList.LayoutParameters = layout;
                    }
                    else
                    {
                        LinearLayout.LayoutParams layout = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)(Resources.DisplayMetrics.Density * 150));
                        rvAccountsList.LayoutParameters = layout;
                    }

                    // The filtered list is stored back, so item-click positions in
                    // RefreshAccountInfo's handler index into what is on screen.
                    AccountsInfo = result;
                    listadapter.UpdateData(result);
                }
            }
            catch (Exception)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Account Search", "Failed" } });
            }
        }

        /// <summary>
        /// Filters addresses by a case-insensitive substring match (not a prefix match) against the
        /// full address list, reloaded on each change. The address adapter is updated only when it
        /// exists.
        /// </summary>
        private void AddressTextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Address Search", "Click" } });
            try
            {
                ServiceAddressesInfo = new List<KeyValuePair<string, string>>();

                string searchString = searchAddressText.Text;
                if (!string.IsNullOrEmpty(searchString))
                {
                    searchString = searchString.Trim().ToLower();
                }
                else
                {
                    searchString = "";
                }

                if (ServiceAddressesInfo == null || ServiceAddressesInfo.Count <= 0)
                {
                    ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
                }

                var result = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, string> kvp in ServiceAddressesInfo)
                {
                    if (kvp.Value != null && (kvp.Value.ToLower()).Contains(searchString))
                    {
                        result.Add(kvp);
                    }
                }

                if (result.Count == 0)
                {
                    if (tvNoAddressData != null)
                    {
                        tvNoAddressData.Visibility = ViewStates.Visible;
                    }

                    if (rvAddressesList != null)
                    {
                        rvAddressesList.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    if (tvNoAddressData != null)
                    {
                        tvNoAddressData.Visibility = ViewStates.Gone;
                    }

                    if (rvAddressesList != null)
                    {
                        rvAddressesList.Visibility = ViewStates.Visible;
                    }
                }

                // The filtered result is stored and shown only when the account adapter exists,
                // which is after the first dashboard load. The address adapter is also checked for
                // null, because it is not created for one address or none.
                if (listadapter != null)
                {
                    ServiceAddressesInfo = result;
                    if (addressListadapter != null)
                    {
                        addressListadapter.UpdateData(result);
                    }
                }
            }
            catch (Exception)
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Address Search", "Failed" } });
            }
        }

        /// <summary>
        /// Switches to the payment screen and selects the payment menu item. Offline, the error
        /// view appears over the main layout.
        /// </summary>
        private void GoToPayBillFragment(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Make Payment", "Click" } });
                ReplaceFrag(BillPaymentFragment.NewInstance());
                ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(1);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Replaces this screen with the autopay update screen, passing the payment fragment's type
        /// name as the second argument.
        /// </summary>
        private void GoToUpdateAutoPay(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Update AutoPay", "Click" } });
                ReplaceFrag(UpdateAutoPaySetupFragment.NewInstance(), typeof(BillPaymentFragment).Name);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Opens the scheduled payments screen with this fragment's type name as the second
        /// argument, and selects the payment menu item.
        /// </summary>
        private void ScheduledPayment_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Scheduled Payments", "Click" } });
                ReplaceFrag(BillScheduleFragment.NewInstance(), typeof(DummyHomeFragment).Name);
                ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(1);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Opens the payment arrangement screen in the same way as scheduled payments.
        /// </summary>
        private void PaymentArrangement_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Payment Arrangement", "Click" } });
                ReplaceFrag(BillPaymentArrangementFragment.NewInstance(), typeof(DummyHomeFragment).Name);
                ((Activities.Home.HomePageDummyActivity)Activity).SetSelectedMenu(1);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Clears the dashboard flag before opening the enrolment page (page 6), so that the next
        /// LoadAndDisplayDashboardDetails, for example through InvokeCallerBack, refetches the
        /// account data instead of replaying it.
        /// </summary>
        private void EnrollBB_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Enroll Budget Billing", "Click" } });

                Session.IsAccountDetailsDashboardApiLoaded = false;
                LoadWebUrl frag = LoadWebUrl.NewInstance();
                frag.SetCaller(this);
                var bundle = new Bundle();
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;
                frag.ShowPage = 6;
                AddFrag(frag, typeof(LoadWebUrl).Name);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Shows the inline budget billing help panel, which stays open until its close icon is
        /// tapped.
        /// </summary>
        private void EnrollBBToolTip_Click(object sender, EventArgs e)
        {
            llEnrollBBHelp.Visibility = ViewStates.Visible;
        }

        private void EnrollBBHelpClose_Click(object sender, EventArgs e)
        {
            llEnrollBBHelp.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Opens autopay setup in new-setup mode, with a flag telling it the dashboard started it.
        /// </summary>
        private void GoToEnrollAutoPay(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Setup AutoPay", "Click" } });
                var frag = AutoPaySetupFragment.NewInstance();
                var bundle = new Bundle();
                bundle.PutBoolean("isUpdateAutoPay", false);
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;
                ReplaceFrag(frag, typeof(BillPaymentFragment).Name);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_REL_VIEW);
            }
        }

        /// <summary>
        /// Dismissal lasts for the session: OutageStatusCollectionChanged checks the flag, and only
        /// an account or address change clears it.
        /// </summary>
        private void OutageAlertClose_Click(object sender, EventArgs e)
        {
            llOutageAlert.Visibility = ViewStates.Gone;
            Session.IsOutageAlertClosed = true;
        }

        /// <summary>
        /// Opens the outage map on page 0 with this fragment as caller. Offline, it uses the base
        /// fragment's ShowError overload that takes only a message.
        /// </summary>
        private void ViewOutageMap_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                FragOutageMap frag = FragOutageMap.NewInstance();
                frag.SetCaller(this);
                frag.ShowPage = 0;
                var bundle = new Bundle();
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;

                AddFrag(frag, typeof(FragOutageMap).Name);
            }
            else
            {
                ShowError(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        /// <summary>
        /// Opens the plan comparison page (page 2), or shows the offline banner.
        /// </summary>
        private void CompareAndChangePlan_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Dashboard", new Dictionary<string, string> { { "Compare Plan", "Click" } });
                LoadWebUrl frag = LoadWebUrl.NewInstance();
                frag.SetCaller(this);
                var bundle = new Bundle();
                bundle.PutBoolean("isFromDashboard", true);
                frag.Arguments = bundle;
                frag.ShowPage = 2;
                AddFrag(frag, typeof(LoadWebUrl).Name);
            }
            else
            {
                showAlerts.Visibility = ViewStates.Visible;
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        private void BillHistory_Click(object sender, EventArgs e)
        {
            ShowBillHistory();
        }

        /// <summary>
        /// Saves the page so that a return from the PDF viewer reopens here, then redraws the dots
        /// with that page highlighted.
        /// </summary>
        private void ViewPager_PageSelected(object sender, AndroidX.ViewPager.Widget.ViewPager.PageSelectedEventArgs e)
        {
            position = e.Position;
            AddDotsIndicator(position);
        }

        /// <summary>
        /// Toggles the account dropdown. It does nothing while at most one account is loaded, and
        /// closing it clears the search, which raises AccountTextChanged and restores the full
        /// list.
        /// </summary>
        private void AccountSelector_Click(object sender, EventArgs e)
        {
            // Do Not enable Option to Change Account
            if (AccountsInfo.Count <= 1)
            {
                return;
            }

            if (!isAccountSelectionExpanded)
            {
                ivAccountExpand.Visibility = ViewStates.Gone;
                ivAccountCloseUp.Visibility = ViewStates.Visible;
                llAccounts.Visibility = ViewStates.Visible;
                ShowList("Change accounts");
                isAccountSelectionExpanded = true;
            }
            else
            {
                llAccounts.Visibility = ViewStates.Gone;
                ivAccountCloseUp.Visibility = ViewStates.Gone;
                ivAccountExpand.Visibility = ViewStates.Visible;
                searchAccountText.Text = string.Empty;
                isAccountSelectionExpanded = false;
            }
        }

        /// <summary>
        /// Toggles the address dropdown. Opening it loads the full list through ShowList, and
        /// closing it clears the search text and brings back the search icon.
        /// </summary>
        private void AddressSelector_Click(object sender, EventArgs e)
        {
            if (!isAddressSelectorExpanded)
            {
                ivAddressSearch.Visibility = ViewStates.Gone;
                llAddresses.Visibility = ViewStates.Visible;
                ivAddressCloseUp.Visibility = ViewStates.Visible;
                ShowList("Search service address");
                isAddressSelectorExpanded = true;
            }
            else
            {
                ivAddressSearch.Visibility = ViewStates.Visible;
                llAddresses.Visibility = ViewStates.Gone;
                ivAddressCloseUp.Visibility = ViewStates.Gone;
                searchAddressText.Text = string.Empty;
                isAddressSelectorExpanded = false;
            }
        }

        /// <summary>
        /// Tapping outside closes only the account dropdown; an open address dropdown stays open.
        /// </summary>
        private void LLInvisible_Click(object sender, EventArgs e)
        {
            if (isAccountSelectionExpanded)
            {
                llAccounts.Visibility = ViewStates.Gone;
                ivAccountCloseUp.Visibility = ViewStates.Gone;
                ivAccountExpand.Visibility = ViewStates.Visible;
                searchAccountText.Text = string.Empty;
                isAccountSelectionExpanded = false;
            }
        }
        #endregion

        /// <summary>
        /// Callback from the PDF fragment once the bill has loaded; it re-enables the download
        /// button that DownloadBill_Click disabled.
        /// </summary>
        public void ViewPdfLoaded()
        {
            btnCurrentBill.Enabled = true;
        }

        /// <summary>
        /// Called when a child screen returns. The primary status bar colour is restored and the
        /// dashboard gate runs again, so data marked stale while away (as in EnrollBB_Click) is
        /// refetched and the rest is replayed from cache.
        /// </summary>
        public void InvokeCallerBack()
        {
            SetPrimaryStatusBarColor();
            LoadAndDisplayDashboardDetails();
        }

        /// <summary>
        /// Shows the divider under the status bar only when the page is scrolled away from the top,
        /// at ScrollY 0 it is hidden.
        /// </summary>
        public void OnScrollChanged()
        {
            if (activityHome.ScrollY == 0)
            {
                statusBarLine.Visibility = ViewStates.Gone;
            }
            else
            {
                statusBarLine.Visibility = ViewStates.Visible;
            }
        }
    }
}
