/*
 * Runs the settings screen. It wires each settings row to the fragment it opens, and it fills a
 * card with the signed-in user's name, account number, service address, email and preferred phone.
 * It also lets the user switch account or service address from a searchable list. Two view models
 * report results by adding to success and error collections; the CollectionChanged handlers check
 * Session load flags and call ShowDetails only once both the dashboard call and the phone-number
 * call (or its failure) have finished. Picking an entry writes it into Session, clears the
 * matching load flags and starts new requests, while a one-second timer polls Session to hide the
 * loader. List data, the dashboard view model and the timer are static and shared with the global
 * Session.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments.ContactInfo;
using Garmenix.Com.Droid.Fragments.OutageAlert;
using Garmenix.Com.Droid.Fragments.Webview;
using Garmenix.Com.Droid.Activities.Home;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using System.Timers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.ContactInfo;

using Garmenix.Com.Droid.Helpers;

using Garmenix.Com.Droid.Activities;
using Newtonsoft.Json;
using Xamarin.Google.Android.Play.Core.InAppUpdate;
using Android.Runtime;
using Garmenix.Com.ViewModels.Dashboard;

namespace Garmenix.Com.Droid.Fragments.Settings
{
    /// <summary>
    /// Implements the global-layout listener so the parallax background can be sized to
    /// contentLayout once that layout has been measured.
    /// </summary>
    class SettingsFragment : BaseFragment, global::Android.Views.ViewTreeObserver.IOnGlobalLayoutListener
    {
        LinearLayout llChooseAcct, llChooseAcct1, activityHome, contentLayout, llPrivacyPolicy,
            llTermsConditions, llEndUserLicense, llLoginSecurity, llNotificationAlerts, llHelpSupport, llLoggedIn, btnLogOut, firstCard, firstCardLoader, loaderCard,
            llContactus;
        RelativeLayout reuseFragment, mainLayout, rlSelectAccount;
        private ImageView parallaxBg;
        ImageButton btnAccordianDown;
        TextView firstName, searchText, selectServiceAddress, changeAccounts, defaultServiceAddress, defaultAccountReuse, defaultAccountHeading, defaultSAReuse, tvNoData, tvEmail, tvPhone, tvUpdateContact;
        RecyclerView rvScheduledPayments;

        /// <summary>
        /// Key is used as the account ID and Value as the display text. The list is static and
        /// shared by every instance; OnViewCreated clears it and SetDataForAddressList replaces it
        /// with a fresh list.
        /// </summary>
        public static List<KeyValuePair<string, string>> AccountsInfo = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Key is stored as Session.sAID and Value as the displayed address when an entry is
        /// picked. Static like AccountsInfo, and replaced rather than edited in place.
        /// </summary>
        public static List<KeyValuePair<string, string>> ServiceAddressesInfo = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Static and recreated on each ShowLoader call; its Elapsed handler is OnTimedEvent.
        /// </summary>
        static System.Timers.Timer aTimer;

        /// <summary>
        /// Rebuilt by RefreshAccountAndAddressInfo. Its type flag (true for accounts, false for
        /// addresses) decides which branch an item click takes.
        /// </summary>
        AccountListAdapterSettings listadapter;
        /// <summary>
        /// True while the list shows accounts and false while it shows service addresses; ShowList
        /// flips it together with the adapter's type.
        /// </summary>
        public bool hasSelectedAccounts;
        /// <summary>
        /// Gives the fragment an empty Arguments bundle so callers can add keys such as
        /// "Settings_Input" before it is attached.
        /// </summary>
        public static SettingsFragment NewInstance()
        {
            var frag = new SettingsFragment { Arguments = new Bundle() };
            return frag;
        }

        private ViewModels.IdamLoginViewModel IdamViewModel { get; set; }

        private ContactInfoViewModel ContactInfoVm { get; set; }

        /// <summary>
        /// Static but recreated in every OnCreate, and each new instance gets its own handler
        /// subscriptions.
        /// </summary>
        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }

        #region Life Cycle Hooks

        /// <summary>
        /// The view models are created and subscribed here, before OnViewCreated calls
        /// CheckAndLoadData, so responses to those first requests reach the handlers below.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            IdamViewModel = new ViewModels.IdamLoginViewModel();

            AccountDashboardViewModel = new AccountDashboardViewModel();
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += AccountDetailsCollectionChanged;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += AccountDetailsErrorCollectionChanged;

            ContactInfoVm = new ContactInfoViewModel();
            ContactInfoVm.SuccessResponse.CollectionChanged += ManagePhnNumCollectionChanged;
            ContactInfoVm.ErrorResponse.CollectionChanged += ManagePhnNumErrorCollectionChanged;


        }

        /// <summary>
        /// attachToRoot is false because the fragment manager adds the returned view to the
        /// container itself.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_settings, container, false);
        }

        /// <summary>
        /// Binds every view, sets labels and click handlers, resets the list state and then starts
        /// loading. Views must be bound first because UpdateUI, ShowDetails and the handlers write
        /// to them.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.mainLayout);

            firstCardLoader = view.FindViewById<LinearLayout>(Resource.Id.llLoader);
            firstCard = view.FindViewById<LinearLayout>(Resource.Id.firstCard);
            firstName = view.FindViewById<TextView>(Resource.Id.first_name);
            rlSelectAccount = view.FindViewById<RelativeLayout>(Resource.Id.rlSelectAccount);
            loaderCard = view.FindViewById<LinearLayout>(Resource.Id.loaderCard);

            llChooseAcct = view.FindViewById<LinearLayout>(Resource.Id.llChooseAcct);
            llChooseAcct1 = view.FindViewById<LinearLayout>(Resource.Id.llChooseAcct1);
            activityHome = view.FindViewById<LinearLayout>(Resource.Id.activityHome);

            defaultServiceAddress = view.FindViewById<TextView>(Resource.Id.defaultServiceAddress);
            defaultSAReuse = view.FindViewById<TextView>(Resource.Id.defaultSAReuse);
            defaultAccountHeading = view.FindViewById<TextView>(Resource.Id.defaultAccountHeading);
            defaultAccountReuse = view.FindViewById<TextView>(Resource.Id.defaultAccountReuse);

            searchText = view.FindViewById<TextView>(Resource.Id.searchText);
            selectServiceAddress = view.FindViewById<TextView>(Resource.Id.selectServiceAddress);
            changeAccounts = view.FindViewById<TextView>(Resource.Id.changeAccounts);
            rvScheduledPayments = view.FindViewById<RecyclerView>(Resource.Id.rvsettingsList);
            reuseFragment = view.FindViewById<RelativeLayout>(Resource.Id.reuseFragment);
            btnAccordianDown = view.FindViewById<ImageButton>(Resource.Id.btnAccordianDown);
            parallaxBg = view.FindViewById<ImageView>(Resource.Id.parallaxBg);
            contentLayout = view.FindViewById<LinearLayout>(Resource.Id.content_layout);
            btnLogOut = view.FindViewById<LinearLayout>(Resource.Id.btnLogOut);
            llLoginSecurity = view.FindViewById<LinearLayout>(Resource.Id.llLoginSecurity);
            llNotificationAlerts = view.FindViewById<LinearLayout>(Resource.Id.llNotificationAlerts);
            llHelpSupport = view.FindViewById<LinearLayout>(Resource.Id.llHelpSupport);
            llContactus = view.FindViewById<LinearLayout>(Resource.Id.llContactus);
            llPrivacyPolicy = view.FindViewById<LinearLayout>(Resource.Id.llPrivacyPolicy);
            llTermsConditions = view.FindViewById<LinearLayout>(Resource.Id.llTermsConditions);
            llEndUserLicense = view.FindViewById<LinearLayout>(Resource.Id.llEndUserLicense);
            llLoggedIn = view.FindViewById<LinearLayout>(Resource.Id.llLoggedIn);

            tvNoData = view.FindViewById<TextView>(Resource.Id.tvNoData);
            tvEmail = view.FindViewById<TextView>(Resource.Id.tvEmail);
            tvPhone = view.FindViewById<TextView>(Resource.Id.tvPhone);
            tvUpdateContact = view.FindViewById<TextView>(Resource.Id.tvUpdateContact);

            // Label text comes from DataDictionary lookups by key rather than from layout
            // resources.
            searchText.Hint = DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCBUSSRCHSERVICEADDR");
            view.FindViewById<TextView>(Resource.Id.tvNotificationAlerts).Text = DataDictionary.GetShortSiteCoreDescription("ASC_LBL_NOTALRTS");
            view.FindViewById<TextView>(Resource.Id.tvOutageAlerts).Text = DataDictionary.GetShortSiteCoreDescription("ALR_LBL_OUTGALRTS");
            view.FindViewById<TextView>(Resource.Id.tvPaymentDueAlerts).Text = DataDictionary.GetShortSiteCoreDescription("ALR_LBL_PMNT_DUE");
            view.FindViewById<TextView>(Resource.Id.tvServiceAdd).Text = DataDictionary.GetShortSiteCoreDescription("SETT_SRV_ADD_LBL") + ":";
            view.FindViewById<TextView>(Resource.Id.tvContactUs).Text = DataDictionary.GetShortSiteCoreDescription("SETT_CONTACTUS_TITLE");
            tvUpdateContact.Text = DataDictionary.GetShortSiteCoreDescription("SETT_CNTCT_INFO");

            // The RecyclerView needs a layout manager before an adapter is set, or it cannot lay
            // out its items.
            var verticalLayout = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            rvScheduledPayments.SetLayoutManager(verticalLayout);

            // OnGlobalLayout removes this listener on its first call, so the background is sized
            // only once.
            contentLayout.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            selectServiceAddress.Click += ShowServiceAddressList;
            changeAccounts.Click += ShowAccountList;
            llChooseAcct.Click += AccountSelect;
            llChooseAcct1.Click += AccountSelect1;
            searchText.TextChanged += DynamicUpdateList;
            llNotificationAlerts.Click += OnAlertsOptionClicked;
            // The outage row passes a fixed type string. The payment-due row passes null, and
            // OpenNotificationAlerts then adds no type argument.
            view.FindViewById<LinearLayout>(Resource.Id.llOutageAlerts).Click += (o, s) => OpenNotificationAlerts("12");
            view.FindViewById<LinearLayout>(Resource.Id.llPaymentDueAlerts).Click += (o, s) => OpenNotificationAlerts(null);
            tvUpdateContact.Click += OnUpdateContactClicked;

            // The contact-update link stays visible only when the dictionary value is "true",
            // compared case-insensitively through ToLower.
            if (!DataDictionary.GetShortSiteCoreDescription("IS_CNT_INFO_ENABLED").ToLower().Equals("true"))
            {
                tvUpdateContact.Visibility = ViewStates.Gone;
            }

            // Opens login security with a fade transition under an unnamed back-stack entry.
            llLoginSecurity.Click += (o, s) =>
            {
                FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                Fragment mFrag = new LoginSecurityFragment();
                ft.Replace(Resource.Id.container, mFrag);
                ft.SetTransition(FragmentTransaction.TransitFragmentFade);
                ft.AddToBackStack(null);
                ft.Commit();
            };
            // Help and support needs a connection; when offline, the no-internet error shows in
            // mainLayout and nothing is pushed.
            llHelpSupport.Click += (o, s) =>
            {
                if (IsOnline(Activity))
                {
                    FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                    Fragment mFrag = FragHelpSupport.NewInstance();
                    ft.Replace(Resource.Id.container, mFrag);
                    ft.AddToBackStack(typeof(SettingsFragment).Name);
                    ft.Commit();
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
                }
            };

            // Contact us reuses the help fragment with isContactUs set. The new bundle replaces
            // whatever Arguments NewInstance gave it, and the fragment is shown through the base
            // AddFrag helper.
            llContactus.Click += (o, s) =>
            {
                if (IsOnline(Activity))
                {
                    FragmentTransaction ft = this.FragmentManager.BeginTransaction();
                    FragHelpSupport mFrag = FragHelpSupport.NewInstance();
                    Bundle mBundle = new Bundle();
                    mBundle.PutBoolean("isContactUs", true);
                    mFrag.Arguments = mBundle;
                    AddFrag(mFrag, typeof(SettingsFragment).Name);
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
                }
            };

            // ShowPage tells LoadWebUrl which page to load; this row and the terms row differ only
            // in that value.
            llPrivacyPolicy.Click += (o, s) =>
            {
                if (IsOnline(Activity))
                {
                    LoadWebUrl mFrag = LoadWebUrl.NewInstance();
                    mFrag.ShowPage = 4;
                    FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
                    mTransaction.Replace(Resource.Id.container, mFrag);
                    mTransaction.AddToBackStack(typeof(SettingsFragment).Name);
                    mTransaction.Commit();
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
                }
            };

            llTermsConditions.Click += (o, s) =>
            {
                if (IsOnline(Activity))
                {
                    LoadWebUrl mFrag = LoadWebUrl.NewInstance();
                    mFrag.ShowPage = 5;
                    FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
                    mTransaction.Replace(Resource.Id.container, mFrag);
                    mTransaction.AddToBackStack(typeof(SettingsFragment).Name);
                    mTransaction.Commit();
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
                }
            };
            // The license page opens without a connectivity check and receives its Condition value
            // in a new bundle.
            llEndUserLicense.Click += (o, s) =>
            {
                Bundle mBundle = new Bundle();
                mBundle.PutInt("Condition", 3);
                FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
                StaticPageFragment mFrag = new StaticPageFragment() { Arguments = mBundle };
                mTransaction.Replace(Resource.Id.container, mFrag);
                mTransaction.SetTransition(FragmentTransaction.TransitFragmentFade);
                mTransaction.AddToBackStack(null);
                mTransaction.Commit();
            };
            // Logout resets the navigation bar and the session, then hides the logged-in controls
            // before restarting at SplashActivity. The extras tell SplashActivity that the user
            // must log in manually and that no upgrade check is needed.
            btnLogOut.Click += (o, s) =>
            {
                ((HomePageDummyActivity)Activity).ShowLoginNavigationBar();
                Session.CurrentSession.ResetSession();

                UpdateUI(false);
                
                var intent = new Intent(Activity, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                intent.PutExtra("IsUpgradeCheckNeeded", false);
                StartActivity(intent);
            };

            // A caller can pass the ContactInfoSummary type name under "Settings_Input" to jump
            // straight to the contact screen. Arguments is set to null afterwards, so when this
            // view is rebuilt from the back stack the input is "" and no second jump happens.
            string input = Arguments != null && Arguments.ContainsKey("Settings_Input") ? Arguments.GetString("Settings_Input") : "";

            if (!TextUtils.IsEmpty(input) && input.Equals(typeof(ContactInfoSummary).Name))
            {
                OnUpdateContactClicked(null, null);
                Arguments = null;
            }

            // Starts in service-address mode. Clearing the static lists drops entries left by an
            // earlier instance until SetDataForAddressList fills them again.
            hasSelectedAccounts = false;
            AccountsInfo.Clear();
            ServiceAddressesInfo.Clear();
            UpdateUI(Session.IsSessionActive);

            // The version label shows "Version " plus the package's version name, and is hidden if
            // the package cannot be found.
            try
            {
                PackageInfo pInfo = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0);
                view.FindViewById<TextView>(Resource.Id.textView1).Visibility = ViewStates.Visible;
                ((TextView)view.FindViewById(Resource.Id.textView1)).Text = "Version " + pInfo.VersionName;
            }
            catch (PackageManager.NameNotFoundException)
            {
                view.FindViewById<TextView>(Resource.Id.textView1).Visibility = ViewStates.Gone;
            }
            // Runs last so every view used by the response handlers is already bound.
            CheckAndLoadData();
        }

        /// <summary>
        /// Fills the first card from Session and swaps the loader for the card. It is called from
        /// the dashboard, phone and phone-error handlers, whichever completes the required pair.
        /// </summary>
        private void ShowDetails()
        {
            // A single space keeps the text views non-empty when no account is set.
            defaultAccountHeading.Text = Session.AccountId != null ? GetAccountNumberStr(Session.AccountId) : " ";
            defaultAccountReuse.Text = Session.AccountId != null ? Session.AccountId : " ";
            defaultServiceAddress.Text = defaultSAReuse.Text = Session.Address;
            tvEmail.Text = Session.emailId;

            // Handle prfreed phone number
            string prefPhnNum = GetPreferedNumberStr();
            // The phone row is hidden when no primary number is cached.
            if (prefPhnNum == null)
            {
                tvPhone.Visibility = ViewStates.Gone;
            }else
            {
                tvPhone.Visibility = ViewStates.Visible;
                tvPhone.Text = prefPhnNum;
            }
            
            ShowUserName();
            RefreshAccountAndAddressInfo();
            firstCardLoader.Visibility = ViewStates.Gone;
            firstCard.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Prefixes the number with the localized label, e.g. label "Account" and "12345" gives
        /// "Account: 12345".
        /// </summary>
        private string GetAccountNumberStr(string accNum)
        {
            return DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM") + ": " + accNum;
        }

        /// <summary>
        /// Looks only at the first cached phone response and takes the first entry whose
        /// PrimaryFlag is exactly the string "true". It returns null when nothing is cached or no
        /// entry matches, otherwise the number plus the localized tag in parentheses, e.g. "12345
        /// (Preferred)".
        /// </summary>
        private string GetPreferedNumberStr()
        {

            string prefNumber = null;

            // If Prefered phn number exist then show results
            if (Session.ManagePhnNumResponseCache.Count > 0)
            {
                PhoneItem prefPhn = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(
                    o => o.PrimaryFlag == "true").FirstOrDefault();

                if (prefPhn !=  null)
                {
                    prefNumber = prefPhn.PhoneNumber;
                }
            }

            if (prefNumber == null)
            {
                return null;
            }
            else
            {
                return prefNumber + " (" + DataDictionary.GetShortSiteCoreDescription("SETT_PRFRD_LBL") + ")";
            }
        }


        /// <summary>
        /// A name stored as "Last,First" is shown as "First Last", e.g. "Doe,Jane" gives "Jane
        /// Doe". Only the first two pieces are used, and a space after the comma is kept, so "Doe,
        /// Jane" gives " Jane Doe". An empty name leaves the text unchanged.
        /// </summary>
        private void ShowUserName()
        {
            if (!string.IsNullOrEmpty(Session.FirstName))
            {
                if (Session.FirstName.Contains(","))
                {
                    string[] usernName = Session.FirstName.Split(',');
                    firstName.Text = usernName[1] + " " + usernName[0];
                }
                else
                {
                    firstName.Text = Session.FirstName;
                }
            }
        }

        /// <summary>
        /// Rebuilds both lists and creates a new adapter over the list for the current mode. The
        /// click handler captures that list reference as suggestions and indexes it by the clicked
        /// position.
        /// </summary>
        private void RefreshAccountAndAddressInfo()
        {
            SetDataForAddressList();

            List<KeyValuePair<string, string>> suggestions = hasSelectedAccounts ? AccountsInfo : ServiceAddressesInfo;
            listadapter = new AccountListAdapterSettings(Activity, suggestions);
            listadapter.type = hasSelectedAccounts;
            rvScheduledPayments.SetAdapter(listadapter);
            if (!hasSelectedAccounts)
            {
                // In address mode ShowList reapplies the address labels and hint. If the label
                // text matches neither mode, it only clears the search box.
                ShowList(selectServiceAddress.Text);
            }

            // Clicks are ignored offline (an error is shown) and on the "No results found!"
            // placeholder row. Otherwise the adapter's type picks the account branch or the
            // address branch.
            listadapter.ItemClick += (object sender, ClickEventArgs e) =>
            {
                if (IsOnline(Activity))
                {
                    if (!String.Equals(suggestions[e.Position].Value, "No results found!", StringComparison.OrdinalIgnoreCase))
                    {
                        if (listadapter.type)
                        {
                            // Hides the selection area and starts the timer that waits for the
                            // account's dashboard and payment-schedule loads.
                            ShowLoader();
                            defaultAccountHeading.Text = GetAccountNumberStr(suggestions[e.Position].Value);
                            Session.selectedAccountValue = defaultAccountReuse.Text = suggestions[e.Position].Value;

                            Session.accountID = suggestions[e.Position].Key;
                            // The friendly name is the text after the first '-', trimmed at the
                            // start, e.g. "123 - Home" gives "Home". With no dash it is "", and
                            // "1-2-3" gives "2".
                            Session.friendlyName = suggestions[e.Position].Value.Contains('-') ? suggestions[e.Position].Value.Split('-')[1].TrimStart() : "";

                            // Tags the analytics user as userId and account ID joined by '-'.
                            AppCenter.SetUserId(Session.userId + "-" + Session.accountID);
                            Session.selectedAccountKey = suggestions[e.Position].Key;

                            Session.personID = Utils.GetCurrentPersonId();
                            Session.UserType = Utils.GetUserTypeForCurrentAccount();

                            // The old service address belongs to the previous account, so it is
                            // cleared before the account-wide flags are reset and reloaded.
                            ClearSelectedServiceAddress();
                            UpdateDashboardAccount();
                        }
                        else
                        {
                            // Chained assignment: the chosen address goes to Session and to both
                            // address labels at once.
                            Session.address = defaultServiceAddress.Text = defaultSAReuse.Text = suggestions[e.Position].Value;
                            Session.sAID = suggestions[e.Position].Key;

                            // The premise ID is looked up from the current SA ID, so it must come
                            // after Session.sAID is set.
                            Session.premiseID = Utils.GetPremiseIDOfCurrentSAID();

                            Session.selectedServicAddress = suggestions[e.Position].Value;
                            Session.selectedServicAddressKey = suggestions[e.Position].Key;

                            // Whether the usage tab is enabled depends on the newly chosen service
                            // address.
                            CommonViewControls.EnableDisableUsageTab(Activity);

                            UpdateDashboardAddress();
                        }
                        // Redraws the list so the adapter can reflect the new selection.
                        listadapter.NotifyDataSetChanged();
                    }
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
                }
            };
        }

        /// <summary>
        /// Shows the logged-in section and the logout button only for an active session. When
        /// logged out, it also swaps in the logged-out background image.
        /// </summary>
        private void UpdateUI(bool IsLoggedIn)
        {
            if (IsLoggedIn)
            {
                llLoggedIn.Visibility = ViewStates.Visible;
                btnLogOut.Visibility = ViewStates.Visible;
            }
            else
            {
                llLoggedIn.Visibility = ViewStates.Gone;
                btnLogOut.Visibility = ViewStates.Gone;
                parallaxBg.SetBackgroundResource(Resource.Drawable.default_loggedout_image__register);
            }
        }
        #endregion
        #region Addres and Account records functions
        /// <summary>
        /// Replaces both static lists from Session. With at most one address and at most one
        /// account there is nothing to switch to, so the chooser stops responding to clicks and its
        /// arrow is hidden.
        /// </summary>
        private void SetDataForAddressList()
        {
            // Adding dynamic data into address suggestions
            ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
            AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);

            if (ServiceAddressesInfo.Count <= 1 && AccountsInfo.Count <= 1)
            {
                llChooseAcct.Clickable = false;
                btnAccordianDown.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Shows the loader card in place of the selection area and starts a one-second repeating
        /// timer; OnTimedEvent stops it.
        /// </summary>
        private void ShowLoader()
        {
            rlSelectAccount.Visibility = ViewStates.Gone;
            loaderCard.Visibility = ViewStates.Visible;

            aTimer = new System.Timers.Timer();

            // Set the Interval to 1 second (1000 milliseconds).
            aTimer.Interval = 1000;
            aTimer.Elapsed += OnTimedEvent;
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Timer callbacks run off the UI thread, so the view changes are posted to the main
        /// thread. The timer keeps firing every second until both Session flags are true.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded
                    && Session.IsReadPaymentScheduleApiLoaded)
            {
                aTimer.Enabled = false;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    loaderCard.Visibility = ViewStates.Gone;
                    rlSelectAccount.Visibility = ViewStates.Visible;
                });
            }
        }

        /// <summary>
        /// Clears the shown address and Session's address selection so no address from the previous
        /// account stays selected.
        /// </summary>
        private void ClearSelectedServiceAddress()
        {
            defaultServiceAddress.Text = defaultSAReuse.Text = string.Empty;
            Session.address = string.Empty;
            Session.selectedServicAddressKey = null;
            Session.selectedServicAddress = null;
        }
        /// <summary>
        /// Resets the account specific load flags and reloads the account details.
        /// </summary>
        private void UpdateDashboardAccount()
        {
            // Every account-dependent load flag is reset so that screens checking these flags
            // fetch data again for the new account.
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

            // Closed alerts are reopened so the new account's alerts are shown.
            Session.IsOutageAlertClosed = false;
            Session.IsDueAmtAlertClosed = false;

            LoadAccountDetails();
        }

        /// <summary>
        /// A smaller reset than UpdateDashboardAccount: only address-dependent flags change, so
        /// account-level data such as the payment schedule and phone number stays loaded.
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

            LoadAddressSpecificDetails();
        }

        /// <summary>
        /// Switches the list between addresses and accounts by comparing the clicked label's text.
        /// Each switch swaps the two labels' texts. In address mode, clicking changeAccounts (text
        /// "Change accounts") moves to account mode and relabels it with the service-address
        /// string; clicking it again returns to address mode. Clicking the mode's own label keeps
        /// the same mode and only refreshes it.
        /// </summary>
        private void ShowList(string text)
        {
            // Returns early once the fragment is detached, because Activity is needed for string
            // resources.
            if (Activity == null)
            {
                return;
            }
            if (text == DataDictionary.GetShortDescription("AccBusinessSearchServiceAddress") | text == Activity.GetString(Resource.String.Settings_service_address))
            {
                ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
                listadapter.ClearData(AccountsInfo);
                listadapter.UpdateData(ServiceAddressesInfo);
                searchText.Hint = DataDictionary.GetShortSiteCoreDescription("DBD_LBL_ACCBUSSRCHSERVICEADDR");
                selectServiceAddress.Text = Activity.GetString(Resource.String.Settings_select_service_address);
                changeAccounts.Text = Activity.GetString(Resource.String.Settings_Change_accounts);
                listadapter.type = hasSelectedAccounts = false;
            }
            else if (text == Activity.GetString(Resource.String.Settings_Change_accounts) | text == DataDictionary.GetShortSiteCoreDescription("DBD_LBL_SLCTACCLBL"))
            {
                AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                listadapter.ClearData(ServiceAddressesInfo);
                listadapter.UpdateData(AccountsInfo);
                searchText.Hint = "Search account";
                selectServiceAddress.Text = DataDictionary.GetShortSiteCoreDescription("DBD_LBL_SLCTACCLBL");
                changeAccounts.Text = Activity.GetString(Resource.String.Settings_service_address);
                listadapter.type = hasSelectedAccounts = true;
            }
            // Clearing the search box raises TextChanged, which runs the filter again with an
            // empty query and shows the whole list for the new mode.
            searchText.Text = string.Empty;
        }

        /// <summary>
        /// Filters the current mode's list by a case-insensitive substring match on Value, e.g.
        /// "Main" becomes "main" and matches "12 MAIN ST". An empty query matches every entry
        /// because Contains("") is true. An empty result shows tvNoData and hides the list.
        /// Exceptions are swallowed and reported only as an analytics event.
        /// </summary>
        private void OnQueryTextChange(string searchText, bool isAccountSelected)
        {
            try
            {
                if (!string.IsNullOrEmpty(searchText))
                    searchText = searchText.Trim().ToLower();
                else
                    searchText = "";

                // An empty or null list is reloaded from Session before filtering, so a search can
                // run before SetDataForAddressList has filled the lists.
                if (ServiceAddressesInfo == null || ServiceAddressesInfo.Count <= 0)
                {
                    ServiceAddressesInfo = Utils.GetServiceAddressInfoWODuplicates(Session.SASpDetails);
                }
                if (AccountsInfo == null || AccountsInfo.Count <= 0)
                {
                    AccountsInfo = Utils.GetAccountsInfo(Session.accountLists);
                }
                List<KeyValuePair<string, string>> suggestions = isAccountSelected ? AccountsInfo : ServiceAddressesInfo;
                List<KeyValuePair<string, string>> filterdList = new List<KeyValuePair<string, string>>();

                foreach (KeyValuePair<string, string> suggestion in suggestions)
                {
                    if (suggestion.Value != null && suggestion.Value.ToLower().Contains(searchText))
                    {
                        filterdList.Add(suggestion);
                    }
                }
                if (filterdList.Count == 0)
                {
                    if (tvNoData != null)
                        tvNoData.Visibility = ViewStates.Visible;
                    if (rvScheduledPayments != null)
                        rvScheduledPayments.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (tvNoData != null)
                        tvNoData.Visibility = ViewStates.Gone;
                    if (rvScheduledPayments != null)
                        rvScheduledPayments.Visibility = ViewStates.Visible;
                }

                if (listadapter != null)
                {
                    listadapter.UpdateData(filterdList);
                }
            }
            catch (Exception)
            {
                Analytics.TrackEvent("Settings", new Dictionary<string, string>()
                {
                        { "Search", "Failed" }
                });
            }
        }
        #endregion
        #region APi ddetails related methods

        /// <summary>
        /// Does nothing without an active session. The dashboard data is requested only if it is
        /// not already loaded. If the phone data is already loaded, its handler is called directly
        /// to render from the cache instead of requesting again.
        /// </summary>
        private void CheckAndLoadData()
        {
            if (!Session.IsSessionActive)
            {
                return;
            }

            if (!Session.IsAccountDetailsDashboardApiLoaded)
            {
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }

            if (Session.IsPreferedPhnNumApiLoaded)
            {
                ManagePhnNumCollectionChanged(null, null);
            }
            else
            {
                ContactInfoVm.GetPreferredPhoneNumberCommand.Execute(null);
            }
        }

        /// <summary>
        /// Starts the three account-level requests; their results arrive through the
        /// CollectionChanged handlers and Session flags.
        /// </summary>
        private void LoadAccountDetails()
        {
            AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            IdamViewModel.GetPaymentScheduleDetails();
            ContactInfoVm.GetPreferredPhoneNumberCommand.Execute(null);
        }

        /// <summary>
        /// Estimated charges are requested only for an active residential service address.
        /// Otherwise they are set to null so figures from the previous address are not shown. Bill
        /// details are requested in both cases.
        /// </summary>
        private void LoadAddressSpecificDetails()
        {
            if (Utils.IsActiveSa() && Utils.IsResidentialCustomer())
            {
                IdamViewModel.GetEstimatedCharges();
            }
            else
            {
                Session.EstimatedChargesDetails = null;
            }
            IdamViewModel.GetBillDetail();
        }

        /// <summary>
        /// Fires on any change to the success collection but acts only once the dashboard flag is
        /// set. A null Activity means the fragment is detached, so no views are touched. The card
        /// is shown here only if the phone lookup has finished or failed; otherwise the phone
        /// handler shows it later. Address-specific loads start either way.
        /// </summary>
        private void AccountDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                if (Activity == null)
                {
                    return;
                }
                CommonViewControls.EnableDisableUsageTab(Activity);
                if (Session.IsPreferedPhnNumApiLoaded || (ContactInfoVm.ErrorResponse.Count > 0) )
                {
                    ShowDetails();
                }

                LoadAddressSpecificDetails();
            }
        }

        /// <summary>
        /// Shows the dashboard error banner whenever the error collection holds any entry.
        /// </summary>
        private void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AccountDashboardViewModel.ErrorResponse.Count > 0)
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"), mainLayout);
            }
        }

        /// <summary>
        /// Needs the phone flag, a non-empty cache and the dashboard flag together, so ShowDetails
        /// runs from whichever response completes the set.
        /// </summary>
        private void ManagePhnNumCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsPreferedPhnNumApiLoaded
                && Session.ManagePhnNumResponseCache.Count > 0
                && Session.IsAccountDetailsDashboardApiLoaded)
            {
                ShowDetails();
            }
        }

        /// <summary>
        /// On a phone lookup failure the error is shown, but the card is still filled if the
        /// dashboard data is ready, so the loader does not stay up.
        /// </summary>
        private void ManagePhnNumErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ContactInfoVm.ErrorResponse.Count > 0)
            {
                ShowErrorView("Could not load prefered phone number details", mainLayout);
                if (Session.IsAccountDetailsDashboardApiLoaded)
                {
                    ShowDetails();
                }
            }
        }
        #endregion
        #region user action handlers
        /// <summary>
        /// Passes the label's current text so ShowList can tell which mode to switch to.
        /// </summary>
        private void ShowServiceAddressList(object sender, EventArgs e)
        {
            ShowList(selectServiceAddress.Text);
        }

        private void ShowAccountList(object sender, EventArgs e)
        {
            ShowList(changeAccounts.Text);
        }
        /// <summary>
        /// The first click opens the reuse panel with the current address and hides the home
        /// section. When the panel is already open, a click only makes the home section visible
        /// again.
        /// </summary>
        private void AccountSelect(object sender, EventArgs e)
        {
            if (reuseFragment.Visibility == ViewStates.Gone)
            {
                reuseFragment.Visibility = ViewStates.Visible;
                defaultSAReuse.Text = Session.Address;
                activityHome.Visibility = ViewStates.Gone;
            }
            else
            {
                activityHome.Visibility = ViewStates.Visible;
            }



        }
        /// <summary>
        /// Closes the reuse panel if open; in both cases the home section ends up visible.
        /// </summary>
        private void AccountSelect1(object sender, EventArgs e)
        {
            if (reuseFragment.Visibility == ViewStates.Visible)
            {
                reuseFragment.Visibility = ViewStates.Gone;
                activityHome.Visibility = ViewStates.Visible;
            }
            else
            {
                activityHome.Visibility = ViewStates.Visible;
            }

        }

        /// <summary>
        /// Every text change logs a search event and refilters the list in the current mode.
        /// </summary>
        private void DynamicUpdateList(object sender, TextChangedEventArgs e)
        {
            Analytics.TrackEvent("Settings", new Dictionary<string, string>()
            {
                    { "Search", "Click" }
            });
            OnQueryTextChange(searchText.Text, hasSelectedAccounts);
        }

        /// <summary>
        /// Opens the web alerts page through LoadWebUrl, with a Settings back-stack entry so Back
        /// returns here; offline, only the error is shown.
        /// </summary>
        private void OnAlertsOptionClicked(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                LoadWebUrl mFrag = LoadWebUrl.NewInstance();
                mFrag.ShowPage = 3;
                FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
                mTransaction.Replace(Resource.Id.container, mFrag);
                mTransaction.AddToBackStack(typeof(SettingsFragment).Name);
                mTransaction.Commit();
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
            }
        }

        /// <summary>
        /// Opens the alerts screen for one notification type. Without a type it manages payment-due alerts.
        /// </summary>
        private void OpenNotificationAlerts(string notificationType)
        {
            // PutString is called on Arguments directly, so NewInstance must supply a bundle. With
            // a null type no argument is added.
            FragOutageNotificationAlerts mFrag = FragOutageNotificationAlerts.NewInstance();
            if (notificationType != null)
            {
                mFrag.Arguments.PutString("ArgNotificationType", notificationType);
            }
            FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
            mTransaction.Replace(Resource.Id.container, mFrag);
            mTransaction.AddToBackStack(typeof(SettingsFragment).Name);
            mTransaction.Commit();
        }

        /// <summary>
        /// Pops the back stack once per entry counted before the loop, then pushes the contact
        /// summary with a Settings entry. When offline it skips all of this and shows the
        /// no-internet error.
        /// </summary>
        private void OnUpdateContactClicked(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                // PopBackStack only queues each pop, so the count is read once up front instead of
                // being re-read while the pops are pending.
                int backStackCount = FragmentManager.BackStackEntryCount;
                if (backStackCount > 0)
                {
                    for (int i = 1; i <= backStackCount; i++)
                    {
                        FragmentManager.PopBackStack();
                    }
                }

                ContactInfoSummary fragment = ContactInfoSummary.NewInstance();
                FragmentTransaction mTransaction = this.FragmentManager.BeginTransaction();
                mTransaction.Replace(Resource.Id.container, fragment);
                mTransaction.AddToBackStack(typeof(SettingsFragment).Name);
                mTransaction.Commit();

                return;
            }

            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), mainLayout);
        }

        #endregion
        /// <summary>
        /// Removes itself first so it runs once, using the older method name below JellyBean. It
        /// then sets the background's height to the measured height of contentLayout and requests a
        /// new layout so the background spans the content.
        /// </summary>
        public void OnGlobalLayout()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBean)
            {
                contentLayout.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
            }
            else
            {
                contentLayout.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            }
            int height = contentLayout.MeasuredHeight;
            parallaxBg.LayoutParameters.Height = height;
            parallaxBg.RequestLayout();
        }
    }
}
