/*
 * Shows and edits an existing scheduled bill payment: OnCreate reads the payment's account,
 * routing number, date, amount, reference and account type from the fragment arguments, and
 * OnCreateView fills the form from those fields and from Session balance, delinquency and
 * severance data. Typing in the amount box runs billAmountEditText_TextChanged, which keeps
 * editedAmount, the pay-total shortcut, the delinquent notice and the error text in step, while
 * OnTextChanged shows or hides the dollar sign. The calendar icon opens a date fragment that
 * reports back through OnDateSent, and a different bank account arrives through OnBankAccountSent.
 * Review and cancel each copy the current fields into a Bundle and push the confirm or cancel
 * fragment.
 */
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using System;
using System.Globalization;

namespace Garmenix.Com.Droid.Fragments
{
    public class BillPaymentModifyFragment : BaseFragment, IDateScheduleCallback, IDiffBankAccountCallback, ITextWatcher
    {
     
        /// <summary>
        /// Held as MM/dd/yyyy after OnCreate converts it, then replaced by whatever OnDateSent
        /// receives; review and cancel forward it as is.
        /// </summary>
        private string paymentDate;
        private string paymentAmount;
        private string accountNo;
        private string bankAccountType;
        private string routingNo;
        private string referenceId;
        private string delinquentAmount;
        /// <summary>
        /// Passed to the calendar as its last date; set to the severance start date or null, and
        /// left untouched when the date controls are disabled.
        /// </summary>
        private string calendarLastDate;
        
        
        private bool saveAccount;
        /// <summary>
        /// Set when the calendar opens so the next amount text change only clears this flag instead
        /// of updating the delinquent notice and amountEdited.
        /// </summary>
        private bool backFromFrag;
        /// <summary>
        /// Set by every text change made while backFromFrag is false; read when the view is rebuilt
        /// to decide whether the delinquent notice reappears.
        /// </summary>
        private bool amountEdited;

        /// <summary>
        /// Parsed from Session.CurrentBalance; stays 0 if that parse fails, which keeps the
        /// pay-total shortcut hidden.
        /// </summary>
        private decimal totalBillAmount;
        /// <summary>
        /// Delinquent amount as a number, compared with the typed amount; stays at its previous
        /// value (0 at first) when Session.DelinquentDebit does not parse.
        /// </summary>
        private decimal delinquenAmt;
        

        private TextView tvError;
        private TextView tvLastUsedBankAcct;
        private TextView tvPayDate;
        private TextView tvCancelPayment;
        private TextView tvDelinquentMin;
        private TextView tvEnterAmount;
        private TextView tvDollarSymbol;
        private Button btnReviewPayment;
        private LinearLayout llPayTotalBillAmount;
        private LinearLayout llBillAmount;
        private ClearableEditText etBillAmount;
        private ImageView imgCalendar;

        public static BillPaymentModifyFragment NewInstance()
        {
            // An empty Bundle makes Arguments non-null, so OnCreate can read keys the caller may
            // have added; missing keys come back as null.
            var fragment = new BillPaymentModifyFragment { Arguments = new Bundle() };

            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            accountNo = Arguments.GetString("AccountNo");
            routingNo = Arguments.GetString("RoutingNo");
            paymentDate = Arguments.GetString("PaymentDate");
            // The incoming date is yyyy-MM-dd and is converted so that the today check and the
            // display strings see MM/dd/yyyy.
            paymentDate = DateFormatUtils.FormatDate(paymentDate, "yyyy-MM-dd", "MM/dd/yyyy");
            paymentAmount = Arguments.GetString("PaymentAmount");
            referenceId = Arguments.GetString("ReferenceId");
            bankAccountType = Arguments.GetString("BankAccountType");

        }


        /// <summary>
        /// Mirrors the raw amount text after each change, parsable or not; an empty value means
        /// nothing has been typed yet, so the reformatting in the focus, resume and navigation
        /// paths is skipped.
        /// </summary>
        string editedAmount = "";
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_billpayment_modify, container, false);

