/*
 * Drives a multi-step payment arrangement flow. It either shows an active arrangement, offers a
 * new one, or explains why the account is not eligible. OnCreate builds two view models and
 * subscribes to their response and error collections. OnResume starts the first request, and each
 * collection handler decides which screen ShowUI shows. The confirm button builds a nested update
 * request, and a COMPLETE result with a reference id leads to HandleSuccessfulPASubmission. A
 * failed submission sets didLastSubmissionFail, which changes how the next confirm and the next
 * eligibility response behave. CURRENT_SCREEN records the last screen shown so a resumed fragment
 * redraws it without fetching again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels.BillPayment;
using Microsoft.AppCenter.Analytics;
using static Garmenix.Com.Helpers.Constants;
using static Android.Resource;
using Activity = Android.App.Activity;
using AndroidX.Fragment.App;
using Color = Android.Graphics.Color;
using Double = System.Double;
using FromHtmlOptions = Android.Text.FromHtmlOptions;
using View = Android.Views.View;

namespace Garmenix.Com.Droid.Fragments
{
    public class BillPaymentArrangementFragment : BaseFragment
    {
        /// <summary>
        /// Screen ids passed to ShowUI and stored in CURRENT_SCREEN; none of them is 0, so the
        /// field's default value of 0 means no screen has been chosen yet.
        /// </summary>
        public const int EXTEND_PAYMENT = 1;
        public const int CURRENT_PAYMENT = 2;
        public const int NOT_ELIGIBLE = 3;
        
        /// <summary>
        /// Holds the id of the last screen ShowUI drew; OnResume fetches data only while it is
        /// still 0, otherwise it just redraws that screen.
        /// </summary>
        public int CURRENT_SCREEN;
        /// <summary>
        /// Set when a submission returns an error. The next confirm then re-reads eligibility
        /// instead of submitting directly, and CheckPAStatusResponsesChanged uses the flag to pick
        /// a resubmit or a success path.
        /// </summary>
        private bool didLastSubmissionFail;
        /// <summary>
        /// Kept from the last confirm so HandleSuccessfulPASubmission can pass the submitted
        /// installment count and amount on to the confirmation screen.
        /// </summary>
        private UpdatePaymentArrangement updatePaymentArrangement;

        /// <summary>
        /// Balance string as received, possibly with a leading "$"; it is shown as-is, and the "$"
        /// is stripped wherever it goes into a request or the split text.
        /// </summary>
        public string outStandingBalance;
        public string serviceTaskType;
        /// <summary>
        /// Display strings for an active arrangement, filled by
        /// GetActivePaymentArrangementResponsesChanged and written into the views by
        /// ShowUI(CURRENT_PAYMENT); amounts are stored with a "$" prefix.
        /// </summary>
        public string installmentAmt, remainingInstallments, arrangementAmt, offAmt, noInstallment;
        private TextView tvAccountNumberLabel, tvAccountNumberVal, tvConfirmInstallmentsLabel, tvInstallmentAmt, tvRemInstallmentsLabel, tvRemInstallments, tvSmallInstAmountLabel, tvSmallInstAmount;
        public LinearLayout llExtendPayment, llActiveArrangement, llNotEligible, llExtendPaymentConfirm, llLoadingBackground, llInstallmentsGroup;
        public TextView tvConfirmExtensionLabel, tvConfirmExtensionSplitLabel, tvArrangementNotEligibleLabel, tvPaymentAmount,tvOutstandingAmountLabel, tvError, tvTitle, tvArrangementNotEligibleDesc, tvArrangementAmount, tvOffAmount, tvNoInstallment, tvSplitAgreement, tvArrangementAmountLabel, tvOffAmountLabel, tvNoInstallmentLabel, tvNotEligibleMsg;
        public Button btnConfirmArrangement;
        public ImageView ic_download;
        public CheckBox cbAgreement;
        public Spinner installmentSpinner;

        /// <summary>
        /// Starts with an empty Arguments bundle; nothing is read from it here.
        /// </summary>
        public static BillPaymentArrangementFragment NewInstance()
        {
            return new BillPaymentArrangementFragment { Arguments = new Bundle() };
        }
        /// <summary>
        /// Both view models are static, so every instance of this fragment shares them, and each
        /// OnCreate replaces them with new instances that only its own handlers are subscribed to.
        /// </summary>
        public static BillPaymentArrangementViewModel billPaymentArrangementViewModel { get; set; }
        public static ReadProcessPaymentViewModel readProcessPaymentViewModel { get; set; }
        /// <summary>
        /// Subscribes before any command runs, so a response that lands in a collection is always
        /// routed to the matching handler; the read view model serves both the eligibility check
        /// and the submission.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            readProcessPaymentViewModel = new ReadProcessPaymentViewModel();
            readProcessPaymentViewModel.ProcessPayArrangementResponses.CollectionChanged += SubmitPayArrangementResponsesChanged;
            readProcessPaymentViewModel.ProcessPAErrorResponse.CollectionChanged += SubmitPAErrorResponsesChanged;
            readProcessPaymentViewModel.CheckPAStatusResponses.CollectionChanged += CheckPAStatusResponsesChanged;
            readProcessPaymentViewModel.CheckPAStatusErrorResponse.CollectionChanged += CheckPAStatusErrorResponseChanged;

            billPaymentArrangementViewModel = new BillPaymentArrangementViewModel();
            billPaymentArrangementViewModel.GetActivePaymentArrangementResponses.CollectionChanged +=
                GetActivePaymentArrangementResponsesChanged;
            billPaymentArrangementViewModel.errorResponse.CollectionChanged +=
                GetActivePaymentArrangementErrorResponsesChanged;
        }

        /// <summary>
        /// Inflates the layout and binds every view field, sets the static labels from
        /// DataDictionary, and wires the close, info, confirm, checkbox and spinner events.
        /// Visibility per screen is left to ShowUI.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_billpay_payment_arrangement, container, false);
            
            tvTitle = view.FindViewById<TextView>(Resource.Id.tv_toolbar_title);
            tvTitle.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMT");

            var tvClose = view.FindViewById<ImageView>(Resource.Id.tv_close_icon);
            tvClose.Visibility = ViewStates.Visible;
            tvClose.Click += CloseCurrentFrag_Click;
            view.FindViewById<ImageView>(Resource.Id.tv_close_icon).SetImageResource(Resource.Drawable.close_icon);

            var infoIcon = view.FindViewById<ImageView>(Resource.Id.ic_download_info);
            infoIcon.SetImageResource(Resource.Drawable.ic_download_info);

            tvError = view.FindViewById<TextView>(Resource.Id.tv_error);

            tvAccountNumberLabel = view.FindViewById<TextView>(Resource.Id.tv_account_label);
            tvAccountNumberLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");
            tvAccountNumberVal = view.FindViewById<TextView>(Resource.Id.tv_account_value);
            // Session.accountID is used both for this label and for the AccountId of the submitted
            // request.
            tvAccountNumberVal.Text = Session.accountID;

            llInstallmentsGroup = view.FindViewById<LinearLayout>(Resource.Id.ll_installmentsGroup);
            installmentSpinner = view.FindViewById<Spinner>(Resource.Id.spinner_installment);
            installmentSpinner.ItemSelected += spinner_ItemSelected;
            tvInstallmentAmt = view.FindViewById<TextView>(Resource.Id.tv_installment_amt);
            view.FindViewById<TextView>(Resource.Id.text_installment_amt).Text =
                DataDictionary.GetShortSiteCoreDescription("PAY__INSTALLMENT_AMT");

            llLoadingBackground = view.FindViewById<LinearLayout>(Resource.Id.loadingbackground);
            llExtendPayment = view.FindViewById<LinearLayout>(Resource.Id.ll_extend_payment);
            cbAgreement = view.FindViewById<CheckBox>(Resource.Id.cb_agreement);
            tvConfirmExtensionLabel = view.FindViewById<TextView>(Resource.Id.tv_confirm_extension);
            tvConfirmExtensionLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_CONFIRM_EXTNSN");
            tvConfirmExtensionSplitLabel = view.FindViewById<TextView>(Resource.Id.confirm_extension_split);
            var paramsTvConfirmExtendText = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            // When CustomerClass is "R", a different split label is used and the margins are
            // tighter (20 below), because that class also shows the installment group; other
            // classes get 60 above and below.
            if (Session.CustomerClass == "R")
            {
                tvConfirmExtensionSplitLabel.Text = DataDictionary.GetShortSiteCoreDescription("PA_CONFIRM_SPLIT_LABEL");
                paramsTvConfirmExtendText.SetMargins(0, 0, 0, 20);
            }
            else
            {
                tvConfirmExtensionSplitLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_CONFIRM_SPLIT_EXTENSION");
                paramsTvConfirmExtendText.SetMargins(0, 60, 0, 60);
            }
            tvConfirmExtensionSplitLabel.LayoutParameters = paramsTvConfirmExtendText;

            tvConfirmInstallmentsLabel = view.FindViewById<TextView>(Resource.Id.tv_select_installments);
            tvConfirmInstallmentsLabel.Text = DataDictionary.GetShortSiteCoreDescription("PA_DROPDOWN_LABEL");
            tvRemInstallmentsLabel = view.FindViewById<TextView>(Resource.Id.tv_rem_installments_label);
            tvRemInstallmentsLabel.Text = DataDictionary.GetShortSiteCoreDescription("PA_REM_INSTALLMENTS_LBL");
            tvRemInstallments = view.FindViewById<TextView>(Resource.Id.tv_rem_installments);
            tvSmallInstAmountLabel = view.FindViewById<TextView>(Resource.Id.tv_curr_small_inst_amt_label);
            tvSmallInstAmountLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY__INSTALLMENT_AMT");
            tvSmallInstAmount = view.FindViewById<TextView>(Resource.Id.tv_curr_small_inst_amt);

            tvArrangementNotEligibleLabel = view.FindViewById<TextView>(Resource.Id.tv_arrangement_not_eligible_label);
            tvArrangementNotEligibleLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_NOT_ELIGIBLE");
            tvArrangementNotEligibleDesc = view.FindViewById<TextView>(Resource.Id.tv_arrangement_not_eligible_desc);
            tvArrangementNotEligibleDesc.Text = "Your account is not eligible for a Payment Arrangement at this time.";
            tvNotEligibleMsg = view.FindViewById<TextView>(Resource.Id.notEligibleMsg);
            tvNotEligibleMsg.Text = DataDictionary.GetShortSiteCoreDescription("PAY_NOT_ELIGIBLE_MSG");
            tvPaymentAmount = view.FindViewById<TextView>(Resource.Id.tv_payment_amount);
            llActiveArrangement = view.FindViewById<LinearLayout>(Resource.Id.ll_active_arrangement);
            llNotEligible = view.FindViewById<LinearLayout>(Resource.Id.ll_not_eligible);
            llExtendPaymentConfirm = view.FindViewById<LinearLayout>(Resource.Id.ll_extend_payment_confirm);
            ic_download = view.FindViewById<ImageView>(Resource.Id.ic_download_info);
            tvOutstandingAmountLabel = view.FindViewById<TextView>(Resource.Id.outstandingAmountLbl);
            tvOutstandingAmountLabel.Text= DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_OUTSTANDING");

            tvArrangementAmount = view.FindViewById<TextView>(Resource.Id.tv_arrangement_amount);
            tvOffAmount = view.FindViewById<TextView>(Resource.Id.tv_off_amount);
            tvNoInstallment = view.FindViewById<TextView>(Resource.Id.tv_no_installment);
            tvSplitAgreement = view.FindViewById<TextView>(Resource.Id.tv_split_agreement);
            tvArrangementAmountLabel = view.FindViewById<TextView>(Resource.Id.tv_arrangement_amount_label);
            tvArrangementAmountLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGMENT_AMOUNT");
            tvOffAmountLabel = view.FindViewById<TextView>(Resource.Id.tv_off_amount_label);
            tvOffAmountLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_OFF_AMOUNT");
            tvNoInstallmentLabel = view.FindViewById<TextView>(Resource.Id.tv_no_installment_label);
            tvNoInstallmentLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_NO_INSTALLMENTS");

            var tvCallUs = view.FindViewById<TextView>(Resource.Id.tv_call_us);
            var errorMsg = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_CALL_US");
            // "Data not found" is the value DataDictionary returns when a key is missing, so the
            // fallback text keeps the callout usable.
            if (errorMsg == "Data not found")
            {
                errorMsg = "We are here to help. Please call us at 555-010-0100 (800-555-0199), 24/7 for more options.";
            }
            // Fixed character offsets mark the two phone numbers. The bold spans, the clickable
            // spans and the Substring calls all use the same ranges, 38–50 and 53–64, so the
            // message must be at least 65 characters long and hold the numbers at exactly those
            // positions.
            var spannableString = new SpannableString(errorMsg);
            var builder = new SpannableStringBuilder();
            var wordtoSpan1 = new PhoneNumberClickableSpan();
            var wordtoSpan2 = new PhoneNumberClickableSpan();
            wordtoSpan1.Click += v =>
            {
                OpenPhoneNumberInDialer(errorMsg.Substring(38, 13));
            };
            wordtoSpan2.Click += v =>
            {
                OpenPhoneNumberInDialer(errorMsg.Substring(53, 12));
            };
            spannableString.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 38, 51, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 53, 65, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(wordtoSpan1, 38, 51, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(wordtoSpan2, 53, 65, SpanTypes.ExclusiveExclusive);
            builder.Append(spannableString);
            // LinkMovementMethod is what lets taps reach the clickable spans; without it the spans
            // render but never fire.
            tvCallUs.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            tvCallUs.SetText(builder, TextView.BufferType.Spannable);

            // The tip screen is added to the back stack, so Back returns here. OnResume then sees
            // a nonzero CURRENT_SCREEN and redraws the freshly inflated views without a new
            // request.
            view.FindViewById<ImageView>(Resource.Id.ic_download_info).Click += (a, b) =>
            {
                var billPaymentFrag = FragmentManager.BeginTransaction();
                var move = BillPaymentArrangementTipFragment.NewInstance();
                billPaymentFrag.Replace(Resource.Id.flFragment, move);
                billPaymentFrag.AddToBackStack(null);
                billPaymentFrag.Commit();
            };
 
            btnConfirmArrangement = view.FindViewById<Button>(Resource.Id.btn_confirm);
            btnConfirmArrangement.Text = DataDictionary.GetShortSiteCoreDescription("PAY_CONFIRM");
            btnConfirmArrangement.Click += ConfirmPayArrangementBtnClicked;
            // The confirm button follows the agreement checkbox, so a request can only be sent
            // while the box is checked.
            cbAgreement.CheckedChange += (a, b) =>
            {
                btnConfirmArrangement.Enabled = cbAgreement.Checked;
            };
            return view;
        }

        /// <summary>
        /// Chooses the first request on first display, or redraws the last screen on later resumes.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if(CURRENT_SCREEN == 0)
            {
                ShowLoading(Activity);

                // An indicator of "Y" means an arrangement already exists, so the active
                // arrangement is fetched; HandleSuccessfulPASubmission sets this value after a
                // successful submission.
                if (Session.paymentArrangementIndicator == "Y")
                {
                    billPaymentArrangementViewModel.GetActivePaymentArrangementCommand.Execute(null);
                }
                else
                {
                    // If the eligibility response is already cached in Session, the handler is
                    // called directly with null arguments. It reads
                    // Session.ReadPayArngmtResponseCache, not its event args, so this works.
                    if (Session.IsReadPayArrangementApiLoaded) CheckPAStatusResponsesChanged(null, null);
                    else readProcessPaymentViewModel.ReadProcessPaymentCommand.Execute(null);
                }              
            }
            else
            {
                ShowUI(CURRENT_SCREEN);
            }
        }

        /// <summary>
        /// Also called with null arguments from CheckPAStatusResponsesChanged to resubmit after a
        /// failed attempt once eligibility has been confirmed again.
        /// </summary>
        private void ConfirmPayArrangementBtnClicked(object sender, EventArgs e)
        {
            ShowLoading(Activity);
            // After a failure, eligibility is read again first. Its handler then either resubmits
            // (still eligible) or treats the earlier attempt as having gone through (no longer
            // eligible).
            if (didLastSubmissionFail)
            {
                readProcessPaymentViewModel.ReadProcessPaymentCommand.Execute(null);
                return;
            }

            var bundle = new Bundle();
            bundle.PutString("AccountId", Session.accountID);
            // For CustomerClass "R" the spinner's choice is sent; other classes always send one
            // installment of the full outstanding balance. With "$" removed, a selectedInstAmount
            // of "$40.00" becomes "40.00".
            updatePaymentArrangement = new UpdatePaymentArrangement
            {
                AccountId = Session.accountID,
                CssUser = "MOBAPP",
                EmailAddress = Session.emailId,
                PersonId = Session.personID,
                SelectedServiceTaskType = serviceTaskType,
                UserName = Session.UserName,
                EligibleInstallments = eligibleInstallments,
                SelectedInstallments = Session.CustomerClass == "R" ? selectedInstCount : "1",
                InstallmentAmount = Session.CustomerClass == "R"
                    ? (selectedInstAmount != null ? selectedInstAmount.Replace("$", "") : "")
                    : (outStandingBalance != null ? outStandingBalance.Replace("$", "") : "")
            };

            var processPaymentArrangementReq = new ProcessPaymentArrangementReq
            {
                UpdatePaymentArrangement = updatePaymentArrangement
            };
            var processPaymentArrangementRequest = new ProcessPaymentArrangementRequest
            {
                ProcessPaymentArrangementReq = processPaymentArrangementReq
            };
            var updatePaymentArrangementRequest = new UpdatePaymentArrangementRequest
            {
                ProcessPaymentArrangementRequest = processPaymentArrangementRequest
            };

            // The result arrives asynchronously in ProcessPayArrangementResponses or
            // ProcessPAErrorResponse, which SubmitPayArrangementResponsesChanged and
            // SubmitPAErrorResponsesChanged handle.
            readProcessPaymentViewModel.UpdatePaymentArrangementCommand.Execute(updatePaymentArrangementRequest);           
        }
        /// <summary>
        /// Sorts each submission result into success or error. Only entries whose IsEligible is
        /// empty are handled here, since eligibility responses carry a value in that field.
        /// </summary>
        private void SubmitPayArrangementResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Every entry in the collection is handled on each change, not only the one just
            // added.
            var response = readProcessPaymentViewModel.ProcessPayArrangementResponses;
            if (response != null)
            {
                foreach (ProcessPayArrangementResponse item in response)
                {
                    try
                    {
                        ProcessPaymentArrangementRes processPaymentArrangement = item.ProcessPaymentArrangementResponse.ProcessPaymentArrangementRes;

                        if (processPaymentArrangement.IsEligible == "") // Since IsEligible definitely not received in this instance.
                        {
                            // No reference id together with an "Error" or "PROCESS-ERR" status
                            // counts as a failed submission; continue skips the success and
                            // other-error checks for that entry.
                            if(processPaymentArrangement != null && string.IsNullOrEmpty(processPaymentArrangement.ReferenceId)){
                                if (!string.IsNullOrEmpty(processPaymentArrangement.ServiceTaskStatus)){

                                    if (processPaymentArrangement.ServiceTaskStatus.Equals("Error") || processPaymentArrangement.ServiceTaskStatus.Equals("PROCESS-ERR"))
                                    {
                                        didLastSubmissionFail = true;
                                        ShowErrorUI(processPaymentArrangement.ReasonMessage);
                                        continue;
                                    }
                                }
                            }

                            //Handle Successful submission.
                            if (processPaymentArrangement != null && !string.IsNullOrEmpty(processPaymentArrangement.ReferenceId) &&
                                !string.IsNullOrEmpty(processPaymentArrangement.ServiceTaskStatus) && processPaymentArrangement.ServiceTaskStatus.Equals("COMPLETE"))
                            {
                                // Only a nonempty reference id together with the exact status
                                // "COMPLETE" leads to the confirmation screen.
                                HandleSuccessfulPASubmission(processPaymentArrangement.ReferenceId);
                            }
                            else if (processPaymentArrangement != null && string.IsNullOrEmpty(processPaymentArrangement.ReferenceId) && !string.IsNullOrEmpty(processPaymentArrangement.ReasonMessage))
                            {
                                //OTHER errors as the service task type and submissionID may be either incorrect
                                didLastSubmissionFail = true;
                                // Any other result with no reference id but a reason message is
                                // also recorded as a failure and shows that message.
                                ShowErrorUI(processPaymentArrangement.ReasonMessage);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from a malformed entry are only written to the console, so
                        // the loading state set by the caller is left as it is for that entry.
                        System.Console.WriteLine(e);
                    }
                }
            }
        }
        /// <summary>
        /// Network or service errors from a submission; the flag makes the next confirm re-read
        /// eligibility before submitting again.
        /// </summary>
        private void SubmitPAErrorResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var response = readProcessPaymentViewModel.ProcessPAErrorResponse;
            if (response.Count >= 1)
            {
                // Only the first message is shown; the loop returns after one pass, so this acts
                // as a first-item check.
                foreach (string item in response)
                {
                    didLastSubmissionFail = true;
                    ShowErrorUI(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Turns the cached eligibility response into the extend or not-eligible screen, and also
        /// resolves a pending failed submission. Only the first cached response is read.
        /// </summary>
        private void CheckPAStatusResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<ProcessPayArrangementResponse> response = Session.ReadPayArngmtResponseCache;
            if (response != null && response.Count > 0)
            {
                try
                {
                    var processPaymentArrangement = response[0].ProcessPaymentArrangementResponse.ProcessPaymentArrangementRes;
                    // An empty IsEligible marks a submission result, which
                    // SubmitPayArrangementResponsesChanged handles, so nothing is done here.
                    if (processPaymentArrangement.IsEligible != "")
                    {
                        if (processPaymentArrangement.IsEligible == "false")
                        {
                            // If a submission had failed and the account is now reported as not
                            // eligible, the flow goes to the confirmation screen with an empty
                            // reference id instead of the not-eligible screen.
                            if (didLastSubmissionFail)
                            {
                                HandleSuccessfulPASubmission("");
                                return;
                            }
                            // Splits only on the first '-', so "12-Balance too low" gives the code
                            // "12" and the lookup key "PAY_ARRANGEMENT_CODE_12". A null
                            // ReasonMessage throws here, and the catch below shows the
                            // generic error.
                            var reasonMessage = processPaymentArrangement.ReasonMessage.Split(new char[] { '-' }, 2);
                            // If no dictionary text exists for the code, the description set in
                            // OnCreateView stays.
                            if (reasonMessage[0] != null)
                            {
                                var message = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_CODE_" + reasonMessage[0]);
                                if (message != null && message.Length > 0)
                                {
                                    tvArrangementNotEligibleDesc.Text = message;
                                }
                            }
                            ShowUI(NOT_ELIGIBLE);
                            DismissDialog();
                        }
                        else
                        {
                            // Still eligible after a failed submission: the flag is cleared first,
                            // so the resubmit below builds a real request instead of looping back
                            // to the eligibility read.
                            if (didLastSubmissionFail)
                            {
                                didLastSubmissionFail = false;
                                ConfirmPayArrangementBtnClicked(null, null);
                                return;
                            }
                            // Stored for the split text, the request's amount for non-"R" classes,
                            // and the confirmation bundle.
                            outStandingBalance = processPaymentArrangement.OutstandingBalance;
                            if (outStandingBalance != null && outStandingBalance.Length > 0)
                            {
                                tvPaymentAmount.Text = outStandingBalance;
                            }
                            // Only the first service task type is used; if the list is empty or
                            // null, serviceTaskType keeps whatever value it held before.
                            if (processPaymentArrangement.ServiceTaskTypeList != null && processPaymentArrangement.ServiceTaskTypeList.Count > 0)
                            {
                                serviceTaskType = processPaymentArrangement.ServiceTaskTypeList[0].ServiceTaskType;
                            }
                            eligibleInstallments = processPaymentArrangement.EligibleInstallments;

                            // Fills the spinner before the text update below, so selectedInstCount
                            // and selectedInstAmount already hold the one-installment defaults
                            // when UpdateInstallmentText runs.
                            CheckAndAddInstallmentDetails(processPaymentArrangement);

                            if (Session.CustomerClass == "R")
                            {
                                UpdateInstallmentText();
                            }
                            else
                            {
                                // The "$" is stripped here because the surrounding dictionary text
                                // is placed around the bare amount.
                                tvSplitAgreement.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_SPLIT_FIRST") + (outStandingBalance != null ? outStandingBalance.Replace("$", "") : "") + " " + DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_SPLIT_LAST");
                            }

                            ShowUI(EXTEND_PAYMENT);
                            DismissDialog();
                        }
                    }              

                }
                catch (Exception) { ShowErrorUI(null); }
            }
        }

        /// <summary>
        /// Errors from the eligibility read; only the first message is shown, and
        /// didLastSubmissionFail is left unchanged.
        /// </summary>
        private void CheckPAStatusErrorResponseChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var response = readProcessPaymentViewModel.CheckPAStatusErrorResponse;
            if (response.Count >= 1)
            {
                foreach (string item in response)
                {
                    ShowErrorUI(item);
                    return;
                }
            }     
        }

        /// <summary>
        /// Builds spinner labels for CustomerClass "R" only; other classes, or an empty list, leave
        /// the spinner adapter untouched.
        /// </summary>
        private void CheckAndAddInstallmentDetails(ProcessPaymentArrangementRes processArangementRes)
        {
            List<string> installmentOptions = new List<string>();
            if (Session.CustomerClass == "R" && processArangementRes.EligInstAmtDetailsList != null && processArangementRes.EligInstAmtDetailsList.Count > 0)
            {
                string str;
                // Options are sorted by numeric count, so a non-numeric InstallmentCount throws
                // here and is handled by the caller's catch. Position 0 is therefore the
                // smallest count.
                foreach (EligInstAmtDetails installment in processArangementRes.EligInstAmtDetailsList.OrderBy(inst => int.Parse(inst.InstallmentCount)))
                {
                    // The single-installment option also becomes the default selection, so a
                    // confirm without a spinner change still sends a count and an amount. The
                    // match is on the exact text "1".
                    if (installment.InstallmentCount == "1")
                    {
                        str = string.Format(DataDictionary.GetShortSiteCoreDescription("PA_DROPDOWN_VALUE_SINGLE"), installment.InstallmentCount, Utils.TrimStringTo2DecimalPlaceString(installment.InstallmentAmount));
                        selectedInstCount = installment.InstallmentCount;
                        selectedInstAmount = Utils.TrimStringTo2DecimalPlaceString(installment.InstallmentAmount);
                    }
                    else
                    {
                        str = string.Format(DataDictionary.GetShortSiteCoreDescription("PA_DROPDOWN_VALUE_MULTI"), installment.InstallmentCount, Utils.TrimStringTo2DecimalPlaceString(installment.InstallmentAmount));
                    }
                    installmentOptions.Add(str);
                }
                // Option order in the adapter matches the sorted order, so spinner position 0 is
                // the smallest installment count.
                SpinnerAdapter adapter = new SpinnerAdapter(Activity, Resource.Layout.spinner_item, installmentOptions);
                installmentSpinner.Adapter = adapter;
            }
        }

        /// <summary>
        /// Recovers the count and amount by parsing the displayed label, so the dictionary formats
        /// must put the count first, followed by a space, and show the amount after a "$".
        /// </summary>
        private void spinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = (Spinner)sender;
            var item = spinner.GetItemAtPosition(e.Position).ToString();
            // For a label rendered as "3 x $40.00", the count becomes "3" (the text before the
            // first space).
            selectedInstCount = item.Split(' ')[0];
            // For the same label, the amount becomes "$40.00": the "$" is added back to the text
            // that follows the first "$", up to any second "$".
            selectedInstAmount = "$" + item.Split('$')[1];
            UpdateInstallmentText();
        }

        /// <summary>
        /// Opens the confirmation screen with the reference id and the values from the last
        /// submitted request, so it relies on ConfirmPayArrangementBtnClicked having set
        /// updatePaymentArrangement.
        /// </summary>
        private void HandleSuccessfulPASubmission(string refId)
        {
            didLastSubmissionFail = false;
            DismissDialog();
            // Marking the indicator "Y" makes the next OnResume of a new instance fetch the active
            // arrangement instead of checking eligibility.
            Session.paymentArrangementIndicator = "Y";
            // The replace is not added to the back stack, so Back does not undo it to return to
            // this form.
            var billPaymentFrag = FragmentManager.BeginTransaction();
            var move = BillPaymentArrangementConfirmation.NewInstance();
            var bundle = new Bundle();
            bundle.PutString("ReferenceId", refId);
            bundle.PutString("PaymentAmount", outStandingBalance);
            bundle.PutString("selectedInstCount", updatePaymentArrangement.SelectedInstallments);
            bundle.PutString("selectedInstAmount", updatePaymentArrangement.InstallmentAmount);
            bundle.PutString("sourceScreen", "Dashboard");
            move.Arguments = bundle;
            billPaymentFrag.Replace(Resource.Id.flFragment, move);
            billPaymentFrag.Commit();
        }

        /// <summary>
        /// Shows the chosen amount and fills the agreement text, with outStandingBalance, count and
        /// amount as format arguments 0, 1 and 2, rendered as compact HTML.
        /// </summary>
        private void UpdateInstallmentText()
        {
            tvInstallmentAmt.Text = selectedInstAmount;
            var tvSplitAgreementText = string.Format(DataDictionary.GetShortSiteCoreDescription("PA_AGREEMENT_RESIDENTIAL"), outStandingBalance, selectedInstCount, selectedInstAmount);
            tvSplitAgreement.TextFormatted = Android.Text.Html.FromHtml(tvSplitAgreementText, FromHtmlOptions.ModeCompact);
        }

        /// <summary>
        /// A null or empty message falls back to the shared error text in
        /// ErrorCodes.errorFor500And503.
        /// </summary>
        private void ShowErrorUI(string errorMessage)
        {
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ShowError(tvError, errorMessage);
            }
            else
            {
                ShowError(tvError, ErrorCodes.errorFor500And503);
            }
        }
        /// <summary>
        /// Fills the active-arrangement fields from each response, or shows the extend screen when
        /// the return code is "15913".
        /// </summary>
        private void GetActivePaymentArrangementResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
      
            var response = billPaymentArrangementViewModel.GetActivePaymentArrangementResponses;
            if (response != null)
            {
                foreach (GetActivePaymentArrngResponse item in response)
                {
                    try
                    {
                        // That return code is also sent as an analytics event before the extend
                        // screen is shown, without loading eligibility data.
                        if(item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.ReturnCode == "15913") 
                        {
                            Analytics.TrackEvent("Pay", new Dictionary<string, string> { { "Payment Arrangement", "15913" } });
                            ShowUI(EXTEND_PAYMENT);
                        }
                        else
                        {
                            // The installment amount comes from the first list entry only; if the
                            // list is empty, installmentAmt keeps its previous value.
                            List<PasaList> list = item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.PasaList;

                            if (list != null && list.Count > 0)
                            {
                                // Each amount is trimmed by Utils.TrimStringTo2DecimalPlaceString
                                // and then prefixed with "$", while the two counts are stored as
                                // received.
                                installmentAmt = "$" + Utils.TrimStringTo2DecimalPlaceString(list[0].AgreedInstalmntAmnt);
                            }
                            offAmt = "$" + Utils.TrimStringTo2DecimalPlaceString(item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.RemainingInstalmntAmount);
                            remainingInstallments = item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.RemainingInstalmntNumber;
                            arrangementAmt = "$" + Utils.TrimStringTo2DecimalPlaceString(item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.AgreedInstalmntAmt);
                            noInstallment = item.GetActivePaymentArrangementResponse.GetActivePaymentArrangementRes.AgreedInstalmntNumber;

                            ShowUI(CURRENT_PAYMENT);
                        }
                        // This sits inside the try, so an exception in a response skips dismissing
                        // the loading dialog for that item.
                        DismissDialog();                      
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                }
            }
        }
        /// <summary>
        /// Errors from the active-arrangement request; only the first message is shown.
        /// </summary>
        private void GetActivePaymentArrangementErrorResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var response = billPaymentArrangementViewModel.errorResponse;
            if (response.Count >= 1)
            {
                foreach (string item in response)
                {
                    ShowErrorUI(item);
                    return;
                }
            }
            
        }

        /// <summary>
        /// Switches visibility of every screen section for the given id and records it in
        /// CURRENT_SCREEN. An id outside the three constants only records the id and shows the
        /// loading background.
        /// </summary>
        private void ShowUI(int i)
        {
            CURRENT_SCREEN = i;
            // This background is made visible for all three screens, not hidden.
            llLoadingBackground.Visibility = ViewStates.Visible;
            // Each case sets the visibility of every section it uses, so switching between screens
            // leaves nothing from the previous one showing.
            switch (i)
            {
                case EXTEND_PAYMENT:
                    llExtendPayment.Visibility = ViewStates.Visible;
                    tvConfirmExtensionLabel.Visibility = Session.CustomerClass == "R" ? ViewStates.Gone : ViewStates.Visible;
                    tvArrangementNotEligibleLabel.Visibility = ViewStates.Gone;

                    tvAccountNumberLabel.Visibility = Session.CustomerClass == "R" ? ViewStates.Gone : ViewStates.Visible;
                    tvAccountNumberVal.Visibility = Session.CustomerClass == "R" ? ViewStates.Gone : ViewStates.Visible;
                    tvPaymentAmount.Visibility = ViewStates.Visible;

                    llNotEligible.Visibility = ViewStates.Gone;
                    llExtendPaymentConfirm.Visibility = ViewStates.Visible;
                    llActiveArrangement.Visibility = ViewStates.Gone;
                    ic_download.Visibility = ViewStates.Gone;
                    llInstallmentsGroup.Visibility = Session.CustomerClass == "R" ? ViewStates.Visible : ViewStates.Gone;
                    tvTitle.Text = DataDictionary.GetShortSiteCoreDescription("PAY_EXTENDTITLE");
                    break;

                // Texts are reassigned from the stored strings every time, so a redraw after
                // re-inflation restores them. The installment amount is shown in the large field
                // for non-"R" classes and in the small field for "R".
                case CURRENT_PAYMENT:
                    tvPaymentAmount.Text = installmentAmt;
                   
                    tvArrangementAmount.Text = arrangementAmt;
                    tvOffAmount.Text = offAmt;
                    tvNoInstallment.Text = noInstallment;

                    tvConfirmExtensionLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_CURRENT_ARRANGEMT");
                    tvConfirmExtensionLabel.Visibility = ViewStates.Visible;
                    llExtendPayment.Visibility = ViewStates.Gone;
                    tvArrangementNotEligibleLabel.Visibility = ViewStates.Gone;
                    tvPaymentAmount.Visibility = Session.CustomerClass == "R" ? ViewStates.Gone : ViewStates.Visible;
                    tvOutstandingAmountLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY__INSTALLMENT_AMT");
                    tvOutstandingAmountLabel.Visibility = Session.CustomerClass == "R" ? ViewStates.Gone : ViewStates.Visible;
                    llActiveArrangement.Visibility = ViewStates.Visible;                  
                    llNotEligible.Visibility = ViewStates.Gone;
                    llExtendPaymentConfirm.Visibility = ViewStates.Gone;
                    ic_download.Visibility = ViewStates.Visible;
                    llInstallmentsGroup.Visibility = ViewStates.Gone;
                    tvRemInstallmentsLabel.Visibility = Session.CustomerClass == "R" ? ViewStates.Visible : ViewStates.Gone;
                    tvRemInstallments.Visibility = Session.CustomerClass == "R" ? ViewStates.Visible : ViewStates.Gone;
                    tvRemInstallments.Text = remainingInstallments;
                    tvSmallInstAmountLabel.Visibility = Session.CustomerClass == "R" ? ViewStates.Visible : ViewStates.Gone;
                    tvSmallInstAmount.Visibility = Session.CustomerClass == "R" ? ViewStates.Visible : ViewStates.Gone;
                    tvSmallInstAmount.Text = installmentAmt;
                    tvTitle.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMT");
                    break;

                // Reuses the outstanding-amount label to show the reason heading and hides the
                // amount itself.
                case NOT_ELIGIBLE:
                    tvConfirmExtensionLabel.Visibility = ViewStates.Gone;                  
                    llExtendPayment.Visibility = ViewStates.Gone;
                    tvArrangementNotEligibleLabel.Visibility = ViewStates.Visible;
                    tvArrangementNotEligibleLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_NOT_ELIGIBLE");
                    tvOutstandingAmountLabel.Visibility = ViewStates.Visible;
                    tvOutstandingAmountLabel.Text= DataDictionary.GetShortSiteCoreDescription("PAY_YNOTELIGIBLE");
                    tvPaymentAmount.Visibility = ViewStates.Gone;
                    llNotEligible.Visibility = ViewStates.Visible;
                    llActiveArrangement.Visibility = ViewStates.Gone;
                    llExtendPaymentConfirm.Visibility = ViewStates.Gone;
                    ic_download.Visibility = ViewStates.Gone;
                    llInstallmentsGroup.Visibility = ViewStates.Gone;
                    tvTitle.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMT");
                    break;
            }
        }
        /// <summary>
        /// Pops the back stack to leave this screen.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }
        /// <summary>
        /// ACTION_DIAL only opens the dialer with the number filled in; the user still has to place
        /// the call.
        /// </summary>
        private void OpenPhoneNumberInDialer(string number)
        {
            var dialIntent = new Android.Content.Intent(Android.Content.Intent.ActionDial);
            var uri = Android.Net.Uri.Parse("tel:" + number);
            dialIntent.SetData(uri);
            StartActivity(dialIntent);
        }
        /// <summary>
        /// Both start empty and are filled by CheckAndAddInstallmentDetails or
        /// spinner_ItemSelected; they are read only for CustomerClass "R".
        /// </summary>
        private string selectedInstCount = "";
        private string selectedInstAmount = "";
        /// <summary>
        /// Copied from the eligibility response and sent back unchanged in the update request.
        /// </summary>
        public string eligibleInstallments = "";
    }
}
