/*
 * Takes a street address typed by the user, sends it for verification through a report-outage view
 * model, and moves to the next screen based on what comes back. OnViewCreated builds a fresh view
 * model, binds the form and loads three spinner lists from JSON assets. On submit, the form is
 * checked, response listeners are attached, a display string and a request object are built, and
 * the signed-in or anonymous verification command runs. The first entry to arrive in either
 * observed collection detaches the listeners and closes the loading dialog. It then shows an error
 * or opens the verification, suggestion or success screen.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using AndroidX.AppCompat.Widget;
using Android.Graphics;
using Java.Lang;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragEnterNewAddress : BaseFragment
    {
        public FragEnterNewAddress() { }
        private Spinner spnPrefix, spnSuffix, spnUID;
        private Google.Android.Material.TextField.TextInputEditText etHouseNum, etStreetName, etUnit, etCity, etZipCode, etState;
        /// <summary>
        /// Readable form of the entered address. It is built on each submit and passed to the
        /// suggestion and verification screens under the EnteredAddress key.
        /// </summary>
        private string addressToDisplay;
        private Button btnSubmit;
        TextView tvError;

        /// <summary>
        /// Static, so one view model is shared by every instance of this fragment. It is replaced
        /// each time a view is created, and the verification screen is handed this same object.
        /// </summary>
        public static Garmenix.Com.ViewModels.ReportOutage.ReportOutageViewModel ReportOutageVM { get; set; }
        public static FragEnterNewAddress NewInstance()
        {
            FragEnterNewAddress fragment = new FragEnterNewAddress();
            Bundle args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_enter_new_address, container, false);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // A new view model per view means handlers attached during an earlier view are not on
            // this one, and any code reading the static property from now on sees this instance.
            ReportOutageVM = new Garmenix.Com.ViewModels.ReportOutage.ReportOutageViewModel();
            GetViewReferences(view);
            SetDataDictionaryData(view);
            btnSubmit.Click += SubmitNewOutageAddress;
            view.FindViewById<TextView>(Resource.Id.txt_title).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ADDNEWADDR");
            view.FindViewById<ImageView>(Resource.Id.action_cancel).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.action_cancel).Click += CloseCurrentFrag_Click;

            try
            {
                // Finds the host by comparing its Java class simple name with the C# type name,
                // then stores this fragment on that host. Any exception here is only written to
                // the console.
                if (this.Activity.Class.SimpleName.Equals(typeof(Activities.Home.HomePageDummyActivity).Name))
                {
                    ((Activities.Home.HomePageDummyActivity)this.Activity).FragEnterNewAddr = this;
                }
                else if (this.Activity.Class.SimpleName.Equals(typeof(SplashActivity).Name))
                {
                    ((SplashActivity)this.Activity).FragEnterNewAddr = this;
                }
            }
            catch (System.Exception e)
            {

                System.Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Request holder reused across submits. Its inner request is replaced on each submit, and
        /// the same object is handed to the verification screen as NewAddress.
        /// </summary>
        private Models.ReportOutage.ReportOutageRequest VerificationInput = new Models.ReportOutage.ReportOutageRequest();
        private void ErrorResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the first error is shown. Detaching here stops a later change to either
            // collection from acting on this submit again.
            if (ReportOutageVM.ErrorResponse.Count > 0)
            {
                DismissDialog();
                UnregisterResponseEvents();
                ShowError(tvError, ReportOutageVM.ErrorResponse[0]);
            }
        }
        private void AddressVerificationResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Acts on the first result. An eligibility response with status
            // AddressValidationFailed opens the verification screen, and any other eligibility
            // response opens the suggestion list. Without one, a reply carrying an outage response
            // counts as a filed report.
            if (ReportOutageVM.AddressVerificationResponse != null && ReportOutageVM.AddressVerificationResponse.Count > 0)
            {
                DismissDialog();
                // Detached before navigating, so only one result per submit drives navigation.
                UnregisterResponseEvents();
                if (ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse != null)
                {
                    if (ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.MessageStatus == "AddressValidationFailed")
                    {
                        NavigateAddressVerification();
                        return;
                    }

                    NavigateMultiAddressSuggestions();
                }
                else if (((Models.ReportOutage.ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse != null)
                {
                    NavigateOutageSubmitSuccess();
                }
            }
        }
        /// <summary>
        /// Must run before the command executes, because the reply arrives through these two
        /// collections. Each call adds another handler, since it uses +=.
        /// </summary>
        private void RegisterResponseEvents()
        {
            ReportOutageVM.AddressVerificationResponse.CollectionChanged += AddressVerificationResponse_CollectionChanged;
            ReportOutageVM.ErrorResponse.CollectionChanged += ErrorResponse_CollectionChanged;
        }
        private void UnregisterResponseEvents()
        {
            ReportOutageVM.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponse_CollectionChanged;
            ReportOutageVM.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;
        }
        private void NavigateOutageSubmitSuccess()
        {
            FragOutageReportedSuccess FragOutageReportedSuccess = FragOutageReportedSuccess.NewInstance();
            // Copies four fields onto the success screen before adding it: restoration time,
            // outage start time, extended-outage flag and cause code. All four come from the first
            // trouble ticket's incident record.
            FragOutageReportedSuccess.EstimatedRestorationTime = ((Models.ReportOutage.ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.EstimatedRestorationTime;
            FragOutageReportedSuccess.PowerWentOffTime = ((Models.ReportOutage.ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.PowerWentOffTime;
            FragOutageReportedSuccess.ExtendedOutageFlag = ((Models.ReportOutage.ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.ExtendedOutageFlag;
            FragOutageReportedSuccess.CauseCode = ((Models.ReportOutage.ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.CauseCode;
            AddFrag(FragOutageReportedSuccess, typeof(FragEnterNewAddress).Name);

        }

        private void NavigateMultiAddressSuggestions()
        {
            FragMultipleAddressSuggestions FragMultipleAddressSuggestions = FragMultipleAddressSuggestions.NewInstance();
            Bundle args = new Bundle();
            // The suggestion screen reads this JSON back as a SearchResult, so these key names
            // must match the ones it looks up.
            args.PutString("ArgsSuggestionsArray", Newtonsoft.Json.JsonConvert.SerializeObject(ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.SearchPremiseResponse.SearchResult));
            args.PutString("EnteredAddress", addressToDisplay);
            FragMultipleAddressSuggestions.Arguments = args;
            AddFrag(FragMultipleAddressSuggestions, typeof(FragEnterNewAddress).Name);
        }
        private void NavigateAddressVerification()
        {
            FragAddressVerification FragAddressVerification = FragAddressVerification.NewInstance();
            Bundle args = new Bundle();
            args.PutString("EnteredAddress", addressToDisplay);
            // The verification screen gets the address three ways: the inner request as JSON, the
            // live request object, and the display text. It also gets this same view model.
            args.PutString("EnteredAddressReqObj", Newtonsoft.Json.JsonConvert.SerializeObject(VerificationInput.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq));
            FragAddressVerification.Arguments = args;
            FragAddressVerification.NewAddress = VerificationInput;
            FragAddressVerification.EnteredAddressFromPrevScreen = addressToDisplay;
            FragAddressVerification.SetFragViewModel(ReportOutageVM);
            AddFrag(FragAddressVerification, typeof(FragEnterNewAddress).Name);
        }
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            // Pops only the top back-stack entry, returning to the screen below this form.
            this.FragmentManager.PopBackStack();
        }

        private void SubmitNewOutageAddress(object sender, EventArgs e)
        {
            // Nothing is sent unless IsValidInput passes. Any exception while building or sending
            // closes the loading dialog and is logged.
            if (IsValidInput())
            {
                try
                {
                    ShowLoading(this.Activity);
                    RegisterResponseEvents();

                    // A spinner at position 0 adds nothing here. Example: house 123, no prefix,
                    // street Main, a suffix whose value is St, no unit designator, empty unit,
                    // city Phoenix and ZIP 85001. That gives "123 Main St Phoenix, AZ\n85001,USA".
                    addressToDisplay = (string.IsNullOrEmpty(etHouseNum.Text) ? "" : etHouseNum.Text + " ")
                    + (spnPrefix.SelectedItemPosition > 0 ? prefixData[spnPrefix.SelectedItemPosition].value + " " : "")
                    + (string.IsNullOrEmpty(etStreetName.Text) ? "" : etStreetName.Text + " ")
                    + (spnSuffix.SelectedItemPosition > 0 ? sufixData[spnSuffix.SelectedItemPosition].value + " " : "")
                    + (spnUID.SelectedItemPosition > 0 ? unitIdData[spnUID.SelectedItemPosition].value + " " : "")
                    + etUnit.Text + (string.IsNullOrEmpty(etCity.Text) ? "" : etCity.Text + ", ") + "AZ\n" + etZipCode.Text + ",USA";

                    Models.ReportOutage.ReportOutageAndTroubleCallReq innerReq = new Models.ReportOutage.ReportOutageAndTroubleCallReq();
                    innerReq.AddressValidationRequired = "Y";
                    innerReq.StreetNumber = etHouseNum.Text;
                    // Unlike the display text, these three codes are read at the selected position
                    // even when it is 0. So each asset list's first entry is sent when nothing
                    // else is chosen.
                    innerReq.StreetPrefixCode = prefixData[spnPrefix.SelectedItemPosition].value;
                    innerReq.StreetName = etStreetName.Text;
                    innerReq.StreetSuffixCode = sufixData[spnSuffix.SelectedItemPosition].value;
                    innerReq.UnitDesignator = unitIdData[spnUID.SelectedItemPosition].value;
                    innerReq.UnitNumber = etUnit.Text;
                    innerReq.CityName = etCity.Text;
                    innerReq.ZipCode = etZipCode.Text;
                    // State and country are fixed, matching the AZ and USA written into the
                    // display text.
                    innerReq.StateCode = "AZ";
                    innerReq.CountryCode = "USA";
                    innerReq.TroubleTickets = new Models.ReportOutage.TroubleTickets();
                    // Name and phone come from the session whether or not the user is signed in.
                    innerReq.TroubleTickets.FirstName = Session.FirstName;
                    innerReq.TroubleTickets.LocalNumber = Session.Phone;

                    Models.ReportOutage.ReportOutageAndTroubleCallRequest req = new Models.ReportOutage.ReportOutageAndTroubleCallRequest();
                    req.ReportOutageAndTroubleCallReq = innerReq;
                    VerificationInput.ReportOutageAndTroubleCallRequest = req;

                    // Signed-in users go through AddressVerificationCommand and others through the
                    // anonymous command. Either way the result is picked up by the collection
                    // handlers registered above.
                    if (Session.IsSessionActive)
                    {
                        ReportOutageVM.AddressVerificationCommand.Execute(VerificationInput);
                    }
                    else
                    {
                        ReportOutageVM.AnonymousAdressVerificationCommand.Execute(VerificationInput);
                    }
                }
                catch (System.Exception ex)
                {
                    DismissDialog();
                    Garmenix.Com.Helpers.Logging.LogManager.Error(ex.Message);
                }
            }
        }
        private void SetDataDictionaryData(View view)
        {
            btnSubmit.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ADDADDR");
        }
        /// <summary>
        /// Checks connectivity first, then only that the ZIP code is not empty, so every other
        /// field may be blank. On failure the error text is shown, and returning false stops the
        /// submit.
        /// </summary>
        private bool IsValidInput()
        {
            if (!IsOnline(this.Activity))
            {
                ShowError(tvError, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return false;
            }
            else if (string.IsNullOrEmpty(etZipCode.Text))
            {
                ShowError(tvError, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("RPT_LBL_INVZIP"));
                SetETError(etZipCode);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Must run before SetDataDictionaryData and the Click hookup in OnViewCreated, because
        /// both use the btnSubmit assigned here. It also loads the three spinner lists.
        /// </summary>
        private void GetViewReferences(View view)
        {
            etHouseNum = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_house_number);
            etStreetName = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_street_name);
            etUnit = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_unit);
            etCity = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_city);
            etZipCode = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_zip_code);
            etState = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.et_state);
            tvError = view.FindViewById<TextView>(Resource.Id.tv_error_message);
            btnSubmit = view.FindViewById<Button>(Resource.Id.btn_submit_new_address);
            spnPrefix = view.FindViewById<Spinner>(Resource.Id.spn_address_prefix);
            spnSuffix = view.FindViewById<Spinner>(Resource.Id.spn_address_suffix);
            spnUID = view.FindViewById<Spinner>(Resource.Id.spn_unit_id);

            // Each call replaces the matching list field with the asset's entries. This keeps
            // spinner positions aligned with list indexes for the lookups in
            // SubmitNewOutageAddress.
            SetSpinnerAdapter(spnPrefix, prefixData, "address_prefix.json");
            SetSpinnerAdapter(spnSuffix, sufixData, "address_suffix.json");
            SetSpinnerAdapter(spnUID, unitIdData, "address_unit_identifier.json");

        }
        /// <summary>
        /// Hold the parsed entries behind each spinner. Position N in a spinner is index N here,
        /// and each entry's value is what gets displayed and sent.
        /// </summary>
        private ObservableCollection<Models.AddressEntry.Prefix> prefixData = new ObservableCollection<Models.AddressEntry.Prefix>();
        private ObservableCollection<Models.AddressEntry.Prefix> sufixData = new ObservableCollection<Models.AddressEntry.Prefix>();
        private ObservableCollection<Models.AddressEntry.Prefix> unitIdData = new ObservableCollection<Models.AddressEntry.Prefix>();
        /// <summary>
        /// Reads a JSON array of entries from the app's assets. It stores the array in the field
        /// that belongs to the given spinner and shows each entry's label in that spinner.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, ObservableCollection<Models.AddressEntry.Prefix> dataList, string file_name)
        {
            AssetManager assetManager = this.Activity.Assets;
            System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
            // Let's get the json from the file and save it as a string
            using (var reader = new System.IO.StreamReader(assetManager.Open(file_name)))
            {
                dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<Models.AddressEntry.Prefix>>(reader.ReadToEnd());
                // Assigning the parameter alone would leave the caller's field untouched. So the
                // spinner is compared with the three spinner fields to decide which list field to
                // replace.
                if (spinner == spnPrefix)
                    prefixData = dataList;
                else if (spinner == spnSuffix)
                    sufixData = dataList;
                else if (spinner == spnUID)
                    unitIdData = dataList;
            }
            foreach (Models.AddressEntry.Prefix p in dataList)
            {
                labels.Add(p.label);
            }

            // Labels are added in list order, which keeps each spinner position equal to its list
            // index.
            ArrayAdapter<string> dataAdapter = new ArrayAdapter<string>(this.Activity, Resource.Layout.addr_select_item, labels);
            dataAdapter.SetDropDownViewResource(Resource.Layout.addr_select_item_dropdown);
            spinner.Adapter = dataAdapter;

        }
        /// <summary>
        /// Empties the five text fields and resets each spinner to position 0, which the display
        /// text treats as nothing chosen. The state field is not touched.
        /// </summary>
        public void ClearFieldsData()
        {
            etHouseNum.Text = "";
            etStreetName.Text = "";
            etUnit.Text = "";
            etCity.Text = "";
            etZipCode.Text = "";
            spnPrefix.SetSelection(0);
            spnSuffix.SetSelection(0);
            spnUID.SetSelection(0);
        }
    }
}
