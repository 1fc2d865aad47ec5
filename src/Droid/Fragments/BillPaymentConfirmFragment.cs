/*
 * Android fragment where the user reviews a bill payment, edits its amount, date or bank account,
 * and submits it as a payment-schedule request. OnCreate makes the view model, subscribes to its
 * response and error collections, and reads the payment values from Arguments. OnCreateView binds
 * the views and wires the handlers. The confirm button builds a nested request and runs the modify
 * command when a ReferenceId was passed, or the add command otherwise. A filled response opens
 * BillPaymentConfirmationFragment, and the first error is shown under the amount. Child fragments
 * report a new date through OnDateSent and a new bank account through OnBankAccountSent.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.BillPayment;
using Microsoft.AppCenter.Analytics;
using System.Globalization;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Java.Util;
using Org.Json;
using Garmenix.Com.Models.BillPayment;
using AndroidX.Fragment.App;
using System.Collections.Generic;

namespace Garmenix.Com.Droid.Fragments
{
	/// <summary>
	/// The fragment passes itself as the callback to the date and bank-account fragments, and
	/// registers itself as a text watcher on the amount field so OnTextChanged can show or hide the
	/// dollar sign.
	/// </summary>
	public class BillPaymentConfirmFragment : BaseFragment, IDateScheduleCallback, IDiffBankAccountCallback, ITextWatcher
    {
        /// <summary>
        /// Static, so every instance shares it: each OnCreate replaces it, and all handlers read
        /// whichever view model was created last.
        /// </summary>
        static BillPaymentConfirmViewModel billPaymentConfirmViewModel { get; set; }
        /// <summary>
        /// Expected in MM/dd/yyyy form. The submit handler converts it for the request, but the
        /// confirmation screen gets it as is.
        /// </summary>
        private string paymentDate;
        private string accountNo;
        private string bankAccountType;
        private string routingNo;
        /// <summary>
        /// Starts as the passed-in amount, then is overwritten on every text change with
        /// AdjustDecimal of the parsed value. It is what gets submitted.
        /// </summary>
        private string billAmount;
        /// <summary>
        /// Sent to the date picker as "CalendarLastDate". Null when there is no severance start
        /// date.
        /// </summary>
        private string calendarLastDate;
        bool saveAccount;
        /// <summary>
        /// Set when a success response arrives after the fragment manager has saved state. OnResume
        /// clears it and does the navigation then.
        /// </summary>
        private bool isMinimizedDuringConfirmation;

        private LinearLayout llBillAmount;
        TextView tvError, tvDollarSymbol, tvPayDate, tvLastUsedBankAcct, tvBankAcctType;
        EditText etBillAmount;
        Button btnConfirmPayment;
        ImageView imgCalendar;
        /// <summary>
        /// Set by OnBankAccountSent so the confirmation screen reports IsSavedBankAccount as false
        /// after a different account was chosen.
        /// </summary>
        private bool isAccountChanged = false;

        /// <summary>
        /// The bundle starts empty. Callers must put the keys OnCreate reads into Arguments before
        /// the fragment is created.
        /// </summary>
        public static BillPaymentConfirmFragment NewInstance()
        {
            var fragment = new BillPaymentConfirmFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            billPaymentConfirmViewModel = new BillPaymentConfirmViewModel();
            // Both subscriptions are how results come back: the command fills these collections,
            // and the handlers below react to each change.
            billPaymentConfirmViewModel.PaymentScheduleResponseData.CollectionChanged += ViewModelCollectionChanged;
            billPaymentConfirmViewModel.errorResponse.CollectionChanged += ViewModelErrorCollectionChanged;

            // Bundle.GetString gives null for a missing key. OnCreateView calls methods on
            // bankAccountType and accountNo, so those keys must be present.
            paymentDate = Arguments.GetString("PaymentDate");
            saveAccount = Arguments.GetBoolean("IsSaveAccount");
            bankAccountType = Arguments.GetString("BankAccountType");
            accountNo = Arguments.GetString("AccountNo");
            routingNo = Arguments.GetString("RoutingNo");
            billAmount = Arguments.GetString("BillAmount");

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.billpayment_confirmation, container, false);

            TextView tvTitle = view.FindViewById<TextView>(Resource.Id.tv_modalTitle);
            tvTitle.Text = Activity.Resources.GetString(Resource.String.pay_lbl_current_newbill);

            ImageView btnCloseModal = view.FindViewById<ImageView>(Resource.Id.btn_close_modal);
            btnCloseModal.Visibility = ViewStates.Visible;
            btnCloseModal.Click += CloseCurrentFrag_Click;



            TextView tvSiteCoreMessage = view.FindViewById<TextView>(Resource.Id.tvSiteCoreDesc);
            tvSiteCoreMessage.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");

            TextView billPayment = view.FindViewById<TextView>(Resource.Id.tv_title);
            billPayment.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYMNT_NOTCOMP");

            tvDollarSymbol = view.FindViewById<TextView>(Resource.Id.tvDollarSymbol);

            TextView tvAccountNumber = view.FindViewById<TextView>(Resource.Id.tv_account_num);
            TextView tvdiffBank = view.FindViewById<TextView>(Resource.Id.tv_diff_bank_account);
            tvBankAcctType = view.FindViewById<TextView>(Resource.Id.tv_bank_acct_type);
            tvLastUsedBankAcct = view.FindViewById<TextView>(Resource.Id.tv_last_used_banka_acct);
            tvPayDate = view.FindViewById<TextView>(Resource.Id.tvPayDate);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            imgCalendar = view.FindViewById<ImageView>(Resource.Id.imgCalendar);
            btnConfirmPayment = view.FindViewById<Button>(Resource.Id.btn_confirm_payment);
            etBillAmount = view.FindViewById<EditText>(Resource.Id.etBillAmount);
            llBillAmount = view.FindViewById<LinearLayout>(Resource.Id.llBillAmount);
            btnConfirmPayment.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFPAYMNT");
            tvdiffBank.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_USEDIFFBANKACCT");

            // A non-null ReferenceId means an existing scheduled payment is being modified. The
            // confirm handler captures it to choose the update or add request.
            var referenceId = Arguments.GetString("ReferenceId");
            var accountId = Session.accountID;


            // The text watcher runs OnTextChanged, which only toggles the dollar sign. Validation
            // is in billAmountEditText_TextChanged, subscribed at the end of this method.
            etBillAmount.AddTextChangedListener(this);
            // On losing focus, the last edited text is reformatted with AdjustDecimal. The orange
            // border shows only while the field is focused and not empty. On gaining focus the
            // cursor moves to the end.
            etBillAmount.FocusChange += (a, b) =>
            {
                if (!etBillAmount.HasFocus && editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
                if (etBillAmount.HasFocus && etBillAmount.Text.Length > 0)
                {
                    llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_leftright_orange_border);
                }
                else
                {
                    llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_leftright_nocolor_border);
                }
                if (etBillAmount.HasFocus)
                {
                    etBillAmount.SetSelection(etBillAmount.Text.Length);
                }
            };
            // Tapping anywhere in the amount container focuses the field and forces the soft
            // keyboard open.
            llBillAmount.Click += (a, b) =>
            {
                etBillAmount.FocusableInTouchMode = true;
                etBillAmount.RequestFocus();
                var inputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
            };
            tvAccountNumber.Text = accountId;
            // This runs before TextChanged is subscribed, so the starting amount is not validated;
            // only the dollar-sign watcher runs. editedAmount stays "" until the user edits, so
            // the focus handlers leave this text alone.
            etBillAmount.Text = (billAmount + " ");



            // Only types "27" and "37" set the digits label, each with its own format string.
            // Substring needs accountNo to be at least four characters long; any other type leaves
            // the label as the layout has it.
            if (bankAccountType.Equals("27"))
            {
                tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.bill_acct_amt_last4_ending), accountNo.Substring(accountNo.Length - 4));
            }
            else if (bankAccountType.Equals("37"))
            {
                tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.bill_acct_amt_last4_dig), accountNo.Substring(accountNo.Length - 4));
            }
            // While severance is active or the account is disconnected, the date cannot be
            // changed. The calendar icon, which owns the click handler, is disabled too.
            if (Session.IsSeveranceActive || Session.IsAccountDisconnected)
            {
                tvPayDate.Enabled = false;
                imgCalendar.Enabled = false;
            }
            else
            {
                // Otherwise the picker is bounded by the severance start date when one is set.
                // Null leaves it without that limit.
                if (!string.IsNullOrEmpty(Session.SeveranceStartDate))
                {
                    calendarLastDate = Session.SeveranceStartDate;
                }
                else
                {
                    calendarLastDate = null;
                }
                
            }
            // Today's date uses a separate format string from any other date. OnDateSent repeats
            // this choice.
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_lbl_onsomedate_tody), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_lbl_onsomedate), paymentDate);
            }
            // The "saved" label shows only for a saved account in add mode. Modifying always shows
            // the generic bank-account label.
            if (Arguments.GetBoolean("IsSavedBankAccount", false) && !Arguments.GetBoolean("IsModify", false))
            {
                tvBankAcctType.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SAVEDBNK");
            }
            else
            {
                tvBankAcctType.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BNKACNT");
            }

            // In modify mode the "different bank account" option is hidden, since the update
            // request carries no bank details.
            if (Arguments.GetBoolean("IsModify", false))
            {
                tvdiffBank.Visibility = ViewStates.Gone;
            }
            else
            {
                tvdiffBank.Click += (a, b) =>
                {
                    // Clearing focus and reformatting before the child fragment opens leaves the
                    // amount formatted once the user returns.
                    etBillAmount.ClearFocus();
                    if (editedAmount != "")
                    {
                        etBillAmount.Text = AdjustDecimal(editedAmount);
                    }
                    var newFragDiffBankAcct = BillDiffBankAcctFragment.NewInstance();
                    newFragDiffBankAcct.SetFragmentCallback(this);
                    // The chosen account comes back through OnBankAccountSent. Every child
                    // fragment here is added under the same tag.
                    AddFrag(newFragDiffBankAcct, nameof(BillPaymentFragment));
                };
            }


            // The picker gets the due date, the current selection and the last allowed date. The
            // chosen date comes back through OnDateSent.
            imgCalendar.Click += (a, b) =>
            {
                var newFragDate = BillDateScheduleFragment.NewInstance();
                var bundleDate = new Bundle();

                bundleDate.PutString("PaymentDueDate", Session.DueDate);
                bundleDate.PutString("PaymentScheduledDate", paymentDate);
                bundleDate.PutString("CalendarLastDate", calendarLastDate);
                etBillAmount.ClearFocus();
                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
                newFragDate.setFragmentCallback(this);
                newFragDate.Arguments = bundleDate;
                AddFrag(newFragDate, nameof(BillPaymentFragment));
            };

            btnConfirmPayment.Click += (a, b) =>
            {
                Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Confirm Payment", "Click" } });
                // The button stays disabled after submission. Only billAmountEditText_TextChanged
                // turns it on again, when a later edit gives a valid amount.
                btnConfirmPayment.Enabled = false;
                ShowLoading(Activity);
                // The date is converted from MM/dd/yyyy to yyyy-MM-dd. If parsing fails, the
                // original string is sent unchanged.
                var convertedPayDate = paymentDate;
                try
                {
                    var dateTime = DateTime.ParseExact(paymentDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    convertedPayDate = dateTime.ToString("yyyy-MM-dd");
                }
                catch (System.Exception)
                {

                }
                // The request nests PaymentScheduleRequest > ManagePaymentScheduleRequest >
                // ManagePaymentScheduleReq. Exactly one of UpdatePaymentSchedule or
                // AddPaymentSchedule is set on the inner object.
                var managePaymentScheduleReq = new ManagePaymentScheduleReq();
                var managePaymentScheduleReqObj = new ManagePaymentScheduleRequest();
                managePaymentScheduleReqObj.ManagePaymentScheduleReq = managePaymentScheduleReq;
                var paymentScheduleRequestObj = new PaymentScheduleRequest();
                paymentScheduleRequestObj.ManagePaymentScheduleRequest = managePaymentScheduleReqObj;
                // Update path: sends only the amount, the date and the reference, and runs
                // BillPaymentModifyCommand.
                if (referenceId != null)
                {
                    var updatePaymentSchedule = new UpdatePaymentSchedule();
                    updatePaymentSchedule.AccountId = accountId;
                    updatePaymentSchedule.PersonId = "";
                    updatePaymentSchedule.EmailAddress = "";
                    updatePaymentSchedule.UserName = Session.UserName;
                    updatePaymentSchedule.CssUser = AppSettings.CSSUser;
                    // billAmount holds the last value set by the text handler, not the raw text in
                    // the field.
                    updatePaymentSchedule.PaymentAmount = Utils.SantizePayAmount(billAmount);
                    updatePaymentSchedule.PaymentDate = convertedPayDate;
                    updatePaymentSchedule.ReferenceId = referenceId;
                    managePaymentScheduleReq.UpdatePaymentSchedule = updatePaymentSchedule;
                    billPaymentConfirmViewModel.BillPaymentModifyCommand.Execute(paymentScheduleRequestObj);
                }
                else
                {
                    // Add path: the account number goes into both BankAccountNumber and
                    // EcrAccountNumber.
                    var bankAccountInfo = new BankAccountInfo();
                    bankAccountInfo.BankRoutingNumber = routingNo;
                    bankAccountInfo.BankAccountNumber = accountNo;
                    bankAccountInfo.EcrAccountNumber = accountNo;

                    var addPaymentSchedule = new AddPaymentSchedule();
                    addPaymentSchedule.AccountId = accountId;
                    addPaymentSchedule.PersonId = Session.PersonId;
                    addPaymentSchedule.EmailAddress = "";
                    addPaymentSchedule.UserName = Session.UserName;
                    addPaymentSchedule.CssUser = "MOBAPP";
                    addPaymentSchedule.PaymentAmount = Utils.SantizePayAmount(billAmount);
                    addPaymentSchedule.PaymentDate = convertedPayDate;
                    addPaymentSchedule.PaymentType = bankAccountType;
                    addPaymentSchedule.Name = "";
                    addPaymentSchedule.Phone = "";
                    // The save choice is sent as "Y" or "N" and may have been replaced by
                    // OnBankAccountSent.
                    addPaymentSchedule.CmSaveBankAccount = saveAccount ? "Y" : "N";
                    addPaymentSchedule.BankAccountInfo = bankAccountInfo;
                    managePaymentScheduleReq.AddPaymentSchedule = addPaymentSchedule;
                    billPaymentConfirmViewModel.BillPaymentConfirmCommand.Execute(paymentScheduleRequestObj);
                }
            };

            // Subscribed after the starting text is set, so the first validation happens on the
            // first user edit.
            etBillAmount.TextChanged += billAmountEditText_TextChanged;

            return view;
        }
        
        /// <summary>
        /// Reformats an edited amount when the field is not focused. It also performs a navigation
        /// that ShowConfirmation deferred while state was saved.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!etBillAmount.HasFocus && editedAmount != "")
            {
                etBillAmount.Text = AdjustDecimal(editedAmount);
            }
            if (isMinimizedDuringConfirmation)
            {
                isMinimizedDuringConfirmation = false;
                NavigateToConfirmation();
            }
        }

        /// <summary>
        /// Moves focus to the amount and gives it a red border before the base-class ShowError
        /// displays the message.
        /// </summary>
        private void ShowErrorMessage(TextView tvError, string errorMessage)
        {
            etBillAmount.RequestFocus();
            llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_all_border_red);
            ShowError(tvError, errorMessage);
        }

        /// <summary>
        /// Runs on every change to the response collection but reads only the first item. First()
        /// throws on an empty PaymentDetails list, which ends in the "Display Failure" event.
        /// </summary>
        private void ViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs args1)
        {
            var paymentScheduleResponseData = billPaymentConfirmViewModel.PaymentScheduleResponseData;
            if (paymentScheduleResponseData != null && paymentScheduleResponseData.Count > 0)
            {
                try
                {
                    if (paymentScheduleResponseData[0].ManagePaymentScheduleResponse != null)
                    {
                        var paymentDetail = paymentScheduleResponseData[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails.First();
                        if (paymentDetail != null)
                        {
                            Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Confirmation", "Success" } });
                            Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Total Payments", paymentDetail.PaymentAmount } });

                            ShowConfirmation();
                        }
                        else
                        {
                            Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Confirmation", "Failure" } });
                        }

                    }
                }
                catch (Exception)
                {
                    Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Confirmation", "Display Failure" } });
                }

                // The loading dialog is dismissed whenever the collection has items, whether the
                // branch above succeeded, failed or threw.
                DismissDialog();
            }
        }

        /// <summary>
        /// While the fragment manager has saved its state, for example with the app in the
        /// background, only the flag is set. OnResume then calls NavigateToConfirmation.
        /// </summary>
        private void ShowConfirmation()
        {
            if (FragmentManager.IsStateSaved)
            {
                isMinimizedDuringConfirmation = true;
                return;
            }
            NavigateToConfirmation();
        }

        /// <summary>
        /// Re-reads the response from the view model, so it still works when called later from
        /// OnResume. The confirmation bundle takes the amount and reference from the response and
        /// the date from local state.
        /// </summary>
        private void NavigateToConfirmation()
        {
            var paymentScheduleResponseData = billPaymentConfirmViewModel.PaymentScheduleResponseData;
            if (paymentScheduleResponseData != null && paymentScheduleResponseData.Count > 0)
            {
                try
                {
                    if (paymentScheduleResponseData[0].ManagePaymentScheduleResponse != null)
                    {
                        var paymentDetail = paymentScheduleResponseData[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails.First();
                        var responseCode = paymentScheduleResponseData[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.ReturnCode;

                        if (paymentDetail != null)
                        {
                            var bundlle = new Bundle();
                            bundlle.PutString("PaymentAmount", paymentDetail.PaymentAmount);
                            bundlle.PutString("PaymentDate", paymentDate);
                            bundlle.PutString("ReferenceId", paymentDetail.ReferenceId);
                            bundlle.PutString("BankAccountType", bankAccountType);
                            bundlle.PutString("AccountNo", accountNo);
                            if (!isAccountChanged)
                            {
                                // Passes the original saved-account flag through unless
                                // OnBankAccountSent replaced the account.
                                bundlle.PutBoolean("IsSavedBankAccount", Arguments.GetBoolean("IsSavedBankAccount", false));
                            }
                            else
                            {
                                bundlle.PutBoolean("IsSavedBankAccount", false);
                            }
                            bundlle.PutBoolean("IsModify", Arguments.GetBoolean("IsModify", false));
                            bundlle.PutString("ResponseCode", responseCode);


                            var fragment = BillPaymentConfirmationFragment.NewInstance();
                            fragment.Arguments = bundlle;
                            AddFrag(fragment, nameof(BillPaymentFragment));
                        }
                        else
                        {
                            Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Confirmation", "Failure" } });
                        }
                    }
                }
                catch (Exception)
                {
                    Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Confirmation", "Navigation Failure" } });
                }
            }
        }
        /// <summary>
        /// Raw amount text from the last edit. "" means the user has not edited the amount, so the
        /// focus, resume and navigation handlers skip reformatting.
        /// </summary>
        string editedAmount = "";
        /// <summary>
        /// Only the first error message is shown. The loop breaks after one item.
        /// </summary>
        private void ViewModelErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args1)
        {
            var errorResponse = billPaymentConfirmViewModel.errorResponse;
            if (errorResponse.Count >= 1)
            {
                foreach (var response in errorResponse)
                {
                    ShowErrorMessage(tvError, response);
                    break;
                }
            }
        }

        /// <summary>
        /// Parses the field allowing white space, signs, a decimal point, thousands separators and
        /// a currency symbol in the current culture. Under a US culture, "1,234.50 " parses to
        /// 1234.50.
        /// </summary>
        private void billAmountEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal payAmount = 0;
            try
            {
                payAmount = decimal.Parse(etBillAmount.Text.ToString().Trim(),
                    NumberStyles.AllowLeadingWhite |
                    NumberStyles.AllowTrailingWhite |
                    NumberStyles.AllowLeadingSign |
                    NumberStyles.AllowTrailingSign |
                    NumberStyles.AllowDecimalPoint |
                    NumberStyles.AllowThousands |
                    NumberStyles.AllowCurrencySymbol);
                editedAmount = etBillAmount.Text;
            }
            catch (Exception)
            {
                // editedAmount takes the text even when parsing fails. payAmount then stays 0, so
                // the range check below reports an error.
                editedAmount = etBillAmount.Text;
            }
            if (etBillAmount.Text.Length > 0)
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_leftright_orange_border);
            }
            else
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_leftright_nocolor_border);
            }
            // A parse failure leaves billAmount as AdjustDecimal of "0".
            billAmount = AdjustDecimal(payAmount.ToString());

            if (string.IsNullOrEmpty(etBillAmount.Text.ToString().Trim()))
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.bill_payment_amount_leftright_nocolor_border);
            }

            // The allowed range is 1.00 to 500000.00 inclusive: 0.99 and 500000.01 show the limit
            // error and disable confirm, while 1.00 enables it.
            if (payAmount < 1.00M || payAmount > 500000.00M)
            {
                ShowErrorMessage(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_AMOUNT_LIMIT"));
                btnConfirmPayment.Enabled = false;
            }
            else
            {
                btnConfirmPayment.Enabled = true;
                HideErrorView();
            }
            
        }

        /// <summary>
        /// Closing pops the back stack without sending anything.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }
        /// <summary>
        /// Called back by BillDateScheduleFragment. The new date is used by the next submit and by
        /// the confirmation bundle.
        /// </summary>
        public void OnDateSent(string date)
        {
            paymentDate = date;
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_lbl_onsomedate_tody), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_lbl_onsomedate), paymentDate);
            }
        }

        /// <summary>
        /// Called back by BillDiffBankAcctFragment. It replaces all four account values used by the
        /// add request and switches the label to the generic bank account, since the new account is
        /// not a saved one.
        /// </summary>
        public void OnBankAccountSent(string accountNo, string routingNo, bool saveAccount, string bankAccountType)
        {
            this.accountNo = accountNo;
            this.routingNo = routingNo;
            this.saveAccount = saveAccount;
            this.bankAccountType = bankAccountType;
            isAccountChanged = true;
            tvBankAcctType.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BNKACNT");

            // Same last-four-digits rule as in OnCreateView. For any other type the previous
            // account's digits label stays.
            if (bankAccountType.Equals("27"))
            {
                tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.bill_acct_amt_last4_ending), accountNo.Substring(accountNo.Length - 4));
            }
            else if (bankAccountType.Equals("37"))
            {
                tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.bill_acct_amt_last4_dig), accountNo.Substring(accountNo.Length - 4));
            }
        }

        /// <summary>
        /// Empty; ITextWatcher requires it.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {

        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {

        }

        /// <summary>
        /// The dollar sign is shown only while the amount field has text.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            if (s == null || string.IsNullOrEmpty(s.ToString()))
            {
                tvDollarSymbol.Visibility = ViewStates.Gone;
            }
            else
            {
                tvDollarSymbol.Visibility = ViewStates.Visible;
            }
        }
    }
}