            view.FindViewById<TextView>(Resource.Id.tv_title).Text = Activity.Resources.GetString(Resource.String.modify_bill_payment);
            view.FindViewById<TextView>(Resource.Id.tv_title).Text =  DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAY");
            view.FindViewById<TextView>(Resource.Id.tv_PaymentID).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");
            view.FindViewById<TextView>(Resource.Id.tv_modify_diffbank).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_MODIFY_DIFF_BANK");
            view.FindViewById<TextView>(Resource.Id.textView9).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BNKACNT");
            view.FindViewById<ImageView>(Resource.Id.iv_close).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.iv_close).Click += CloseCurrentFrag_Click;
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            tvEnterAmount = view.FindViewById<TextView>(Resource.Id.textView15);
            btnReviewPayment = view.FindViewById<Button>(Resource.Id.btn_review_pay);
            etBillAmount = view.FindViewById<ClearableEditText>(Resource.Id.et_stepbill_amount);
            llBillAmount = view.FindViewById<LinearLayout>(Resource.Id.ll_bill_amount);
            tvLastUsedBankAcct = view.FindViewById<TextView>(Resource.Id.et_final_bank_num);
            imgCalendar=view.FindViewById<ImageView>(Resource.Id.iv_calendar );
            tvPayDate = view.FindViewById<TextView>(Resource.Id.tvStepPaydate);
            tvCancelPayment = view.FindViewById<TextView>(Resource.Id.tvCancPayment);
            llPayTotalBillAmount = view.FindViewById<LinearLayout>(Resource.Id.llPayTotBillAmount);
            tvDelinquentMin = view.FindViewById<TextView>(Resource.Id.tvDelinquentMin);
            tvDollarSymbol = view.FindViewById<TextView>(Resource.Id.currency);

            TextView tvAccnt = view.FindViewById<TextView>(Resource.Id.tv_accnt_num);
            TextView tvTotPayAmount = view.FindViewById<TextView>(Resource.Id.tvTotPayBill);

            tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNT");
              btnReviewPayment.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_REVIEWPAYMNT");
            tvCancelPayment.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL");

            // Registered before the text is first filled, so OnTextChanged already sets the dollar
            // sign for the initial amount.
            etBillAmount.AddTextChangedListener(this);
            // On losing focus the last typed amount is rewritten through AdjustDecimal; the border
            // turns blue only while focused with text, and a focused field gets its cursor moved
            // to the end.
            etBillAmount.FocusChange += (a, b) =>
            {
                if (!etBillAmount.HasFocus && editedAmount!="")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
                if (etBillAmount.HasFocus && etBillAmount.Text.Length > 0)
                {
                        llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill_blu);
                    }
                else
                {
                        llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill);
                    }
                if (etBillAmount.HasFocus)
                {
                    etBillAmount.SetSelection(etBillAmount.Text.Length);
                }
            };

            // Tapping anywhere on the amount row makes the field focusable, focuses it and forces
            // the soft keyboard open.
            llBillAmount.Click += (a, b) =>
             {
                 etBillAmount.FocusableInTouchMode = true;
                 etBillAmount.RequestFocus();
                 ((InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService)).ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, 0);
             };



            decimal paymentAmountPass;
            paymentAmountPass = default(decimal);

            // Both parses share one try, so a balance that fails to parse also leaves
            // paymentAmountPass at 0.
            try
            {
                totalBillAmount = decimal.Parse(Session.CurrentBalance, NumberStyles.Currency);
                paymentAmountPass = decimal.Parse(Arguments.GetString("PaymentAmount"), NumberStyles.Currency);
            }
            catch (Exception) { }

            tvAccnt.Text = Session.AccountId;
            etBillAmount.Text = paymentAmount.ToString();
            tvTotPayAmount.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNTVAL"), totalBillAmount);

            // With a balance of 120.50 and a passed amount of 50, the label switches to the
            // enter-amount text and the pay-total row is shown; a zero balance keeps that row
            // hidden even when the label changes.
            if (paymentAmountPass <= 0 || paymentAmountPass != totalBillAmount)
            {
                tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");

                if (totalBillAmount > 0)
                {
                    llPayTotalBillAmount.Visibility = ViewStates.Visible;
                }
            }


            // The last payment date is reformatted from MM-dd-yyyy to MM/dd/yyyy for the
            // delinquent message below.
            string newDate = DateFormatUtils.FormatDate(Session.LastpaymentDate, "MM-dd-yyyy", "MM/dd/yyyy");
            delinquentAmount = Session.DelinquentDebit;

            try
            {
                delinquenAmt = decimal.Parse(delinquentAmount);
            }
            catch (Exception ex) { }



            // A severance in effect or a disconnected account disables both the date text and the
            // calendar icon.
            if (Session.IsSeveranceActive == true || Session.IsAccountDisconnected)
            {
                tvPayDate.Enabled = false;
                imgCalendar.Enabled = false;
            }
            else if (!string.IsNullOrEmpty(Session.SeveranceStartDate))
            {
                calendarLastDate = Session.SeveranceStartDate;
            }

            else
            {
                calendarLastDate = null;
            }

            // A missing amount or the exact string "0" hides the notice; otherwise it is hidden
            // first, then shown unless the view is being rebuilt after the calendar and the amount
            // was already edited, in which case backFromFrag is also cleared.
            if (!string.IsNullOrEmpty(delinquentAmount) && !delinquentAmount.Equals("0"))
            {
                tvDelinquentMin.Visibility = ViewStates.Gone;

                try
                {
                    tvDelinquentMin.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_DELINQUENT"), delinquentAmount, newDate);

                }
                catch (Exception ex) { }

                if (backFromFrag)
                {

                    if (amountEdited)
                    {

                        backFromFrag = false;
                    }
                    else
                    {
                        tvDelinquentMin.Visibility = ViewStates.Visible;
                    }

                }
                else
                {
                    tvDelinquentMin.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                tvDelinquentMin.Visibility = ViewStates.Gone;
            }

            // Today's date uses its own display string; any other date uses the general due-date
            // string.
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_bill_due_date_today), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_bill_due_date), paymentDate);
            }

            // Subscribed after the initial fill, so putting the stored amount into the field does
            // not run the delinquent and error handling.
            etBillAmount.TextChanged += billAmountEditText_TextChanged;

            // For a balance of 120.50 this puts "120.50" in the field; the text change handler
            // then sees amount equal to the balance, hides this row and restores the pay-total
            // label.
            llPayTotalBillAmount.Click += (a, b) =>
            {
                etBillAmount.Text = totalBillAmount.ToString();
            };

            // The bank label is only set when an account number came in; otherwise it keeps its
            // layout text.
            if (!string.IsNullOrEmpty(accountNo))
                SetBankAccount(accountNo);

            // Opens the date picker with this fragment as its callback so the chosen date comes
            // back through OnDateSent; focus is cleared and the amount reformatted before leaving.
            imgCalendar.Click += (a, b) =>
            {
                backFromFrag = true;

                Bundle dateArg = new Bundle();
                dateArg.PutString("PaymentDueDate", Session.DueDate);
                dateArg.PutString("PaymentScheduledDate", paymentDate);
                dateArg.PutString("CalendarLastDate", calendarLastDate);
                etBillAmount.ClearFocus();
                etBillAmount.DefaultFocusChanged();
                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }


                var fragment = BillDateScheduleFragment.NewInstance();
                fragment.setFragmentCallback(this);
                fragment.Arguments = dateArg;
                AddFrag(fragment, typeof(BillPaymentFragment).Name);
            };

            // Nothing is sent unless IsInputValidated passes; the amount is then parsed again from
            // the AdjustDecimal form of the text, and a failed parse sends "0".
            btnReviewPayment.Click += (a, b) =>
            {
                if (IsInputValidated())
                {
                    decimal amount;
                    amount = default(decimal);

                   
                        try
                        {
                            amount = decimal.Parse(AdjustDecimal(etBillAmount.Text.ToString().Trim()), NumberStyles.Currency);
                        }
                        catch (Exception ex) { }

                    
                 

                    Bundle payArgs = new Bundle();
                    payArgs.PutString("BillAmount", amount.ToString());
                    payArgs.PutString("PaymentDate", paymentDate);
                    payArgs.PutString("AccountNo", accountNo);
                    payArgs.PutString("RoutingNo", routingNo);
                    payArgs.PutString("ReferenceId", referenceId);
                    payArgs.PutBoolean("IsSaveAccount", saveAccount);
                    payArgs.PutString("BankAccountType", bankAccountType);
                    // Marks the confirm screen's request as a change to an existing payment rather
                    // than a new one.
                    payArgs.PutBoolean("IsModify", true);

                    etBillAmount.ClearFocus();
                    etBillAmount.DefaultFocusChanged();

                    if (editedAmount != "")
                    {
                        etBillAmount.Text = AdjustDecimal(editedAmount);
                    }

                    var billconfirmfrag = BillPaymentConfirmFragment.NewInstance();
                    billconfirmfrag.Arguments = payArgs;
                    AddFrag(billconfirmfrag, typeof(BillPaymentFragment).Name);
                }
            };

            // The cancel screen receives the amount the payment arrived with, not any amount typed
            // here.
            tvCancelPayment.Click += (a, b) =>
            {
                Bundle cancelTransactionArgs = new Bundle();
                cancelTransactionArgs.PutString("ReferenceId", referenceId);
                cancelTransactionArgs.PutString("AccountNo", accountNo);
                cancelTransactionArgs.PutString("PaymentAmount", paymentAmount);
                cancelTransactionArgs.PutString("PaymentDate", paymentDate);
                cancelTransactionArgs.PutString("BankAccountType", bankAccountType);

                etBillAmount.ClearFocus();
                etBillAmount.DefaultFocusChanged();

                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }

                var pageFragment = BillPaymentCancelFragment.NewInstance();
                pageFragment.Arguments = cancelTransactionArgs;
                AddFrag(pageFragment, typeof(BillPaymentFragment).Name);
            };

            // Leaves the form unfocused with the neutral border once all handlers are attached.
            etBillAmount.ClearFocus();
            etBillAmount.DefaultFocusChanged();
            llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill);

            

            return view;
        }

        /// <summary>
        /// When returning to this fragment unfocused after an edit, the typed amount is shown again
        /// through AdjustDecimal.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            if (!etBillAmount.HasFocus && editedAmount != "")
            {
                etBillAmount.Text = AdjustDecimal( editedAmount);
            }
        }

        /// <summary>
        /// The label uses the last four characters of the account number; a type of "27" picks the
        /// checking label and any other type the savings label. A null type leaves the label as is,
        /// and a number shorter than four characters throws inside the try, also leaving it
        /// unchanged.
        /// </summary>
        private void SetBankAccount(string accountNo)
        {
            if (bankAccountType != null)
            {
                try
                {
                    if (bankAccountType.Equals("27"))
                    {
                        tvLastUsedBankAcct.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CHKINGBNK"), accountNo.Substring(accountNo.Length - 4));
                    }
                    else
                    {
                        tvLastUsedBankAcct.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SAVGSBNK"), accountNo.Substring(accountNo.Length - 4));
                    }
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// The amount must parse and lie from 1 to 500000 inclusive, checked before the date; "abc"
        /// parses to nothing, stays 0 and fails, and "$500,000.01" fails as too large when the
        /// culture's currency symbol is $.
        /// </summary>
        private bool IsInputValidated()
        {
            decimal amount;
            amount = default(decimal);

            try
            {
                  amount = decimal.Parse(etBillAmount.Text.ToString().Trim(), NumberStyles.Currency);
            }catch(Exception ex) { }
          

            if (amount < 1 || amount > 500000)
            {
                ShowErrorMessage(tvError, Resources.GetString(Resource.String.invalid_amount));
                return false;
            }

            if(string.IsNullOrEmpty(paymentDate))
            {
                ShowErrorMessage(tvError, Resources.GetString(Resource.String.due_date_not_available));
                return false;
            }
            HideErrorView();
            return true;

        }

        private void CheckEnableReview()
        {
            decimal amount;
            amount = default(decimal);

            try
            {
                amount = decimal.Parse(etBillAmount.Text.ToString().Trim(), NumberStyles.Currency);
            }
            catch (Exception ex) { }
            

            

            btnReviewPayment.Enabled = true;
        }

        /// <summary>
        /// Every error focuses the amount field and paints its border red before showing the
        /// message.
        /// </summary>
        private void ShowErrorMessage(TextView tvError, string errorMessage)
        {
            etBillAmount.RequestFocus();
            llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill_red);
            ShowError(tvError, errorMessage);
        }

        /// <summary>
        /// Closing pops the back stack, returning to whatever fragment pushed this one.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Parse failures leave amount at 0, so empty or non-numeric text is treated as an amount
        /// of 0 in every check below.
        /// </summary>
        private void billAmountEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            decimal amount;
            amount = default(decimal);

            try
            {
                amount = decimal.Parse(etBillAmount.Text.ToString().Trim(),NumberStyles.Currency);
                editedAmount = etBillAmount.Text;

            }
            catch(Exception ex)
            {
                editedAmount = etBillAmount.Text;
            }

            if (etBillAmount.Text.Length > 0)
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill_blu);
            }
            else
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill);
            }

            // Any amount other than the full balance offers the pay-total shortcut (when the
            // balance is positive) and the enter-amount label; an exact match hides the shortcut.
            if (amount != totalBillAmount)
            {
                if (totalBillAmount > 0)
                {
                    llPayTotalBillAmount.Visibility = ViewStates.Visible;
                }
                tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");
            }
            else
            {
                llPayTotalBillAmount.Visibility = ViewStates.Gone;
                tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNT");
            }

            // Empty text overrides the label and border chosen above.
            if (string.IsNullOrEmpty(etBillAmount.Text.ToString().Trim()))
            {
                tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");
                llBillAmount.SetBackgroundResource(Resource.Drawable.border_bill);
            }

            if (!backFromFrag)
            {
                // The notice is shown only while the amount is below a non-zero delinquent amount;
                // with 40 owed, typing 25 shows it and typing 40 hides it.
                if (amount < delinquenAmt && !string.IsNullOrEmpty(delinquentAmount) && !delinquentAmount.Equals("0"))
                {
                    tvDelinquentMin.Visibility = ViewStates.Visible;
                }
                else
                {
                    tvDelinquentMin.Visibility = ViewStates.Gone;
                }
                amountEdited = true;
            }
            else
            {
                backFromFrag = false;
            }

            CheckEnableReview();

            // Uses the same 1 to 500000 range as IsInputValidated, so the error appears and clears
            // while typing; clearing the field shows it because the amount becomes 0.
            if (amount >= 1 && amount <= 500000)
            {
                HideErrorView();
            }
            else if (amount < 1 || amount > 500000)
            {
                ShowErrorMessage(tvError, Resources.GetString(Resource.String.invalid_amount));
            }
        }

        /// <summary>
        /// Called by the date fragment; picks the same today or due-date string as OnCreateView.
        /// </summary>
        public void OnDateSent(string date)
        {
            paymentDate = date;
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_bill_due_date_today), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.pay_bill_due_date), paymentDate);
            }
        }

        /// <summary>
        /// Called with a different bank choice; the new values replace the stored ones, are
        /// forwarded on review, and the label is rebuilt from them.
        /// </summary>
        public void OnBankAccountSent(string accountNo, string routingNo, bool saveAccount, string bankAccountType)
        {
            this.accountNo = accountNo;
            this.routingNo = routingNo;
            this.saveAccount = saveAccount;
            this.bankAccountType = bankAccountType;
            SetBankAccount(this.accountNo);
        }

        public void AfterTextChanged(IEditable s)
        {
           
        }

        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
           
        }

        /// <summary>
        /// The dollar sign is hidden only while the field is empty.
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
