/*
 * Shows the signed-in account's scheduled payments in a RecyclerView once three session-cached
 * loads are all marked done: account dashboard, complete account details and payment schedule.
 * OnCreate subscribes to collection-change events on three view models. OnCreateView builds the
 * views, then CheckAndLoadPaymentDetails either starts each missing load or calls its success
 * handler at once. Each success handler checks the Session flags, so the load that finishes last
 * is the one that calls ShowSchedulePaymentDetails, which fills the adapter from the first cached
 * schedule response and hides the loader. The nested adapter decides per row whether editing is
 * allowed and sends a tap to the autopay update screen, a Paymentus URL or the modify-payment
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Fragments.AutoPay;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.Dashboard;
using Garmenix.Com.ViewModels.PaymentUS;
using Microsoft.AppCenter.Analytics;
using static Garmenix.Com.Helpers.DataDictionary;
using static Garmenix.Com.Helpers.Utils;
using AlertDialog = Android.App.AlertDialog;


namespace Garmenix.Com.Droid.Fragments
{
    public class BillScheduleFragment : BaseFragment
    {
        BillScheduleListAdapter billScheduleAdapter;
        RecyclerView rvScheduledPayments;
        /// <summary>
        /// Static so the nested adapter, which holds no reference to the fragment, can begin
        /// fragment transactions; it is assigned in OnCreateView, so the adapter always uses the
        /// manager of the instance that most recently created its view.
        /// </summary>
        private static FragmentManager fragmentManager;
        TextView tvError;
        LinearLayout scheduledPaymentsCardLoader, llEditPayments;
        public static BillScheduleFragment NewInstance()
        {
            var frag = new BillScheduleFragment { Arguments = new Bundle() };
            return frag;
        }
        IdamLoginViewModel IdamViewModel { get; set; }

        /// <summary>
        /// Static like the dashboard model below; each OnCreate replaces both with fresh instances,
        /// and the handlers read responses through these properties rather than through the event
        /// sender.
        /// </summary>
        private static PaymentusViewModel PaymentusViewModel { get; set; }

        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            // Subscriptions are made here, before OnCreateView runs CheckAndLoadPaymentDetails, so
            // responses to loads it starts reach the handlers below.
            base.OnCreate(savedInstanceState);

            AccountDashboardViewModel = new AccountDashboardViewModel();
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += OnDashboardApiDataLoaded;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += OnAccountDashboardErrorCollectionChanged;

            IdamViewModel = new IdamLoginViewModel();
            IdamViewModel.IDAMLoginAccountChangeResponse.CollectionChanged += AccountDetailsCollectionChanged;
            IdamViewModel.AccountDetailsError.CollectionChanged += AccountDetailsErrorCollectionChanged;
            IdamViewModel.IDAMLoginPaymentScheduleResponse.CollectionChanged += OnReadPaymentScheduleApiDataLoaded;
            IdamViewModel.IDAMLoginPaymentScheduleErrorResponse.CollectionChanged += OnPaymentScheduleErrorCollectionChanged;

            PaymentusViewModel = new PaymentusViewModel();
            PaymentusViewModel.GetPaymentusUrlResponses.CollectionChanged += ModelViewPaymentusUrlCollectionChanged;
            PaymentusViewModel.errorResponse.CollectionChanged += ModelViewPaymentusUrlErrorCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.pay_prod_sibapp_core_manage_payment_schedule_fragment, container, false);

            tvError = view.FindViewById<TextView>(Resource.Id.tv_error_msg);

            rvScheduledPayments = view.FindViewById<RecyclerView>(Resource.Id.rv_scheduled_payments);

            scheduledPaymentsCardLoader = view.FindViewById<LinearLayout>(Resource.Id.ll_cardloader_scheduled_payments);

            llEditPayments = view.FindViewById<LinearLayout>(Resource.Id.ll_edit_payments);

            // Label texts are looked up by key through GetShortSiteCoreDescription rather than
            // taken from the layout.
            view.FindViewById<TextView>(Resource.Id.tv_mpc_scheduled_payments).Text = GetShortSiteCoreDescription("PAY_LBL_SCHPAYMENTS");
            view.FindViewById<TextView>(Resource.Id.tv_title).Text = GetShortSiteCoreDescription("PAY_LBL_SCHDLPAY_TITLE");

            view.FindViewById<ImageView>(Resource.Id.iv_close).SetImageResource(Resource.Drawable.aik_commons_payment_icons_close_icon);
            view.FindViewById<ImageView>(Resource.Id.iv_close).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.iv_close).Click += CloseCurrentFrag_Click;

            if (Session.UserType.Equals("AccountHolder"))
            {
                view.FindViewById<TextView>(Resource.Id.tv_title).Visibility = ViewStates.Gone;
            }

            rvScheduledPayments.HasFixedSize = true;
            // The adapter is created and assigned to the field inline; the callback lets a PMTUS
            // row hand its tap back to the fragment, which owns the dialog and the Paymentus view
            // model.
            rvScheduledPayments.SetAdapter(billScheduleAdapter = new BillScheduleListAdapter());
            billScheduleAdapter.PaymentusScheduledPaymentSelected = new Action<int>(OnPaymentusScheduledPaymentSelected);

            // Copies this fragment's manager into the static field the adapter uses for
            // navigation.
            fragmentManager = FragmentManager;

            // Must come after the adapter and views are set up, because the replay path can reach
            // ShowSchedulePaymentDetails synchronously and that method uses billScheduleAdapter,
            // tvError and the loader views.
            CheckAndLoadPaymentDetails();
            return view;
        }



        /// <summary>
        /// Checks and loads payment details.
        /// </summary>
        private void CheckAndLoadPaymentDetails()
        {
            // Each of the three blocks either starts the missing request, whose result arrives
            // through the subscribed event, or calls the matching success handler directly with
            // null arguments. This is safe because the handlers read only Session and the view
            // models, never sender or args.
            if (!Session.IsAccountDetailsDashboardApiLoaded)
            {
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }
            else
            {
                OnDashboardApiDataLoaded(null, null);
            }

            if (!Session.IsCompleteAccountDetailsApiLoaded)
            {
                IdamViewModel.GetSASPDetailsDashboard();
            }
            else
            {
                AccountDetailsCollectionChanged(null, null);
            }

            if (!Session.IsReadPaymentScheduleApiLoaded)
            {
                IdamViewModel.GetPaymentScheduleDetails();
            }
            else
            {
                OnReadPaymentScheduleApiDataLoaded(null, null);
            }
        }


        /// <summary>
        /// Runs on every change to the schedule response collection and on replay. The count is
        /// refreshed whenever a cached response exists, but the list is drawn only if the other two
        /// loads are also done; otherwise whichever of them finishes later draws it through
        /// AccountDetailsCollectionChanged.
        /// </summary>
        private void OnReadPaymentScheduleApiDataLoaded(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (Session.IsReadPaymentScheduleApiLoaded)
            {
                if (Session.PaymentScheduleResponseCache != null && Session.PaymentScheduleResponseCache.Count > 0)
                {
                    GetScheduledPaymentCount(Session.PaymentScheduleResponseCache[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails);
                }

                if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
                {
                    ShowSchedulePaymentDetails();
                }
            }
        }

        /// <summary>
        /// Only the first cached schedule response is used. A ReturnCode that is not blank still
        /// lets the list be refreshed, but also puts up a banner whose text
        /// GetScheduledPaymentsErrMsg derives from that code. For example, an empty or whitespace
        /// code shows no banner. Any exception inside the try is swallowed.
        /// </summary>
        private void ShowSchedulePaymentDetails()
        {
            if (Session.IsReadPaymentScheduleApiLoaded && Session.PaymentScheduleResponseCache.Count > 0)
            {
                string returnCode;
                bool IsScheduledPaymentsErrMsgToBeDisplayed = false;
                PaymentScheduleResponse paymentScheduleResponse = Session.PaymentScheduleResponseCache[0];
                try
                {

                    GetScheduledPaymentCount(paymentScheduleResponse.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails);

                    returnCode = paymentScheduleResponse.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.ReturnCode;
                    if (!string.IsNullOrWhiteSpace(returnCode))
                    {
                        IsScheduledPaymentsErrMsgToBeDisplayed = true;
                    }

                    List<PaymentDetail> paymentDetails = paymentScheduleResponse.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails;

                    // RefreshSet only swaps the list reference, so the NotifyDataSetChanged call
                    // after it is what makes the RecyclerView redraw.
                    billScheduleAdapter.RefreshSet(paymentDetails);
                    billScheduleAdapter.NotifyDataSetChanged();

                    if (IsScheduledPaymentsErrMsgToBeDisplayed)
                    {
                        string errorMessage = GetScheduledPaymentsErrMsg(returnCode);
                        ShowBannerView(errorMessage, Color.Black, (ViewGroup)tvError.Parent);
                    }
                }
                catch (Exception)
                {

                }
            }
            // Reached whether or not the guard passed or an exception was caught, so the loader is
            // hidden and the edit area shown even when the cache is empty.
            scheduledPaymentsCardLoader.Visibility = ViewStates.Gone;
            llEditPayments.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Only the first error in the collection is shown; the loop with an immediate break just
        /// reads the first item.
        /// </summary>
        void OnPaymentScheduleErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var paymentScheduleErrorResponse = IdamViewModel.IDAMLoginPaymentScheduleErrorResponse;
            if (paymentScheduleErrorResponse != null && paymentScheduleErrorResponse.Count >= 1)
            {
                foreach (var error in paymentScheduleErrorResponse)
                {
                    ShowError(tvError, error);
                    break;
                }
            }
        }

        /// <summary>
        /// Fires when a URL request started from the PMTUS dialog succeeds. It dismisses the
        /// loading dialog that the Allow button opened and opens the first returned URL with an
        /// ACTION_VIEW intent, which hands it to whatever app handles the URI.
        /// </summary>
        private void ModelViewPaymentusUrlCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (PaymentusViewModel.GetPaymentusUrlResponses.Count > 0)
            {
                DismissDialog();
                var uri = global::Android.Net.Uri.Parse(PaymentusViewModel.GetPaymentusUrlResponses.FirstOrDefault().PaymentusUrl);
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }

        }

        /// <summary>
        /// As with the schedule errors, only the first Paymentus error is shown in tvError.
        /// </summary>
        private void ModelViewPaymentusUrlErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var errorResponse = PaymentusViewModel.errorResponse;
            if (errorResponse.Count >= 1)
            {
                foreach (var error in errorResponse)
                {
                    ShowError(tvError, error);
                    break;
                }
            }
        }

        /// <summary>
        /// Delegates to AccountDetailsCollectionChanged, which adds the payment-schedule flag to
        /// the two checked here before drawing the list.
        /// </summary>
        private void OnDashboardApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded && Session.IsCompleteAccountDetailsApiLoaded)
            {
                AccountDetailsCollectionChanged(null, null);
            }
        }


        /// <summary>
        /// The message comes from a fixed text key, not from the error response itself.
        /// </summary>
        private void OnAccountDashboardErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (AccountDashboardViewModel == null)
                return;

            var accountDashboardErrorResponses = AccountDashboardViewModel.ErrorResponse;
            if (accountDashboardErrorResponses != null && accountDashboardErrorResponses.Count >= 1)
            {
                ShowError(tvError, GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
            }
        }

        /// <summary>
        /// The gate that draws the list only when all three Session load flags are set. It is
        /// reached from the account-details event, from the dashboard handler and from the replay
        /// in CheckAndLoadPaymentDetails.
        /// </summary>
        void AccountDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded && Session.IsReadPaymentScheduleApiLoaded)
            {
                ShowSchedulePaymentDetails();
            }
        }

        /// <summary>
        /// Shows a fixed English message rather than text looked up by key, whatever error arrived.
        /// </summary>
        void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var accountDetailError = IdamViewModel.AccountDetailsError;
            if (accountDetailError != null && accountDetailError.Count >= 1)
            {
                ShowError(tvError, "Failed to load some account details. Please try again.");
            }
        }

        /// <summary>
        /// This method closes and gets back to the current fragment
        /// </summary>
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {


            // Pops the top back-stack entry, returning to the screen that opened this one.
            FragmentManager.PopBackStack();
        }

        void OnPaymentusScheduledPaymentSelected(int pos)
        {
            // Offline taps show the no-internet error and never open the dialog.
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Payment", new Dictionary<string, string> {
                { "Edit PaymentUS Scheduled Payment", "Click" } });

                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetTitle(GetShortSiteCoreDescription("PAY_LBL_RED_TITLE"));
                alert.SetMessage(GetShortSiteCoreDescription("PAY_LBL_RED_PAYUS_EDIT_SCHEDULE"));
                alert.SetPositiveButton(GetShortSiteCoreDescription("PAY_LBL_ALLOW"), (senderAlert, args) =>
                {
                    ShowLoading(Activity);
                    // Loading stays visible until ModelViewPaymentusUrlCollectionChanged dismisses
                    // it. Note that ModelViewPaymentusUrlErrorCollectionChanged only shows the
                    // error and does not dismiss it.
                    PaymentusViewModel.GetPaymentusUrlCommand.Execute("S");
                });
                alert.SetNegativeButton(GetShortSiteCoreDescription("PAY_LBL_CNCL"), (senderAlert, args) =>
                {
                });
                alert.Show();
            }
            else
            {
                ShowError(tvError, GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }       




        /// <summary>
        /// Also acts as the click listener for every row's edit area, so one OnClick serves all
        /// rows and reads the row position from the view's Tag.
        /// </summary>
        class BillScheduleListAdapter : BaseRecycleViewAdapter, View.IOnClickListener
        {
            /// <summary>
            /// Replaced by reference in RefreshSet; ItemCount and both bind and click index into
            /// whichever list was last set.
            /// </summary>
            List<PaymentDetail> paymentDetails;
            public Action<int> PaymentusScheduledPaymentSelected;
            public BillScheduleListAdapter()
            {
                paymentDetails = new List<PaymentDetail>();
            }

            public void RefreshSet(List<PaymentDetail> paymentDetails)
            {
                this.paymentDetails = paymentDetails;
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.account_prod_sibapp_core_manage_payment_schedule_item, parent, false);
                return new SchedulesViewHolder(view);
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Rows are recycled, so the scheduled label is reset here on every bind before the
                // autopay branch may override it.
                PaymentDetail pd = paymentDetails[position];
                SchedulesViewHolder vh = holder as SchedulesViewHolder;
                vh.paymentScheduledLblTv.Text = GetShortSiteCoreDescription("PAY_LBL_SCHEDULED") + " ";

                vh.amountLblTv.Text = GetShortSiteCoreDescription("PAY_LBL_AMOUNT") + " ";
                // The amount string is shown as stored, with only a dollar sign prefixed.
                vh.amountTv.Text = "$" + pd.PaymentAmount;

                // Converts a year-month-day string into month/day/year display form.
                vh.billDueDateTv.Text = DateFormatUtils.FormatDate(pd.PaymentDate, "yyyy-MM-dd", "MM/dd/yyyy");

                // Row classification, checked in this order. Source matched as CCB in any letter
                // case with a 12-character ReferenceId counts as an autopay schedule. Otherwise a
                // WebUserId equal to the session user name, ignoring case, counts as "by you".
                // Then Source exactly "PMTUS", matched case-sensitively, counts as "by other" with
                // no arrow. For example, Source "ccb" with a 12-character id takes the first
                // branch and shows the arrow only when autopay is enabled and the user is an
                // account holder or has the "Full Access" role.
                if (pd.Source.ToUpper().Equals("CCB") && pd.ReferenceId.Length == 12)
                {
                    vh.paymentScheduledLblTv.Text = GetShortSiteCoreDescription("PAY_LBL_AUTOPAY_SCHEDULED") + " ";
                    vh.SchedulerIdentifier.Visibility = ViewStates.Gone;
                    if (Session.UserType.Equals("AccountHolder") && Session.IsAutoPaySetupAndEnabled == true)
                    {
                        vh.RightArrow.Visibility = ViewStates.Visible;
                    }
                    else if (Session.Role.Equals("Full Access") && Session.IsAutoPaySetupAndEnabled == true)
                    {
                        vh.RightArrow.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        vh.RightArrow.Visibility = ViewStates.Gone;
                    }
                }
                else if (pd.WebUserId != null && Session.UserName.ToLower().Equals(pd.WebUserId.ToLower()))
                {
                    vh.SchedulerIdentifier.Text = GetShortSiteCoreDescription("PAY_LBL_BY_YOU");
                    vh.RightArrow.Visibility = ViewStates.Visible;
                }
                else if (pd.Source.Equals("PMTUS"))
                {
                    vh.SchedulerIdentifier.Text = GetShortSiteCoreDescription("PAY_LBL_BY_OTHER");
                    vh.RightArrow.Visibility = ViewStates.Gone;
                }
                else if (Session.UserType.Equals("AccountHolder"))
                {
                    vh.SchedulerIdentifier.Text = GetShortSiteCoreDescription("PAY_LBL_BY_OTHER");
                    vh.RightArrow.Visibility = ViewStates.Visible;
                }
                else
                {
                    vh.SchedulerIdentifier.Text = GetShortSiteCoreDescription("PAY_LBL_BY_OTHER");
                    vh.RightArrow.Visibility = ViewStates.Gone;
                }

                // Storing the bind-time position in Tag is how OnClick finds the payment; it
                // reflects the position as of the most recent bind of this holder.
                vh.llEdit.Tag = position;
                vh.llEdit.SetOnClickListener(this);
            }

            /// <summary>
            /// Repeats the same classification as OnBindViewHolder to compute showEditButton, so a
            /// tap does something only on rows that show the arrow. Any change to one
            /// classification has to be mirrored in the other to keep the arrow and tap behaviour
            /// consistent.
            /// </summary>
            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.ll_edit)
                {
                    int position = (int)v.Tag;
                    bool showEditButton = false;
                    bool isGARMENIXScheduler = false;
                    if (paymentDetails[position].Source.ToUpper().Equals("CCB") && paymentDetails[position].ReferenceId.Length == 12)
                    {
                        isGARMENIXScheduler = true;
                        if (Session.UserType.Equals("AccountHolder") && Session.IsAutoPaySetupAndEnabled == true)
                        {
                            showEditButton = true;
                        }
                        else if (Session.Role.Equals("Full Access") && Session.IsAutoPaySetupAndEnabled == true)
                        {
                            showEditButton = true;
                        }
                        else
                        {
                            showEditButton = false;
                        }
                    }
                    else if (paymentDetails[position].WebUserId != null && Session.UserName.ToLower().Equals(paymentDetails[position].WebUserId.ToLower()))
                    {
                        showEditButton = true;
                    }
                    else if (paymentDetails[position].Source.Equals("PMTUS"))
                    {
                        showEditButton = false;
                    }
                    else if (Session.UserType.Equals("AccountHolder"))
                    {
                        showEditButton = true;
                    }
                    else
                    {
                        showEditButton = false;
                    }



                    if (!showEditButton)
                    {
                        return;
                    }
                    // Autopay schedules replace the container's content with the autopay update
                    // screen. PMTUS rows go back to the fragment through the callback. Every other
                    // editable row goes to the modify screen.
                    if (isGARMENIXScheduler)
                    {
                        var nextFragment = UpdateAutoPaySetupFragment.NewInstance();
                        FragmentTransaction ft = fragmentManager.BeginTransaction();
                        ft.Replace(Resource.Id.fl_home_frag_container, nextFragment);
                        ft.AddToBackStack(null);
                        ft.Commit();

                    }
                    else if (paymentDetails[position].Source.Equals("PMTUS"))
                    {
                        PaymentusScheduledPaymentSelected(position);
                    }
                    else
                    {
                        HandleGarmenixScheduledTransaction(position);
                    }
                }
            }

            /// <summary>
            /// Copies the selected payment's reference, bank account and routing numbers, amount,
            /// date and type into arguments for BillPaymentModifyFragment; PaymentType is stored
            /// under the key BankAccountType.
            /// </summary>
            void HandleGarmenixScheduledTransaction(int position)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("ReferenceId", paymentDetails[position].ReferenceId);
                bundle.PutString("AccountNo", paymentDetails[position].BankAccountInfo.AccountNumber);
                bundle.PutString("RoutingNo", paymentDetails[position].BankAccountInfo.RoutingNumber);
                bundle.PutString("PaymentAmount", paymentDetails[position].PaymentAmount);
                bundle.PutString("PaymentDate", paymentDetails[position].PaymentDate);
                bundle.PutString("BankAccountType", paymentDetails[position].PaymentType);

                BillPaymentModifyFragment nextFragment = BillPaymentModifyFragment.NewInstance();
                nextFragment.Arguments = bundle;

                // Uses Add rather than the Replace used for autopay, so this schedule screen stays
                // beneath the modify screen; the back-stack entry is named after
                // BillPaymentFragment's type.
                fragmentManager.BeginTransaction().Add(Resource.Id.fl_home_frag_container, nextFragment).AddToBackStack(typeof(BillPaymentFragment).Name).Commit();
            }

            public override int ItemCount
            {
                get
                {
                    // Reads the current list reference, so the count changes only after RefreshSet
                    // followed by a notify call.
                    return paymentDetails.Count;
                }
            }
        }

        /// <summary>
        /// Holds the row's child views, looked up once when the row layout is inflated and then
        /// reused on every bind.
        /// </summary>
        public class SchedulesViewHolder : RecyclerView.ViewHolder
        {
            public TextView amountLblTv { get; set; }
            public TextView paymentScheduledLblTv { get; set; }
            public TextView amountTv { get; set; }
            public TextView billDueDateTv { get; set; }
            public TextView SchedulerIdentifier { get; set; }
            public LinearLayout RightArrow { get; set; }
            public LinearLayout llEdit { get; set; }

            public SchedulesViewHolder(View view) : base(view)
            {
                    amountLblTv = view.FindViewById<TextView>(Resource.Id.tv_amt);
                    paymentScheduledLblTv = view.FindViewById<TextView>(Resource.Id.tv_paymentScheduledLbl);
                    amountTv = view.FindViewById<TextView>(Resource.Id.tv_amountTv);
                    billDueDateTv = view.FindViewById<TextView>(Resource.Id.tv_billDueDateTV);
                    SchedulerIdentifier = view.FindViewById<TextView>(Resource.Id.tv_schedulerIdentifier_TV);
                    RightArrow = view.FindViewById<LinearLayout>(Resource.Id.ll_right_arrow);
                    llEdit = view.FindViewById<LinearLayout>(Resource.Id.ll_edit);
             
            }
        }
    }
}
