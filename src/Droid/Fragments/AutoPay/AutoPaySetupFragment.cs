/*
 * Lets the user set up or update AutoPay through a tab strip that always has two account tabs,
 * plus a third payment tab when not in update mode. Each account tab loads a child enrollment
 * fragment into its own frame layout. The launch flags in Arguments are read in OnViewCreated and
 * decide which tabs exist and which one opens first, and they are copied into every child
 * fragment. The Allow button asks a shared static view model for a URL. That model's response
 * collection opens the URL in a browser, and its error collection fills the error text. The
 * IAutoPayHelper given to SetCallback is handed to the children and told about updates.
 */
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.ViewModels.PaymentUS;
using Garmenix.Com.Droid.Activities.Home;
using System.Linq;
using static Garmenix.Com.Helpers.DataDictionary;
using System;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Tabs;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace Garmenix.Com.Droid.Fragments.AutoPay
{
    /// <summary>
    /// Each child form receives this instance through SetFragmentCallback, so the child can call
    /// ShowErrorMessage and DismissErrorMsg here.
    /// </summary>
    public class AutoPaySetupFragment : BaseFragment, IAutoPayErrorMessage
    {
        /// <summary>
        /// tvError and tvError1 are both bound to Resource.Id.tvError, so they point at the same
        /// view.
        /// </summary>
        private TextView tvError;
        private TextView checkingTabTitle;
        private TextView savingTabTitle;
        /// <summary>
        /// paymentTabTitle and paymentTabSubTitle are assigned only when the payment tab is built
        /// (not update mode); in update mode they stay null, so every use is guarded by
        /// isUpdateAutoPay or sits in the tab-2 branch, which exists only then.
        /// </summary>
        private TextView paymentTabTitle;
        private TextView paymentTabSubTitle;
        private TextView alertTitle;
        private TextView alertSubTitle;
        private ImageView checkingTabIcon;
        private ImageView savingTabIcon;
        private Button btnCancel;
        private Button btnAllow;
        private FrameLayout checkingFrameLayout;
        private FrameLayout savingFrameLayout;
        private FrameLayout paymentFrameLayout;
        private TabLayout tabLayout;
        private TextView tvError1;
        /// <summary>
        /// Null until SetCallback runs. It is checked before direct calls here but passed to the
        /// children as it is, so a null value reaches them if SetCallback comes after
        /// OnViewCreated.
        /// </summary>
        private IAutoPayHelper viewCallback;
        private bool isUpdateAutoPay;
        private bool isSwitchToBank;
        private bool isFromDashboard;
        /// <summary>
        /// In update mode the value "37" makes the second tab open first; any other value, null
        /// included, opens the first tab.
        /// </summary>
        private string existingPaymentType;
        #region methods
        /// <summary>
        /// Arguments starts empty; callers add the flag keys. A missing boolean reads as false and
        /// a missing string as null in OnViewCreated.
        /// </summary>
        public static AutoPaySetupFragment NewInstance()
        {
            var fragment = new AutoPaySetupFragment { Arguments = new Bundle() };
            return fragment;
        }
        #endregion
        
        /// <summary>
        /// Static, so one model is shared by every instance of this fragment; each OnCreate
        /// replaces it, and OnDestroy detaches from whichever model it holds at that moment.
        /// </summary>
        private static PaymentusViewModel PaymentusViewModel
        {
            get;
            set;
        }       

        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            PaymentusViewModel = new PaymentusViewModel();
            // The URL result and the errors arrive as collection changes, not return values, so
            // both handlers must be attached before BtnAllow_Click executes the command.
            PaymentusViewModel.GetPaymentusUrlResponses.CollectionChanged += GetPaymentusAutoPayUrlCollectionChanged;
            PaymentusViewModel.errorResponse.CollectionChanged += GetPaymentusAutoPayUrlErrorCollectionChanged;
        }

        public override void OnDestroy()
        {
            // Detaching here stops the view model from calling into a fragment whose views are
            // gone.
            PaymentusViewModel.GetPaymentusUrlResponses.CollectionChanged -= GetPaymentusAutoPayUrlCollectionChanged;
            PaymentusViewModel.errorResponse.CollectionChanged -= GetPaymentusAutoPayUrlErrorCollectionChanged;
            base.OnDestroy();
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_auto_pay_setup, container, false);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            checkingFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.checking_frame_layout);
            savingFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.saving_frame_layout);
            paymentFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.pay_frame_layout);

            alertTitle = view.FindViewById<TextView>(Resource.Id.alert_title);
            alertSubTitle = view.FindViewById<TextView>(Resource.Id.alert_subtitle);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            btnCancel = view.FindViewById<Button>(Resource.Id.btn_cancel);
            btnAllow = view.FindViewById<Button>(Resource.Id.btn_allow);

            var btnClose = view.FindViewById<ImageView>(Resource.Id.btnClose);
            btnClose.Visibility = ViewStates.Gone;

            tvError1 = view.FindViewById<TextView>(Resource.Id.tvError);

            // The flags are read only here, so they must be in Arguments before the view is
            // created; changing them later has no effect on the tabs.
            isUpdateAutoPay = Arguments.GetBoolean("isUpdateAutoPay");
            isFromDashboard = Arguments.GetBoolean("isFromDashboard");
            existingPaymentType = Arguments.GetString("existingPaymentType");
            isSwitchToBank = Arguments.GetBoolean("isSwitchToBank");

            // The payment tab is not created in update mode either (see SetupTabs), so its frame
            // is hidden to match.
            if(isUpdateAutoPay)
            {
                paymentFrameLayout.Visibility = ViewStates.Gone;
            }

            // SetupTabs must run before either Select method, because it assigns the icon and
            // title fields those methods recolor.
            SetupTabs(view);

            SetSitecoreLabels(view);

            // Example: isUpdateAutoPay true and existingPaymentType "37" select tab 1 and load the
            // saving form; "37" without update mode, or any other value, falls to the first tab.
            if (isUpdateAutoPay && !string.IsNullOrEmpty(existingPaymentType) && existingPaymentType == "37")
            {
                tabLayout.GetTabAt(1).Select();
                SelectSecondTab();
            }
            else
            {
                SelectFirstTab();
            }

            // The handler is attached only after the initial selection, so Select() above does not
            // also fire OnTabSelected; the first form is loaded once, by the direct call.
            tabLayout.TabSelected += OnTabSelected;

            btnCancel.Click += BtnCancel_Click;
            btnAllow.Click += BtnAllow_Click;
        }
        public override void OnResume()
        {
            base.OnResume();
            // The cast throws if the fragment is hosted by any other activity type.
            var homepage = (HomePageDummyActivity)Activity;
            homepage.SetSelectedMenu(1);
        }
        /// <summary>
        /// Positions 0 and 1 reload a child form; position 2 exists only outside update mode, loads
        /// no child and just shows the payment frame and clears the error.
        /// </summary>
        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            switch (e.Tab.Position)
            {
                case 0:

                    SelectFirstTab();
                    break;

                case 1:
                    SelectSecondTab();
                    break;

                case 2:

                    checkingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_left_white);
                    savingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_middle);
                    checkingTabTitle.SetTextColor(Color.ParseColor("#212121"));
                    savingTabTitle.SetTextColor(Color.ParseColor("#212121"));
                    paymentTabTitle.SetTextColor(Color.White);
                    paymentTabSubTitle.SetTextColor(Color.White);

                    checkingFrameLayout.Visibility = ViewStates.Gone;
                    savingFrameLayout.Visibility = ViewStates.Gone;
                    paymentFrameLayout.Visibility = ViewStates.Visible;

                    DismissErrorMsg();
                    break;
            }
        }
       
        /// <summary>
        /// The result is not returned here: the loading dialog stays up until
        /// GetPaymentusAutoPayUrlCollectionChanged receives a response and dismisses it. Offline,
        /// only the no-internet text is shown and no request is made.
        /// </summary>
        private void BtnAllow_Click(object sender, EventArgs e)
        {
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Manage AutoPay with PaymentUS", "Click" } });
                ShowLoading(Activity);
                PaymentusViewModel.GetPaymentusUrlCommand.Execute("E");
            }
            else
            {
                ShowError(tvError,GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        /// <summary>
        /// The callback re-checks AutoPay state before the bill-pay fragment replaces the root
        /// frame. The transaction is on the back stack, so Back returns here. With isSwitchToBank,
        /// UpdateAutoPaySetupFragment is added on top under the BillPaymentFragment name.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (viewCallback != null)
            {
                viewCallback.CheckAndUpdateAutoPayDetails();
            }
            Fragment billPayFragment = new BillPaymentFragment();

            var fragmentTransaction = FragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.fragment_pay_bill_root_frame_layout, billPayFragment);
            fragmentTransaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            fragmentTransaction.AddToBackStack(null);
            fragmentTransaction.Commit();

            if (isSwitchToBank)
            {
                AddFrag(UpdateAutoPaySetupFragment.NewInstance(), nameof(BillPaymentFragment));
            }
        }

        /// <summary>
        /// All tabs inflate the same header layout separately, so each has its own copies of the
        /// icon, title and ll_non_selected_parent TextView. The two account tabs hide that
        /// TextView; the payment tab hides the icon and uses the TextView as a subtitle.
        /// </summary>
        private void SetupTabs(View view)
        {
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.tab_layout);

            // Inflated with a null root because SetCustomView attaches it to the tab, not to a
            // parent here.
            var classicView = base.LayoutInflater.Inflate(Resource.Layout.header_evs_auto_pay_first, null);

            var checkingTab = tabLayout.NewTab();

            var llCheckingTab = classicView.FindViewById<TextView>(Resource.Id.ll_non_selected_parent);
            llCheckingTab.Visibility = ViewStates.Gone;

            checkingTabIcon = classicView.FindViewById<ImageView>(Resource.Id.non_selected_image_btn);
            checkingTabTitle = classicView.FindViewById<TextView>(Resource.Id.non_selected_Title);
            checkingTabTitle.Text = GetShortSiteCoreDescription("AUTO_CHKNG_TAB_TITLE");
            checkingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_left_blue);

            tabLayout.AddTab(checkingTab.SetCustomView(classicView));

            var savingsView = LayoutInflater.Inflate(Resource.Layout.header_evs_auto_pay_first, null);

            var savingTab = tabLayout.NewTab();

            var llSavingTab = savingsView.FindViewById<TextView>(Resource.Id.ll_non_selected_parent);
            llSavingTab.Visibility = ViewStates.Gone;

            savingTabIcon = savingsView.FindViewById<ImageView>(Resource.Id.non_selected_image_btn);
            savingTabTitle = savingsView.FindViewById<TextView>(Resource.Id.non_selected_Title);
            savingTabTitle.Text = GetShortSiteCoreDescription("AUTO_SVNG_TAB_TITLE");
            savingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_middle);

            tabLayout.AddTab(savingTab.SetCustomView(savingsView));

            if (!isUpdateAutoPay)
            {
                var payView = LayoutInflater.Inflate(Resource.Layout.header_evs_auto_pay_first, null);

                var payTab = tabLayout.NewTab();

                var llPayTab = payView.FindViewById<ImageView>(Resource.Id.non_selected_image_btn);
                llPayTab.Visibility = ViewStates.Gone;

                paymentTabTitle = payView.FindViewById<TextView>(Resource.Id.non_selected_Title);
                paymentTabSubTitle = payView.FindViewById<TextView>(Resource.Id.ll_non_selected_parent);

                paymentTabTitle.Text = GetShortSiteCoreDescription("AUTO_CARD_TAB_TITLE");
                paymentTabSubTitle.Text = GetShortSiteCoreDescription("AUTO_CARD_TAB_DESC");

                tabLayout.AddTab(payTab.SetCustomView(payView));

                // Both the custom view and the tab view are asked to re-measure, so the two-line
                // title and subtitle get their space.
                payTab.CustomView.RequestLayout();
                payTab.View.RequestLayout();
            }
            else
            {
                // Update mode has only two tabs, and the top and bottom line views are shown on
                // both, drawing borders that the three-tab layout does not use.
                var bottomLineTab1 = classicView.FindViewById<View>(Resource.Id.non_selected_bottom_View);
                var topLineTab1 = classicView.FindViewById<View>(Resource.Id.non_selected_top_View);

                var bottomLineTab2 = savingsView.FindViewById<View>(Resource.Id.non_selected_bottom_View);
                var topLineTab2 = savingsView.FindViewById<View>(Resource.Id.non_selected_top_View);

                bottomLineTab1.Visibility = ViewStates.Visible;
                topLineTab1.Visibility = ViewStates.Visible;

                bottomLineTab2.Visibility = ViewStates.Visible;
                topLineTab2.Visibility = ViewStates.Visible;
            }

            tabLayout.RequestLayout();
        }

        /// <summary>
        /// Enroll mode sets the title, the alert texts and both button texts, then returns; update
        /// mode sets only the title, so the alert and buttons keep whatever text the layout gives
        /// them.
        /// </summary>
        private void SetSitecoreLabels(View view)
        {
            
            if (!isUpdateAutoPay)
            {
                var enrollTitle = view.FindViewById<TextView>(Resource.Id.title);
                enrollTitle.Text = GetShortSiteCoreDescription("AUTO_ENROLL_TITLE");
                alertTitle.Text = GetShortSiteCoreDescription("PAY_LBL_RED_TITLE");
                alertSubTitle.Text = GetShortSiteCoreDescription("PAY_LBL_RED_PAYUS");
                btnCancel.Text = GetShortSiteCoreDescription("PAY_LBL_CNCL");
                btnAllow.Text = GetShortSiteCoreDescription("PAY_LBL_ALLOW");

                return;
            }

            var updateTitle = view.FindViewById<TextView>(Resource.Id.title);
            updateTitle.Text = GetShortSiteCoreDescription("AUTO_UPDT_UPDTBANK");
        }

        /// <summary>
        /// Highlights tab 0, resets the payment tab colors only when that tab exists, then builds a
        /// new checking form with the three flags and both callbacks and swaps it into the checking
        /// frame. The form gets viewCallback's value at this moment.
        /// </summary>
        private void SelectFirstTab()
        {
            checkingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_left_blue);
            savingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_middle);

            checkingTabTitle.SetTextColor(Color.White);
            savingTabTitle.SetTextColor(Color.ParseColor("#212121"));
            if (!isUpdateAutoPay)
            {
                paymentTabTitle.SetTextColor(Color.ParseColor("#212121"));
                paymentTabSubTitle.SetTextColor(Color.ParseColor("#717073"));
                paymentFrameLayout.Visibility = ViewStates.Gone;
            }

            checkingFrameLayout.Visibility = ViewStates.Visible;
            savingFrameLayout.Visibility = ViewStates.Gone;

            EnrollCheckingAccount view = EnrollCheckingAccount.NewInstance();
            view.SetParentCallback(viewCallback);
            var args = new Bundle();
            args.PutBoolean("isUpdateAutoPay", isUpdateAutoPay);
            args.PutBoolean("isFromDashboard", isFromDashboard);
            args.PutBoolean("isSwitchToBank", isSwitchToBank);
            view.Arguments = args;
            view.SetFragmentCallback(this);

            // AddToBackStack here and in SelectSecondTab means each tab switch adds one back-stack
            // entry, and OnBackPressed pops the latest one.
            var fragmentTransaction = FragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.checking_frame_layout, view);
            fragmentTransaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            fragmentTransaction.AddToBackStack(null);
            fragmentTransaction.Commit();
        }

        /// <summary>
        /// Mirrors SelectFirstTab for tab 1 and the saving frame, and also clears any error text
        /// before the saving form is loaded.
        /// </summary>
        private void SelectSecondTab()
        {
            checkingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_left_white);
            savingTabIcon.SetBackgroundResource(Resource.Drawable.evs_auto_pay_tab_middle_blue);

            checkingTabTitle.SetTextColor(Color.ParseColor("#212121"));
            savingTabTitle.SetTextColor(Color.White);

            if (!isUpdateAutoPay)
            {
                paymentTabTitle.SetTextColor(Color.ParseColor("#212121"));
                paymentTabSubTitle.SetTextColor(Color.ParseColor("#717073"));
                paymentFrameLayout.Visibility = ViewStates.Gone;
            }

            checkingFrameLayout.Visibility = ViewStates.Gone;
            savingFrameLayout.Visibility = ViewStates.Visible;

            DismissErrorMsg();

            EnrollSavingAccount view = EnrollSavingAccount.NewInstance();
            view.SetParentCallback(viewCallback);
            var args = new Bundle();
            args.PutBoolean("isUpdateAutoPay", isUpdateAutoPay);
            args.PutBoolean("isFromDashboard", isFromDashboard);
            args.PutBoolean("isSwitchToBank", isSwitchToBank);
            view.Arguments = args;
            view.SetFragmentCallback(this);

            var fragmentTransaction = FragmentManager.BeginTransaction();
            fragmentTransaction.Replace(Resource.Id.saving_frame_layout, view);
            fragmentTransaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            fragmentTransaction.AddToBackStack(null);
            fragmentTransaction.Commit();
        }

        /// <summary>
        /// Any change fires this, including a clear; the Count check ignores a change that leaves
        /// the collection empty. The three Session flags are reset so those APIs load again, the
        /// callback is told AutoPay changed, and the first response's URL opens through an
        /// ACTION_VIEW intent before the loading dialog closes.
        /// </summary>
        private void GetPaymentusAutoPayUrlCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (PaymentusViewModel.GetPaymentusUrlResponses.Count > 0)
            {
                Session.IsAccountDetailsDashboardApiLoaded = false;
                Session.IsReadPaymentScheduleApiLoaded = false;
                Session.IsReadAutoPayApiLoaded = false;

                if (viewCallback != null)
                {
                    viewCallback.UpdateAutoPayDetails(true);
                }

                Android.Net.Uri urlText = Android.Net.Uri.Parse(PaymentusViewModel.GetPaymentusUrlResponses.FirstOrDefault().PaymentusUrl);
                Intent launchBrowser = new Intent(Intent.ActionView, urlText);
                StartActivity(launchBrowser);

                DismissDialog();
            }
        }

        /// <summary>
        /// The loop returns after its first pass, so only the first error in the collection is
        /// shown; a null or empty collection shows nothing.
        /// </summary>
        private void GetPaymentusAutoPayUrlErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var response = PaymentusViewModel.errorResponse;
            if (response != null && response.Count >= 1)
            {
                foreach (var error in response)
                {
                    ShowError(tvError, error);
                    return;
                }
            }
        }

        public void ShowErrorMessage(string message)
        {
            // tvError1 is the same view as tvError, so child errors and view-model errors share
            // one text field.
            ShowError(tvError1, message);
        }

        public void DismissErrorMsg()
        {
            HideErrorView();
        }

        /// <summary>
        /// Pops one back-stack entry, which may be a child form added by a tab switch rather than
        /// this fragment.
        /// </summary>
        public void OnBackPressed()
        {
            DismissDialog();
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Must be called before OnViewCreated for the first child form to receive a non-null
        /// callback.
        /// </summary>
        public void SetCallback(IAutoPayHelper viewCallback)
        {
            this.viewCallback = viewCallback;
        }
    }
}
