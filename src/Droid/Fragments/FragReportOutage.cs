/*
 * Collects a contact phone number for an outage report at the session's address, submits it
 * through ReportOutageViewModel, and opens the confirmation screen when the response arrives.
 * OnViewCreated creates a fresh view model, prefills address and phone from an active session, and
 * keeps the submit button enabled only while the phone field has text. Submit validates the input,
 * attaches collection-changed handlers, builds the nested request, and runs the authenticated or
 * anonymous command depending on the session. Results come back as changes to the view model's
 * collections. A success copies fields of the first ticket's incident record into
 * FragOutageReportedSuccess, and an error shows the first error message.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.ViewModels.ReportOutage;
using Garmenix.Com.Droid.Activities;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Ca.Barrons.Android.Widget;
using Com.Google.Android.Material.Snackbar;
using Plugin.CurrentActivity;
using static Android.Icu.Text.CaseMap;
using System.Collections.Specialized;
using Garmenix.Com.Helpers;
using static Android.Provider.ContactsContract.CommonDataKinds;
using Garmenix.Com.Droid.Activities.Home;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragReportOutage : BaseFragment
    {
        GBLineClearableInputEditText etPhoneNum;
        TextView tvError, tvAddress;
        Button btnSubmit;

        /// <summary>
        /// Opened in OnViewCreated. It is written only on success, to record that the service
        /// address outage was reported.
        /// </summary>
        ISharedPreferences sPreferences;
        public static FragReportOutage NewInstance()
        {
            FragReportOutage frag = new FragReportOutage { Arguments = new Bundle() };
            return frag;
        }
        /// <summary>
        /// Static, so it is shared by every instance. Each OnViewCreated replaces it with a new
        /// view model.
        /// </summary>
        public static ReportOutageViewModel ReportOutageVM { get; set; }
        /// <summary>
        /// One request object per fragment instance. Each submit replaces its inner
        /// ReportOutageAndTroubleCallRequest.
        /// </summary>
        ReportOutageRequest ReportOutageRequest = new ReportOutageRequest();
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragReportOutage, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ReportOutageVM = new ReportOutageViewModel();
            sPreferences = Android.App.Application.Context.GetSharedPreferences("GARMENIX_SHARED_PREFERENCES", FileCreationMode.Private);
            view.FindViewById<ImageView>(Resource.Id.btnCloseOutageConfirmation).Visibility = ViewStates.Visible;
            etPhoneNum = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.etPhoneNum);            
            // The formatter may insert characters as the user types; the check in IsValidInput
            // counts only the digits.
            etPhoneNum.AddTextChangedListener(new PhoneTextFormatter(etPhoneNum, AppSettings.PHONE_NUM_FORMAT));
            tvError = view.FindViewById<TextView>(Resource.Id.tvErrorMsg);
            tvAddress = view.FindViewById<TextView>(Resource.Id.tvRptOtgAddress);
            btnSubmit = view.FindViewById<Button>(Resource.Id.btnRptOtgSubmit);
            // Starts disabled. OnMobileNumberType enables it once the field has text.
            btnSubmit.Enabled = false;
            SetDataDictionaryData(view);

            view.FindViewById<TextView>(Resource.Id.tvRptOtgEnterNewAddress).Click += EnterNewAddress_Click;
            view.FindViewById<ImageView>(Resource.Id.btnCloseOutageConfirmation).Click += CloseCurrentFrag_Click;
            btnSubmit.Click += SubmitOutageReport_Click;
            // This handler is attached before the session phone is assigned below, so the prefill
            // fires it and enables submit.
            etPhoneNum.TextChanged += OnMobileNumberType;
            // Prefill happens only for an active session with a non-empty value. Otherwise the
            // address text and phone field keep their layout defaults.
            if (Session.IsSessionActive && Session.Address != null && !string.IsNullOrEmpty(Session.Address))
            {
                tvAddress.Text = Session.Address;
            }
            if (Session.IsSessionActive && Session.Phone != null && !string.IsNullOrEmpty(Session.Phone))
            {
                etPhoneNum.Text = Session.Phone;
                etPhoneNum.SetBackgroundResource(Resource.Drawable.et_borderline);
            }
        }

        /// <summary>
        /// Any non-empty text enables submit, and clearing the field disables it. Length and digit
        /// checks wait for IsValidInput at submit.
        /// </summary>
        private void OnMobileNumberType(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(etPhoneNum.Text))
                btnSubmit.Enabled = false;
            else
            {
                btnSubmit.Enabled = true;
            }

        }
        private void ClearMobileNumber_Click(object sender, EventArgs e)
        {
            etPhoneNum.Text = "";
        }

        /// <summary>
        /// Runs on every collection change but acts only when the first item's OutageResponse is
        /// set. Both handlers are detached before navigating, so later changes cannot open another
        /// confirmation. Only TroubleTickets[0].IncidentRecord supplies the four values.
        /// </summary>
        private void AddressVerificationResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ReportOutageVM.AddressVerificationResponse.Count > 0)
            {
                if (((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse != null)
                {
                    DismissDialog();
                    ReportOutageVM.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponse_CollectionChanged;
                    ReportOutageVM.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;

                    // Commit writes the flag synchronously before the confirmation screen is
                    // added.
                    sPreferences.Edit().PutBoolean("IsServiceAddressOutageReported", true).Commit();

                    FragOutageReportedSuccess fragOutageReportedSuccess = FragOutageReportedSuccess.NewInstance();
                    fragOutageReportedSuccess.EstimatedRestorationTime = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.EstimatedRestorationTime;
                    fragOutageReportedSuccess.PowerWentOffTime = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.PowerWentOffTime;
                    fragOutageReportedSuccess.ExtendedOutageFlag = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.ExtendedOutageFlag;
                    fragOutageReportedSuccess.CauseCode = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.CauseCode;
                    // The confirmation is added under the back stack name FragReportOutage.
                    AddFrag(fragOutageReportedSuccess, nameof(FragReportOutage));
                }
            }
        }

        /// <summary>
        /// Dismisses the loading dialog and shows only the first error, ErrorResponse[0], in
        /// tvError.
        /// </summary>
        private void ErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ReportOutageVM.ErrorResponse.Count > 0)
            {
                DismissDialog();
                ShowError(tvError, ReportOutageVM.ErrorResponse[0]);
            }
        }

        /// <summary>
        /// When IsValidInput fails, nothing is sent and the loading dialog is never shown.
        /// IsValidInput has already shown its own message.
        /// </summary>
        private void SubmitOutageReport_Click(object sender, EventArgs e)
        {
            if (IsValidInput())
            {
                try
                {
                    ShowLoading(Activity);
                    // Handlers are attached once, whatever an earlier refused submit left attached,
                    // and detached on a successful response.
                    ReportOutageVM.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponse_CollectionChanged;
                    ReportOutageVM.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;
                    ReportOutageVM.AddressVerificationResponse.CollectionChanged += AddressVerificationResponse_CollectionChanged;
                    ReportOutageVM.ErrorResponse.CollectionChanged += ErrorResponse_CollectionChanged;

                    // Address validation is switched off with "N". Address and premise come from
                    // Session, and the phone is sent as typed, including any characters the
                    // formatter inserted.
                    ReportOutageAndTroubleCallReq reportOutageAndTroubleCallReq = new ReportOutageAndTroubleCallReq
                    {
                        AddressValidationRequired = "N",
                        AddressLine1 = Session.Address,
                        PremiseId = Session.PremiseID

                    };

                    reportOutageAndTroubleCallReq.TroubleTickets = new TroubleTickets
                    {
                        FirstName = Session.FirstName,
                        LocalNumber = etPhoneNum.Text
                    };

                    ReportOutageAndTroubleCallRequest reportOutageAndTroubleCallRequest = new ReportOutageAndTroubleCallRequest
                    {
                        ReportOutageAndTroubleCallReq = reportOutageAndTroubleCallReq
                    };

                    ReportOutageRequest.ReportOutageAndTroubleCallRequest = reportOutageAndTroubleCallRequest;


                    // Both commands take the same request object. An active session chooses the
                    // authenticated command, and otherwise the anonymous one is used.
                    if (Session.IsSessionActive)
                    {
                        ReportOutageVM.AddressVerificationCommand.Execute(ReportOutageRequest);
                    }
                    else
                    {
                        ReportOutageVM.AnonymousAdressVerificationCommand.Execute(ReportOutageRequest);
                    }

                }
                catch (Exception ex)
                {
                    // Only exceptions raised while building the request or starting a command land
                    // here. The dialog is closed and the error is logged, but no message is shown
                    // to the user.
                    DismissDialog();
                    LogManager.Error(ex.Message);
                }
            }
        }

        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // Pops only the top back stack entry, unlike the confirmation screen's inclusive pop
            // to FragOutageCenter.
            FragmentManager.PopBackStack();
        }

        private void EnterNewAddress_Click(object sender, EventArgs e)
        {
            // The new-address screen is added under the back stack name FragReportOutage.
            AddFrag(FragNewOutageAddress.NewInstance(), nameof(FragReportOutage));
        }

        private void SetDataDictionaryData(View view)
        {
            view.FindViewById<Button>(Resource.Id.btnRptOtgSubmit).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_SUBMIT");                
            view.FindViewById<TextView>(Resource.Id.tvOutageConfirmation).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_RPTOUTAGE");
        }

        /// <summary>
        /// Checks run in order (connectivity, empty field, digit count), and the first failure
        /// shows its message and returns false. For example, "(555) 123-4567" is 14 characters with
        /// 10 digits and passes.
        /// </summary>
        private bool IsValidInput()
        {
            if (!IsOnline(Activity))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return false;                
            }

            if (string.IsNullOrEmpty(etPhoneNum.Text))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ENTRCONTNO"));
                // SetETError marks the phone field along with the text in tvError, and it is
                // applied for both phone failures but not for the offline case.
                SetETError(etPhoneNum);
                return false;
            }
            // Only the digits count, not the separators the formatter added, so fewer than 10
            // digits is rejected.
            if (etPhoneNum.Text.Count(char.IsDigit) < 10)
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_INVCONTNO"));
                SetETError(etPhoneNum);
                return false;
            }

            return true;
        }
    }
}
