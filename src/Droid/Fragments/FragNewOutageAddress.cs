/*
 * A fragment that collects an outage address and contact phone number, offers place suggestions
 * while the address is typed, and sends an address verification request whose reply decides the
 * next screen. OnViewCreated finds the views, creates both view models and wires the events.
 * Typing in etAddress starts a background suggestion query, and PlaceSuggestionsUpdated refills
 * the shared suggestions list on the UI thread. Picking an entry stores SelectedAddressValueObj,
 * which later fills the street, city and zip of the request. Submit validates the input, registers
 * the response handlers, builds VerificationInput and runs the signed-in or anonymous command; the
 * first non-empty reply unregisters both handlers before routing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.ReportOutage;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
namespace Garmenix.Com.Droid.Fragments
{
    public class FragNewOutageAddress : BaseFragment
    {
        /// <summary>
        /// Its TextChanged event drives both the suggestion queries and the enabled state of the
        /// submit button.
        /// </summary>
        GBLineClearableInputEditText etAddress;
        GBLineClearableInputEditText etPhone;
        GBLineClearableInputEditText etSuite;

        Button btnSubmit;
        Button btnTransparent;
        RecyclerView rvPlaceSuggestions;
        RecyclerView.LayoutManager layoutManager;
        CardView cardSuggestions;
        PlaceSuggestAdapter adapter;
        /// <summary>
        /// Created once in OnViewCreated and handed to the adapter; after that it is only cleared
        /// and refilled, never reassigned.
        /// </summary>
        List<Value> suggestions;
        /// <summary>
        /// Null until a suggestion is tapped; while null, StreetName, CityName and ZipCode in the
        /// request are sent as empty strings.
        /// </summary>
        Value SelectedAddressValueObj;
        TextView tvError;
        ISharedPreferences sPreferences;
       

        /// <summary>
        /// Replaced with a new query object on each even-length text change in
        /// GetLocationSuggestions.
        /// </summary>
        AutoSuggest PlaceSuggestDataInputModel = new();
        /// <summary>
        /// Filled on submit and also handed, as the same object, to the address verification
        /// screen.
        /// </summary>
        Models.ReportOutage.ReportOutageRequest VerificationInput = new Models.ReportOutage.ReportOutageRequest();
        public static FragNewOutageAddress NewInstance() { return new FragNewOutageAddress { Arguments = new Bundle() }; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            
            return inflater.Inflate(Resource.Layout.frag_report_outage_address_entry, container, false);            
        }
        /// <summary>
        /// Static, so one value is shared by every instance of this fragment; each OnViewCreated
        /// overwrites it with a new view model.
        /// </summary>
        private static PlaceSuggestionsViewModel PlaceSuggestViewModel { get; set; }
        private static ReportOutageViewModel ReportOutageVM { get; set; }        

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            sPreferences = Android.App.Application.Context.GetSharedPreferences("GARMENIX_SHARED_PREFERENCES", FileCreationMode.Private);
            GetViewReferences(view);
            // Runs after GetViewReferences because it writes to btnSubmit, which is only found
            // there.
            SetDataDictionaryData(view);

            suggestions = new List<Value>();

            //Trouble Call            
            ReportOutageVM = new ReportOutageViewModel();                       
                        
            PlaceSuggestViewModel = new PlaceSuggestionsViewModel();            
            //Receives a notification from the PlaceSuggestionsViewModel that the API has responded to our request
            PlaceSuggestViewModel.SuggestionsResponse.CollectionChanged += PlaceSuggestionsUpdated;
            layoutManager = new LinearLayoutManager(Activity!, LinearLayoutManager.Vertical, false);
            rvPlaceSuggestions.SetLayoutManager(layoutManager);
            adapter = new PlaceSuggestAdapter(Activity!, suggestions);
            adapter.ItemClick += delegate (object? sender, ClickEventArgs e)
            {
                //If the user never chose to add an address to his account, the + Add Address item will be the last item of the list items
                if (e.Position != suggestions.Count)
                {
                    //If the user choses an address from the suggestions list
                    etAddress.TextChanged -= GetLocationSuggestions;
                    etAddress.Text = new Validator().getFormatedAddress(suggestions[e.Position]);
                    SelectedAddressValueObj = suggestions[e.Position];
                    etAddress.TextChanged += GetLocationSuggestions;
                }
                else
                {
                    //If the "+ Add address" item was selected
                    AddFrag(FragEnterNewAddress.NewInstance(), typeof(FragNewOutageAddress).Name);
                }
                // Both branches end here: the card and the overlay are hidden and the list is
                // emptied, so old entries do not reappear.
                cardSuggestions.Visibility = Android.Views.ViewStates.Gone;
                btnTransparent.Visibility = Android.Views.ViewStates.Gone;
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                return;
            };
            rvPlaceSuggestions.SetAdapter(adapter);

            // Attached only after the adapter exists, because GetLocationSuggestions calls
            // adapter.NotifyDataSetChanged.
            etAddress.TextChanged += GetLocationSuggestions; 

            TextView textViewUseAddress = view.FindViewById<TextView>(Resource.Id.use_address_on_account);
            textViewUseAddress.Click += UseAddressOnThisAccount;
            
            // The flag is read once: when true, the link is hidden and the flag is reset to false,
            // so the next visit shows the link again.
            if (sPreferences != null && sPreferences.Contains("IsServiceAddressOutageReported") && sPreferences.GetBoolean("IsServiceAddressOutageReported", false))
            {
                textViewUseAddress.Visibility = ViewStates.Gone;
                sPreferences.Edit().PutBoolean("IsServiceAddressOutageReported", false).Commit();
            }
            else
            {
                textViewUseAddress.Visibility = ViewStates.Visible;
            }

            // Checked last, so an empty session address hides the link whatever the preference
            // flag said.
            if (string.IsNullOrEmpty(Garmenix.Com.Helpers.Session.Address))
            {
                textViewUseAddress.Visibility = ViewStates.Gone;
            }

            btnTransparent.Click += HidePlaceHints;
        }

        void SetDataDictionaryData(View view)
        {
            btnSubmit.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_SUBMIT");
        }

        /// <summary>
        /// btnTransparent is shown together with the suggestion card, so a tap on it closes both.
        /// </summary>
        void HidePlaceHints(object? sender, EventArgs e)
        {
            btnTransparent.Visibility = Android.Views.ViewStates.Gone;
            cardSuggestions.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// Fires on any change to the collection but acts only once it holds an error; it
        /// unregisters both handlers before showing the first error, so later changes do nothing.
        /// </summary>
        void ErrorResponse_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (ReportOutageVM.ErrorResponse.Count != 0)
            {
                DismissDialog();
                UnregisterResponseEvents();
                ShowError(tvError, ReportOutageVM.ErrorResponse[0]);
            }
        }

        /// <summary>
        /// Routing: with an eligibility response, status "AddressValidationFailed" opens the
        /// verification screen and any other status opens the multiple suggestions list. Without
        /// one, the reply is cast to ReportOutageTrueResponse, and a present OutageResponse opens
        /// the success screen. Otherwise only the dialog is dismissed.
        /// </summary>
        void AddressVerificationResponse_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (ReportOutageVM.AddressVerificationResponse != null && ReportOutageVM.AddressVerificationResponse.Count != 0)
            {
                // Unregistering first keeps a second change to the collection from navigating a
                // second time.
                UnregisterResponseEvents();
                DismissDialog();
                if (ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse is not null)
                {
                    if (ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.MessageStatus == "AddressValidationFailed")
                    {
                        NavigateToAddressVerification();
                        return;
                    }
                    NavigateToMultiAddressSuggestions();
                    return;
                }
                if (((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse is not null)
                {
                    NavigateToOutageSubmittedSuccess();
                }
            }
        }
        /// <summary>
        /// Copies four fields from the incident record of the first trouble ticket in the first
        /// reply onto the success fragment before showing it.
        /// </summary>
        void NavigateToOutageSubmittedSuccess()
        {
            FragOutageReportedSuccess frag = FragOutageReportedSuccess.NewInstance();
            
            frag.EstimatedRestorationTime = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.EstimatedRestorationTime;
            frag.PowerWentOffTime = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.PowerWentOffTime;
            frag.ExtendedOutageFlag = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.ExtendedOutageFlag;
            frag.CauseCode = ((ReportOutageTrueResponse)ReportOutageVM.AddressVerificationResponse[0]).OutageResponse.TroubleTickets[0].IncidentRecord.CauseCode;

            AddFrag(frag, typeof(FragNewOutageAddress).Name);
        }
        void NavigateToMultiAddressSuggestions()
        {                                                                                                                         
            FragMultipleAddressSuggestions frag = FragMultipleAddressSuggestions.NewInstance();
            var bundle = new Bundle();
            // SearchResult is passed as a JSON string under "ArgsSuggestionsArray", next to the
            // address text as typed.
            bundle.PutString("ArgsSuggestionsArray", Newtonsoft.Json.JsonConvert.SerializeObject(ReportOutageVM.AddressVerificationResponse[0].ReportOutgEligibilityChkResponse.ReportOutgEligibilityChkRes.SearchPremiseResponse.SearchResult));
            bundle.PutString("EnteredAddress", etAddress.Text);
            frag.Arguments = bundle;
            frag.EnteredPhoneNumFromPrevScreen = etPhone.Text;
            AddFrag(frag, typeof(FragEnterNewAddress).Name);
        }

        /// <summary>
        /// Passes the typed address, the request both as JSON and as the VerificationInput object,
        /// the phone number and this same ReportOutageVM instance.
        /// </summary>
        void NavigateToAddressVerification()
        {
            FragAddressVerification frag = FragAddressVerification.NewInstance();

            var bundle = new Bundle();
            bundle.PutString("EnteredAddress", etAddress.Text);
            bundle.PutString("EnteredAddressReqObj", JsonConvert.SerializeObject(VerificationInput.ReportOutageAndTroubleCallRequest.ReportOutageAndTroubleCallReq));            
            frag.Arguments = bundle;
            frag.NewAddress = VerificationInput;

            // Joined the same way as AddressLine1: "12 Main St" and suite "4B" give "12 Main St,
            // 4B"; an empty suite leaves the address unchanged.
            frag.EnteredAddressFromPrevScreen = etAddress.Text + (!string.IsNullOrEmpty(etSuite.Text) ? ", " + etSuite.Text : "");
            frag.EnteredPhoneNumFromPrevScreen = etPhone.Text;

            frag.SetFragViewModel(ReportOutageVM);

            AddFrag(frag, typeof(FragEnterNewAddress).Name);
        }

        /// <summary>
        /// The command runs inside Task.Run, so this can be raised off the UI thread; the results
        /// are copied into a snapshot before the UI work is posted.
        /// </summary>
        void PlaceSuggestionsUpdated(object? sender, NotifyCollectionChangedEventArgs e)
        {
            var SuggestionsResponse = PlaceSuggestViewModel.SuggestionsResponse;

            if (SuggestionsResponse!= null)
            {
                var latest = new List<Value>(SuggestionsResponse);

                var activity = Activity;
                // A fragment no longer attached has no activity, so the update is dropped.
                if (activity == null)
                {
                    return;
                }
                activity.RunOnUiThread(() =>
                {
                    suggestions.Clear();
                    foreach (var item in latest)
                    {
                        suggestions.Add(item);
                    }

                    // The card and the overlay are shown even when the snapshot is empty.
                    cardSuggestions.Visibility = Android.Views.ViewStates.Visible;
                    btnTransparent.Visibility = Android.Views.ViewStates.Visible;
                    adapter.NotifyDataSetChanged();
                    return;
                });
            }                               
        }

        void CloseCurrentFrag_Click(object? sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager!.PopBackStack();
        }

        /// <summary>
        /// Enabled only while both address and phone hold text; the suite is optional. The button
        /// starts disabled in GetViewReferences.
        /// </summary>
        void ChangeSubmitBtnState(object? sender, Android.Text.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(etAddress.Text!) || string.IsNullOrEmpty(etPhone.Text!))
            {
                btnSubmit.Enabled = false;
                return;
            }
            btnSubmit.Enabled = true;
        }
        /// <summary>
        /// Signed in with an account address: goes back to the previous screen. Signed in without
        /// one: nothing happens. Not signed in: sends the user to log in.
        /// </summary>
        void UseAddressOnThisAccount(object? sender, EventArgs e)
        {
            if (Session.IsSessionActive)
            {
                if (!string.IsNullOrEmpty(Session.Address))
                {                    
                    SetStatusBarColorPrimaryDark();
                    FragmentManager!.PopBackStack();
                }
            }
            else
            {
                ForceUserToLogin(Activity!);
            }
        }

        /// <summary>
        /// Event triggered when the user adds a letter into the address GBInput
        /// A query is ran that would suggest locations that match the inputed data
        /// </summary>
        void GetLocationSuggestions(object? sender, Android.Text.TextChangedEventArgs e)
        {
            // Queries only at even lengths: typing "Main" queries at "Ma" and "Main". Clearing the
            // field gives length 0, which is even, so it queries with empty text.
            if ((etAddress.Text.Length % 2) == 0)
            {
                PlaceSuggestDataInputModel = new AutoSuggest { Q = etAddress.Text };
                // Old suggestions are cleared right away, so they do not stay on screen while the
                // new query runs.
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                // Not awaited; the results come back through SuggestionsResponse.CollectionChanged
                // into PlaceSuggestionsUpdated.
                Task.Run(() =>
                {
                    PlaceSuggestViewModel.PlaceSuggestionsCommand.Execute(PlaceSuggestDataInputModel);
                }).ConfigureAwait(false);
            }
        }

        void SubmitOutageAddressData_Click(object? sender, EventArgs e)
        {
            if (IsValidInput())
            {
                try
                {
                    ShowLoading(Activity!);
                    // Handlers are attached on each submit and removed by whichever response
                    // handler first sees data; the catch block only dismisses the dialog and logs.
                    RegisterResponseEvents();                                       
                    // State and country are fixed values and the street number, prefix, suffix and
                    // unit parts are empty; street, city and zip come from the chosen suggestion
                    // or fall back to "".
                    ReportOutageAndTroubleCallReq rtc = new ReportOutageAndTroubleCallReq
                    {
                        AddressValidationRequired = "Y",
                        AddressLine1 = etAddress.Text + (!string.IsNullOrEmpty(etSuite.Text) ? ", " + etSuite.Text : ""),
                        StreetNumber = "",
                        StreetPrefixCode = "",
                        StreetName = SelectedAddressValueObj is not null && !string.IsNullOrEmpty(SelectedAddressValueObj.StreetAddress) ? SelectedAddressValueObj.StreetAddress : "",
                        StreetSuffixCode = "",
                        UnitDesignator = "",
                        UnitNumber = "",
                        CityName = SelectedAddressValueObj is not null && !string.IsNullOrEmpty(SelectedAddressValueObj.AddressLocality) ? SelectedAddressValueObj.AddressLocality : "",
                        ZipCode = SelectedAddressValueObj is not null && !string.IsNullOrEmpty(SelectedAddressValueObj.PostalCode) ? SelectedAddressValueObj.PostalCode : "",
                        StateCode = "AZ",
                        CountryCode = "USA",
                    };
                    // The first name is taken from Session and the phone number from the phone
                    // field as typed.
                    rtc.TroubleTickets = new TroubleTickets { FirstName = Session.FirstName, LocalNumber = etPhone.Text };
                    ReportOutageAndTroubleCallRequest ReportOutageAndTroubleCallRequest = new ReportOutageAndTroubleCallRequest() { ReportOutageAndTroubleCallReq = rtc };
                    VerificationInput.ReportOutageAndTroubleCallRequest = ReportOutageAndTroubleCallRequest;

                    // Signed-in users go through AddressVerificationCommand; everyone else goes
                    // through the anonymous command with the same request.
                    if (Session.IsSessionActive)
                    {                        
                        ReportOutageVM.AddressVerificationCommand.Execute(VerificationInput);
                    }
                    else
                    {
                        ReportOutageVM.AnonymousAdressVerificationCommand.Execute(VerificationInput);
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
        /// Must stay paired with UnregisterResponseEvents, which removes exactly these two
        /// handlers.
        /// </summary>
        void RegisterResponseEvents()
        {
            ReportOutageVM.AddressVerificationResponse.CollectionChanged += AddressVerificationResponse_CollectionChanged;
            ReportOutageVM.ErrorResponse.CollectionChanged += ErrorResponse_CollectionChanged;
        }
        void UnregisterResponseEvents()
        {
            ReportOutageVM.AddressVerificationResponse.CollectionChanged -= AddressVerificationResponse_CollectionChanged;
            ReportOutageVM.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;
        }

        /// <summary>
        /// Checks run in order: connectivity, blank address, blank phone, then phone length. The
        /// first failure shows its message, marks the field and returns false. "555123" fails with
        /// six characters and "5551234567" passes; every character counts toward the length.
        /// </summary>
        bool IsValidInput()
        {
            if (!IsOnline(Activity!))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return false;
            }

            if (string.IsNullOrEmpty(etAddress!.Text))
            {
                ShowError(tvError, Resource.String.ERR_GLOBAL_BLANKADDRESS);
                etAddress.SetError();
                return false;
            }
            if (string.IsNullOrEmpty(etPhone!.Text!))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_ENTRCONTNO"));
                etPhone.SetError();
                return false;
            }
            if (etPhone!.Text!.Length < 10)
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("RPT_LBL_INVCONTNO"));
                etPhone.SetError();
                return false;
            }

            return true;
        }

        void GetViewReferences(View view)
        {
            cardSuggestions = view.FindViewById<CardView>(Resource.Id.card_suggestions)!;
            etAddress = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.et_address_new)!;
            etPhone = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.et_phone_new)!;
            etSuite = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.et_suite)!;
            tvError = view.FindViewById<TextView>(Resource.Id.tv_outage_address_error)!;
            btnTransparent = view.FindViewById<Button>(Resource.Id.btn_transparent);
            rvPlaceSuggestions = view.FindViewById<RecyclerView>(Resource.Id.rv_placeSuggestions)!;


            btnSubmit = view.FindViewById<Button>(Resource.Id.btn_submit_address_outage_data)!;
            // Starts disabled; ChangeSubmitBtnState, attached below, enables it once both address
            // and phone hold text.
            btnSubmit.Enabled = false;
            view.FindViewById<TextView>(Resource.Id.tv_rpt_outage_toolbar)!.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_RPTOUTAGE");

            ImageView imgBackClearCurrentFrag = view.FindViewById<ImageView>(Resource.Id.iv_OutageAddress_back)!;
            imgBackClearCurrentFrag.Visibility = ViewStates.Visible;
            // The back arrow pops this fragment off the back stack through CloseCurrentFrag_Click.
            imgBackClearCurrentFrag.Click += CloseCurrentFrag_Click;

            btnSubmit.Click += SubmitOutageAddressData_Click;

            etAddress.TextChanged += ChangeSubmitBtnState;
            etPhone.TextChanged += ChangeSubmitBtnState;
        }
    }
}
