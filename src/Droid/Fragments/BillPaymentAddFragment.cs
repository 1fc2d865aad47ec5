/*
 * Runs a payment-entry screen: the user enters an amount, picks a funding bank account (the
 * last-used saved one, or a different one entered on a child screen) and a payment date, then
 * moves on to a confirmation screen that receives all of these in a Bundle. OnCreate wires three
 * view models and starts loading the last-used account. OnCreateView builds the view, then uses
 * cached session data or requests it for three sets: dashboard, account details and payment
 * schedule. Each result handler checks the Session flags, so the scheduled-payments banner appears
 * only after the last of the three arrives, whatever the order. Child screens report back through
 * OnDateSent and OnBankAccountSent, and the amount is checked against the 1 to 500000 range both
 * while typing and before review.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.BillPayment;
using Garmenix.Com.ViewModels.Dashboard;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Storage;
using AndroidX.DrawerLayout.Widget;
using Garmenix.Com.Services;
using Google.Android.Material.BottomSheet;
using AndroidX.AppCompat.App;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Acts as the callback target for the date and different-account child screens. It is also
    /// registered as a text watcher on the amount field, where it only toggles the dollar symbol.
    /// </summary>
    public class BillPaymentAddFragment : BaseFragment, IDateScheduleCallback, IDiffBankAccountCallback, ITextWatcher, INoCopySpan
    {
        /// <summary>
        /// Android needs a public parameterless constructor to re-create fragments; callers use
        /// NewInstance instead.
        /// </summary>
        public BillPaymentAddFragment()
        {
        }

        /// <summary>
        /// Filled from the last-used bank account response and used whenever radioSavedAccount is
        /// checked.
        /// </summary>
        private string savedAccountNo;
        private string savedBankAccountType;
        private string savedRoutingNo;

        /// <summary>
        /// Filled only by OnBankAccountSent, from the different-account screen, and used whenever
        /// radioBankAccount is checked.
        /// </summary>
        private string bankAccountNo;
        private string bankBankAccountType;
        private string bankRoutingNo;

        /// <summary>
        /// Starts as today's date in OnCreate and is replaced by OnDateSent. It is passed both to
        /// the date screen and to the confirmation screen.
        /// </summary>
        private string paymentDate;
        /// <summary>
        /// Set in ShowDetails from Session.SeveranceStartDate, or to null, and handed to the date
        /// screen under "CalendarLastDate".
        /// </summary>
        private string calendarLastDate;

        /// <summary>
        /// Parsed from Session.DelinquentDebit. A typed amount below it brings up the
        /// delinquent-minimum notice. If parsing fails, the field keeps its prior value.
        /// </summary>
        private decimal delinquenAmt;
        private decimal billAmount;
        /// <summary>
        /// Parsed from Session.CurrentBalance. If parsing fails, the field keeps its prior value,
        /// which starts at 0.
        /// </summary>
        private decimal totalBillAmount;
        /// <summary>
        /// ShowSchedulePaymentDetails resets this total and the count below, then recomputes both,
        /// so repeated calls do not accumulate.
        /// </summary>
        private decimal totalSchedulePayment;
        private bool bankSaveAccount;
        /// <summary>
        /// Set just before a child screen opens and the amount text is reformatted. The next amount
        /// TextChanged event resets it and skips the hint and delinquent updates, so that reformat
        /// is not treated as a user edit.
        /// </summary>
        private bool backFromFrag;
        /// <summary>
        /// Becomes true after a user-driven amount change. ShowDetails uses it together with
        /// backFromFrag to decide whether the delinquent notice reappears.
        /// </summary>
        private bool amountEdited;
        private int schedulePaymentsCount;
        /// <summary>
        /// Raw text of the amount field, recorded on every change. It is re-applied through
        /// AdjustDecimal when focus leaves, on resume, and before leaving for another screen; ""
        /// means no change has been recorded yet.
        /// </summary>
        string editedAmount = "";

        private RadioButton radioSavedAccount;
        private RadioButton radioBankAccount;
        private Button btnReviewPayment;

        private LinearLayout llSavedBankAcct;
        private LinearLayout llBankAcct;
        private LinearLayout llPayTotalBillAmount;
        private LinearLayout llSchedulePayment;
        private LinearLayout llSchedulePaymentTap;
        private LinearLayout llBillAmount;
        private TextView tvLastUsedBankAcct;
        private TextView tvBankAcct;
        private TextView tvPayDate;
        private TextView tvScheduleAmt;
        private TextView tvDelinquentMin;
        private TextView tvEnterAmount;
        private TextView tvDiffBankAcct;
        private TextView tvDollarSymbol;
        private TextView tvError;
        private TextView tvTotalBillAmount;
        private TextView tvAccountNumber;
        private ImageView imgCalendar;
        private ImageView imgCloseSchedule;
        private ClearableEditText etBillAmount;

        /// <summary>
        /// Supplies an empty Arguments bundle; the date and confirmation screens receive theirs the
        /// same way, by assignment.
        /// </summary>
        public static BillPaymentAddFragment NewInstance()
        {
            return new BillPaymentAddFragment { Arguments = new Bundle() };
        }

        private IdamLoginViewModel IdamViewModel { get; set; }

        /// <summary>
        /// Both view models are static, so they are shared by all instances. Each OnCreate replaces
        /// them and subscribes to the new objects.
        /// </summary>
        private static BillPaymentViewModel billPaymentViewModel { get; set; }

        private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }


        /// <summary>
        /// Shows the loading dialog, which ShowSchedulePaymentDetails or
        /// LastUsedBankAccountResponsesChanged dismisses later.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ShowLoading(Activity);

            AccountDashboardViewModel = new AccountDashboardViewModel();
            // Handlers are attached before any command runs, so a response raised during Execute
            // is not missed.
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += OnDashboardApiDataLoaded;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += OnAccountDashboardErrorCollectionChanged;

            IdamViewModel = new IdamLoginViewModel();
            IdamViewModel.IDAMLoginAccountChangeResponse.CollectionChanged += AccountDetailsCollectionChanged;
            IdamViewModel.AccountDetailsError.CollectionChanged += AccountDetailsErrorCollectionChanged;

            IdamViewModel.IDAMLoginPaymentScheduleResponse.CollectionChanged += OnReadPaymentScheduleApiDataLoaded;
            IdamViewModel.IDAMLoginPaymentScheduleErrorResponse.CollectionChanged += OnPaymentScheduleErrorCollectionChanged;

            billPaymentViewModel = new BillPaymentViewModel();
            billPaymentViewModel.LastUsedBankAccountResponses.CollectionChanged += LastUsedBankAccountResponsesChanged;
            billPaymentViewModel.errorResponse.CollectionChanged += LastUsedBankAccountErrorResponsesChanged;
            // Starts the last-used bank account request; its result arrives through
            // LastUsedBankAccountResponsesChanged.
            billPaymentViewModel.LastUsedBankAccountCommand.Execute(null);

            // Defaults the payment date to today; OnCreateView reads it to choose the date label.
            this.paymentDate = DateFormatUtils.GetCurrentDate();
        }
        /// <summary>
        /// Shows the first message in the bank-account error collection, and only when it holds at
        /// least one.
        /// </summary>
        private void LastUsedBankAccountErrorResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<string> errResponse = billPaymentViewModel.errorResponse;
            if (errResponse != null && errResponse.Count >= 1)
            {
                HandleApiErrorResponse(errResponse);
            }
        }
        /// <summary>
        /// Finds every view before any handler or data-loading call can touch it.
        /// CheckAndLoadPaymentDetails runs last because its handlers write into these views.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_billpayment_add, container, false);
            tvError = view.FindViewById<TextView>(Resource.Id.tv_error);
            tvEnterAmount = view.FindViewById<TextView>(Resource.Id.tvEnterAmount);
            tvLastUsedBankAcct = view.FindViewById<TextView>(Resource.Id.tvLastUsedBankAcct);
            tvBankAcct = view.FindViewById<TextView>(Resource.Id.tvBankAccount);
            imgCalendar = view.FindViewById<ImageView>(Resource.Id.imgCalendar);
            imgCloseSchedule = view.FindViewById<ImageView>(Resource.Id.imgCloseSchedule);
            tvPayDate = view.FindViewById<TextView>(Resource.Id.tvMakePmtDate);
            etBillAmount = view.FindViewById<ClearableEditText>(Resource.Id.etMakePmtAmount);
            llBillAmount = view.FindViewById<LinearLayout>(Resource.Id.llBillAmount);
            llSchedulePayment = view.FindViewById<LinearLayout>(Resource.Id.llSchedulePayment);
            llSchedulePaymentTap = view.FindViewById<LinearLayout>(Resource.Id.llSchedulePaymentTap);
            tvScheduleAmt = view.FindViewById<TextView>(Resource.Id.tvSchdleBillAmt);
            llPayTotalBillAmount = view.FindViewById<LinearLayout>(Resource.Id.llPayTotalBillAmount);
            llSavedBankAcct = view.FindViewById<LinearLayout>(Resource.Id.llSavedBankAcct);
            llBankAcct = view.FindViewById<LinearLayout>(Resource.Id.llBankAcct);
            radioSavedAccount = view.FindViewById<RadioButton>(Resource.Id.radioSavedAccount);
            radioBankAccount = view.FindViewById<RadioButton>(Resource.Id.radioBankAccount);
            btnReviewPayment = view.FindViewById<Button>(Resource.Id.btnReviewPayment);
            tvDiffBankAcct = view.FindViewById<TextView>(Resource.Id.tvDifferentBankAcct);
            tvDelinquentMin = view.FindViewById<TextView>(Resource.Id.tvDelinquentMin);
            tvDollarSymbol = view.FindViewById<TextView>(Resource.Id.tvDollarSymbol);
            tvTotalBillAmount = view.FindViewById<TextView>(Resource.Id.tvTotalBillAmount);
            tvAccountNumber = view.FindViewById<TextView>(Resource.Id.tvAccountNumber);
            var layoutClose = view.FindViewById(Resource.Id.iconClose);
            // Must come after the finds above, since it writes to tvEnterAmount, btnReviewPayment
            // and tvDiffBankAcct.
            SetDictionaryTexts(view);
            // Registers this fragment's OnTextChanged, which shows the dollar symbol only while
            // the field has text.
            etBillAmount.AddTextChangedListener(this);
            layoutClose.Visibility = ViewStates.Visible;
            tvDelinquentMin.Visibility = ViewStates.Gone;
            tvAccountNumber.Text = Session.accountID;
            llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext);
            // Uses the "make payment" wording for today's date and the "schedule" wording for any
            // other date; OnDateSent repeats this choice.
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.makepmt_date), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.schedule_date), paymentDate);
            }

            layoutClose.Click += CloseCurrentFrag_Click;
            radioSavedAccount.Click += RadioButton_Checked;
            radioBankAccount.Click += RadioButton_Checked;

            // When focus leaves, the last edited text is reformatted. The highlighted border
            // appears only while the field is focused and non-empty. The cursor moves to the end
            // whenever the field gains focus.
            etBillAmount.FocusChange += (a, b) =>
            {
                if (!etBillAmount.HasFocus)
                {
                    if (editedAmount != "")
                    {
                        etBillAmount.Text = AdjustDecimal(editedAmount);
                    }
                }
                if (etBillAmount.HasFocus && etBillAmount.Text.Length > 0)
                {
                    llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext2);
                }
                else
                {
                    llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext);
                }
                if (etBillAmount.HasFocus)
                {
                    etBillAmount.SetSelection(etBillAmount.Text.Length);
                }
            };

            // Tapping anywhere on the amount row focuses the field and forces the soft keyboard
            // open.
            llBillAmount.Click += (a, b) =>
            {
                etBillAmount.FocusableInTouchMode = true;
                etBillAmount.RequestFocus();
                InputMethodManager inputMethodManager = (InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
            };
            // Fills the field with the formatted total. The resulting TextChanged event then hides
            // this row when the parsed text equals the total, unless backFromFrag is set.
            llPayTotalBillAmount.Click += (a, b) =>
            {
                etBillAmount.Text = AdjustDecimal(totalBillAmount.ToString());
            };
            // Hides the scheduled-payments banner for this view only; nothing is stored.
            imgCloseSchedule.Click += (a, b) =>
            {
                llSchedulePayment.Visibility = ViewStates.Gone;
            };
            llSchedulePaymentTap.Click += (a, b) =>
            {
                AddFrag(BillScheduleFragment.NewInstance(), typeof(BillPaymentFragment).Name);
            };
            // The flag is set before the amount is reformatted, so the TextChanged event that the
            // reformat fires is skipped. The callback is registered so the entered account comes
            // back through OnBankAccountSent.
            tvDiffBankAcct.Click += (a, b) =>
            {
                backFromFrag = true;
                etBillAmount.ClearFocus();
                etBillAmount.DefaultFocusChanged();
                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
                var fragment = BillDiffBankAcctFragment.NewInstance();
                fragment.SetFragmentCallback(this);
                AddFrag(fragment, typeof(BillPaymentFragment).Name);
            };
            // Does nothing until both dashboard and account details have loaded. Before then,
            // ShowDetails has not yet set calendarLastDate.
            imgCalendar.Click += (s, e) =>
            {
                if (!(Session.IsAccountDetailsDashboardApiLoaded && Session.IsCompleteAccountDetailsApiLoaded))
                {
                    return;
                }
                backFromFrag = true;
                Bundle dateBundle = new Bundle();
                // These keys are the ones the date screen receives; the current date selection and
                // the last allowed date travel together.
                dateBundle.PutString("PaymentScheduledDate", this.paymentDate);
                dateBundle.PutString("CalendarLastDate", this.calendarLastDate);
                etBillAmount.ClearFocus();
                etBillAmount.DefaultFocusChanged();
                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
                var dateFragment = BillDateScheduleFragment.NewInstance();
                dateFragment.setFragmentCallback(this);
                dateFragment.Arguments = dateBundle;
                AddFrag(dateFragment, typeof(BillPaymentFragment).Name);
            };
            // Checks run in order: data is loaded, the event is tracked, the inputs are validated,
            // the amount is re-parsed from its AdjustDecimal form, the field is reformatted, and
            // the screen navigates. A failed re-parse keeps the billAmount that IsInputValidated
            // already set.
            btnReviewPayment.Click += (s, e) =>
            {
                if (!(Session.IsAccountDetailsDashboardApiLoaded && Session.IsCompleteAccountDetailsApiLoaded))
                {
                    ShowError(tvError, "Could not load mandatory details. Please try later.");
                    return;
                }
                Analytics.TrackEvent("Payment", new Dictionary<string, string>
                    {
                        { "Review Payment", "Click" }
                    });
                if (IsInputValidated())
                {   
                    try
                    {
                        billAmount = decimal.Parse(AdjustDecimal(etBillAmount.Text.ToString().Trim()), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                    }
                    catch (Exception)
                    {
                        
                    }
                    etBillAmount.ClearFocus();
                    etBillAmount.DefaultFocusChanged();
                    if (editedAmount != "")
                    {
                        etBillAmount.Text = AdjustDecimal(editedAmount);
                    }
                    GoToConfirmPayment();
                }
            };
            CheckAndLoadPaymentDetails();
            return view;
        }

        /// <summary>
        /// SetBankAccount runs after SetSavedBankAccount, so when a different account was entered,
        /// its radio ends up checked. The review button and calendar state are then refreshed from
        /// the radios.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            SetSavedBankAccount(savedAccountNo);
            SetBankAccount(bankAccountNo);
            CheckEnableReview();
            if (!etBillAmount.HasFocus)
            {
                if (editedAmount != "")
                {
                    etBillAmount.Text = AdjustDecimal(editedAmount);
                }
            }
        }
        /// <summary>
        /// Fills labels from the site dictionary by key; the bank-account and review texts may be
        /// replaced later by CheckEnableReview.
        /// </summary>
        private void SetDictionaryTexts(View view)
        {
            view.FindViewById<TextView>(Resource.Id.tvMakePayment).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAY");
            view.FindViewById<TextView>(Resource.Id.tvAccount).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");
            view.FindViewById<TextView>(Resource.Id.tvBankAcct).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BNKACNT");
            view.FindViewById<TextView>(Resource.Id.tvLastSavedBankAcct).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SAVEDBNK");
            tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNT");
            btnReviewPayment.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_REVIEWPAYMNT");
            tvDiffBankAcct.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BANKACCT");
        }

        /// <summary>
        /// Checks the amount range first, then the fields of whichever account radio is checked,
        /// then the date. The first failure shows its message and returns false. When neither radio
        /// is checked the account check is skipped, but CheckEnableReview keeps the button disabled
        /// in that state.
        /// </summary>
        private bool IsInputValidated()
        {
            try
            {
                // Parsing uses the current culture. A trailing sign is accepted, so "5-" reads as
                // -5 and fails the range check. If the parse throws, billAmount is set to 0 and
                // fails the range check.
                billAmount = decimal.Parse(etBillAmount.Text.ToString().Trim(), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
            }
            catch (Exception)
            {
                billAmount = 0;
            }
            // Both bounds are inclusive: 0.99 and 500000.01 fail, while 1 and 500000 pass.
            if (billAmount < 1 || billAmount > 500000)
            {
                ShowErrorMessage(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_AMOUNT_LIMIT"));
                return false;
            }
            
            // All three values are required; one empty value is enough to block review.
            if (radioBankAccount.Checked)
            {
                if (string.IsNullOrEmpty(bankAccountNo) || string.IsNullOrEmpty(bankRoutingNo) || string.IsNullOrEmpty(bankBankAccountType))
                {
                    ShowErrorMessage(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_SEL_BANKACC"));
                    return false;
                }
            }
            else if (radioSavedAccount.Checked)
            {
                if (string.IsNullOrEmpty(savedAccountNo) || string.IsNullOrEmpty(savedRoutingNo) || string.IsNullOrEmpty(savedBankAccountType))
                {
                    ShowErrorMessage(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_SEL_BANKACC"));
                    return false;
                }
            }
            
            // paymentDate starts as today, so this matters only when OnDateSent supplies an empty
            // date.
            if (string.IsNullOrEmpty(paymentDate))
            {
                ShowErrorMessage(tvError, Resources.GetString(Resource.String.error_date_empty));
                return false;
            }
            
            // Clears any earlier error once every check has passed.
            HideErrorView();
            return true;
        }
        /// <summary>
        /// A saved account is always sent with IsSaveAccount true. A different account passes along
        /// the save choice made on its entry screen. billAmount.ToString() uses the current
        /// culture.
        /// </summary>
        private void GoToConfirmPayment()
        {
            Bundle confirmBundle = new Bundle();
            confirmBundle.PutString("BillAmount", billAmount.ToString());
            confirmBundle.PutString("PaymentDate", paymentDate);
            if (radioSavedAccount.Checked)
            {
                confirmBundle.PutString("AccountNo", savedAccountNo);
                confirmBundle.PutString("RoutingNo", savedRoutingNo);
                confirmBundle.PutString("BankAccountType", savedBankAccountType);
                confirmBundle.PutBoolean("IsSaveAccount", true);
                confirmBundle.PutBoolean("IsSavedBankAccount", true);
            }
            else
            {
                confirmBundle.PutString("AccountNo", bankAccountNo);
                confirmBundle.PutString("RoutingNo", bankRoutingNo);
                confirmBundle.PutString("BankAccountType", bankBankAccountType);
                confirmBundle.PutBoolean("IsSaveAccount", bankSaveAccount);
                confirmBundle.PutBoolean("IsSavedBankAccount", false);
            }
            var paymentConfirmFragment = BillPaymentConfirmFragment.NewInstance();
            paymentConfirmFragment.Arguments = confirmBundle;
            AddFrag(paymentConfirmFragment, typeof(BillPaymentFragment).Name);
        }

        /// <summary>
        /// An empty account number changes nothing. Otherwise the saved row is shown and its radio
        /// selected, and the label uses the last four digits, so "123456789" shows "6789". Only
        /// type codes "27" and "37" set a label; any other code leaves the previous text. A number
        /// shorter than four characters throws inside the try, leaving the label unchanged.
        /// </summary>
        private void SetSavedBankAccount(string accountNo)
        {
            if (!string.IsNullOrEmpty(accountNo))
            {
                llSavedBankAcct.Visibility = ViewStates.Visible;
                radioSavedAccount.Checked = true;
                radioBankAccount.Checked = false;
                if (savedBankAccountType != null)
                {
                    try
                    {
                        if (savedBankAccountType.Equals("27"))
                        {
                            tvLastUsedBankAcct.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CHKINGBNK"), accountNo.Substring(accountNo.Length - 4));
                        }
                        else if (savedBankAccountType.Equals("37"))
                        {
                            tvLastUsedBankAcct.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SAVGSBNK"), accountNo.Substring(accountNo.Length - 4));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as SetSavedBankAccount, but selects the different-account radio and takes its
        /// labels from string resources. With no try here, the account number must have at least
        /// four characters for Substring to succeed.
        /// </summary>
        private void SetBankAccount(string accountNo)
        {
            if (!string.IsNullOrEmpty(accountNo))
            {
                llBankAcct.Visibility = ViewStates.Visible;
                radioSavedAccount.Checked = false;
                radioBankAccount.Checked = true;
                if (bankBankAccountType != null)
                {
                    if (bankBankAccountType.Equals("27"))
                    {
                        tvBankAcct.Text = string.Format(Resources.GetString(Resource.String.makepmt_checkbnkacct), accountNo.Substring(accountNo.Length - 4));
                    }
                    else if (bankBankAccountType.Equals("37"))
                    {
                        tvBankAcct.Text = string.Format(Resources.GetString(Resource.String.makepmt_sbankacct), accountNo.Substring(accountNo.Length - 4));
                    }
                }
            }
        }

        /// <summary>
        /// Review and the date controls are enabled only when one of the two radios is checked.
        /// Once one is, the link text switches to the "use different bank account" wording.
        /// </summary>
        private void CheckEnableReview()
        {
            bool enable = true;
            if (!radioBankAccount.Checked && !radioSavedAccount.Checked)
            {
                enable = false;
                tvPayDate.Enabled = false;
                imgCalendar.SetImageResource(Resource.Drawable.calendar_gray);
            }
            else
            {
                tvPayDate.Enabled = true;
                imgCalendar.SetImageResource(Resource.Drawable.calendar_clr);
                tvDiffBankAcct.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_USEDIFFBANKACCT");
            }
            if (enable)
            {
                btnReviewPayment.Enabled = true;
            }
            else
            {
                btnReviewPayment.Enabled = false;
            }
        }

        /// <summary>
        /// Moves focus to the amount field and applies the error border before showing the message,
        /// so every validation error points at the amount.
        /// </summary>
        private void ShowErrorMessage(TextView tvError, string errorMessage)
        {
            etBillAmount.RequestFocus();
            llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext5);
            ShowError(tvError, errorMessage);
        }

        /// <summary>
        /// Shows only the first message; the loop breaks after one pass.
        /// </summary>
        private void HandleApiErrorResponse(ObservableCollection<string> errorData)
        {
            foreach (string message in errorData)
            {
                ShowError(tvError,
                    message);
                break;
            }
        }

        /// <summary>
        /// For each of the dashboard, account details and payment schedule, a handler is called
        /// directly with null arguments when the Session flag shows the data is already loaded.
        /// Otherwise the data is requested and the same handler runs on the collection change.
        /// </summary>
        private void CheckAndLoadPaymentDetails()
        {
            ShowLoading(Activity);

            if (Session.IsAccountDetailsDashboardApiLoaded )
            {
                OnDashboardApiDataLoaded(null, null);
            }
            else
            {
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }

            if (Session.IsCompleteAccountDetailsApiLoaded)
            {
                AccountDetailsCollectionChanged(null, null);
            }
            else
            {
                IdamViewModel.GetSASPDetailsDashboard();
            }

            if (Session.IsReadPaymentScheduleApiLoaded)
            {
                OnReadPaymentScheduleApiDataLoaded(null, null);
            }
            else {
                IdamViewModel.GetPaymentScheduleDetails();
            }
        }

        /// <summary>
        /// Any of the three loads can finish last, so each handler checks all three flags and only
        /// the last one to finish shows the schedule details.
        /// </summary>
        private void AccountDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
            {
                if (Session.IsReadPaymentScheduleApiLoaded)
                {
                    ShowSchedulePaymentDetails();
                }
            }
        }
        /// <summary>
        /// Shows a fixed message instead of the server's text whenever the account-details error
        /// collection is non-empty.
        /// </summary>
        private void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<string> errResponse = IdamViewModel.AccountDetailsError;
            if (errResponse is { Count: >= 1 })
            {
                ShowError(tvError, "Failed to load some account details. Please try again.");
            }
        }


        private void OnReadPaymentScheduleApiDataLoaded(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (Session.IsReadPaymentScheduleApiLoaded)
            {
                if (Session.PaymentScheduleResponseCache != null && Session.PaymentScheduleResponseCache.Count > 0)
                {
                    int count = Utils.GetScheduledPaymentCount(Session.PaymentScheduleResponseCache[0].ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails);
                }

                // As with the other handlers, the schedule details wait until all three loads are
                // done.
                if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
                {
                    ShowSchedulePaymentDetails();
                }
            }
        }

        /// <summary>
        /// Reads only the first cached schedule response. A non-empty ReturnCode leads to an error
        /// banner, and dismissing that banner reveals the scheduled-payments banner. The dialog is
        /// dismissed at the end in every case.
        /// </summary>
        private void ShowSchedulePaymentDetails()
        {
            if (Session.IsReadPaymentScheduleApiLoaded)
            {
                if (Session.PaymentScheduleResponseCache.Count > 0)
                {
                    schedulePaymentsCount = 0;
                    totalSchedulePayment = default(decimal);
                    string returnCode = "";
                    bool showError = false;
                    PaymentScheduleResponse paymentSchedule = Session.PaymentScheduleResponseCache[0];
                    try
                    {
                        returnCode = paymentSchedule.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.ReturnCode;
                        if (!string.IsNullOrWhiteSpace(returnCode))
                        {
                            showError = true;
                        }
                        // An amount that fails to parse adds 0 but is still counted, so "25.00"
                        // and "abc" give a count of 2 and a total of 25. No sign style is allowed,
                        // so "-5" also adds 0. An exception from the response path ends the loop
                        // with partial totals and is only logged.
                        foreach (PaymentDetail payment in paymentSchedule.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails)
                        {
                            decimal paymentAmount = default(decimal);
                            try
                            {
                                paymentAmount = decimal.Parse(payment.PaymentAmount, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                            }
                            catch (Exception)
                            {
                            }
                            totalSchedulePayment = totalSchedulePayment + paymentAmount;
                            schedulePaymentsCount++;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    if (showError)
                    {
                        string scheduleErrorMessage = Utils.GetScheduledPaymentsErrMsg(returnCode);
                        ShowBannerView(scheduleErrorMessage, Android.Graphics.Color.Black, (ViewGroup)tvError.Parent, (s, e) =>
                        {
                            HideErrorView();
                            ShowScheduledPaymentsBanner();
                        });
                    }
                    else
                    {
                        ShowScheduledPaymentsBanner();
                    }
                }
            }
            DismissDialog();
        }

        /// <summary>
        /// Shown only when at least one payment was counted. The dictionary text is formatted with
        /// the count and then the total.
        /// </summary>
        private void ShowScheduledPaymentsBanner()
        {
            if (schedulePaymentsCount > 0)
            {
                llSchedulePayment.Visibility = ViewStates.Visible;
                tvScheduleAmt.Text = string.Format(DataDictionary.GetLongSiteCoreDescription("PAY_LBL_NUM_SCHDL_PAYMNT"), schedulePaymentsCount, totalSchedulePayment);
            }
        }

        /// <summary>
        /// Shows the first payment-schedule error message through HandleApiErrorResponse.
        /// </summary>
        private void OnPaymentScheduleErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ObservableCollection<string> errResponse = IdamViewModel.IDAMLoginPaymentScheduleErrorResponse;
            if (errResponse is { Count: >= 1 })
            {
                HandleApiErrorResponse(errResponse);
            }
        }

        /// <summary>
        /// Acts only on a non-empty result and reads just the first entry. If the nested path
        /// throws, the saved fields keep their previous values and the error is logged. The dialog
        /// closes here only when the other three loads have also finished.
        /// </summary>
        private void LastUsedBankAccountResponsesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            var result = billPaymentViewModel.LastUsedBankAccountResponses;
            if (result.Count > 0)
            {
                try
                {
                    SavedBankAcctInfo savedInfo = result[0].ReturnLastUsedBankAccountDetailsResponse.RetLastUsedBankAccountDetRes.SavedBankAcctInfo;
                    savedAccountNo = savedInfo.AccountNumber;
                    savedRoutingNo = savedInfo.RoutingNumber;
                    savedBankAccountType = savedInfo.PaymentType;
                    SetSavedBankAccount(savedAccountNo);
                    CheckEnableReview();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsReadPaymentScheduleApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
                {
                    DismissDialog();
                }
            }
        }

        /// <summary>
        /// ShowDetails runs first so the amount and the delinquent state are set before the
        /// schedule details appear.
        /// </summary>
        private void OnDashboardApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                ShowDetails();
                if (Session.IsCompleteAccountDetailsApiLoaded)
                {
                    AccountDetailsCollectionChanged(null, null);
                }
            }
        }
        /// <summary>
        /// Prefills the amount with the balance; with a "$" currency culture, "$1,234.56" parses to
        /// 1234.56. A balance of zero or less leaves the field empty and switches to the "enter
        /// amount" wording.
        /// </summary>
        private void ShowDetails()
        {
            try
            {
                totalBillAmount = decimal.Parse(Session.CurrentBalance, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
            }
            catch (Exception)
            {
            }

            // The amount TextChanged handler is attached only at the end of this method, so on the
            // first call this prefill does not trigger it. The dollar-symbol watcher still runs.
            etBillAmount.Text = AdjustDecimal(totalBillAmount.ToString());
            tvTotalBillAmount.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNTVAL"), totalBillAmount);
            if (totalBillAmount <= 0)
            {
                etBillAmount.Text = "";
                llPayTotalBillAmount.Visibility = ViewStates.Gone;
                tvDollarSymbol.Visibility = ViewStates.Gone;
                tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");
            }
            // Converts the date from MM-dd-yyyy to MM/dd/yyyy for the delinquent message.
            var lastPaymentDate = DateFormatUtils.FormatDate(Session.LastpaymentDate, "MM-dd-yyyy", "MM/dd/yyyy");
            try
            {
                // Uses the default number style and the current culture. A failed parse keeps the
                // prior value.
                delinquenAmt = decimal.Parse(Session.DelinquentDebit);
            }
            catch (Exception)
            {
            }
            // Severance or disconnection disables date selection altogether. Otherwise the
            // severance start date, if any, becomes the last date passed to the calendar.
            if (Session.IsSeveranceActive || Session.IsAccountDisconnected)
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
            // The value is compared as text, so only the exact string "0" counts as having no
            // delinquent amount.
            if (!string.IsNullOrEmpty(Session.DelinquentDebit) && !Session.DelinquentDebit.Equals("0"))
            {
                try
                {
                    tvDelinquentMin.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_DELINQUENT"), Session.DelinquentDebit, lastPaymentDate);
                }
                catch (Exception)
                {
                }

                // After returning from a child screen, an earlier user edit takes priority: the
                // flag is cleared and the notice keeps its current state. Without such an edit,
                // the notice is shown again.
                if (!backFromFrag)
                {
                    tvDelinquentMin.Visibility = ViewStates.Visible;
                }
                else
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
            }
            // Attached after the prefill, so only later text changes run the amount checks.
            etBillAmount.TextChanged += BillAmountEditText_TextChanged;
            etBillAmount.ClearFocus();
            etBillAmount.DefaultFocusChanged();
        }

        /// <summary>
        /// Shows a dictionary message whenever the dashboard error collection holds any error.
        /// </summary>
        private void OnAccountDashboardErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AccountDashboardViewModel == null)
            {
                return;
            }
            ObservableCollection<string> errors = AccountDashboardViewModel.ErrorResponse;
            if (errors is { Count: > 0 })
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
            }
        }

        /// <summary>
        /// Text that does not parse, including empty text, leaves billValue at 0. That value then
        /// fails the range check and shows the limit error. Typing "0.5" also shows the error, and
        /// "20" clears it.
        /// </summary>
        private void BillAmountEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            decimal billValue = default(decimal);
            try
            {
                billValue = decimal.Parse(etBillAmount.Text.ToString().Trim(), NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
                this.editedAmount = etBillAmount.Text;
            }
            catch (Exception)
            {
                this.editedAmount = etBillAmount.Text;
            }

            if (etBillAmount.Text.Length > 0)
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext2);
            }
            else
            {
                llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext);
            }

            // A programmatic change made right after setting backFromFrag skips these updates and
            // just clears the flag.
            if (!backFromFrag)
            {
                // Amounts equal to the total hide the "pay total" shortcut. Any other amount shows
                // it, but only if there is a positive total to offer.
                if (billValue != totalBillAmount)
                {
                    if(totalBillAmount>0)
                        llPayTotalBillAmount.Visibility = ViewStates.Visible;
                    tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");
                }
                else
                {
                    llPayTotalBillAmount.Visibility = ViewStates.Gone;
                    tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNT");
                }
                if (string.IsNullOrEmpty(etBillAmount.Text.ToString().Trim()))
                {
                    tvEnterAmount.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ENTERAMNT");
                    llBillAmount.SetBackgroundResource(Resource.Drawable.round_edittext);
                }
                // With a delinquent amount of 50, typing 40 shows the notice and typing 60 hides
                // it.
                if (billValue < delinquenAmt && !string.IsNullOrEmpty(Session.DelinquentDebit) && !Session.DelinquentDebit.Equals("0"))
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
            // Same inclusive 1 to 500000 range that IsInputValidated enforces before review.
            if (billValue < 1 || billValue > 500000)
            {
                ShowErrorMessage(tvError, DataDictionary.GetShortSiteCoreDescription("BILL_ERR_AMOUNT_LIMIT"));
                return;
            }
            HideErrorView();
        }

        /// <summary>
        /// Closes this screen by popping the back stack.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Keeps exactly one of the two radios checked by setting both on every click.
        /// </summary>
        private void RadioButton_Checked(object sender, EventArgs e)
        {
            if ((RadioButton)sender == radioBankAccount)
            {
                radioBankAccount.Checked = true;
                radioSavedAccount.Checked = false;
            }
            else
            {
                radioBankAccount.Checked = false;
                radioSavedAccount.Checked = true;
            }
        }

        /// <summary>
        /// No-op; the interface requires it, and only OnTextChanged does any work.
        /// </summary>
        public void AfterTextChanged(IEditable s)
        {
        }

        /// <summary>
        /// No-op; the interface requires it.
        /// </summary>
        public void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after)
        {
        }

        /// <summary>
        /// The dollar symbol is visible exactly when the field holds any text, including text that
        /// does not parse.
        /// </summary>
        public void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count)
        {
            if (s != null && !string.IsNullOrEmpty(s.ToString()))
            {
                tvDollarSymbol.Visibility = ViewStates.Visible;
            }
            else
            {
                tvDollarSymbol.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Receives the chosen date from the date screen and applies the same
        /// today-versus-scheduled label rule as OnCreateView.
        /// </summary>
        public void OnDateSent(string date)
        {
            this.paymentDate = date;
            if (DateFormatUtils.IsDateToday(this.paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.makepmt_date), this.paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.schedule_date), this.paymentDate);
            }
        }

        /// <summary>
        /// Receives the account entered on the different-account screen. SetBankAccount then
        /// selects that radio, and review is re-enabled.
        /// </summary>
        public void OnBankAccountSent(string accountNo, string routingNo, bool saveAccount, string bankAccountType)
        {
            bankAccountNo = accountNo;
            bankRoutingNo = routingNo;
            bankSaveAccount = saveAccount;
            bankBankAccountType = bankAccountType;
            SetBankAccount(bankAccountNo);
            CheckEnableReview();
        }
    }
}
