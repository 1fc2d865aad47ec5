/*
 * Shows the usage screen: a fragment that loads account dashboard data through a view model, then
 * fills an account picker and a service-address picker and puts a web-view fragment in a
 * container. Control runs from OnCreate, which builds the view model and subscribes to its two
 * collections, to OnViewCreated, which finds views, wires handlers, resets stale session
 * selections and calls LoadEnergyUsageData. Once Session.IsAccountDetailsDashboardApiLoaded is
 * true, AccountDetailsLoaded builds both lists and loads the web view. Choosing an account or
 * address writes the choice into the static Session, clears the matching Session "loaded" flags
 * and reloads. The static lists AccountsInfo and ServiceAddressesInfo are shared by the adapters,
 * click handlers and search filters, so adapter positions index whichever list was last assigned.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Fragments.Webview;
using Garmenix.Com.Helpers;
using Garmenix.Com.ViewModels.Dashboard;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Garmenix.Com.Droid.Fragments.Usage
{
    /// <summary>
    /// Helpers called here without qualification, such as IsOnline, ShowError and the status bar
    /// colour setters, are members of the class hierarchy rather than of this class.
    /// </summary>
    public class UsageWrapper : BaseFragment
    {
        /// <summary>
        /// Each pair holds an account ID as Key, which the click handler copies to
        /// Session.accountID, and display text as Value, whose part after the first '-' becomes the
        /// friendly name. The list is static, so every instance of the fragment reads and replaces
        /// the same list.
        /// </summary>
        private static List<KeyValuePair<string, string>> AccountsInfo = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Each pair holds a service agreement ID as Key, copied to Session.sAID on selection, and
        /// the address text as Value.
        /// </summary>
        private static List<KeyValuePair<string, string>> ServiceAddressesInfo = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// True while the matching drop-down panel is open. The click handlers toggle these flags,
        /// and choosing a list item resets them to false.
        /// </summary>
        private bool isAccountSelectionExpanded;
        private bool isAddressSelectorExpanded;
        /// <summary>
        /// The most recently inflated download banner, or null once HideSuccessView has hidden it.
        /// </summary>
        private global::Android.Views.View bannerView;

        private TextView tvError1;
        private TextView currentAccountNum;
        private TextView tvNickname;
        private TextView tvNoAccountData;
        private TextView defaultServiceAddress;
        private TextView tvNoAddressData;

        private RelativeLayout llWebView;
        private RelativeLayout rlMainLayout;
        private LinearLayout llAccounts;
        private LinearLayout overviewLoaderCard;
        private LinearLayout llAddressSelector;
        private LinearLayout llAddresses;
        private ImageView ivAccountExpand;
        private ImageView ivAccountCloseUp;
        private ImageView ivAddressSearch;
        private ImageView ivAddressCloseUp;

        private EditText searchAccountText;
        private EditText searchAddressText;
        private RecyclerView rvAccountsList;
        private RecyclerView rvAddressesList;

        /// <summary>
        /// Time OnCreate ran; OnDestroy measures the fragment's lifetime against it.
        /// </summary>
        private DateTime timeDelay;
        private AccountListAdapter listadapter;
        AddressListAdapter addressListadapter;

        /// <summary>
        /// Replaced in every OnCreate, and the new instance gets this fragment's collection
        /// handlers.
        /// </summary>
        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }

        /// <summary>
        /// Creates the fragment with an empty argument bundle.
        /// </summary>
        public static UsageWrapper NewInstance() => new()
        {
            Arguments = new Bundle()
        };

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetPrimaryStatusBarColor();
            // Lets the screen rotate freely while this fragment exists. OnDestroy may set it back
            // to portrait.
            Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.FullSensor;
            timeDelay = System.DateTime.Now;
            AccountDashboardViewModel = new AccountDashboardViewModel();
            // AccountDetailsLoaded runs on every SuccessResponse change but does nothing until the
            // dashboard-loaded session flag is set.
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += AccountDetailsLoaded;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += AccountDetailsErrorCollectionChanged;
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.fragment_usage_wrapper_layout, container, false);
        }

        public override void OnViewCreated(global::Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Every id must exist in the layout: FindViewById returns null for a missing id, and
            // the later calls on that field would throw.
            overviewLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.overviewLoaderCard);
            tvError1 = view.FindViewById<TextView>(Resource.Id.tvError1);
            ivAccountExpand = view.FindViewById<ImageView>(Resource.Id.ivAccountExpand);
            ivAccountCloseUp = view.FindViewById<ImageView>(Resource.Id.ivAccountCloseUp);
            llAccounts = view.FindViewById<LinearLayout>(Resource.Id.llAccounts);
            searchAccountText = view.FindViewById<EditText>(Resource.Id.searchAccountText);
            currentAccountNum = view.FindViewById<TextView>(Resource.Id.currentAccountNum);
            currentAccountNum = view.FindViewById<TextView>(Resource.Id.currentAccountNum);
            tvNickname = view.FindViewById<TextView>(Resource.Id.tvNickname);
            rvAccountsList = view.FindViewById<RecyclerView>(Resource.Id.rvAccountsList);
            tvNoAccountData = view.FindViewById<TextView>(Resource.Id.tvNoAccountData);

            llAddressSelector = view.FindViewById<LinearLayout>(Resource.Id.llAddressSelector);
            defaultServiceAddress = view.FindViewById<TextView>(Resource.Id.defaultServiceAddress);
            ivAddressCloseUp = view.FindViewById<ImageView>(Resource.Id.ivAddressCloseUp);
            ivAddressSearch = view.FindViewById<ImageView>(Resource.Id.ivAddressSearch);
            llAddresses  = view.FindViewById<LinearLayout>(Resource.Id.llAddresses);
            rvAddressesList = view.FindViewById<RecyclerView>(Resource.Id.rvAddressesList);
            tvNoAddressData = view.FindViewById<TextView>(Resource.Id.tvNoAddressData);
            tvNickname = view.FindViewById<TextView>(Resource.Id.tvNickname);
            searchAddressText = view.FindViewById<EditText>(Resource.Id.searchAddressText);

            llWebView = view.FindViewById<RelativeLayout>(Resource.Id.llWebView);
            rlMainLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlMainLayout);
            // Tapping anywhere on the banner row toggles the account drop-down.
            view.FindViewById<LinearLayout>(Resource.Id.llBannerlayout).Click += AccountSelector_Click;
            llAddressSelector.Click += AddressSelector_Click;
            searchAccountText.TextChanged += AccountTextChanged;
            searchAddressText.TextChanged += AddressTextChanged;
            // Order matters here. Stale selections are reset and both lists emptied first. Then
            // LoadEnergyUsageData either fills the screen at once from loaded data or starts the
            // fetch. The header is written last from Session.
            UpdateAccountAndAddressInfo();
            SetDataDictionaryData(view);
            LoadEnergyUsageData();
            DisplayAccountInContext();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Rewrites the account header on every resume, because Session may have changed while
            // the fragment was paused.
            DisplayAccountInContext();
        }

        public override void OnDestroy()
        {
            // Orientation goes back to portrait only if more than 1000 ms passed since OnCreate.
            // For example, a fragment destroyed 400 ms after creation leaves the full-sensor
            // setting in place.
            var timediff = System.DateTime.Now - timeDelay;
            if (timediff.TotalMilliseconds > 1000)
                Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;
            base.OnDestroy();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Reads the Activity's current configuration rather than newConfig to decide
            // landscape.
            var orientation = Activity.Resources.Configuration.Orientation;

            bool isLandscape = orientation == global::Android.Content.Res.Orientation.Landscape;

            ((HomePageDummyActivity)this.Activity).SetBottomNavigationVisible(!isLandscape);
        }

        #region Private methods

        /// <summary>
        /// If the previously chosen account key differs from Session.AccountId, both selections are
        /// cleared and all account-level flags are reset. Otherwise, if only the chosen address key
        /// differs from Session.SAID, the address selection is cleared and the address-level flags
        /// are reset. Both lists are emptied in every case, so the account selector ignores taps
        /// until RefreshAccountInfo fills AccountsInfo again.
        /// </summary>
        private void UpdateAccountAndAddressInfo()
        {
            if((Session.selectedAccountKey != null) && (Session.selectedAccountKey != Session.AccountId))
            {
                ClearSelectedAccount();
                ClearSelectedServiceAddress();
                UpdateDashboardAccount();
            }
            else if((Session.selectedServicAddressKey != null) && (Session.selectedServicAddressKey != Session.SAID))
            {
                ClearSelectedServiceAddress();
                UpdateDashboardAddress();
            }
            AccountsInfo.Clear();
            ServiceAddressesInfo.Clear();
        }

        private void SetDataDictionaryData(global::Android.Views.View view)
        {
            // Both no-match labels share one dictionary text.
            searchAccountText.Hint = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_SEL_HINT");
            tvNoAccountData.Text = tvNoAddressData.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_SEL_NOMATCH");
        }

        /// <summary>
        /// Inflates a new banner on each call. A null or empty path gives a red failure banner. Any
        /// other path gives a black success banner whose message opens the file when tapped. The
        /// status bar colour is changed to match the banner.
        /// </summary>
        private void ShowBanner(string filePath)
        {
            bannerView = LayoutInflater.From(Activity).Inflate(Resource.Layout.success_message_for_downlaod_file, null);

            var tvDownloadMessage = bannerView.FindViewById<TextView>(Resource.Id.tvDownload);
            if (string.IsNullOrEmpty(filePath))
            {
                // This lookup runs inside the banner layout; the id is also used by the fragment's
                // own tvError1 field, but here it resolves to a RelativeLayout in the banner.
                bannerView.FindViewById<RelativeLayout>(Resource.Id.tvError1)
                        .SetBackgroundColor(global::Android.Graphics.Color.Red);
                tvDownloadMessage.Text = "Failed to download file.";
                tvDownloadMessage.Click += async (a, b) =>
                {
                    return;
                };
                SetStatusBarColorErrorRed();
            }
            else
            {
                bannerView.FindViewById<RelativeLayout>(Resource.Id.tvError1)
                        .SetBackgroundColor(global::Android.Graphics.Color.Black);
                tvDownloadMessage.Text = Constants.Billing.BillLblDownloaded;
                tvDownloadMessage.Click += async (a, b) =>
                {
                    try
                    {
                        // Opens the downloaded file through the MAUI launcher. If opening throws,
                        // only the message is written to the console and the banner stays visible.
                        await Launcher.OpenAsync(new OpenFileRequest()
                        { File = new ReadOnlyFile(filePath) });
                        HideSuccessView();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                };
                SetStatusBarColorErrorBlack();
            }
            
            // The close icon hides the banner whether it reports success or failure.
            var ivDownload = bannerView.FindViewById<ImageView>(Resource.Id.ivNegative);
            ivDownload.Click += (a, b) =>
            {
                HideSuccessView();
            };
            // The banner is attached only when the main layout was found. Earlier banners stay in
            // the layout, and bannerView tracks only the newest one.
            if (rlMainLayout != null)
            {
                rlMainLayout.AddView(bannerView);
            }
        }

        /// <summary>
        /// Acts only on a visible banner. It sets the banner to Gone rather than removing it,
        /// restores the primary status bar colour, and nulls the reference so a second call does
        /// nothing.
        /// </summary>
        private void HideSuccessView()
        {
            if (bannerView != null && bannerView.Visibility == ViewStates.Visible)
            {
                SetPrimaryStatusBarColor();
                bannerView.Visibility = ViewStates.Gone;
                bannerView = null;
            }
        }

        private void DisplayAccountInContext()
        {
            // With a dictionary title T and account 12345 the header reads "T: 12345". A friendly
            // name "Home" adds " - Home "; an empty name clears the nickname text.
            currentAccountNum.Text = DataDictionary.GetShortSiteCoreDescription("DBD_ACCT_TITLE") + ": " + Session.accountID;
            if (!String.IsNullOrEmpty(Session.FriendlyName))
            {
                tvNickname.Text = " - " + Session.FriendlyName + " ";
            }
            else
            {
                tvNickname.Text = "";
            }
        }

        /// <summary>
        /// Rebuilds AccountsInfo from Session.accountLists and binds a new adapter with its own
        /// click handler. With one account or none, the expand arrow is hidden.
        /// </summary>
        private void RefreshAccountInfo()
        {
            AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
            if (AccountsInfo.Count <= 1)
            {
                ivAccountExpand.Visibility = ViewStates.Gone;
            }

            listadapter = new AccountListAdapter(this.Activity, AccountsInfo);
            rvAccountsList.SetAdapter(listadapter);
            listadapter.ItemClick += (sender, e) =>
            {
                // Selection is ignored while offline.
                if (IsOnline(Activity))
                {
                    // Skips the placeholder row whose value equals "No results found!", compared
                    // ignoring case.
                    if (!string.Equals(AccountsInfo[e.Position].Value, "No results found!", StringComparison.OrdinalIgnoreCase))
                    {
                        Session.accountID = AccountsInfo[e.Position].Key;
                        // Takes the text after the first '-' with leading spaces trimmed. For
                        // example, "12345 - Home" splits into "12345 " and " Home", which gives
                        // "Home"; a value with no '-' gives an empty name. Only the second split
                        // part is used, so "1 - A-B" gives "A".
                        Session.friendlyName = AccountsInfo[e.Position].Value.Contains('-')
                            ? AccountsInfo[e.Position].Value.Split('-')[1].TrimStart() : "";
                        // The analytics user id combines the user and account, e.g. "u1-12345".
                        Microsoft.AppCenter.AppCenter.SetUserId(Session.userId + "-" + Session.accountID);
                        Session.selectedAccountKey = AccountsInfo[e.Position].Key;
                        Session.personID = Utils.GetCurrentPersonId();
                        Session.UserType = Utils.GetUserTypeForCurrentAccount();
                        // Collapses both drop-downs and resets their flags so the next tap opens
                        // them again.
                        llAccounts.Visibility = ViewStates.Gone;
                        ivAccountCloseUp.Visibility = ViewStates.Gone;
                        llAddressSelector.Visibility = ViewStates.Gone;
                        ivAccountExpand.Visibility = ViewStates.Visible;
                        searchAccountText.Text = string.Empty;
                        isAccountSelectionExpanded = false;
                        isAddressSelectorExpanded = false;
                        llAddresses.Visibility = ViewStates.Gone;
                        // Clears the stored address choice before the account-level reset, which
                        // reloads everything through LoadEnergyUsageData.
                        ClearSelectedServiceAddress();
                        UpdateDashboardAccount();
                        DisplayAccountInContext();
                        listadapter.NotifyDataSetChanged();
                    }
                }
            };
        }

        /// <summary>
        /// Marks every cached dashboard call as not loaded and reopens the dismissed alerts.
        /// Because IsAccountDetailsDashboardApiLoaded becomes false, the LoadEnergyUsageData call
        /// at the end shows the loader and runs the view model command instead of reusing old data.
        /// </summary>
        private void UpdateDashboardAccount()
        {
            Session.IsCompleteAccountDetailsApiLoaded = false;
            Session.IsAccountDetailsDashboardApiLoaded = false;
            Session.IsReadPaymentScheduleApiLoaded = false;
            Session.IsCcbAlertsApiLoaded = false;
            Session.IsEstimatedChargesApiLoaded = false;
            Session.IsBillDetailsApiLoaded = false;
            Session.IsBilledUsageHistoryApiLoaded = false;
            Session.IsDailyIntervalUsageFromApiLoaded = false;
            Session.IsDailyIntervalUsageToApiLoaded = false;
            Session.IsBillingReadUsageApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestFromApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousFromApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestToApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousToApiLoaded = false;
            Session.IsGetActiveIncidentsApiLoaded = false;
            Session.IsPreferedPhnNumApiLoaded = false;
            Session.IsReadMailingAddrApiLoaded = false;
            Session.IsReadAutoPayApiLoaded = false;
            Session.IsReadPayArrangementApiLoaded = false;
            Session.IsBudgetEnrolmentApiLoaded = false;
            Session.IsBillHistoryApiLoaded = false;
            Session.IsOutageAlertClosed = false;
            Session.IsDueAmtAlertClosed = false;
            LoadEnergyUsageData();
        }

        /// <summary>
        /// Rebuilds ServiceAddressesInfo from Session.SASpDetails. With one address or none, the
        /// selector is hidden and the method returns before any adapter is created. With two or
        /// more, the selector is shown and a new adapter with its own click handler is bound.
        /// </summary>
        private void RefreshAddressInfo()
        {
            ServiceAddressesInfo = Utils.GetServiceAddressInfoForNonMtr(Session.SASpDetails);
            if(ServiceAddressesInfo.Count <= 1)
            {
                llAddressSelector.Visibility = ViewStates.Gone;
                return;
            }
            else if(ServiceAddressesInfo.Count >= 2)
            {
                llAddressSelector.Visibility = ViewStates.Visible;
                ivAddressSearch.Visibility = ViewStates.Visible;
            }

            addressListadapter = new AddressListAdapter(ServiceAddressesInfo);
            rvAddressesList.SetAdapter(addressListadapter);
            addressListadapter.ItemClick += (sender, e) =>
            {
                // Selection is ignored while offline and for the placeholder row.
                if (IsOnline(Activity))
                {
                    if (!string.Equals(ServiceAddressesInfo[e.Position].Value, "No results found!", StringComparison.OrdinalIgnoreCase))
                    {
                        Session.address = ServiceAddressesInfo[e.Position].Value;
                        Session.sAID = ServiceAddressesInfo[e.Position].Key;
                        // Runs only after Session.sAID holds the chosen key.
                        Session.premiseID = Utils.GetPremiseIDOfCurrentSAID();
                        Session.selectedServicAddress = ServiceAddressesInfo[e.Position].Value;
                        Session.selectedServicAddressKey = ServiceAddressesInfo[e.Position].Key;
                        defaultServiceAddress.Text = ServiceAddressesInfo[e.Position].Value;
                        isAddressSelectorExpanded = false;
                        ivAddressCloseUp.Visibility = ViewStates.Gone;
                        llAddresses.Visibility = ViewStates.Gone;
                        searchAddressText.Text = string.Empty;
                        ivAddressSearch.Visibility = ViewStates.Visible;
                        // Resets only the address-level flags and reloads the web view; account
                        // dashboard data is kept.
                        UpdateDashboardAddress();
                        addressListadapter.NotifyDataSetChanged();

                        // When Utils.ShouldNavigateToAgentis is true, the web-view container is
                        // hidden and the URL from Utils.GetAgentisURL opens in another app through
                        // an ACTION_VIEW intent.
                        if (Utils.ShouldNavigateToAgentis())
                        {
                            llWebView.Visibility = ViewStates.Gone;
                            var uri = global::Android.Net.Uri.Parse(Utils.GetAgentisURL());
                            var intent = new Intent(Intent.ActionView, uri);
                            StartActivity(intent);
                        }
                    }
                }
            };            
        }

        /// <summary>
        /// Clears a subset of the flags reset by UpdateDashboardAccount. Unlike the account path,
        /// it keeps IsAccountDetailsDashboardApiLoaded, so only the web view is reloaded.
        /// </summary>
        private void UpdateDashboardAddress()
        {
            Session.IsEstimatedChargesApiLoaded = false;
            Session.IsBillDetailsApiLoaded = false;
            Session.IsBilledUsageHistoryApiLoaded = false;
            Session.IsDailyIntervalUsageFromApiLoaded = false;
            Session.IsDailyIntervalUsageToApiLoaded = false;
            Session.IsBillingReadUsageApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestFromApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousFromApiLoaded = false;
            Session.IsMonthlyIntervalUsageLatestToApiLoaded = false;
            Session.IsMonthlyIntervalUsagePreviousToApiLoaded = false;
            Session.IsGetActiveIncidentsApiLoaded = false;
            Session.IsOutageAlertClosed = false;
            LoadWebView();
        }

        /// <summary>
        /// Replaces whatever occupies the llWebView container with a new LoadWebUrl fragment that
        /// holds a reference back to this fragment. Each call also adds a back-stack entry named
        /// after LoadWebUrl.
        /// </summary>
        private void LoadWebView()
        {
            try
            {
                var loadWebUrl = LoadWebUrl.NewInstance();
                loadWebUrl.UsageWrapper = this;
                loadWebUrl.ShowPage = 7;
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.llWebView, loadWebUrl);
                transaction.AddToBackStack(typeof(LoadWebUrl).Name);
                transaction.Commit();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Returns without change when detached. Otherwise it refreshes one list only when text
        /// equals one of that list's two labels; any other text does nothing.
        /// </summary>
        private void ShowList(string text)
        {
            if (Activity == null)
            {
                return;
            }

            // The non-short-circuit | evaluates both comparisons, but the result is the same as
            // with ||.
            if (text == DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCBUSSRCHSERVICEADDR") | text == Activity.GetString(Resource.String.selectAnAddress))
            {
                Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Change Address", "Click" } });
                ServiceAddressesInfo = Utils.GetServiceAddressInfoForNonMtr(Session.SASpDetails);
                // The address search box appears only for four or more addresses. This branch
                // needs addressListadapter already created by RefreshAddressInfo.
                if (ServiceAddressesInfo.Count >= 4)
                {
                    searchAddressText.Visibility = ViewStates.Visible;
                }

                addressListadapter.UpdateData(ServiceAddressesInfo);
            }
            else if (text == Activity.GetString(Resource.String.selectAnAccount) | text == DataDictionary.GetShortSiteCoreDescription("DBD_LBL_SLCTACCLBL"))
            {
                Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Change Account", "Click" } });
                AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                // For four or more accounts, the search box appears and the list is capped at 150
                // dp; at density 2.0 that is 300 pixels.
                if (AccountsInfo.Count >= 4)
                {
                    searchAccountText.Visibility = ViewStates.Visible;
                    var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)(Resources.DisplayMetrics.Density * 150));
                    rvAccountsList.LayoutParameters = layoutParams;
                }

                listadapter.UpdateData(AccountsInfo);
            }
        }

        private void ClearSelectedAccount()
        {
            Session.selectedAccountKey = null;
            Session.selectedAccountValue = null;
        }

        private void ClearSelectedServiceAddress()
        {
            Session.selectedServicAddressKey = null;
            Session.selectedServicAddress = null;
        }

        /// <summary>
        /// Ignores taps while AccountsInfo has one entry or none, including before the dashboard
        /// data has loaded. Otherwise it toggles the account panel. Closing the panel empties the
        /// search box, which runs AccountTextChanged again.
        /// </summary>
        private void AccountSelector_Click(object sender, EventArgs e)
        {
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
        /// Toggles the address panel with no count check. It can be tapped only while the selector
        /// is visible, which RefreshAddressInfo allows for two or more addresses.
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
        /// Runs on every edit of the account search box, including edits made by code. Matching is
        /// a lower-cased prefix test against the whole value or the text after the first '-'. For
        /// "12345 - Home", "ho" matches through "home", "12" matches the whole value, and "23"
        /// matches neither. An empty search keeps every entry.
        /// </summary>
        private void AccountTextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Account Search", "Click" } });
            try
            {
                AccountsInfo = new List<KeyValuePair<string, string>>();
                string searchText = searchAccountText.Text;

                if (!string.IsNullOrEmpty(searchText))
                {
                    searchText = searchText.Trim().ToLower();
                }
                else
                {
                    searchText = "";
                }
                // Reloads the full list from Session, so each edit filters all accounts rather
                // than the previous result.
                if (AccountsInfo == null || AccountsInfo.Count <= 0)
                {
                    AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                }

                var filteredData = new List<KeyValuePair<string, string>>();

                foreach (var period in AccountsInfo)
                {
                    if (period.Value != null)
                    {
                        string subString = period.Value.Contains('-') ? period.Value.Split('-')[1].TrimStart() : "";
                        if (period.Value.ToLower().StartsWith(searchText) || subString.ToLower().StartsWith(searchText))
                        {
                            filteredData.Add(period);
                        }
                    }
                }

                // With no matches, the no-match label replaces the list.
                if (filteredData.Count == 0)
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
                    // Up to three results wrap their content; more are capped at 150 dp.
                    if (filteredData.Count <= 3)
                    {
                        LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                        rvAccountsList.LayoutParameters = layoutParams;
                    }
                    else
                    {
                        var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, (int)(Resources.DisplayMetrics.Density * 150));
                        rvAccountsList.LayoutParameters = layoutParams;
                    }

                    // AccountsInfo becomes the filtered list, so click positions from the adapter
                    // index the rows that are shown.
                    AccountsInfo = filteredData;
                    listadapter.UpdateData(filteredData);
                }
            }
            catch (Exception)
            {
                // Any exception during filtering is recorded as a failed search event and the list
                // stays unchanged.
                Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Account Search", "Failed" } });
            }
        }

        /// <summary>
        /// Same flow as the account search, except that an address matches when it contains the
        /// lower-cased text anywhere. For example, "main" matches "12 Main St". An empty search
        /// keeps every address.
        /// </summary>
        private void AddressTextChanged(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Address Search", "Click" } });
            try
            {
                ServiceAddressesInfo = new List<KeyValuePair<string, string>>();
                string searchText = searchAddressText.Text;

                if (!string.IsNullOrEmpty(searchText))
                {
                    searchText = searchText.Trim().ToLower();
                }
                else
                {
                    searchText = "";
                }
                if (ServiceAddressesInfo == null || ServiceAddressesInfo.Count <= 0)
                {
                    ServiceAddressesInfo = Utils.GetServiceAddressInfoForNonMtr(Session.SASpDetails);
                }

                var filteredData = new List<KeyValuePair<string, string>>();

                foreach (var period in ServiceAddressesInfo)
                {
                    if (period.Value != null && period.Value.ToLower().Contains(searchText))
                    {
                        filteredData.Add(period);
                    }
                }

                if (filteredData.Count == 0)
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

                if (listadapter != null)
                {
                    // The filtered list replaces ServiceAddressesInfo, keeping address click
                    // positions aligned with the shown rows.
                    ServiceAddressesInfo = filteredData;
                    if (addressListadapter != null)
                    {
                        addressListadapter.UpdateData(filteredData);
                    }
                }
            }
            catch (Exception)
            {
                Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Address Search", "Failed" } });
            }
        }

        /// <summary>
        /// If the dashboard data is already loaded, it reuses it by calling the success handler
        /// directly with null arguments, which that handler never reads. Otherwise it shows the
        /// loader, hides the selector and web view, and runs the view model command. The result
        /// then arrives through the SuccessResponse collection change.
        /// </summary>
        private void LoadEnergyUsageData()
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                AccountDetailsLoaded(null, null);
                return;
            }
            else
            {
                overviewLoaderCard.Visibility = ViewStates.Visible;
                llAddressSelector.Visibility = ViewStates.Gone;
                llWebView.Visibility = ViewStates.Gone;
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }
        }

        private void AccountDetailsLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Collection changes that arrive before the loaded flag is set are ignored.
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                // Prefers the user's chosen address and falls back to the session's default
                // address.
                if (Session.selectedServicAddress != null)
                {
                    defaultServiceAddress.Text = Session.selectedServicAddress;
                }
                else
                {
                    defaultServiceAddress.Text = Session.Address;
                }

                overviewLoaderCard.Visibility = ViewStates.Gone;
                // Both lists are rebuilt here, which re-enables the selectors that
                // UpdateAccountAndAddressInfo left empty.
                RefreshAccountInfo();
                RefreshAddressInfo();
                if (Utils.ShouldNavigateToAgentis())
                {
                    llWebView.Visibility = ViewStates.Gone;

                    var uri = global::Android.Net.Uri.Parse(Utils.GetAgentisURL());
                    var intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                }
                else
                {
                    llWebView.Visibility = ViewStates.Visible;
                }

                // The web-view fragment is loaded in both branches, even when the external URL is
                // opened.
                LoadWebView();

            }
        }

        private void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Shows the dashboard error text only while ErrorResponse has entries; a change that
            // empties the collection does nothing.
            if (AccountDashboardViewModel.ErrorResponse.Count > 0)
            {
                ShowError(tvError1, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
            }
        }

        #endregion

        /// <summary>
        /// Public callback for a finished download. A null or empty path shows the failure banner;
        /// any other path shows the success banner.
        /// </summary>
        public void FileDownloaded(string filePath)
        {
            ShowBanner(filePath);
        }
    }
}
