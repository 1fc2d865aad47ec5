/*
 * Collects the reporter's name, email and phone for a street light outage, merges them with the
 * location and problem details in the fragment arguments, and submits the request through a view
 * model. The form is prefilled from the previous report's data when present, and otherwise from
 * the signed-in session. Confirm stays disabled until there is a first name and a phone of at
 * least 14 characters. On tap, connectivity and email are checked, response listeners are
 * attached, and the logged-in or anonymous command runs. The first response item either opens the
 * confirmation screen with its ticket identifier or shows the first error.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Android.Graphics;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models;
using Garmenix.Com.Models.StreetLightOutage;
using Garmenix.Com.ViewModels.StreetLightOutage;
using Android.Text;
using Android.Util;
using Java.Lang;
using Exception = System.Exception;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragStreetLightOutageContact : BaseFragment, IOnBackPressed
    {
        GBLineClearableInputEditTextLeftAlign etFirstName;
        GBLineClearableInputEditTextLeftAlign etLastName;
        GBLineClearableInputEditTextLeftAlign etEmailAddress;
        GBLineClearableInputEditTextLeftAlign etPhoneNumber;
        Button btnConfirm;
        TextView tvError;
        /// <summary>
        /// Kept as a field so that, after a successful response, the same request object reaches
        /// the confirmation fragment.
        /// </summary>
        StreetLightOutageRequest StreetLightOutageInput = new StreetLightOutageRequest();
        public static FragStreetLightOutageContact NewInstance()
        {
            // Starts with an empty bundle. The location and problem keys read when Confirm is
            // tapped come from whoever fills these arguments; a missing key reads as null, or as 0
            // for StreetNumber.
            var frag = new FragStreetLightOutageContact { Arguments = new Bundle() };
            return frag;
        }

        /// <summary>
        /// Static, so all instances share it and each OnCreate replaces it; the response handlers
        /// read whichever view model is current.
        /// </summary>
        static StreetLightOutageViewModel StreetLightOutageVM { get; set; }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            StreetLightOutageVM = new StreetLightOutageViewModel();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View vwReportOutage = inflater.Inflate(Resource.Layout.frag_street_light_contact, container, false);
            vwReportOutage.FindViewById<ImageView>(Resource.Id.close_outage).Visibility = ViewStates.Visible;
            vwReportOutage.FindViewById<ImageView>(Resource.Id.close_outage).Click += CloseCurrentFrag_Click;
            etFirstName = vwReportOutage.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.et_firstname);
            etLastName = vwReportOutage.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.et_lastname);
            etEmailAddress = vwReportOutage.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.et_email);
            etPhoneNumber = vwReportOutage.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.et_phone);
            btnConfirm = vwReportOutage.FindViewById<Button>(Resource.Id.btn_confirm);
            tvError = vwReportOutage.FindViewById<TextView>(Resource.Id.tv_error);
            SetDictionaryData(vwReportOutage);
            // Formats the phone as it is typed; Validate_Fields measures that formatted text.
            etPhoneNumber.AddTextChangedListener(new PhoneTextFormatter(etPhoneNumber, AppSettings.PHONE_NUM_FORMAT));
            // Stays disabled until the prefill rules below or Validate_Fields turn it on.
            btnConfirm.Enabled = false;
            vwReportOutage.FindViewById<TextView>(Resource.Id.cancel).Click += CloseCurrentFrag_Click;
            
            // Data from the last submitted report takes priority over session data and enables
            // Confirm at once, without the phone length check.
            if(App.streetLightOutageData!=null)
            {
                btnConfirm.Enabled = true;
                // Reads the nested ServiceRequest built by the previous submission and passed back
                // through the confirmation screen.
                etFirstName.Text = App.streetLightOutageData.CreateSRRequest.ServiceRequest.FirstName;
                etLastName.Text = App.streetLightOutageData.CreateSRRequest.ServiceRequest.LastName;
                etEmailAddress.Text = App.streetLightOutageData.CreateSRRequest.ServiceRequest.EmailAddress;
                etPhoneNumber.Text = App.streetLightOutageData.CreateSRRequest.ServiceRequest.PhoneNumber;
            }
            else if (Session.IsSessionActive)
            {
                // Confirm is enabled only when both name and phone are known, the same two fields
                // that Validate_Fields requires.
                if (!string.IsNullOrEmpty(Session.FirstName) && !string.IsNullOrEmpty(Session.Phone))
                {
                    btnConfirm.Enabled = true;
                }

                if (!string.IsNullOrEmpty(Session.FirstName))
                {
                    string[] firstName = new string[4];
                    // A comma means last name first: "Doe,John" gives first name John and last
                    // name Doe; any text after a second comma is dropped.
                    if (Session.FirstName.Contains(","))
                    {
                        firstName = Session.FirstName.Split(',');
                        etFirstName.Text = firstName[1];
                        etLastName.Text = firstName[0];
                    }
                    else
                    {
                        // Otherwise the name is split on spaces: "John Smith" gives John and
                        // Smith, "Mary Ann Lee" gives Mary and Ann and drops Lee, and a single
                        // word leaves the last name empty.
                        firstName = Session.FirstName.Split(' ');
                        etFirstName.Text = firstName[0];
                        etLastName.Text = firstName.Length > 1 ? firstName[1] : "";
                    }
                }

                if (!string.IsNullOrEmpty(Session.emailId))
                {
                    etEmailAddress.Text = Session.emailId;
                }

                if (!string.IsNullOrEmpty(Session.Phone))
                {
                    etPhoneNumber.Text = Session.Phone;
                }
            }
            // The listeners are attached only after prefilling, so setting Text above does not run
            // Validate_Fields; the prefill rules alone decide the initial button state.
            etFirstName.TextChanged += Validate_Fields;
            // When the field loses focus while blank, the shared required-field alert is shown and
            // the field is marked as in error.
            etFirstName.FocusChange += (s, b) =>
            {
                if (etFirstName.Text.Trim().Length == 0 && !etFirstName.HasFocus)
                {
                    ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_RQDALRT"));
                    SetETError(etFirstName);
                }
            };
            etPhoneNumber.TextChanged += Validate_Fields;
            etPhoneNumber.FocusChange += (s, b) =>
            {
                if (etPhoneNumber.Text.Trim().Length == 0 && !etPhoneNumber.HasFocus)
                {
                    ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_RQDALRT"));
                    SetETError(etPhoneNumber);
                }
            };
            // IsValidInput checks only connectivity and email; name and phone rely on the button
            // having been enabled.
            btnConfirm.Click += (a, b) =>
            {
                if (IsValidInput())
                {
                    try
                    {
                        ShowLoading(Activity);
                        // Handlers are attached on each valid tap and detached by whichever result
                        // arrives first, so each submission waits for a single outcome.
                        RegisterResponseEvents();
                        // Cross streets carry only a name; the other address parts are sent as
                        // blank strings.
                        AddressStreet crossStreet1 = new AddressStreet
                        {
                            StreetNumber = "",
                            StreetPrefix = "",
                            StreetName = Arguments.GetString("FirstIntersectionStreet"),
                            StreetPostfix = ""
                        };

                        AddressStreet crossStreet2 = new AddressStreet
                        {
                            StreetNumber = "",
                            StreetPrefix = "",
                            StreetName = Arguments.GetString("SecondIntersectionStreet"),
                            StreetPostfix = ""
                        };

                        CrossStreetOne crossStreetOne = new CrossStreetOne
                        {
                            AddressStreet = crossStreet1
                        };

                        CrossStreetTwo crossStreetTwo = new CrossStreetTwo
                        {
                            AddressStreet = crossStreet2
                        };

                        Address address = new Address
                        {
                            StreetNumber = Arguments.GetInt("StreetNumber"),
                            StreetPrefix = "",
                            StreetName = Arguments.GetString("StreetName"),
                            StreetPostfix = "",
                            AptNumber = "",
                            City = Arguments.GetString("StreetLightCity"),
                            State = "",
                            ZipCode = "",
                            Zip4 = "" 
                        };

                        PoleApproxLocation poleApproxLocation = new PoleApproxLocation
                        {
                            Address = address
                        };
                        // If this equals the localized Yes label, the light counts as public and
                        // AreaLocation and AreaGateCode are sent blank. Any other value sends the
                        // LightLocation and GateCode arguments.
                        var publicStreetLight =   Arguments.GetString("PublicStreetLight");
                        ServiceRequest serviceRequest = new ServiceRequest
                        {
                            TicketID = "",
                            LightProblem = Arguments.GetString("StreetLightProblem"),
                            AreaPublic = publicStreetLight,
                            AreaLocation = publicStreetLight == DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_YES") ? "" : Arguments.GetString("LightLocation"),
                            PoleNumber =  Arguments.GetString("PoleNumber"),
                            AreaGateCode = publicStreetLight == DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_YES") ?"":Arguments.GetString("GateCode"),
                            AreaBusinessOrHOAName = "",
                            Unit = "",
                            FirstName = etFirstName.Text.Trim(),
                            LastName =   etLastName.Text.Trim(),
                            PhoneNumber =   etPhoneNumber.Text.Trim(),
                            EmailAddress =   etEmailAddress.Text.Trim(),
                            PoleApproxLocation =  poleApproxLocation,
                            CrossStreetOne =  crossStreetOne,
                            CrossStreetTwo = crossStreetTwo,
                            PoleAdditionalInfo =   Arguments.GetString("AdditionalComment"),
                            ProblemDescription = ""
                        };
                        CreateSRRequest createSRRequest = new CreateSRRequest
                        {
                            ServiceRequest = serviceRequest
                        };
                        StreetLightOutageInput.CreateSRRequest = createSRRequest;
                        // A live session runs the signed-in report command; otherwise the
                        // anonymous command runs with the same request.
                        if (Session.IsSessionActive)
                            StreetLightOutageVM.ReportStreetLightCommand.Execute(StreetLightOutageInput);
                        else
                            StreetLightOutageVM.AnonymousReportStreetLightCommand.Execute(StreetLightOutageInput);
                    }
                    catch (Exception ex)
                    {
                        // Closes the loading dialog opened above, so a failure while building or
                        // sending the request does not leave it showing.
                        DismissDialog();
                        LogManager.Error(ex.Message);
                    }
                }
            };
            return vwReportOutage;
        }
        void SetDictionaryData(View view)
        {
            view.FindViewById<TextView>(Resource.Id.tv_contact_inf_title).Text = DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_CNTINFO");
            view.FindViewById<TextView>(Resource.Id.tv_contact_inf_summary).Text = DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_CNTDESC");
            btnConfirm.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CNF") ;
            view.FindViewById<TextView>(Resource.Id.cancel).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL");
        }
        /// <summary>
        /// Subscribes to both result collections; the first one that changes with content ends the
        /// wait.
        /// </summary>
        void RegisterResponseEvents()
        {
            StreetLightOutageVM.StreetLightOutageResponse.CollectionChanged += StreetLightOutageResponse_CollectionChanged;
            StreetLightOutageVM.ErrorResponse.CollectionChanged += ErrorResponse_CollectionChanged;
        }
        void UnregisterResponseEvents()
        {
            StreetLightOutageVM.StreetLightOutageResponse.CollectionChanged -= StreetLightOutageResponse_CollectionChanged;
            StreetLightOutageVM.ErrorResponse.CollectionChanged -= ErrorResponse_CollectionChanged;
        }

        void NavigateStreetLightOutageSubmitSuccess(string ticketId)
        {
            // Replaces the main content area. Because the transaction is recorded under this
            // fragment's type name, popping it brings the contact form back.
            var transaction = FragmentManager.BeginTransaction();
            FragStreetLightOutageConfirm fragStreetLightOutageConfirm = new FragStreetLightOutageConfirm();
            fragStreetLightOutageConfirm.ticketId = ticketId;
            // Passing the request lets the confirmation screen hand it back through
            // App.streetLightOutageData to prefill the next report.
            fragStreetLightOutageConfirm.streetLightOutageData = StreetLightOutageInput;

            transaction.Replace(Resource.Id.fl_activity_content, fragStreetLightOutageConfirm);
            transaction.SetTransition(FragmentTransaction.TransitFragmentOpen);
            transaction.AddToBackStack(typeof(FragStreetLightOutageContact).Name);
            transaction.Commit();
        }

        bool IsValidInput()
        {
            // Connectivity is checked first, so an offline user sees only that error.
            if (!IsOnline(Activity))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return false;
            }

            // Email is optional: an empty entry passes, and only a non-empty entry must satisfy
            // Validator.isValidEmail.
            if (!string.IsNullOrEmpty(etEmailAddress.Text.Trim()) && !Validator.isValidEmail(etEmailAddress.Text.Trim()))
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("FPW_ERR_INVLDMAIL"));
                etEmailAddress.SetError();
                return false;
            }

            return true;
        }

        void StreetLightOutageResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reads only the first response item. The dialog is dismissed and listeners removed
            // before CreateSRResponse is checked; navigation happens only when CreateSRResponse is
            // present.
            if (StreetLightOutageVM.StreetLightOutageResponse != null && StreetLightOutageVM.StreetLightOutageResponse.Count > 0)
            {
                DismissDialog();
                UnregisterResponseEvents();             
                if (StreetLightOutageVM.StreetLightOutageResponse[0].CreateSRResponse != null)
                {
                    NavigateStreetLightOutageSubmitSuccess(StreetLightOutageVM.StreetLightOutageResponse[0].CreateSRResponse.TicketId);
                }
            }
        }

        private void ErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Shows the first error and re-enables Confirm for another attempt. The listeners are
            // removed here and are attached again on the next valid tap.
            if (StreetLightOutageVM.ErrorResponse.Count > 0)
            {
                DismissDialog();
                UnregisterResponseEvents();
                ShowError(tvError, StreetLightOutageVM.ErrorResponse[0]);
                btnConfirm.Enabled = true;
            }
        }

        void Validate_Fields(object sender, EventArgs e)
        {
            // Requires at least 14 characters of trimmed phone text and a non-blank first name. A
            // 10-character phone keeps the button disabled whatever the name holds, and so does a
            // name of only spaces.
            if (etPhoneNumber.Text.Trim().Length >= 14)
            {                
                if (etFirstName.Text.Trim().Length > 0)
                {
                    btnConfirm.Enabled = true;
                }
                else
                {
                    btnConfirm.Enabled = false;
                }
            }
            else
            {
                btnConfirm.Enabled = false;
            }
        }
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // Flag 1 pops inclusively: the entry named after FragOutageCenter and every entry
            // above it are removed.
            FragmentManager.PopBackStack(typeof(FragOutageCenter).Name, 1);
        }
        public void OnBackPressed()
        {
            // Back pops only the top entry, unlike the close and cancel controls, which pop
            // through the outage center entry.
            FragmentManager.PopBackStack();
        }
    }
}
