/*
 * Collects a bank routing number and account number and enrolls or updates auto pay with them
 * through three server calls in a fixed order. The order is routing-number validation, then
 * bank-info validation, then enrollment, and each result comes back through a CollectionChanged
 * handler on a view model created in OnCreate. OnAgreeBtnClicked is the entry point and is
 * re-entered after routing validation succeeds, so isRoutingNumValidated and
 * isRoutingNumValidationCalledFromNext carry state between the tap and the asynchronous reply. The
 * host must call SetFragmentCallback before any error banner is shown, and may call
 * SetParentCallback to have its callback forwarded to the confirmation screen.
 */
namespace Garmenix.Com.Droid.Fragments.AutoPay;

using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels.AutoPay;
using Garmenix.Com.ViewModels.BillPayment;
using AndroidX.CardView.Widget;
using System;
using System.Collections.Specialized;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;

public class EnrollSavingAccount : BaseFragment, IViewPdf
{
    /// <summary>
    /// Set true only by RoutingNumValidationSuccessful and cleared by every routing-number edit, so
    /// a stale validation never survives a text change.
    /// </summary>
    private bool isRoutingNumValidated;
    /// <summary>
    /// Records whether routing validation began from the Agree button; if so, the success handler
    /// resumes the Agree flow instead of only hiding the loading dialog.
    /// </summary>
    private bool isRoutingNumValidationCalledFromNext;
    /// <summary>
    /// Read from Arguments in OnViewCreated; when true the terms section is hidden, the checkbox is
    /// not required and the button gets the update label.
    /// </summary>
    private bool isUpdateAutoPay;
    /// <summary>
    /// Passed on to the confirmation screen and, with isUpdateAutoPay, makes Cancel also open
    /// UpdateAutoPaySetupFragment.
    /// </summary>
    private bool isSwitchToBank;
    private bool isFromDashboard;

    private GBLineClearableInputEditTextLeftAlign editRoutingNumber;
    private GBLineClearableInputEditTextLeftAlign editBankAccNumber;

    private TextView tvCancel;
    private TextView tvBankError;
    private TextView tvDownload;
    private TextView tvagreeCheckbox;

    private Button agreeBtn;
    private CheckBox agreeCheckbox;
    private CardView tcCardView;

    private LinearLayout llRoutingError;
    private LinearLayout llBankAccError;
    private LinearLayout llTermsConditionsError;

    private RelativeLayout rlterms_condition;
    /// <summary>
    /// Not used here except to be handed to EnrollConfirmationFragment after a successful
    /// enrollment.
    /// </summary>
    private IAutoPayHelper parentViewCallback;
    /// <summary>
    /// Used by ShowErrorBanner and OnCancelClicked; set through SetFragmentCallback.
    /// </summary>
    private IAutoPayErrorMessage errorMsgCallback;

    /// <summary>
    /// The empty Bundle lets OnViewCreated call Arguments.GetBoolean safely; flags the caller does
    /// not add read as false.
    /// </summary>
    public static EnrollSavingAccount NewInstance()
    {
        var fragment = new EnrollSavingAccount
        {
            Arguments = new Bundle()
        };

        return fragment;
    }

    /// <summary>
    /// Owned by each instance of this fragment and created in its OnCreate.
    /// Handlers only receive events from the model created in this instance's OnCreate.
    /// </summary>
    private BillDiffBankAcctViewModel? billDiffBankAcctViewModel { get; set; }

    private AutoPayViewModel? autoPayViewModel { get; set; }

