/*
 * Lets the user confirm an outage-report address after validation. It shows the address typed on
 * the previous screen and, when the service did not return an exact match, a suggested address
 * built from its reply. Two checkboxes act as mutually exclusive choices: each copies either the
 * typed request or the extracted suggestion into SelectedAddress and controls whether submit is
 * enabled. Submitting registers collection-change handlers on the shared view model and runs the
 * signed-in or anonymous command. The first reply then opens either the multiple-suggestions
 * screen or the success screen, and the first error is shown inline. NewAddressViewModel,
 * NewAddress and EnteredAddressFromPrevScreen must be set before the view is created, because
 * OnViewCreated reads them.
 */
using System;
using System.Collections.Specialized;

using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.ViewModels.ReportOutage;
using Microsoft.AppCenter.Analytics;

using Newtonsoft.Json;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Holds the chosen request in SelectedAddress between the checkbox handlers and the submit
    /// handler; the response handlers run later, from view model collection events.
    /// </summary>
    public class FragAddressVerification : BaseFragment
    {
        #region Properties
        /// <summary>
        /// Gets or sets the view model containing verified addresses.
        /// </summary>
        public ReportOutageViewModel NewAddressViewModel { get; set; }

        /// <summary>
        /// Request sent on submit. The checked box decides its inner ReportOutageAndTroubleCallReq,
        /// and the whole object is replaced with a new one when both boxes end up unchecked.
        /// </summary>
        public ReportOutageRequest SelectedAddress { get; set; }

        /// <summary>
        /// Request built for the typed address. OnViewCreated and the entered-address handler both
        /// read it, so it must be set before the view is created.
        /// </summary>
        public ReportOutageRequest NewAddress { get; set; }

        /// <summary>
        /// Request that ExtractAddress fills from the suggested address. It is created only on the
        /// non-exact-match path, so it stays null after an exact match, when the suggestion panel
        /// is hidden.
        /// </summary>
        public ReportOutageAndTroubleCallReq ExtractedAddress { get; set; }
        /// <summary>
        /// Used to pass the Entered Address From Enter New Address Screen.
        /// </summary>
        public string EnteredAddressFromPrevScreen = "";

        /// <summary>
        /// Used to pass the Entered Phone Number From Enter New Address Screen.
        /// </summary>
        public string EnteredPhoneNumFromPrevScreen = "";

        /// <summary>
        /// Holds the Selected Premise Address.
        /// </summary>
        private string SelectedPremiseAddress = "";        

        /// <summary>
        /// Holds the Extracted Suggested Address in String Format.
        /// </summary>
        private string SuggestedAddressInStrFormat = "";

        #endregion Properties

        #region UI Controls

        LinearLayout llSuggestedAddress;
        TextView tvEnteredAddress, tvSuggestedAddress, tvEditAddress;
        CheckBox cbEnteredAddress, cbSuggestedAddress;

        Button btnSubmit;
        TextView tvError;
        #endregion UI Controls


        #region Life Cycle

        /// <summary>
        /// OnViewCreated only checks this bundle for the EnteredAddress key, so the address data
        /// itself must arrive through the public fields and properties.
        /// </summary>
        public static FragAddressVerification NewInstance()
        {
            FragAddressVerification frag = new FragAddressVerification();
            frag.Arguments = new Bundle();
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_address_verification, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // GetViewReferences must run first because SetDataDictionaryData writes to btnSubmit;
            // SetDataDictionaryData also replaces the title that GetViewReferences set from the
            // string resource.
            GetViewReferences(view);
            SetDataDictionaryData(view);

            SelectedAddress = new ReportOutageRequest();
            // Only the presence of the key matters; the text shown comes from
            // EnteredAddressFromPrevScreen, not from the bundle.
            if (Arguments.ContainsKey("EnteredAddress"))
            {
                tvEnteredAddress.Text = EnteredAddressFromPrevScreen;
            }


            //Extract and Set Suggested Address
            ValidateAddressResponse AddressVerificationResponse = NewAddressViewModel.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.ValidateAddressResponse;
            // Reads the first reply already stored in the view model. If its validation part is
            // missing, no checkbox handlers are attached and the submit button keeps its layout
            // state.
            if (AddressVerificationResponse != null)
            {
                // An exact match needs no choice: the typed request is used directly, the
                // suggestion panel is hidden, and the entered box is pre-checked with submit
                // enabled.
                if (AddressVerificationResponse.ReturnCode.Equals("SingleResponseExactMatch"))
                {
                    SelectedPremiseAddress = EnteredAddressFromPrevScreen;
                    SelectedAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq = NewAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq;
                    llSuggestedAddress.Visibility = ViewStates.Gone;

                    btnSubmit.Enabled = true;
                    // Set before the CheckedChange handlers are attached below, so
                    // ChooseEnteredAddress_ClickEvent does not run here; the assignments above
                    // already set the same state.
                    cbEnteredAddress.Checked = true;
                }
                else
                {
                    // Must exist before ExtractAddress runs, since ExtractAddress writes each
                    // suggested field into it.
                    ExtractedAddress = new ReportOutageAndTroubleCallReq();

                    llSuggestedAddress.Visibility = ViewStates.Visible;
                    // Submit stays disabled until the user ticks one of the two boxes.
                    btnSubmit.Enabled = false;

                    SuggestedAddressInStrFormat = ExtractAddress(NewAddressViewModel);

                    SelectedPremiseAddress = SuggestedAddressInStrFormat;
                    tvSuggestedAddress.Text = SelectedPremiseAddress;
                }

                // Attached on both paths so the user can switch or clear the choice later.
                cbEnteredAddress.CheckedChange += ChooseEnteredAddress_ClickEvent;
                cbSuggestedAddress.CheckedChange += ChooseSuggestedAddress_ClickEvent;
            }

        }

        /// <summary>
        /// Stops listening to both collections before showing the first error, so a later submit
        /// starts with a fresh registration.
        /// </summary>
        private void ErrorResponseCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (NewAddressViewModel.ErrorResponse.Count != 0)
            {
                DismissDialog();
                UnregisterResponseEvents();
                ShowError(tvError, NewAddressViewModel.ErrorResponse[0]);
            }
        }

        /// <summary>
        /// Runs when the shared reply list changes after a submit. Only a non-empty list is
        /// handled, and both handlers are removed first, so one submit leads to at most one
        /// navigation from here.
        /// </summary>
        private void AddressVerificationResponseCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (NewAddressViewModel.AddressVerificationResponse.Count != 0)
            {
                DismissDialog();
                UnregisterResponseEvents();

                // A reply carrying an eligibility-check result goes to the multiple-suggestions
                // screen. Its search results are passed as JSON under ArgsSuggestionsArray,
                // together with the chosen address text under EnteredAddress.
                if (NewAddressViewModel.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse != null)
                {
                    //GO TO MULTIPLE ADDRESS SCREEN
                    FragMultipleAddressSuggestions frag = FragMultipleAddressSuggestions.NewInstance();
                    Bundle args = new Bundle();
                    args.PutString("ArgsSuggestionsArray", JsonConvert.SerializeObject(NewAddressViewModel.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.SearchPremiseResponse.SearchResult));
                    args.PutString("EnteredAddress", SelectedPremiseAddress);
                    frag.Arguments = args;
                    AddFrag(frag, typeof(FragAddressVerification).Name);
                }
                else if (((ReportOutageTrueResponse)NewAddressViewModel.AddressVerificationResponse[0]).OutageResponse != null)
                {
                    //GO TO SUCCESS SCREEN
                    FragOutageReportedSuccess frag = FragOutageReportedSuccess.NewInstance();
                    // The first reply is cast to ReportOutageTrueResponse, and only the first
                    // trouble ticket's incident record supplies the restoration time, power-off
                    // time, extended-outage flag and cause code.
                    frag.EstimatedRestorationTime = ((ReportOutageTrueResponse)NewAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.EstimatedRestorationTime;
                    frag.PowerWentOffTime = ((ReportOutageTrueResponse)NewAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.PowerWentOffTime;
                    frag.ExtendedOutageFlag = ((ReportOutageTrueResponse)NewAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.ExtendedOutageFlag;
                    frag.CauseCode = ((ReportOutageTrueResponse)NewAddressViewModel.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.CauseCode;

                    AddFrag(frag, typeof(FragAddressVerification).Name);
                }
            }
        }

        #endregion Life Cycle Over

        /// <summary>
        /// Handlers are registered before the command runs so the reply is caught. An exception
        /// anywhere in this block only dismisses the loading dialog and logs its message.
        /// </summary>
        private void VerifyEnteredAddress(object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                    {"Outage Submit", "Click"}
                });
                ShowLoading(Activity);
                RegisterResponseEvents();
                // The inner request is shared by reference with NewAddress or ExtractedAddress,
                // depending on the checked box, so this assignment also changes that object.
                SelectedAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.AddressValidationRequired = "N";

                // A phone number from the previous screen replaces any trouble ticket on the
                // request. With no number, the existing ticket is kept, such as the empty one
                // ExtractAddress attaches.
                if (!string.IsNullOrEmpty(EnteredPhoneNumFromPrevScreen))
                {
                    SelectedAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq.TroubleTickets = new TroubleTickets()
                    {
                        LocalNumber = EnteredPhoneNumFromPrevScreen
                    };
                }

                if (Session.IsSessionActive)
                {
                    NewAddressViewModel.AddressVerificationCommand.Execute(SelectedAddress);
                }
                else
                {
                    NewAddressViewModel.AnonymousAdressVerificationCommand.Execute(SelectedAddress);
                }

            }
            catch (Exception ex)
            {
                DismissDialog();
                LogManager.Error(ex.Message);
            }
        }

        private void UnregisterResponseEvents()
        {
            NewAddressViewModel.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponseCollectionChanged;
            NewAddressViewModel.ErrorResponse.CollectionChanged -= ErrorResponseCollectionChanged;
        }

        /// <summary>
        /// Called on every submit; the response handlers remove both subscriptions again when a
        /// reply or error arrives.
        /// </summary>
        private void RegisterResponseEvents()
        {
            NewAddressViewModel.AddressVerificationResponse.CollectionChanged += AddressVerificationResponseCollectionChanged;
            NewAddressViewModel.ErrorResponse.CollectionChanged += ErrorResponseCollectionChanged;
        }

        /// <summary>
        /// Keeps the two boxes exclusive. Checking this box unchecks the suggested box, whose
        /// handler then sees this box checked and leaves the selection alone. Unchecking it while
        /// the other is also unchecked clears the selection and disables submit.
        /// </summary>
        private void ChooseEnteredAddress_ClickEvent(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (cbEnteredAddress.Checked)
            {
                cbSuggestedAddress.Checked = false;
                SelectedAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq = NewAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq;
                SelectedPremiseAddress = EnteredAddressFromPrevScreen;
                btnSubmit.Enabled = true;
            }
            else
            {
                if (!cbSuggestedAddress.Checked)
                {
                    SelectedAddress = new ReportOutageRequest();
                    SelectedPremiseAddress = "";
                    btnSubmit.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Mirror of the entered-address handler, selecting ExtractedAddress and the suggested
        /// display text instead.
        /// </summary>
        private void ChooseSuggestedAddress_ClickEvent(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (cbSuggestedAddress.Checked)
            {
                cbEnteredAddress.Checked = false;
                SelectedAddress.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq = ExtractedAddress;
                SelectedPremiseAddress = SuggestedAddressInStrFormat;

                btnSubmit.Enabled = true;
            }
            else
            {
                if (!cbEnteredAddress.Checked)
                {
                    SelectedAddress = new ReportOutageRequest();
                    SelectedPremiseAddress = "";
                    btnSubmit.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Shared by the edit link and the close icon: restores the primary dark status bar color,
        /// then pops one back-stack entry.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack();
        }

        private void SetDataDictionaryData(View view)
        {
            view.FindViewById<TextView>(Resource.Id.tvTitle).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ADDRVER");
            btnSubmit.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_USEADDR");
        }

        private void GetViewReferences(View view)
        {
            tvEnteredAddress = view.FindViewById<TextView>(Resource.Id.tvEnteredAddress);
            tvSuggestedAddress = view.FindViewById<TextView>(Resource.Id.tvSuggestedAddress);
            tvEditAddress = view.FindViewById<TextView>(Resource.Id.tvEditAddress);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            llSuggestedAddress = view.FindViewById<LinearLayout>(Resource.Id.llSuggestedAddress);
            cbEnteredAddress = view.FindViewById<CheckBox>(Resource.Id.cbEnteredAddress);
            cbSuggestedAddress = view.FindViewById<CheckBox>(Resource.Id.cbSuggestedAddress);
            btnSubmit = view.FindViewById<Button>(Resource.Id.btnSubmit);


            tvEditAddress.Click += CloseCurrentFrag_Click;
            btnSubmit.Click += VerifyEnteredAddress;

            view.FindViewById<TextView>(Resource.Id.tvTitle).Text = Activity.Resources.GetString(Resource.String.verify_address);

            view.FindViewById<ImageView>(Resource.Id.tvClose).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.tvClose).Click += CloseCurrentFrag_Click;
        }

        #region utility
        /// <summary>
        /// Builds the multi-line display text and copies the suggested fields into
        /// ExtractedAddress, which must already exist. Street parts are joined with single spaces
        /// even when empty, and the city gets a trailing comma only when present. Example: number
        /// 12, empty prefix, name Oak, suffix St, empty unit and designator, city Springfield,
        /// state IL, ZIP 62701 and country US give 12, two spaces, Oak St, two spaces, a newline,
        /// Springfield,IL, a newline, then 62701,US.
        /// </summary>
        private string ExtractAddress(ReportOutageViewModel suggestedAddressModel)
        {
            var suggestedAddress = suggestedAddressModel.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.ValidateAddressResponse.AddressDetails;
            string AddressToDisplay = suggestedAddress.StreetNumber
                            + " " + suggestedAddress.StreetPrefixCode
                            + " " + suggestedAddress.StreetName
                            + " " + suggestedAddress.StreetSuffixCode
                            + " " + suggestedAddress.UnitNumber
                            + " " + suggestedAddress.UnitDesignator
                            + "\n" + (!TextUtils.IsEmpty(suggestedAddress.CityName) ? suggestedAddress.CityName + "," : "")
                            + suggestedAddress.StateCode
                            + "\n" + suggestedAddress.ZIPCode
                            + "," + suggestedAddress.CountryCode;

            ExtractedAddress.StreetNumber = suggestedAddress.StreetNumber;
            ExtractedAddress.StreetPrefixCode = suggestedAddress.StreetPrefixCode;
            ExtractedAddress.StreetName = suggestedAddress.StreetName;
            ExtractedAddress.AddressLine1 = suggestedAddress.AddrLine1;

            // Suffix and unit number are copied only when non-empty, so otherwise ExtractedAddress
            // keeps its initial values; the unit designator is shown but never copied.
            if (!string.IsNullOrEmpty(suggestedAddress.StreetSuffixCode))
            {
                ExtractedAddress.StreetSuffixCode = suggestedAddress.StreetSuffixCode;
            }
            if (!string.IsNullOrEmpty(suggestedAddress.UnitNumber))
            {
                ExtractedAddress.UnitNumber = suggestedAddress.UnitNumber;
            }

            ExtractedAddress.CityName = suggestedAddress.CityName;
            ExtractedAddress.StateCode = suggestedAddress.StateCode;
            ExtractedAddress.ZipCode = suggestedAddress.ZIPCode;
            ExtractedAddress.CountryCode = suggestedAddress.CountryCode;
            // An empty trouble ticket is attached here; VerifyEnteredAddress replaces it when a
            // phone number was entered.
            ExtractedAddress.TroubleTickets = new Models.ReportOutage.TroubleTickets();

            return AddressToDisplay;
        }
        #endregion

        /// <summary>
        /// Must be called before the view is created, since OnViewCreated reads the replies already
        /// stored in this view model and the submit handler subscribes to its collections.
        /// </summary>
        public void SetFragViewModel(ReportOutageViewModel NewAddressViewModel)
        {
            this.NewAddressViewModel = NewAddressViewModel;
        }

    }
}
