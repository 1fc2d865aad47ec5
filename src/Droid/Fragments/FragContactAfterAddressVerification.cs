/*
 * Collects a contact phone number for an address chosen on an earlier screen and submits it as an
 * outage report. OnViewCreated reads the source screen name, the display address and, from the
 * multiple-suggestions screen, a premise id from the argument bundle; it then creates a fresh view
 * model and request of its own. The submit button is enabled only while the phone field has text.
 * On submit the input is checked, handlers are attached to the view model's reply and error
 * collections, and the signed-in or anonymous command runs. A reply with outage details opens the
 * success screen, and the links pop back to the report-outage or new-address screens.
 */
using System;
using System.Collections.Specialized;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.ViewModels.ReportOutage;
using Microsoft.AppCenter.Analytics;


namespace Garmenix.Com.Droid.Fragments
{
    public class FragContactAfterAddressVerification : BaseFragment
    {
        #region UI Controls
        TextView tvAddress;
        GBLineClearableInputEditText etPhone;
        TextView tvError;
        Button btnSubmit;
        #endregion UI Controls

        #region Properties

        /// <summary>
        /// Name of the screen that opened this one, read from the IsFromFrag argument; it decides
        /// which other arguments are read.
        /// </summary>
        private string IsFromnFragName = "";

        private string AddressToDisplay { get; set; }

        /// <summary>
        /// Stays unset unless the multiple-suggestions screen opened this one; it is sent as the
        /// request's premise id.
        /// </summary>
        private string SelectedPremiseId { get; set; }

        /// <summary>
        /// Gets or sets the view model containing verified addresses.
        /// </summary>
        public ReportOutageViewModel EnteredAddressViewModel { get; set; }

        public ReportOutageRequest EnteredAddress { get; set; }

        #endregion Properties


        public static FragContactAfterAddressVerification NewInstance()
        {
            FragContactAfterAddressVerification frag = new FragContactAfterAddressVerification();
            frag.Arguments = new Bundle();
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_contact_after_address_validation, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            IsFromnFragName = Arguments.GetString("IsFromFrag");

            tvAddress = view.FindViewById<TextView>(Resource.Id.tvAddress);
            btnSubmit = view.FindViewById<Button>(Resource.Id.btnSubmit);
            btnSubmit.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_SUBMIT");
            btnSubmit.Enabled = false;
            // This screen uses its own view model and request, not those of the address
            // verification screen.
            EnteredAddressViewModel = new ReportOutageViewModel();
            EnteredAddress = new ReportOutageRequest();

            etPhone = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.etPhone);
            // Formats input as the user types, using the app's phone number format.
            etPhone.AddTextChangedListener(new PhoneTextFormatter(etPhone, AppSettings.PHONE_NUM_FORMAT));
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            btnSubmit.Click += SubmitDataForReportOutage;

            view.FindViewById<ImageView>(Resource.Id.tvClose).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.tvClose).Click += CloseCurrentFrag_Click;
            view.FindViewById<TextView>(Resource.Id.tvEditAddress).Click += EditAddress_Click;

            TextView tvUseAddressOnThisAccount = view.FindViewById<TextView>(Resource.Id.tvUseAddressOnThisAccount);
            // The link back to the account address appears only when the session holds an address.
            if (string.IsNullOrEmpty(Session.Address))
            {
                tvUseAddressOnThisAccount.Visibility = ViewStates.Gone;
            }
            else
            {
                tvUseAddressOnThisAccount.Click += UseAddressOnThisAccount_Click;
            }
            // Attached before the phone is prefilled, so a signed-in user's non-empty stored
            // number enables the submit button at once.
            etPhone.TextChanged += OnMobileNumberType;

            if (Session.IsSessionActive)
            {
                etPhone.Text = Session.Phone;
            }

            view.FindViewById<TextView>(Resource.Id.tvTitle).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_RPTOUTAGE");

