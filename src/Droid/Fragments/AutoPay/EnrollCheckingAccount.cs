/*
 * Collects a checking account's routing and account numbers, checks them locally and through
 * services, then enrolls the account in autopay and opens a confirmation screen. Results come back
 * asynchronously. The view models add them to observable collections, and this fragment handles
 * them in CollectionChanged handlers that are subscribed once in OnCreate. The Agree button drives
 * a chain of steps: terms check, routing validation, account-length check, bank-info match, enroll
 * request. The routing success handler re-enters the click handler to continue the chain. Two
 * flags carry state between the handlers: isRoutingNumValidated and
 * isRoutingNumValidationCalledFromNext. SetFragmentCallback must run before any path that shows an
 * error banner.
 */
using Android.Annotation;
using Android.Content;
using Android.Icu.Text;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.AutoPay;
using Garmenix.Com.ViewModels.BillPayment;
using System.Collections.ObjectModel;

namespace Garmenix.Com.Droid.Fragments.AutoPay;

public class EnrollCheckingAccount : BaseFragment, IViewPdf
{
    /// <summary>
    /// Set true only by RoutingNumValidationSuccessful and cleared on every routing-number edit.
    /// While false, an Agree click validates the routing number first instead of moving on to the
    /// account checks.
    /// </summary>
    bool isRoutingNumValidated = false;
    /// <summary>
    /// Records whether the pending routing validation came from the Agree button. On success, a
    /// true value makes the handler continue the Agree flow, while false only dismisses the loader.
    /// </summary>
    bool isRoutingNumValidationCalledFromNext = false;
    /// <summary>
    /// Owned by each instance and created in its OnCreate, so handlers and commands use the same model.
    /// </summary>
    BillDiffBankAcctViewModel billDiffBankAcctViewModel { get; set; }
    /// <summary>
    /// Created in OnCreate; its enroll response and error collections feed EnrollAutoPaySuccessful
    /// and EnrollAutoPayFailure.
    /// </summary>
    AutoPayViewModel autoPayViewModel { get; set; }
    private GBLineClearableInputEditTextLeftAlign editRoutingNumber, editBankAccNumber;
    private TextView tvCancel, tvBankError, tvDownload, tvagreeCheckbox;
    /// <summary>
    /// Supplies an empty Bundle, so Arguments.GetBoolean in OnViewCreated yields false for any flag
    /// the caller does not put.
    /// </summary>
    public static EnrollCheckingAccount NewInstance() => new EnrollCheckingAccount { Arguments = new Bundle() };

    private Button agreeBtn;
    private CardView tcCardView;
    private CheckBox agreeCheckbox;
    private LinearLayout llRoutingError, llBankAccError, llTermsConditionsError;
    private RelativeLayout rlterms_condition;
    /// <summary>
    /// Not used here except to pass on to the confirmation fragment after a successful enrollment.
    /// </summary>
    private IAutoPayHelper parentViewCallback;
    /// <summary>
    /// Used by ShowErrorBanner and OnCancelClicked; set through SetFragmentCallback.
    /// </summary>
    private IAutoPayErrorMessage errorMsgCallback;
    /// <summary>
    /// Read from Arguments in OnViewCreated; the three flags choose labels and hidden views, and
    /// are forwarded to the confirmation and cancel flows.
    /// </summary>
    private bool isUpdateAutoPay = false;
    private bool isSwitchToBank = false;
    private bool isFromDashboard = false;
    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        billDiffBankAcctViewModel = new BillDiffBankAcctViewModel();
        // A CollectionChanged event fires on any change to the collection, not only additions, so
        // each handler checks Count before reading element 0.
        billDiffBankAcctViewModel.RoutingNumberResponses.CollectionChanged += RoutingNumValidationSuccessful;
        billDiffBankAcctViewModel.errorResponse.CollectionChanged += RoutingNumValidationFailure;
        billDiffBankAcctViewModel.ValidateBankInfoResponses.CollectionChanged += BankInfoValidationSuccessful;
        billDiffBankAcctViewModel.ValidateBankInfoErrorResponses.CollectionChanged += BankInfoValidationFailure;