    /// <summary>
    /// Subscribes to the view models' result collections; every server reply reaches this fragment
    /// only through these CollectionChanged handlers.
    /// </summary>
    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        billDiffBankAcctViewModel = new BillDiffBankAcctViewModel();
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
        return inflater.Inflate(Resource.Layout.EnrollSavingAccount, container, false);
    }

    /// <summary>
    /// Flags are read before SetDictionaryTexts because that method branches on isUpdateAutoPay,
    /// and event handlers are attached last, after every view field is assigned.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        editRoutingNumber = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.editRoutingNumber);
        editBankAccNumber = view.FindViewById<GBLineClearableInputEditTextLeftAlign>(Resource.Id.editBankAccNumber);

        tvCancel = view.FindViewById<TextView>(Resource.Id.tvCancel);
        tvBankError = view.FindViewById<TextView>(Resource.Id.tvBankError);
        llRoutingError = view.FindViewById<LinearLayout>(Resource.Id.llRoutingError);
        llBankAccError = view.FindViewById<LinearLayout>(Resource.Id.llBankAccError);
        llTermsConditionsError = view.FindViewById<LinearLayout>(Resource.Id.llTermsConditionsError);
        tvDownload = view.FindViewById<TextView>(Resource.Id.tvDownload);
        agreeCheckbox = view.FindViewById<CheckBox>(Resource.Id.agreeCheckbox);
        tvagreeCheckbox = view.FindViewById<TextView>(Resource.Id.tvagreeCheckbox);
        agreeBtn = view.FindViewById<Button>(Resource.Id.agreeBtn);
        tcCardView = view.FindViewById<CardView>(Resource.Id.tcCardView);
        rlterms_condition = view.FindViewById<RelativeLayout>(Resource.Id.rlterms_condition);

        isUpdateAutoPay = Arguments.GetBoolean("isUpdateAutoPay");
        isFromDashboard = Arguments.GetBoolean("isFromDashboard");
        isSwitchToBank = Arguments.GetBoolean("isSwitchToBank");

        // In update mode the terms, checkbox, download link and their error row are all hidden,
        // matching OnAgreeBtnClicked skipping the checkbox check.
        if (isUpdateAutoPay)
        {
            llTermsConditionsError.Visibility = ViewStates.Gone;
            tvDownload.Visibility = ViewStates.Gone;
            agreeCheckbox.Visibility = ViewStates.Gone;
            tvagreeCheckbox.Visibility = ViewStates.Gone;
            tcCardView.Visibility = ViewStates.Gone;
            rlterms_condition.Visibility = ViewStates.Gone;
        }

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
    /// Checking the box clears a terms error shown by OnAgreeBtnClicked; unchecking only swaps the
    /// drawable and shows no error until the next Agree tap.
    /// </summary>
    private void OnAgreeCheckedChanged(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        if (agreeCheckbox.Checked)
        {
            llTermsConditionsError.Visibility = ViewStates.Gone;
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.ic_check);
        }
        else
        {
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.ic_uncheck);
        }
    }

    /// <summary>
    /// Runs the gates in order: terms checkbox (enroll mode only), routing number, account number,
    /// then the bank-info request. For example, tapping Agree with an unvalidated nine-digit
    /// routing number starts validation with isCalledFromNext true and returns; when a reply with
    /// results arrives, RoutingNumValidationSuccessful calls this method again with null arguments,
    /// and this time it passes the routing gate.
    /// </summary>
    private void OnAgreeBtnClicked(object? sender, EventArgs e)
    {

        if (!isUpdateAutoPay && !agreeCheckbox.Checked)
        {
            llTermsConditionsError.Visibility = ViewStates.Visible;
            agreeCheckbox.SetButtonDrawable(Resource.Drawable.ic_uncheck_with_error);
            return;
        }

        if (!isRoutingNumValidated)
        {
            ValidateRoutingNumber(true);
            return;
        }

        // When reached through the re-entry path, the loading dialog from ValidateRoutingNumber is
        // still showing; ValidateBankAcctNumber dismisses it on failure.
        var isValidAcct = ValidateBankAcctNumber();

        if (isValidAcct)
        {
            ShowLoading(Activity);

            var validateBankInfoRequest = new ValidateBankInfoRequest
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
                        PaymentType = "37",
                        BankRoutingNumber = editRoutingNumber.Text,
                        BankAccountNumber = editBankAccNumber.Text,
                    }
                },
            };
            // The reply arrives in BankInfoValidationSuccessful or BankInfoValidationFailure.
            billDiffBankAcctViewModel?.ValidateBankInfoCommand.Execute(validateBankInfoRequest);
        }
    }

    /// <summary>
    /// The link is disabled at once so repeated taps cannot open several PDF screens; it is
    /// re-enabled by ViewPdfLoaded, or immediately when offline.
    /// </summary>
    private void OnDownloadClicked(object sender, EventArgs e)
    {
        tvDownload.Enabled = false;
        if (IsOnline(Activity))
        {
            // Removes any ViewGenericPdf already registered under the same tag so that only one
            // instance is found by that tag after the replace.
            if (FragmentManager.FindFragmentByTag(nameof(ViewGenericPdf)) is Fragment existingFragment)
            {
                FragmentManager.BeginTransaction()
                    .Remove(existingFragment)
                    .Commit();
            }

            var ft = FragmentManager.BeginTransaction();
            var frag = new ViewGenericPdf();
            frag.SetCallback(this);
            var bundle = new Bundle();
            // Both values are passed to the PDF fragment as strings; this fragment registers
            // itself as that fragment's IViewPdf callback.
            bundle.PutString("previous-stack-count", "2");
            bundle.PutString("pdf-url", AppSettings.AutoPayTermsUrl);
            frag.Arguments = bundle;
            ft.Replace(Resource.Id.container, frag, nameof(ViewGenericPdf));
            ft.SetTransition(FragmentTransaction.TransitFragmentFade);
            ft.AddToBackStack(null);
            ft.Commit();
        }
        else
        {
            tvDownload.Enabled = true;
            ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
        }
    }

    /// <summary>
    /// Validates only when focus leaves the field and the number is not already validated; passing
    /// false means success just dismisses the loading dialog and does not continue into the Agree
    /// flow.
    /// </summary>
    private void OnRoutingNumberFocusChanged(object? sender, View.FocusChangeEventArgs e)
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
    /// Any edit invalidates the earlier routing result and re-enables the Agree button, which a
    /// bank-info mismatch disables.
    /// </summary>
    private void OnRoutingNumberTextChanged(object? sender, TextChangedEventArgs e)
    {
        agreeBtn.Enabled = true;
        isRoutingNumValidated = false;
        llRoutingError.Visibility = ViewStates.Gone;
        llBankAccError.Visibility = ViewStates.Gone;
        editRoutingNumber.SetBackgroundResource(Resource.Drawable.selector_et);
        editBankAccNumber.SetBackgroundResource(Resource.Drawable.selector_et);
    }

    /// <summary>
    /// Leaving the account field checks only its length locally; no server call is made here.
    /// </summary>
    private void OnBankAccNumberFocusChanged(object? sender, View.FocusChangeEventArgs e)
    {
        if (!editBankAccNumber.HasFocus)
        {
            ValidateBankAcctNumber();
        }
    }

    /// <summary>
    /// Unlike a routing edit, this does not reset isRoutingNumValidated, so a validated routing
    /// number stays valid while the account number changes.
    /// </summary>
    private void OnBankAccNumberTextChanged(object? sender, TextChangedEventArgs e)
    {
        agreeBtn.Enabled = true;
        llBankAccError.Visibility = ViewStates.Gone;
        editRoutingNumber.SetBackgroundResource(Resource.Drawable.selector_et);
        editBankAccNumber.SetBackgroundResource(Resource.Drawable.selector_et);
    }

    /// <summary>
    /// Replaces content_frame with a new BillPaymentFragment on the back stack; in update or
    /// switch-to-bank mode UpdateAutoPaySetupFragment is then added through AddFrag.
    /// </summary>
    private void OnCancelClicked(object sender, EventArgs e)
    {
        if (errorMsgCallback != null)
        {
            errorMsgCallback.DismissErrorMsg();
        }

        var frag = new BillPaymentFragment();
        var ft = FragmentManager.BeginTransaction();
        ft.Replace(Resource.Id.content_frame, frag);
        ft.AddToBackStack(null);
        ft.Commit();

        if (isUpdateAutoPay || isSwitchToBank)
        {
            AddFrag(UpdateAutoPaySetupFragment.NewInstance(), nameof(BillPaymentFragment));
        }
    }

    /// <summary>
    /// The flag is stored before the length check, so it is recorded even when the check fails
    /// locally. The number must be exactly 9 characters: "12345678" shows the inline error with no
    /// server call, while "123456789" shows loading and sends the request. The reply is handled in
    /// RoutingNumValidationSuccessful or RoutingNumValidationFailure.
    /// </summary>
    private void ValidateRoutingNumber(bool isCalledFromNext)
    {
        isRoutingNumValidationCalledFromNext = isCalledFromNext;
        var routingNum = editRoutingNumber.Text;
        if(string.IsNullOrEmpty(routingNum) || routingNum.Length != 9)
        {
            llRoutingError.Visibility = ViewStates.Visible;
            SetETError(editRoutingNumber);
            return;
        }

        ShowLoading(Activity);
        var routingNumberRequest = new RoutingNumberRequest
        {
            RoutingNumber = routingNum,
        };
        billDiffBankAcctViewModel?.ValidateRoutingNumberCommand.Execute(routingNumberRequest);
    }

    /// <summary>
    /// Accepts lengths 5 to 17 inclusive: "1234" fails, "12345" passes, and an 18-character value
    /// fails. It checks length only, not content. On failure it dismisses the dialog, because on
    /// the Agree path a loading dialog is still open from routing validation.
    /// </summary>
    private bool ValidateBankAcctNumber()
    {
        var acctNum = editBankAccNumber.Text;
        if (string.IsNullOrEmpty(acctNum) || acctNum.Length < 5 || acctNum.Length > 17)
        {
            tvBankError.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_INVALID_ACC_ERR");
            llBankAccError.Visibility = ViewStates.Visible;
            SetETError(editBankAccNumber);
            DismissDialog();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Relies on errorMsgCallback having been set through SetFragmentCallback.
    /// </summary>
    private void ShowErrorBanner(string text)
    {
        errorMsgCallback.ShowErrorMessage(text);
    }

    /// <summary>
    /// The routing and account labels, the routing error and Cancel are always filled; the terms
    /// texts are filled only in enroll mode, where those views stay visible.
    /// </summary>
    private void SetDictionaryTexts(View view)
    {
        view.FindViewById<TextView>(Resource.Id.tvBankAccNumLabel).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_BANKACNT_LBL");
        view.FindViewById<TextView>(Resource.Id.tvRoutingLabel).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_ROUTING_LBL");
        view.FindViewById<TextView>(Resource.Id.tvRoutingError).Text = DataDictionary.GetShortSiteCoreDescription("BILL_ERR_INV_ROUTINGNO");

        if (!isUpdateAutoPay)
        {
            view.FindViewById<TextView>(Resource.Id.tvTandCLabel).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_LBL");
            view.FindViewById<TextView>(Resource.Id.tvTandCText).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_TEXT");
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
    /// Reads only the first element of the response collection and does nothing if it is null or
    /// empty. A response counts as valid when its Results list is non-empty; an empty list shows
    /// the inline routing error. On the Agree path the loading dialog is left open because
    /// OnAgreeBtnClicked continues straight to the bank-info request.
    /// </summary>
    private void RoutingNumValidationSuccessful(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        var tempRoutingNumberResponses = billDiffBankAcctViewModel?.RoutingNumberResponses;

        if (tempRoutingNumberResponses != null && tempRoutingNumberResponses.Count > 0)
        {
            var routingNumResponse = tempRoutingNumberResponses[0];
            if (routingNumResponse != null
                && routingNumResponse.ValidateRoutingNumberResponse != null && routingNumResponse.ValidateRoutingNumberResponse.ValidateRoutingNumberRes.Results.Count > 0)
            {
                isRoutingNumValidated = true;
                llRoutingError.Visibility = ViewStates.Gone;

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
    /// Shows the first queued error string as a banner; the inline routing error is not shown for
    /// this path.
    /// </summary>
    private void RoutingNumValidationFailure(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        var tempErrorResponses = billDiffBankAcctViewModel?.errorResponse;
        if (tempErrorResponses.Count > 0)
        {
            DismissDialog();
            var errorMessage = tempErrorResponses[0];
            ShowErrorBanner(errorMessage);
        }
    }

    /// <summary>
    /// Only an exact "Yes" in IsMatchFound continues to enrollment. Any other value disables the
    /// Agree button until either field is edited, marks both fields as errors and shows the
    /// invalid-bank-info message.
    /// </summary>
    private void BankInfoValidationSuccessful(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        var tempValidateBankInfoResponses = billDiffBankAcctViewModel?.ValidateBankInfoResponses;

        if (tempValidateBankInfoResponses != null && tempValidateBankInfoResponses.Count > 0)
        {
            var validateBankInfoResponse = tempValidateBankInfoResponses[0];
            if (validateBankInfoResponse != null
                && validateBankInfoResponse.ValidateBankAccountInfoResponse != null
                && validateBankInfoResponse.ValidateBankAccountInfoResponse.ValidateBankAccountInfoRes.IsMatchFound == "Yes")
            {
                ShowLoading(Activity);

                // Builds the enrollment request from the current field text, not from the
                // validated request. AutoPaySource is the routing number with a literal "S"
                // appended, so "123456789" gives "123456789S".
                var autoPayRequest = new UpdateAutoPayRequest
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
                                    PaymentType = "37",
                                    AutoPaySource = editRoutingNumber.Text + "S",
                                    BankRoutingNumber = editRoutingNumber.Text,
                                    BankAccountNum = editBankAccNumber.Text,
                                    Name = Session.FirstName,
                                    MaxWithdrawAmount = "0",
                                    CardType = "",
                                    EncrExternalAccountID ="",
                                    ExpMonth = "",
                                    ExpYear = "",
                                }
                            }
                        }
                    }
                };

                // The reply is handled by EnrollAutoPaySuccessful or EnrollAutoPayFailure.
                autoPayViewModel?.EnrollAutoPayCommand.Execute(autoPayRequest);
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

    private void BankInfoValidationFailure(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        var tempValidateBankInfoErrorResponses = billDiffBankAcctViewModel?.ValidateBankInfoErrorResponses;
        if (tempValidateBankInfoErrorResponses.Count > 0)
        {
            DismissDialog();
            var errorMessage = tempValidateBankInfoErrorResponses[0];
            ShowErrorBanner(errorMessage);
        }
    }

    /// <summary>
    /// Success requires the response's AutoPayInfo to be non-null. The confirmation screen receives
    /// the three mode flags plus the account and routing numbers echoed in the response, not the
    /// typed values. The loading dialog is dismissed whether or not enrollment succeeded.
    /// </summary>
    private void EnrollAutoPaySuccessful(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        var tempEnrollAutoPayResponse = autoPayViewModel?.EnrollAutoPayResponse;

        if (tempEnrollAutoPayResponse != null && tempEnrollAutoPayResponse.Count > 0)
        {
            var enrollAutoPayResponse = tempEnrollAutoPayResponse[0];
            if (enrollAutoPayResponse != null
                && enrollAutoPayResponse.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo != null)
            {
                var frag = EnrollConfirmationFragment.NewInstance();
                frag.SetParentCallback(parentViewCallback);

                var bundle = new Bundle();
                bundle.PutBoolean("isUpdateAutoPay", isUpdateAutoPay);
                bundle.PutBoolean("isFromDashboard", isFromDashboard);
                bundle.PutBoolean("isSwitchToBank", isSwitchToBank);
                bundle.PutString("AccountNo", enrollAutoPayResponse.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo.BankAccountNum);
                bundle.PutString("RoutingNo", enrollAutoPayResponse.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo.BankRoutingNumber);

                frag.Arguments = bundle;
                AddFrag(frag, nameof(BillPaymentFragment));
            }
            else
            {
                ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("AUTO_ENROL_FAIL_ERR"));
            }

            DismissDialog();
        }
    }

    /// <summary>
    /// Shows a fixed dictionary message rather than the queued error content.
    /// </summary>
    private void EnrollAutoPayFailure(object? sender, NotifyCollectionChangedEventArgs? args)
    {
        if (autoPayViewModel?.EnrollAutoPayErrorResponse.Count > 0)
        {
            ShowErrorBanner(DataDictionary.GetShortSiteCoreDescription("AUTO_ENROL_FAIL_ERR"));
            DismissDialog();
        }
    }

    /// <summary>
    /// Stored only to be forwarded to EnrollConfirmationFragment on success.
    /// </summary>
    public void SetParentCallback(IAutoPayHelper viewCallback)
    {
        parentViewCallback = viewCallback;
    }

    public void SetFragmentCallback(IAutoPayErrorMessage autoPaySetupFragment)
    {
        errorMsgCallback = autoPaySetupFragment;
    }

    /// <summary>
    /// Called back by ViewGenericPdf through IViewPdf; re-enables the link that OnDownloadClicked
    /// disabled.
    /// </summary>
    public void ViewPdfLoaded()
    {
        tvDownload.Enabled = true;
    }
}