            // Both source screens pass the display text under SelectedPremiseAddress; only the
            // multiple-suggestions screen also supplies a premise id.
            if (IsFromnFragName.Equals(typeof(FragMultipleAddressSuggestions).Name))
            {
                SelectedPremiseId = Arguments.ContainsKey(nameof(SelectedPremiseId)) ? Arguments.GetString(nameof(SelectedPremiseId)) : "";
                AddressToDisplay = Arguments.ContainsKey("SelectedPremiseAddress") ? Arguments.GetString("SelectedPremiseAddress") : "";
            }
            else if (IsFromnFragName.Equals(typeof(FragAddressVerification).Name))
            {
                AddressToDisplay = Arguments.ContainsKey("SelectedPremiseAddress") ? Arguments.GetString("SelectedPremiseAddress") : "";
            }
            tvAddress.Text = AddressToDisplay;
        }

        /// <summary>
        /// Enables submit for any non-empty text; IsValidInput checks the digit count only on
        /// submit.
        /// </summary>
        private void OnMobileNumberType(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(etPhone.Text))
            {
                btnSubmit.Enabled = false;
            }
            else
            {
                btnSubmit.Enabled = true;
            }
        }

        private void ClearMobileNumber_Click(object sender, EventArgs e)
        {
            etPhone.Text = "";
        }

        /// <summary>
        /// Shows only the first error. The subscription stays in place, and the submit handler
        /// removes it before adding it again.
        /// </summary>
        private void ErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (EnteredAddressViewModel.ErrorResponse.Count != 0)
            {
                DismissDialog();
                ShowError(tvError, EnteredAddressViewModel.ErrorResponse[0]);
            }
        }

        /// <summary>
        /// A reply without outage details only dismisses the loading dialog. With outage details,
        /// the first trouble ticket's incident record is handed to the success screen.
        /// </summary>
        private void AddressVerificationResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (EnteredAddressViewModel.AddressVerificationResponse != null && EnteredAddressViewModel.AddressVerificationResponse.Count != 0)
            {
                DismissDialog();
                if (((ReportOutageTrueResponse)EnteredAddressViewModel.AddressVerificationResponse[0]).OutageResponse != null)
                {
                    //GO TO SUCCESS SCREEN
                    FragOutageReportedSuccess frag = FragOutageReportedSuccess.NewInstance();
                    frag.EstimatedRestorationTime = ((ReportOutageTrueResponse)EnteredAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.EstimatedRestorationTime;
                    frag.PowerWentOffTime = ((ReportOutageTrueResponse)EnteredAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.PowerWentOffTime;
                    frag.ExtendedOutageFlag = ((ReportOutageTrueResponse)EnteredAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.ExtendedOutageFlag;
                    frag.CauseCode = ((ReportOutageTrueResponse)EnteredAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.CauseCode;
                    AddFrag(frag, typeof(FragContactAfterAddressVerification).Name);
                }
            }
        }

        /// <summary>
        /// Signed-in users go back to the report-outage screen, popping that entry and everything
        /// above it; others are sent to log in.
        /// </summary>
        private void UseAddressOnThisAccount_Click(object sender, EventArgs e)
        {
            if (Session.IsSessionActive)
            {
                SetStatusBarColorPrimaryDark();
                FragmentManager.PopBackStack(typeof(FragReportOutage).Name, FragmentManager.PopBackStackInclusive);
            }
            else
            {
                ForceUserToLogin(Activity);
            }
        }

        /// <summary>
        /// Pops one entry, without the status bar change the other links make.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Pops back through the new-address screen's entry inclusive, so the user lands on the
        /// screen before it.
        /// </summary>
        private void EditAddress_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack(typeof(FragEnterNewAddress).Name, FragmentManager.PopBackStackInclusive);
        }

        /// <summary>
        /// Does nothing when validation fails, because IsValidInput has already shown the reason.
        /// </summary>
        private void SubmitDataForReportOutage(object sender, EventArgs e)
        {
            if (IsValidInput())
            {
                try
                {
                    ShowLoading(Activity);
                    // Removing each handler before adding it keeps one subscription per handler
                    // across repeated submits.
                    EnteredAddressViewModel.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponse_CollectionChanged;
                    EnteredAddressViewModel.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;
                    EnteredAddressViewModel.AddressVerificationResponse.CollectionChanged += AddressVerificationResponse_CollectionChanged;
                    EnteredAddressViewModel.ErrorResponse.CollectionChanged += ErrorResponse_CollectionChanged;

                    EnteredAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.AddressValidationRequired = "N";
                    // The premise id is empty or unset unless the multiple-suggestions screen
                    // supplied one, and the display text is sent as the first address line.
                    EnteredAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.PremiseId = SelectedPremiseId;
                    EnteredAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.AddressLine1 = AddressToDisplay;
                    // The ticket carries the session's first name and the phone text as typed,
                    // formatting included.
                    EnteredAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.TroubleTickets = new TroubleTickets()
                    {
                        FirstName = Session.FirstName,
                        LocalNumber = etPhone.Text
                    };

                    if (Session.IsSessionActive)
                    {
                        EnteredAddressViewModel.AddressVerificationCommand.Execute(EnteredAddress);
                    }
                    else
                    {
                        EnteredAddressViewModel.AnonymousAdressVerificationCommand.Execute(EnteredAddress);
                    }

                }
                catch (Exception ex)
                {
                    DismissDialog();
                    LogManager.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure: connectivity, then an empty field,
        /// then the digit count.
        /// </summary>
        private bool IsValidInput()
        {
            if (!IsOnline(Activity))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return false;
            }

            if (string.IsNullOrEmpty(etPhone.Text))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ENTRCONTNO"));
                return false;
            }

            // Only the digits count, not the characters the formatter inserts.
            if (etPhone.Text.Count(char.IsDigit) < 10)
            {
                // Example: a formatted entry holding ten digits passes, while one with seven
                // digits, such as 555-1234, ends here, and SetETError is applied to the field.
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_INVCONTNO"));
                SetETError(etPhone);
                return false;
            }

            return true;
        }
    }
}