        autoPayViewModel = new AutoPayViewModel();
        autoPayViewModel.EnrollAutoPayResponse.CollectionChanged += EnrollAutoPaySuccessful;
        autoPayViewModel.EnrollAutoPayErrorResponse.CollectionChanged += EnrollAutoPayFailure;
    }



    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // attachToRoot is false because the fragment manager attaches the returned view itself.
        return inflater.Inflate(Resource.Layout.fragment_enroll_checking_account, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        editRoutingNumber = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.AutoPay_Routing);
        editBankAccNumber = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.AutoPay_AccNumber);
        tvCancel = view.FindViewById<TextView>(Resource.Id.autopay_header_cancel);
        tvBankError = view.FindViewById<TextView>(Resource.Id.AutoPay_AccError);
        llRoutingError = view.FindViewById<LinearLayout>(Resource.Id.AutoPay_RoutingError);
        llBankAccError = view.FindViewById<LinearLayout>(Resource.Id.AutoPay_AccNoError);
        llTermsConditionsError = view.FindViewById<LinearLayout>(Resource.Id.AutoPay_TandCError);
        tvDownload = view.FindViewById<TextView>(Resource.Id.AutoPay_Download);
        agreeCheckbox = view.FindViewById<CheckBox>(Resource.Id.AutoPay_checkbox);
        tvagreeCheckbox = view.FindViewById<TextView>(Resource.Id.AutoPay_agreeLbl);
        agreeBtn = view.FindViewById<Button>(Resource.Id.AutoPay_continue);
        tcCardView = view.FindViewById<CardView>(Resource.Id.AutoPay_TandC);
        rlterms_condition = view.FindViewById<RelativeLayout>(Resource.Id.termsandconditions_layout);
        // GetBoolean returns false when the key is absent, so a missing flag means a new
        // enrollment from the default flow.
        isUpdateAutoPay = Arguments.GetBoolean("isUpdateAutoPay");
        isFromDashboard = Arguments.GetBoolean("isFromDashboard");
        isSwitchToBank = Arguments.GetBoolean("isSwitchToBank");

        //Checking if autopay is being updated
        //Then hide unwanted fields
        if (isUpdateAutoPay)
        {
            llTermsConditionsError.Visibility = ViewStates.Gone;
            tvDownload.Visibility = ViewStates.Gone;
            agreeCheckbox.Visibility = ViewStates.Gone;
            tvagreeCheckbox.Visibility = ViewStates.Gone;
            tcCardView.Visibility = ViewStates.Gone;
            rlterms_condition.Visibility = ViewStates.Gone;
        }
        // Runs after isUpdateAutoPay is read, because it picks the button label and the terms
        // texts by that flag.
        SetDictionaryTexts(view);

        editRoutingNumber.FocusChange += OnRoutingNumberFocusChanged;
        editRoutingNumber.TextChanged += OnRoutingNumberTextChanged;
        editBankAccNumber.FocusChange += OnBankAccNumberFocusChanged;
        editBankAccNumber.TextChanged += OnBankAccNumberTextChanged;
        agreeCheckbox.CheckedChange += OnAgreeCheckedChanged;
        tvCancel.Click += OnCancelClicked;
        tvDownload.Click += OnDownloadClicked;
        agreeBtn.Click += OnAgreeBtnClicked;

    }
    /// <summary>
    /// Checking the box clears the terms error. Unchecking only swaps the drawable, and the error
    /// stays hidden until the next Agree click.
    /// </summary>
    private void OnAgreeCheckedChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
		if(agreeCheckbox.Checked)
		{
			llTermsConditionsError.Visibility = ViewStates.Gone;
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.agreeccheckbox);
        }
        else
        {
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.checkboxunselected);
       
        }
        
    }

    /// <summary>
    /// Does one stage per call. Example of a new enrollment with the box checked: the first click
    /// sees isRoutingNumValidated false and only starts routing validation. The success handler
    /// then calls back here with null arguments, now with the flag true, and the flow moves on to
    /// the account check and the bank-info request.
    /// </summary>
    private void OnAgreeBtnClicked(object sender, EventArgs e)
    {
        if (!isUpdateAutoPay && !agreeCheckbox.Checked)
        {
            llTermsConditionsError.Visibility = ViewStates.Visible;
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.checkboxredbox);
        }
        else
        {
            // This click does not proceed further. Continuation depends on
            // RoutingNumValidationSuccessful seeing isRoutingNumValidationCalledFromNext set to
            // true.
            if (!isRoutingNumValidated)
            {
                //Validate routing number service call
                ValidateRoutingNumber(true);
            }
            else if (ValidateBankAcctNumber())
            {
                // The loader stays visible through bank-info validation and, if the account
                // matches, through enrollment. The result handlers dismiss it.
                ShowLoading(Activity);
                ValidateBankInfoRequest validateBankInfoRequest = new ValidateBankInfoRequest
                {
                    ValidateBankAccountInfoRequest = new ValidateBankAccountInfoRequest
                    {
                        ValidateBankAccountInfoReq = new ValidateBankAccountInfoReq
                        {
                            AccountId = Session.AccountId,
                            PersonId = Session.PersonId,
                            Email = Session.emailId,
                            UserName = Session.UserName,
                            CssUser = "MOBAPP",
                            PaymentType = "27",
                            BankRoutingNumber = editRoutingNumber.Text,
                            BankAccountNumber = editBankAccNumber.Text
                        }
                    }
                };
                billDiffBankAcctViewModel.ValidateBankInfoCommand.Execute(validateBankInfoRequest);
            }
        }
    }

    /// <summary>
    /// Disables the link so repeated taps do not open the PDF twice. ViewPdfLoaded re-enables it,
    /// as does the offline branch below.
    /// </summary>
    private void OnDownloadClicked(object sender, EventArgs e)
    {
        tvDownload.Enabled = false;
        if (IsOnline(Activity))
        {
            // Removes any earlier fragment with the same tag, so the lookup by "ViewGenericPdf"
            // finds only the new one.
            var viewPdfFragment = FragmentManager.FindFragmentByTag("ViewGenericPdf");
            if (viewPdfFragment != null)
            {
                FragmentManager.BeginTransaction().Remove(viewPdfFragment).Commit();
            }

            var transaction = FragmentManager.BeginTransaction();

            ViewGenericPdf viewPdf = new ();
            // Registers this fragment so the viewer can call ViewPdfLoaded when it has loaded.
            viewPdf.SetCallback(this);
            var termsConditionsPdfArgs = new Bundle();
            termsConditionsPdfArgs.PutString("previous-stack-count", "2");
            termsConditionsPdfArgs.PutString("pdf-url", AppSettings.AutoPayTermsUrl);
            viewPdf.Arguments = termsConditionsPdfArgs;
            transaction.Replace(Resource.Id.container, viewPdf, "ViewGenericPdf");
            transaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            // Adding to the back stack lets Back return to this form with its inputs.
            transaction.AddToBackStack(null);
            transaction.Commit();
        }
        else
        {
            tvDownload.Enabled = true;
            ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
        }
    }

    /// <summary>
    /// Validates only when focus leaves the field and no earlier validation has passed. Passing
    /// false makes success only dismiss the loader rather than continue the Agree flow.
    /// </summary>
    private void OnRoutingNumberFocusChanged(object sender, View.FocusChangeEventArgs e)
    {
        if (!editRoutingNumber.HasFocus)
        {
            if (!isRoutingNumValidated)
            {
                ValidateRoutingNumber(false);
            }
        }
    }

    /// <summary>
    /// Any edit invalidates the last routing validation and clears both field errors. It also
    /// re-enables the Agree button that a bank-info mismatch may have disabled.
    /// </summary>
    private void OnRoutingNumberTextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
        agreeBtn.Enabled = true;
        isRoutingNumValidated = false;
        llRoutingError.Visibility = ViewStates.Gone;
        llBankAccError.Visibility = ViewStates.Gone;
        editRoutingNumber.SetBackgroundResource(Resource.Drawable.rounded_input);
        editBankAccNumber.SetBackgroundResource(Resource.Drawable.rounded_input);
    }

    private void OnBankAccNumberFocusChanged(object sender, View.FocusChangeEventArgs e)
    {
        if (!editBankAccNumber.HasFocus)
        {
            ValidateBankAcctNumber();
        }
    }

    /// <summary>
    /// Unlike a routing edit, this keeps isRoutingNumValidated, so the next Agree click goes
    /// straight to the account check.
    /// </summary>
    private void OnBankAccNumberTextChanged(object sender, Android.Text.TextChangedEventArgs e)
    {
        agreeBtn.Enabled = true;
        llBankAccError.Visibility = ViewStates.Gone;
        editRoutingNumber.SetBackgroundResource(Resource.Drawable.rounded_input);
        editBankAccNumber.SetBackgroundResource(Resource.Drawable.rounded_input);
    }

    /// <summary>
    /// Replaces the setup layout with BillPaymentFragment. In update or switch-to-bank mode, it
    /// also adds UpdateAutoPaySetupFragment under the BillPaymentFragment tag name.
    /// </summary>
    private void OnCancelClicked(object sender, EventArgs e)
    {

        if (errorMsgCallback != null)
            errorMsgCallback.DismissErrorMsg();

        BillPaymentFragment billPaymentFrag = new BillPaymentFragment();
        var transaction = this.FragmentManager.BeginTransaction();
        transaction.Replace(Resource.Id.AutoPaySetup_layout, billPaymentFrag);
        transaction.AddToBackStack(null);
        transaction.Commit();
        if (isUpdateAutoPay || isSwitchToBank)
            AddFrag(UpdateAutoPaySetupFragment.NewInstance(), nameof(BillPaymentFragment));       

    }

    /// <summary>
    /// Stores the caller flag before the local check, so a later service success knows whether to
    /// resume the Agree flow.
    /// </summary>
    private void ValidateRoutingNumber(bool isCalledFromNext)
    {
        isRoutingNumValidationCalledFromNext = isCalledFromNext;
		string routingText = editRoutingNumber.Text;
        // Only length is checked locally. Example: "12345678" (8 characters) shows the error with
        // no service call and no loader, while any 9-character text goes to the service.
        if (string.IsNullOrEmpty(routingText) || routingText.Length != 9)
		{
			llRoutingError.Visibility = ViewStates.Visible;
			SetETError(editRoutingNumber);
			return;
		}else
		{
			ShowLoading(Activity);
			RoutingNumberRequest routingNumberRequest = new RoutingNumberRequest
			{
				RoutingNumber = routingText

			};
			billDiffBankAcctViewModel.ValidateRoutingNumberCommand.Execute(routingNumberRequest);
		}
    }

    /// <summary>
    /// Accepts 5 to 17 characters inclusive. For example, "1234" fails, "12345" passes, and an
    /// 18-character value fails. Returns the result so OnAgreeBtnClicked can decide whether to send
    /// the bank-info request.
    /// </summary>
    private bool ValidateBankAcctNumber()
    {
        string accText = editBankAccNumber.Text;
        if (string.IsNullOrEmpty(accText) || accText.Length < 5 || accText.Length > 17)
        {
            tvBankError.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_INVALID_ACC_ERR");
            llBankAccError.Visibility = ViewStates.Visible;
            SetETError(editBankAccNumber);
            // Needed when this runs inside the Agree flow resumed from routing success, where that
            // loader is still showing.
            DismissDialog();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Dereferences errorMsgCallback, so SetFragmentCallback must have been called first.
    /// </summary>
    private void ShowErrorBanner(string text)
    {
        errorMsgCallback.ShowErrorMessage(text);
    }

    /// <summary>
    /// Fills labels from DataDictionary keys. The terms, download and disclaimer texts are set only
    /// for a new enrollment, since update mode hides those views.
    /// </summary>
    private void SetDictionaryTexts(View view)
    {
        view.FindViewById<TextView>(Resource.Id.AutoPay_AccTitle).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_BANKACNT_LBL");
        view.FindViewById<TextView>(Resource.Id.AutoPay_RoutingTitle).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_ROUTING_LBL");
        view.FindViewById<TextView>(Resource.Id.AutoPay_RoutingNumError).Text = DataDictionary.GetShortSiteCoreDescription("BILL_ERR_INV_ROUTINGNO");
        if (!isUpdateAutoPay)
        {
            view.FindViewById<TextView>(Resource.Id.AutoPay_TandCTitle).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_LBL");
            view.FindViewById<TextView>(Resource.Id.AutoPay_TandCText).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_TEXT");
            view.FindViewById<TextView>(Resource.Id.tvTandCError).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_ERR");
            tvDownload.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_DOWNLOAD_LBL");
            tvagreeCheckbox.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_DISCLAIMER_TEXT");
            agreeBtn.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_AGREE_BTN");
        }
        else
        {
            agreeBtn.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_UPDTAUTO");
        }
        tvCancel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL");

    }

    /// <summary>
    /// Reads the first response. A response with at least one routing result counts as valid, while
    /// an empty result list shows the routing error and dismisses the loader.
    /// </summary>
    private void RoutingNumValidationSuccessful(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        ObservableCollection<RoutingNumberResponse> observableCollection = billDiffBankAcctViewModel.RoutingNumberResponses;


        if (observableCollection != null && observableCollection.Count > 0)
        {
            var result = observableCollection[0];
            if (result != null && result.ValidateRoutingNumberResponse != null && result.ValidateRoutingNumberResponse.ValidateRoutingNumberRes.Results.Count > 0)
            {
                isRoutingNumValidated = true;
                llRoutingError.Visibility = ViewStates.Gone;
                // Keeps the loader up and re-runs the Agree handler, which now passes the routing
                // stage and checks the account number.
                if (isRoutingNumValidationCalledFromNext)
                {
                    OnAgreeBtnClicked(null, null);
                }
                else
                {
                    DismissDialog();
                }
            }
            else
            {
                llRoutingError.Visibility = ViewStates.Visible;
                SetETError(editRoutingNumber);
                DismissDialog();
            }

        }
    }

    /// <summary>
    /// Shows the first error string from the view model as a banner and dismisses the loader.
    /// </summary>
    private void RoutingNumValidationFailure(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        ObservableCollection<string?> observableCollection = billDiffBankAcctViewModel.errorResponse;
        if (observableCollection.Count > 0)
        {
            DismissDialog();
            var result = observableCollection[0];
            ShowErrorBanner(result);
           
        }
    }

    /// <summary>
    /// Only an IsMatchFound value of exactly "Yes" leads to enrollment. Any other value, such as
    /// "No", disables the Agree button, marks both fields, and waits for an edit in either field to
    /// re-enable it.
    /// </summary>
    private void BankInfoValidationSuccessful(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        ObservableCollection<ValidateBankInfoResponse> observableCollection = billDiffBankAcctViewModel.ValidateBankInfoResponses;


        if (observableCollection != null && observableCollection.Count > 0)
        {
            var result = observableCollection[0];
            if (result != null && result.ValidateBankAccountInfoResponse != null && result.ValidateBankAccountInfoResponse.ValidateBankAccountInfoRes.IsMatchFound == "Yes")
            {
                ShowLoading(Activity);
                // AutoPaySource is the routing number with "C" appended. For example, routing
                // "123456789" gives "123456789C". AutoPayId is empty and ShouldCancelAutoPay is
                // "false" in this request.
                var request = new UpdateAutoPayRequest
                {
                    ManageAutoPaySetupRequest = new ManageAutoPaySetupRequest
                    {
                        ManageAutoPaySetupReq = new ManageAutoPaySetupReq
                        {
                            UpdateAutoPayDtls = new UpdateAutoPayDtls
                            {
                                AccountId = Session.AccountId,
                                PersonId = Session.PersonId,
                                EmailAddress = Session.emailId,
                                UserName = Session.UserName,
                                CssUser = "MOBAPP",
                                AutoPayInfo = new AutoPayInfo
                                {
                                    ShouldCancelAutoPay = "false",
                                    AutoPayId = "",
                                    PaymentType = "27",
									AutoPaySource = editRoutingNumber.Text + "C",
                                    BankRoutingNumber = editRoutingNumber.Text,
                                    BankAccountNum = editBankAccNumber.Text,
                                    Name = Session.FirstName,
                                    MaxWithdrawAmount = "0",
                                    CardType = "",
                                    EncrExternalAccountID = "",
                                    ExpMonth = "",
                                    ExpYear = ""
                                }
                            }
                        }
                    }
                };
                // The loader shown above stays visible until EnrollAutoPaySuccessful or
                // EnrollAutoPayFailure dismisses it.
                autoPayViewModel.EnrollAutoPayCommand.Execute(request);
            }
            else
            {
                agreeBtn.Enabled = false;
                tvBankError.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_INVALID_BANKINFO_ERR");
                llBankAccError.Visibility = ViewStates.Visible;
                SetETError(editRoutingNumber);
                SetETError(editBankAccNumber);
                DismissDialog();
            }

        }
    }

    private void BankInfoValidationFailure(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        ObservableCollection<string?> observableCollection = billDiffBankAcctViewModel.ValidateBankInfoErrorResponses;
        if (observableCollection.Count > 0)
        {
            DismissDialog();
            var result = observableCollection[0];
            ShowErrorBanner(result);
          
        }
    }

    /// <summary>
    /// Opens the confirmation only when the response carries AutoPayInfo. It forwards the three
    /// mode flags plus the account and routing numbers taken from the service response, not from
    /// the input fields.
    /// </summary>
    private void EnrollAutoPaySuccessful(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        ObservableCollection<UpdateAutoPayResponse> resp = autoPayViewModel.EnrollAutoPayResponse;


        if (resp != null && resp.Count > 0)
        {
            var result = resp[0];

            if (result != null && result.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo != null)
            {
                EnrollConfirmationFragment confirmation = EnrollConfirmationFragment.NewInstance();
                confirmation.SetParentCallback(parentViewCallback);
                Bundle bundleArgs = new Bundle();
                bundleArgs.PutBoolean("isUpdateAutoPay", isUpdateAutoPay);
                bundleArgs.PutBoolean("isFromDashboard", isFromDashboard);
                bundleArgs.PutBoolean("isSwitchToBank", isSwitchToBank);
                bundleArgs.PutString("AccountNo", result.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo.BankAccountNum);
                bundleArgs.PutString("RoutingNo", result.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo.BankRoutingNumber);
                confirmation.Arguments = bundleArgs;
               
                AddFrag(confirmation, nameof(BillPaymentFragment));
            }
            else
            {
                ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("AUTO_ENROL_FAIL_ERR"));
            }
            // Runs for both the confirmation and the error-banner branches, so the loader from the
            // enroll request always closes once a response arrives.
            DismissDialog();
        }
    }

    /// <summary>
    /// Shows the same generic enroll-failure text regardless of what the error collection holds.
    /// </summary>
    private void EnrollAutoPayFailure(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        if (autoPayViewModel.EnrollAutoPayErrorResponse.Count > 0)
        {
            ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("AUTO_ENROL_FAIL_ERR"));
            DismissDialog();
        }
    }

    /// <summary>
    /// Stores the helper that EnrollAutoPaySuccessful hands to the confirmation fragment.
    /// </summary>
    public void SetParentCallback(IAutoPayHelper viewCallback)
    {
        parentViewCallback = viewCallback;
    }

    /// <summary>
    /// Must be called before any error banner or cancel action can reach the parent.
    /// </summary>
    public void SetFragmentCallback(IAutoPayErrorMessage autoPaySetupFragment)
    {
        errorMsgCallback = autoPaySetupFragment;
    }

    /// <summary>
    /// Called by the PDF viewer registered in OnDownloadClicked; re-enables the download link that
    /// was disabled there.
    /// </summary>
    public void ViewPdfLoaded()
    {
        tvDownload.Enabled = true;
    }
}
