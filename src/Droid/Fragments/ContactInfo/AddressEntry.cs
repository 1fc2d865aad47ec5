/*
 * Lets the user replace an account's mailing address in one of two ways: by picking a suggestion
 * returned while typing in a single address field, or by filling a manual form with country,
 * street, unit, city, state and ZIP. The change is sent through UpdateMailingAddressViewModel,
 * whose result collections raise CollectionChanged and call back into the fragment. A United
 * States manual entry first goes through ValidateAddressCommand, and its success handler builds
 * the update request; suggestion picks and Canada or Other entries go straight to
 * UpdateMailingAddrCommand. A successful update starts ReadMailingAddressCommand, and a successful
 * read runs ShowUpdatedMailingAddress, which notifies the ContactInfoSummary callback and pops the
 * back stack. Several flags and both view models are static, so every instance of the fragment
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Activities;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Models.NewServiceAddress;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.ContactInfo;
using Newtonsoft.Json;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;
namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    /// <summary>
    /// Implements View.IOnTouchListener so that touches on the mailing-address block (see OnTouch)
    /// re-check whether the typed text still matches a picked suggestion.
    /// </summary>
    public class AddressEntry : BaseFragment,View.IOnTouchListener
    {
        #region Local Variables
        /// <summary>
        /// Current address text passed in as the "mailingAddress" argument; it is shown in
        /// tvMailingAdd and overwritten with the re-read address after a successful update.
        /// </summary>
        private string mailingAddress;
        /// <summary>
        /// Country name from the spinner, set in SpnCountry_ItemSelected. It is compared by exact
        /// string ("United States", "Canada", "Other") to choose the validation and request paths,
        /// and is null until the spinner raises a selection.
        /// </summary>
        private string selectedCountry;
        /// <summary>
        /// True once a suggestion has been picked. Because it is static, the value is shared across
        /// instances. OnTouch uses it to tell a picked address from free typing, and the cancel and
        /// save paths clear it.
        /// </summary>
        private static bool isItemSelectedFromBing = false;
        /// <summary>
        /// Query model sent to PlaceSuggestionsCommand; a fresh instance replaces it for each
        /// request.
        /// </summary>
        private AutoSuggest PlaceSuggestDataInputModel = new AutoSuggest();
        /// <summary>
        /// Filled from Country.json by SetSpinnerAdapter; the spinner shows the name of each entry
        /// in the same order.
        /// </summary>
        private ObservableCollection<Country> countryData = new ObservableCollection<Country>();
        /// <summary>
        /// Read from the "IsComingFromOutage" argument. When it is set and exactly one back-stack
        /// entry exists, closing the screen pops that entry.
        /// </summary>
        private static bool isComingFromOutage = false;
        #endregion Local Variables

        #region Business Units
        /// <summary>
        /// Set through SetFragmentCallback and may stay null; every use checks for null first.
        /// </summary>
        private ContactInfoSummary callback;
        private GBLineClearableInputEditTextLeftAlign etAddress, etFloor;
        private EditText etNewZipCode,etNewCity, etStreet, etFloorSuit, etNewState, etCountry;
        /// <summary>
        /// Backing list shared with AddressSuggestAdapter. It is cleared and refilled in place, so
        /// each change is followed by NotifyDataSetChanged.
        /// </summary>
        private List<Models.NewServiceAddress.Value> suggestions;
        private RecyclerView rvPlaceSuggestions;
        private RecyclerView.LayoutManager layoutManager;
        private CardView cardSuggestions;
        private AddressSuggestAdapter adapter;
        /// <summary>
        /// OnCreate reads "mailingAddress" and OnViewCreated reads "IsComingFromOutage" from this
        /// empty bundle, so the caller puts them in before the fragment is attached.
        /// </summary>
        public static AddressEntry NewInstance()
        {
            var frag = new AddressEntry { Arguments = new Bundle() };
            return frag;
        }
        private TextView tvAddNewAddress, tvCancel, tvNewCancel, tvError, tvErrorRes, tvNewError, tvNewStateLabel, tvCountryLabel;
        private LinearLayout llMailingAddress, llNewMailAddr, llinlineError, llinlineNewError;
        private Spinner spnCountry;
        private Button btnSave, btnNewSave;

        /// <summary>
        /// Suggestion the user last picked. BtnSave_Click takes street, locality, region and postal
        /// code from this object rather than from the visible text.
        /// </summary>
        private Models.NewServiceAddress.Value SelectedAddressValueObj;
        #region For Bing Location Service
        /// <summary>
        /// Whether the single-field address may be saved. It is set true on a pick or when the text
        /// matches the picked text again, and false when OnTouch finds unpicked or edited text.
        /// </summary>
        private static bool isValidAddress = false;
        /// <summary>
        /// Text of the last picked suggestion; OnTouch compares it with the field to detect edits
        /// made after the pick.
        /// </summary>
        private static string selectedAddress = "";
        #endregion For Bing Location Service
        #endregion Business Units

        #region ViewModels

        /// <summary>
        /// Static, so each OnCreate replaces the instance used by every AddressEntry, and the
        /// handlers read from whichever instance was created last.
        /// </summary>
        private static PlaceSuggestionsViewModel PlaceSuggestViewModel { get; set; }
        private static UpdateMailingAddressViewModel updateMailingAddressVM { get;set; }

        #endregion ViewModels

        #region On Create
        /// <summary>
        /// Creates both view models and subscribes to their result collections before any view
        /// exists, so the handlers are attached before a save can issue a command.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            mailingAddress = Arguments.GetString("mailingAddress");

            updateMailingAddressVM = new UpdateMailingAddressViewModel();
            // Each success or error collection drives one step: update success starts the re-read,
            // re-read success refreshes the screen, and validate success builds the update
            // request.
            updateMailingAddressVM.UpdateAddressSuccessResponse.CollectionChanged += UpdateAddressCollectionChanged;
            updateMailingAddressVM.UpdateAddressErrorResponse.CollectionChanged += UpdateAddressErrorCollectionChanged;
            updateMailingAddressVM.ReadUpdatedAddressSuccessResponse.CollectionChanged += ReadUpdatedAddressCollectionChanged;
            updateMailingAddressVM.ReadUpdatedAddressErrorResponse.CollectionChanged += ReadUpdatedAddressErrorCollectionChanged;
            updateMailingAddressVM.ValidateAddressSuccessRespose.CollectionChanged += ValidateAddressCollectionChanged;
            updateMailingAddressVM.ValidateAddressFailureResponse.CollectionChanged += ValidateAddressErrorCollectionChanged;

            PlaceSuggestViewModel = new PlaceSuggestionsViewModel();
            // Suggestion results arrive through SuggestionsResponse and are handled by
            // PlaceSuggestionsUpdated.
            PlaceSuggestViewModel.SuggestionsResponse.CollectionChanged += PlaceSuggestionsUpdated;
        }
        #endregion On Create

        #region OnCreateView    
        /// <summary>
        /// Only inflates the layout; all lookups and wiring happen in OnViewCreated.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.OnCreateAddressEntryView, container, false);
            return view;
        }
        #endregion OnCreateView

        #region OnViewCreated
        /// <summary>
        /// Looks up every view, fills labels from DataDictionary keys, loads the country spinner,
        /// and wires the suggestion list, click handlers and touch listener.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //Init view with screen content
            this.etAddress = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.etAddress);
            this.etFloor = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.etFloor);
            this.llMailingAddress = view.FindViewById<LinearLayout>(Resource.Id.llMailingAddress);
            this.llNewMailAddr = view.FindViewById<LinearLayout>(Resource.Id.llNewMailAddr);
            this.rvPlaceSuggestions = view.FindViewById<RecyclerView>(Resource.Id.rvPlaceSuggestions);
            this.cardSuggestions = view.FindViewById<CardView>(Resource.Id.cardSuggestions);
            this.tvAddNewAddress = view.FindViewById<TextView>(Resource.Id.tvAddNewAddress);
            this.tvCancel = view.FindViewById<TextView>(Resource.Id.tvCancel);
            this.tvNewCancel = view.FindViewById<TextView>(Resource.Id.tvNewCancel);
            this.spnCountry = view.FindViewById<Spinner>(Resource.Id.spnCountry);
            this.btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
            this.tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            this.tvErrorRes = view.FindViewById<TextView>(Resource.Id.tvErrorRes);
            this.tvNewError = view.FindViewById<TextView>(Resource.Id.tvNewError);
            this.llinlineError = view.FindViewById<LinearLayout>(Resource.Id.llinlineError);
            this.llinlineNewError = view.FindViewById<LinearLayout>(Resource.Id.llinlineNewError);
            this.etNewZipCode = view.FindViewById<EditText>(Resource.Id.etNewZipCode);
            this.etNewCity = view.FindViewById<EditText>(Resource.Id.etNewCity);
            this.etStreet = view.FindViewById<EditText>(Resource.Id.etStreet);
            this.etFloorSuit = view.FindViewById<EditText>(Resource.Id.etFloorSuit);
            this.etNewState = view.FindViewById<EditText>(Resource.Id.etNewState);
            this.etCountry = view.FindViewById<EditText>(Resource.Id.etCountry);
            this.tvNewStateLabel = view.FindViewById<TextView>(Resource.Id.tvNewStateLabel);
            this.tvCountryLabel = view.FindViewById<TextView>(Resource.Id.tvCountryLabel);
            var txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
            txtTitle.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_UPD_TITLE");
            var lblAddress = view.FindViewById<TextView>(Resource.Id.lblAddress);
            lblAddress.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_TXTFIELDLBL");
            tvError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_ENTNEWADDR_LBL");
            btnSave.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_SAVECHN_LBL");
            var lblExtra = view.FindViewById<TextView>(Resource.Id.lblExtra);
            lblExtra.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_TXTFIELDLBL");
            var lblCountry = view.FindViewById<TextView>(Resource.Id.lblCountry);
            lblCountry.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CNTY_LBL");
            var lblStrtAdd = view.FindViewById<TextView>(Resource.Id.lblStrtAdd);
            lblStrtAdd.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_STRTADDR_LBL");
            var lblFloorSuite = view.FindViewById<TextView>(Resource.Id.lblFloorSuite);
            lblFloorSuite.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_OPT_LBL");
            var lblCity = view.FindViewById<TextView>(Resource.Id.lblCity);
            lblCity.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CITYLBL");
            var lblZipCode = view.FindViewById<TextView>(Resource.Id.lblZipCode);
            lblZipCode.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_ZIPCOD_LBL");
            view.FindViewById<Button>(Resource.Id.btnNewSave).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_SAVECHN_LBL");
            tvNewCancel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CANCEL_LBL");
            tvCancel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CANCEL_LBL");
            tvAddNewAddress.Text = "+ " + DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_ADDNEWLBL");
            var tvMailingAdd = view.FindViewById<TextView>(Resource.Id.tvMailingAdd);
            tvMailingAdd.Text = mailingAddress;
            var lblNotFound = view.FindViewById<TextView>(Resource.Id.lblNotFound);
            lblNotFound.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTINCLBL");
            var lblNotFoundError = view.FindViewById<TextView>(Resource.Id.lblNotFoundError);
            lblNotFoundError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NTINC_LBL");
            tvNewStateLabel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_STATEBL");
            tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
            tvCountryLabel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CNTY_LBL");
            btnNewSave = view.FindViewById<Button>(Resource.Id.btnNewSave);
            // Read here rather than in OnCreate; the static field keeps the most recent value for
            // all instances.
            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", false);
            btnNewSave.Click += BtnNewSave_Click;
            // Touches on the mailing-address block run OnTouch, which re-validates the
            // single-field entry.
            llMailingAddress.SetOnTouchListener(this);
            // Reads Country.json from the assets into countryData and binds its names to
            // spnCountry.
            SetSpinnerAdapter(spnCountry, countryData, "Country.json");
            #region bing location suggestion
            suggestions = new List<Models.NewServiceAddress.Value>();
            layoutManager = new LinearLayoutManager(Activity);
            rvPlaceSuggestions.SetLayoutManager(layoutManager);
            adapter = new AddressSuggestAdapter(Activity, suggestions);
            rvPlaceSuggestions.SetAdapter(adapter);
            // Every text change goes to GetLocationSuggestions, which may request new suggestions.
            etAddress.TextChanged += GetLocationSuggestions;
            adapter.ItemClick += (sender, e) =>
            {
                // A click whose position equals suggestions.Count lies past the last suggestion,
                // so the text and picked object stay as they were; the flags below are still set.
                if (e.Position != suggestions.Count)
                {
                    // The handler is unhooked while the chosen text is written, so the
                    // programmatic change does not trigger another suggestion request, and then
                    // hooked back on.
                    etAddress.TextChanged -= GetLocationSuggestions;
                    etAddress.Text = suggestions[e.Position].Text;
                    // Recorded so that OnTouch can later tell whether the user edited the text
                    // after picking.
                    selectedAddress = etAddress.Text;
                    SelectedAddressValueObj = suggestions[e.Position];
                    etAddress.TextChanged += GetLocationSuggestions;
                    tvAddNewAddress.Visibility = ViewStates.Gone;
                }
                // A pick marks the single-field address as valid and closes the suggestion card.
                isItemSelectedFromBing = true;
                isValidAddress = true;
                cardSuggestions.Visibility = ViewStates.Gone;
                // Resets the red line that OnTouch may have set on the field.
                etAddress.SetBackgroundResource(Resource.Drawable.reset_line_prim);
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
            };

            #endregion bing location suggestion
            tvCancel.Click += TvCancel_Click;
            tvNewCancel.Click += TvNewCancel_Click;
            tvAddNewAddress.Click += AddNewAddressLinkClicked;
            btnSave.Click += BtnSave_Click;
            spnCountry.ItemSelected += SpnCountry_ItemSelected;
        }
        #endregion OnViewCreated

        #region Private Methods
        /// <summary>
        /// Opens file_name from the app assets, deserializes it into a Country collection and binds
        /// each entry's name to the spinner through an ArrayAdapter. After reassignment, dataList
        /// is only a local variable, so countryData is updated explicitly when the spinner is
        /// spnCountry.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner, ObservableCollection<Country> dataList, string file_name)
        {
            var manger = Activity.Assets;
            List<string> countryList = new List<string>();
            ArrayAdapter<string> adap;
            using (StreamReader sr = new StreamReader(manger.Open(file_name)))
            {
                dataList = JsonConvert.DeserializeObject<ObservableCollection<Country>>(sr.ReadToEnd());

                if (spinner == spnCountry)
                    countryData = dataList;
            }
            foreach (var item in dataList)
                countryList.Add(item.name);

            adap = new ArrayAdapter<string>(Activity, Resource.Layout.SpinnerItem, countryList);
            adap.SetDropDownViewResource(Resource.Layout.SpinnerDropDownItem);

            spinner.Adapter = adap;
        }

        /// <summary>
        /// Runs after a successful re-read. For each cached response it rebuilds mailingAddress,
        /// tells the callback the update succeeded, closes the screen and dismisses the loading
        /// dialog. An entry without a response body shows its return message in tvError instead.
        /// </summary>
        private void ShowUpdatedMailingAddress()
        {
            if (Session.ReadMailingAddrResponseCache != null && Session.ReadMailingAddrResponseCache.Count > 0)
            {
                foreach (var mailAddrRes in Session.ReadMailingAddrResponseCache)
                {
                    if (mailAddrRes != null && mailAddrRes.manageMailingAddressResponse != null)
                    {
                        var res = mailAddrRes.manageMailingAddressResponse.manageMailingAddressRes;
                        //Show Mailing Address
                        if (res.country == "OTH")
                        {
                            // For country "OTH", BtnNewSave_Click folded the whole address into
                            // addressLine1, so that line is shown alone.
                            mailingAddress = res.addressLine1;
                        }
                        else
                        {
                            // Other countries are joined as "line1, city, state, postal".
                            mailingAddress = res.addressLine1 + ", " + res.city + ", " + res.state + ", " + res.postal;
                        }
                        if (callback != null)
                        {
                            callback.ShowAddressUpdateSuccess();
                            callback.EnableAddressOptionClick();
                        }
                        // Pops every entry but the first: with 3 entries the loop pops 2. From the
                        // outage screen with a single entry, that entry is popped. With 1 entry
                        // and no outage flag, nothing is popped.
                        var count = FragmentManager.BackStackEntryCount;
                        if (isComingFromOutage && count == 1)
                        {
                            FragmentManager.PopBackStack();
                        }
                        else if (count > 1)
                        {
                            for (int i = 1; i < count; i++)
                            {
                                FragmentManager.PopBackStack();
                            }
                        }

                        DismissDialog();
                    }
                    else
                    {
                        // The null-conditional chain falls back to an empty message when any part
                        // of the response is missing.
                        ShowError(tvError, mailAddrRes?.manageMailingAddressResponse?.manageMailingAddressRes?.returnMessage?.ToString() ?? string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a state name and the chosen country to codes using country_states.json from the
        /// assets. With isFreeTxt, the country is inferred from whichever country lists a matching
        /// state; otherwise it comes from selectedCountry. Codes with no match keep the values
        /// passed in, which both callers set to empty strings.
        /// </summary>
        private void GetSelectedStateAndCountryCode(bool isFreeTxt, string stateText, ref string stateCode, ref string countryCode)
        {
            ObservableCollection<CountryStates> CountryStates = new ObservableCollection<CountryStates>();
            using (StreamReader sr = new StreamReader(Activity.Assets.Open("country_states.json")))
            {
                CountryStates = JsonConvert.DeserializeObject<ObservableCollection<CountryStates>>(sr.ReadToEnd());
            }

            // stateText must already be upper case, because only the stored name is upper-cased
            // before the comparison.
            if (isFreeTxt)
            {
                for (int i = 0; i < CountryStates.Count; i++)
                {
                    var item = CountryStates[i];
                    if (item != null && item.stateNames != null)
                    {
                        foreach (var stateInfo in item.stateNames)
                        {
                            // break leaves only this country's state list; the outer loop keeps
                            // scanning, so a matching name in a later country overwrites both
                            // codes.
                            if (stateInfo.stateName.ToUpper() == stateText)
                            {
                                countryCode = CountryStates[i].CountryCode;
                                stateCode = stateInfo.stateCode;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // "Other" has no state list: the state code is cleared and the country code
                // becomes "OTH".
                if (selectedCountry == "Other")
                {
                    stateCode = "";
                    countryCode = "OTH";
                }
                else
                {
                    for (int i = 0; i < CountryStates.Count; i++)
                    {
                        if (CountryStates[i].CountryName == selectedCountry)
                        {
                            countryCode = CountryStates[i].CountryCode;
                            CountryStates countryInfo = CountryStates[i] as CountryStates;
                            // With an empty stateText only the country code is set, and stateCode
                            // stays as passed in.
                            if (countryInfo != null && countryInfo.stateNames != null && !string.IsNullOrEmpty(stateText))
                            {
                                foreach (var stateInfo in countryInfo.stateNames)
                                {
                                    if (stateInfo.stateName.ToUpper() == stateText)
                                    {
                                        stateCode = stateInfo.stateCode;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks etNewZipCode against the selected country; on failure it shows the inline error
        /// and dismisses the dialog. Canada accepts 6 or 7 letters, digits or whitespace, so "A1B
        /// 2C3" (7) and "A1B2C3" (6) pass. The United States needs exactly five digits, so "12345"
        /// passes and "12345-6789" fails. Any other country returns true without a check.
        /// </summary>
        private bool ValidateZipcode()
        {
            if (selectedCountry == "Canada")
            {
                string caPattern = "^[A-Za-z0-9\\s]{6,7}$";
                Match validate = Regex.Match(etNewZipCode.Text, caPattern, RegexOptions.IgnoreCase);
                if (!validate.Success)
                {
                    etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                    tvNewError.Text = "ZIP code you entered is invalid";
                    llinlineNewError.Visibility = ViewStates.Visible;
                    DismissDialog();
                    return false;
                }
            }

            else if (selectedCountry == "United States")
            {
                string usPattern = "^[\\d]{5,5}$";
                Match validate = Regex.Match(etNewZipCode.Text, usPattern, RegexOptions.IgnoreCase);
                if (!validate.Success)
                {
                    etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                    tvNewError.Text = "ZIP code you entered is invalid";
                    llinlineNewError.Visibility = ViewStates.Visible;
                    DismissDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shared failure display for the manual form: red ZIP field, the not-verified message, the
        /// visible inline error block and a dismissed loading dialog.
        /// </summary>
        private void ShowInvalidAddressError()
        {
            etNewZipCode.SetBackgroundResource(Resource.Color.Red);
            tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
            llinlineNewError.Visibility = ViewStates.Visible;
            DismissDialog();
        }

        #endregion Private Methods

        #region VM Property Changes Delegates
        /// <summary>
        /// Second step of the save chain: an update success re-reads the mailing address, and the
        /// result arrives in ReadUpdatedAddressCollectionChanged.
        /// </summary>
        void UpdateAddressCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (updateMailingAddressVM.UpdateAddressSuccessResponse.Count > 0)
            {
                updateMailingAddressVM.ReadMailingAddressCommand.Execute(null);
            }
        }

        /// <summary>
        /// Runs on every change to the error collection, including clears, so it acts only when at
        /// least one error is present. The business-validation code shows the inline not-verified
        /// message on the manual form; any other error string appears as a red banner in tvError's
        /// parent.
        /// </summary>
        void UpdateAddressErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var resCollectionInfo = updateMailingAddressVM.UpdateAddressErrorResponse;
            if (resCollectionInfo != null && resCollectionInfo.Count >= 1)
            {
                foreach (var error in resCollectionInfo)
                {
                    if (error == "ERR-BUSINESS-VALIDATION-1001")
                    {
                        tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
                        llinlineNewError.Visibility = ViewStates.Visible;
                        etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                        DismissDialog();
                    }
                    else
                    {
                        ShowBannerView(error, global::Android.Graphics.Color.Red, (ViewGroup)tvError.Parent);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes only when the read has a result and Session reports the read API as loaded.
        /// ShowUpdatedMailingAddress reads the response from Session's cache, not from this
        /// collection.
        /// </summary>
        void ReadUpdatedAddressCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (updateMailingAddressVM.ReadUpdatedAddressSuccessResponse.Count > 0 && Session.IsReadMailingAddrApiLoaded)
            {
                ShowUpdatedMailingAddress();
            }
        }

        /// <summary>
        /// Only the first error is shown, in tvErrorRes. The single-field address line turns red
        /// even when that message is empty.
        /// </summary>
        void ReadUpdatedAddressErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var resCollectionInfo = updateMailingAddressVM.ReadUpdatedAddressErrorResponse;
            if (resCollectionInfo != null && resCollectionInfo.Count >= 1)
            {
                string errorResponse = resCollectionInfo[0];

                if (!String.IsNullOrEmpty(errorResponse))
                {
                    ShowError(tvErrorRes, errorResponse);
                }
                etAddress.SetBackgroundResource(Resource.Color.Red);
            }
        }

        /// <summary>
        /// Same handling as the update errors, applied to failures of the validate call made for
        /// United States entries.
        /// </summary>
        void ValidateAddressErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var resCollectionInfo = updateMailingAddressVM.ValidateAddressFailureResponse;
            if (resCollectionInfo != null && resCollectionInfo.Count >= 1)
            {
                foreach (var error in resCollectionInfo)
                {
                    if (error == "ERR-BUSINESS-VALIDATION-1001")
                    {
                        tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
                        llinlineNewError.Visibility = ViewStates.Visible;
                        etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                        DismissDialog();
                    }
                    else
                    {
                        ShowBannerView(error, global::Android.Graphics.Color.Red, (ViewGroup)tvError.Parent);
                    }
                }
            }
        }

        /// <summary>
        /// On validate success, each cached validate response is checked by returnCode.
        /// "AddressNotFound" and any unlisted code show the not-verified error. The three match
        /// codes build a ManageMailingAddrRequest from the returned address details and send it, so
        /// the saved address is the validated form rather than the typed one.
        /// </summary>
        void ValidateAddressCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (updateMailingAddressVM.ValidateAddressSuccessRespose.Count > 0)
            {
                if (Session.validateAddressResponsesCache != null && Session.validateAddressResponsesCache.Count > 0)
                {
                    foreach (var validateAddrResponses in Session.validateAddressResponsesCache)
                    {
                        var returnCode = validateAddrResponses.validateAddressResponse.returnCode;
                        if (returnCode == "AddressNotFound")
                        {
                            etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                            tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
                            llinlineNewError.Visibility = ViewStates.Visible;
                            DismissDialog();
                        }
                        else if (returnCode == "SingleResponseExactMatch" || returnCode== "MultipleResponseNoDefault" || returnCode== "DefaultResponse") 
                        {
                            var addressDetails = validateAddrResponses.validateAddressResponse.addressDetails;
                            // Each optional part gets a leading space only when present. For
                            // streetNumber "10", streetName "Oak" and suffix "Ave", the result is
                            // "10 Oak Ave". The unit designator comes before the unit number.
                            string streetPrefixCode = string.IsNullOrEmpty(addressDetails.streetPrefixCode) ? "" : " " + addressDetails.streetPrefixCode;
                            string streetName = string.IsNullOrEmpty(addressDetails.streetName) ? "" : " " + addressDetails.streetName;
                            string streetSuffixCode = string.IsNullOrEmpty(addressDetails.streetSuffixCode) ? "" : " " + addressDetails.streetSuffixCode;
                            string unitNumber = string.IsNullOrEmpty(addressDetails.unitNumber) ? "" : " " + addressDetails.unitNumber;
                            string unitDesignator = string.IsNullOrEmpty(addressDetails.unitDesignator) ? "" : " " + addressDetails.unitDesignator;
                            var addr1 = addressDetails.streetNumber + streetPrefixCode + streetName + streetSuffixCode + unitDesignator + unitNumber;

                            // An empty result means every part, including streetNumber, was empty,
                            // so the service's own first address line is used instead.
                            if(addr1== "")
                            {
                                addr1 = addressDetails.addrLine1;
                            }
                            var city = addressDetails.cityName;
                            var stateCode = addressDetails.stateCode;
                            var countryCode = addressDetails.countryCode;
                            var zipCode = addressDetails.zIPCode;

                            // Trim removes the leading space left when streetNumber is empty but a
                            // later part is present. CssUser is the fixed "MOBAPP" value that
                            // every request in this class sends.
                            var request = new ManageMailingAddrRequest
                            {
                                manageMailingAddressRequest = new ManageMailingAddressRequest
                                {
                                    manageMailingAddressReq = new ManageMailingAddressReq
                                    {
                                        updateMailigAddress = new UpdateMailingAddress
                                        {
                                            AccountId = Session.AccountId,
                                            AddressLine1 = addr1.Trim(),
                                            AddressLine2 = "",
                                            City = city,
                                            State = stateCode,
                                            Country = countryCode,
                                            Postal = zipCode,
                                            CssUser = "MOBAPP"
                                        }
                                    }
                                }
                            };
                            // Third step for United States entries; the update success handler
                            // then starts the re-read.
                            updateMailingAddressVM.UpdateMailingAddrCommand.Execute(request);
                        }
                        else
                        {
                            etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                            tvNewError.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_NOTVRFD_LBL");
                            llinlineNewError.Visibility = ViewStates.Visible;
                            DismissDialog();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests suggestions only when the text length is even: "ab" (2) sends a query, "abc"
        /// (3) does not, and "abcd" (4) does. Each query clears the current list first. Odd lengths
        /// only reset the field's line and hide the inline error.
        /// </summary>
        private void GetLocationSuggestions(object sender, TextChangedEventArgs e)
        {
            if (etAddress.Text.Length % 2 == 0)
            {
                PlaceSuggestDataInputModel = new AutoSuggest()
                {
                    Q = etAddress.Text
                };
                etAddress.SetBackgroundResource(Resource.Drawable.reset_line_prim);
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                // The command runs on a thread-pool thread and is not awaited. Results come back
                // through SuggestionsResponse, and PlaceSuggestionsUpdated moves them to the UI
                // thread.
                Task.Run(() => PlaceSuggestViewModel.PlaceSuggestionsCommand.Execute(PlaceSuggestDataInputModel)).ConfigureAwait(false);
            }
            else if (etAddress.Text.Length == 0 && etAddress.HasFocus)
            {
                etAddress.SetBackgroundResource(Resource.Drawable.reset_line_prim);
                isValidAddress = true;
                llinlineError.Visibility = ViewStates.Gone;
                cardSuggestions.Visibility = ViewStates.Gone;
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                tvAddNewAddress.Visibility = ViewStates.Gone;
            }
            else if (etAddress.Text.Length > 0)
            {
                etAddress.SetBackgroundResource(Resource.Drawable.reset_line_prim);
                llinlineError.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Copies the response to a list before switching threads, because the event can be raised
        /// on the background thread that ran the command. A detached fragment has no Activity, so
        /// the update is dropped. The card and the add-new link stay visible only when at least one
        /// suggestion came back.
        /// </summary>
        private void PlaceSuggestionsUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            var locationSuggestions = PlaceSuggestViewModel.SuggestionsResponse;
            if (locationSuggestions != null)
            {
                var results = locationSuggestions.ToList();

                var activity = Activity;
                if (activity == null)
                {
                    return;
                }
                activity.RunOnUiThread(() =>
                {
                    suggestions.Clear();
                    foreach (var suggestion in results)
                    {
                        suggestions.Add(suggestion);
                    }
                    cardSuggestions.Visibility = ViewStates.Visible;
                    tvAddNewAddress.Visibility = ViewStates.Visible;
                    if(suggestions.Count==0)
                    {
                        cardSuggestions.Visibility = ViewStates.Gone;
                        tvAddNewAddress.Visibility = ViewStates.Gone;
                    }
                    adapter.NotifyDataSetChanged();
                });
            }
        }

        #endregion VM Property Changes Delegates

        #region Button Click Listeners
        /// <summary>
        /// Saves a picked suggestion, which requires non-empty text and isValidAddress. The state
        /// and country codes come from the suggestion's region, upper-cased to meet
        /// GetSelectedStateAndCountryCode's rule. The floor text is appended after a space. A
        /// blocked save or any exception shows the inline error and dismisses the loading dialog.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            try { 
            ShowLoading(Context);
            if (!string.IsNullOrEmpty(etAddress.Text) && isValidAddress)
                {
                    string countryCode = "";
                    string stateCode = "";
                    string newAddress = "";
                    string APT = "";
                    GetSelectedStateAndCountryCode(true, SelectedAddressValueObj.AddressRegion.ToUpper(), ref stateCode, ref countryCode);
                    var street = SelectedAddressValueObj != null && !string.IsNullOrEmpty(SelectedAddressValueObj.StreetAddress) ? SelectedAddressValueObj.StreetAddress : "";
                    APT = !string.IsNullOrEmpty(etFloor.Text) ? etFloor.Text : "";
                    // The space is added even when APT is empty, leaving the street followed by a
                    // trailing space.
                    newAddress = street + " " + APT;
                    var request = new ManageMailingAddrRequest
                    {
                        manageMailingAddressRequest = new ManageMailingAddressRequest
                        {
                            manageMailingAddressReq = new ManageMailingAddressReq
                            {
                                updateMailigAddress = new UpdateMailingAddress
                                {
                                    AccountId = Session.AccountId,
                                    AddressLine1 = newAddress,
                                    City = SelectedAddressValueObj != null && !string.IsNullOrEmpty(SelectedAddressValueObj.AddressLocality) ? SelectedAddressValueObj.AddressLocality : "",
                                    Country = countryCode,
                                    CssUser = "MOBAPP",
                                    Postal = SelectedAddressValueObj != null && !string.IsNullOrEmpty(SelectedAddressValueObj.PostalCode) ? SelectedAddressValueObj.PostalCode : "",
                                    State = stateCode
                                }
                            }
                        }
                    };
                    // The result is handled by UpdateAddressCollectionChanged; the pick flag is
                    // cleared as soon as the request is sent.
                    updateMailingAddressVM.UpdateMailingAddrCommand.Execute(request);
                    isItemSelectedFromBing = false;
                }
                else
                {
                    llinlineError.Visibility = ViewStates.Visible;
                    DismissDialog();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                llinlineError.Visibility = ViewStates.Visible;
                DismissDialog();
            }
        }

        /// <summary>
        /// Closes the manual form: re-enables the callback's address option, clears the pick flag,
        /// and pops the back stack by the same rule as ShowUpdatedMailingAddress (every entry but
        /// the first, or the only entry when coming from the outage screen).
        /// </summary>
        private void TvNewCancel_Click(object sender, EventArgs e)
        {
            if (callback != null)
            {
                callback.EnableAddressOptionClick();
            }
            isItemSelectedFromBing = false;
            var count = FragmentManager.BackStackEntryCount;
            if(isComingFromOutage && count == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (count > 1)
            {
                for (int i = 1; i < count; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }
        }

        /// <summary>
        /// Same steps as TvNewCancel_Click, for the single-field cancel link.
        /// </summary>
        private void TvCancel_Click(object sender, EventArgs e)
        {
            if (callback != null)
            {
                callback.EnableAddressOptionClick();
            }
            isItemSelectedFromBing = false;
            var count = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && count == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (count > 1)
            {
                for (int i = 1; i < count; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }
        }

        /// <summary>
        /// Hides the single-field block and shows the manual form in its place.
        /// </summary>
        private void AddNewAddressLinkClicked(object sender, EventArgs e)
        {
            llMailingAddress.Visibility = ViewStates.Gone;
            llNewMailAddr.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Saves the manual form in this order: clear the old error, resolve the codes, and reject
        /// a typed state with no matching code (except for Other). It then checks the ZIP and
        /// requires street, country code and city. The United States goes through
        /// ValidateAddressCommand first; Canada and Other send UpdateMailingAddrCommand directly.
        /// Exceptions are only written to the console.
        /// </summary>
        private void BtnNewSave_Click(object sender, EventArgs e)
        {
            try
            {
                ShowLoading(Context);
                llinlineNewError.Visibility = ViewStates.Gone;
                string countryCode = "";
                string stateCode = "";
                string newAddress = "";
                string APT = "";
                string streetName = "";
                string city = "";

                // The state is trimmed and upper-cased to meet the comparison rule in
                // GetSelectedStateAndCountryCode.
                GetSelectedStateAndCountryCode(false, etNewState.Text.Trim().ToUpper(), ref stateCode, ref countryCode);
                if (selectedCountry != "Other" && !string.IsNullOrEmpty(etNewState.Text) && string.IsNullOrEmpty(stateCode))
                {
                    etNewZipCode.SetBackgroundResource(Resource.Color.Red);
                    tvNewError.Text = "State you entered could not be validated";
                    llinlineNewError.Visibility = ViewStates.Visible;
                    DismissDialog();
                    return;
                }
                // ValidateZipcode shows its own error and dismisses the dialog, so this branch
                // only returns.
                if (!ValidateZipcode())
                {
                    return;
                }
                streetName = !string.IsNullOrEmpty(etStreet.Text) ? etStreet.Text : "";
                APT = !string.IsNullOrEmpty(etFloorSuit.Text) ? etFloorSuit.Text : "";
                // The unit is appended after a space only when present.
                newAddress = !string.IsNullOrEmpty(APT) ? streetName + " " + APT : streetName;
                city = !string.IsNullOrEmpty(etNewCity.Text) ? etNewCity.Text : "";
                // countryCode stays empty when the spinner country is not found in
                // country_states.json, which also leads to the not-verified error.
                if (!string.IsNullOrEmpty(streetName) && !string.IsNullOrEmpty(countryCode) && !string.IsNullOrEmpty(etNewCity.Text))
                {
                    if (selectedCountry == "United States")
                    {
                        //This API call here and then calls manage mailing address, this is handled in the viewmodel
                        ValidateAddressRequest request = new ValidateAddressRequest
                        {
                            accountID = Session.AccountId,
                            addressLine1 = newAddress,
                            city = city,
                            statecode = stateCode,
                            countrycode = countryCode,
                            zipcode = etNewZipCode.Text
                        };
                        // The validate success handler builds and sends the update from the
                        // service's returned address.
                        updateMailingAddressVM.ValidateAddressCommand.Execute(request);
                    }
                    else if (selectedCountry == "Canada" || selectedCountry == "Other")
                    {
                        if (selectedCountry == "Canada")
                        {
                            stateCode = stateCode;
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(etCountry.Text))
                            {
                                ShowInvalidAddressError();
                                return;
                            }
                            // For Other, the state, ZIP and free-text country are folded into
                            // AddressLine1, with state and ZIP added only when non-empty. Street
                            // "S", city "C", empty state, ZIP "Z" and country "N" give "S, C, Z,
                            // N". This is why ShowUpdatedMailingAddress shows addressLine1 alone
                            // for "OTH".
                            var state = !string.IsNullOrEmpty(etNewState.Text) ? etNewState.Text.Trim() + ", " : "";
                            var zip = !string.IsNullOrEmpty(etNewZipCode.Text) ? etNewZipCode.Text.Trim() + ", " : "";
                            newAddress = newAddress + ", " + city + ", " + state + zip + etCountry.Text.Trim();
                            stateCode = "";
                        }
                        //mailing address call here 
                        var request = new ManageMailingAddrRequest
                        {
                            manageMailingAddressRequest = new ManageMailingAddressRequest
                            {
                                manageMailingAddressReq = new ManageMailingAddressReq
                                {
                                    updateMailigAddress = new UpdateMailingAddress
                                    {
                                        AccountId = Session.AccountId,
                                        AddressLine1 = newAddress,
                                        AddressLine2 = "",
                                        City = city,
                                        State = stateCode,
                                        Country = countryCode,
                                        Postal = etNewZipCode.Text,
                                        CssUser = "MOBAPP"
                                    }
                                }
                            }
                        };
                        // Result handling continues in UpdateAddressCollectionChanged or
                        // UpdateAddressErrorCollectionChanged.
                        updateMailingAddressVM.UpdateMailingAddrCommand.Execute(request);
                    }
                }
                else
                {
                    ShowInvalidAddressError();
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }

        }
        #endregion Button Click Listeners

        /// <summary>
        /// Stores the chosen country name and relabels the state field as province for Canada,
        /// matched case-insensitively here. The free-text country field is shown only for "Other".
        /// </summary>
        private void SpnCountry_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;
            selectedCountry = spinner.GetItemAtPosition(e.Position).ToString();
            if ((selectedCountry.ToLower()).Equals("canada"))
            {
                tvNewStateLabel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_PROVINCEBL");
            }
            else
            {
                tvNewStateLabel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_STATEBL");
            }
            if (selectedCountry == "Other")
            {
                tvCountryLabel.Visibility = ViewStates.Visible;
                etCountry.Visibility = ViewStates.Visible;
            }
            else
            {
                tvCountryLabel.Visibility = ViewStates.Gone;
                etCountry.Visibility = ViewStates.Gone;
            }
        }

        //used to set the ContactInfoSummary instance
        public void SetFragmentCallback(ContactInfoSummary contactInfoSummary)
        {
            // Stored so that the save and cancel paths can report success and re-enable the
            // address option; a null value makes those calls skip.
            this.callback = contactInfoSummary;
        }

        /// <summary>
        /// Re-checks the single-field address on each touch of the mailing-address block. Focused
        /// text with no pick, or text changed since the pick, is marked invalid with a red line and
        /// hidden suggestions; text equal to the picked text is marked valid again. Returning false
        /// lets the block's own touch handling run as well.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {


            if (etAddress.HasFocus && !isItemSelectedFromBing)
            {
                isValidAddress = false;
                llinlineError.Visibility = ViewStates.Visible;
                etAddress.SetBackgroundResource(Resource.Color.Red);
                cardSuggestions.Visibility = ViewStates.Gone;
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                tvAddNewAddress.Visibility = ViewStates.Gone;
                etAddress.SetCompoundDrawables(null, null, null, null);
            }
            else if (isItemSelectedFromBing && etAddress.HasFocus && etAddress.Text != selectedAddress)
            {
                isValidAddress = false;
                // Clearing the pick flag means later touches fall into the first branch until a
                // new suggestion is picked.
                isItemSelectedFromBing = false;
                llinlineError.Visibility = ViewStates.Visible;
                etAddress.SetBackgroundResource(Resource.Color.Red);
                cardSuggestions.Visibility = ViewStates.Gone;
                suggestions.Clear();
                adapter.NotifyDataSetChanged();
                tvAddNewAddress.Visibility = ViewStates.Gone;
                etAddress.SetCompoundDrawables(null, null, null, null);
            }
            else if (etAddress.Text == selectedAddress)
            {
                etAddress.SetBackgroundResource(Resource.Drawable.reset_line_prim);
                isValidAddress = true;
                llinlineError.Visibility = ViewStates.Gone;
            }

            return false;
        }
    }
}
