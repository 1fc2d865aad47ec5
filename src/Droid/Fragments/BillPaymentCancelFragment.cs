/*
 * Asks the user to confirm cancelling a scheduled payment, then sends the cancel request.
 * OnCreateView shows the amount, date and account suffix taken from the arguments bundle. The
 * cancel button builds a PaymentScheduleRequest and runs the view model's command. The view model
 * answers by changing one of two observable collections. A non-empty response collection opens
 * BillPaymentCancelConfirmationFragment with the same five arguments, while a change to the error
 * collection shows its first message. OnCreate subscribes both handlers, so they are in place
 * before CancelPayment can run.
 */
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels.BillPayment;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Widget;
using Android.Views;

namespace Garmenix.Com.Droid.Fragments
{
    public class BillPaymentCancelFragment : BaseFragment
    {
        /// <summary>
        /// These five argument values are kept as fields because the success handler passes them on
        /// to the confirmation screen.
        /// </summary>
        private String referenceId = "";
        private String accountNo = "";
        private String paymentAmount = "";
        private String paymentDate = "";
        private String bankAccountType = "";
        private TextView tvLastUsedBankAcct;
        private TextView tvPayDate;
        private TextView tvError;
        public static BillPaymentCancelFragment NewInstance()
        {
            var fragment = new BillPaymentCancelFragment { Arguments = new Bundle() };
            return fragment;
        }

        /// <summary>
        /// Static, so all instances share one view model; each OnCreate replaces it, and both
        /// handlers read whichever one is current.
        /// </summary>
        static BillPaymentCancelViewModel billPaymentCancelViewModel { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribing straight after creation means the handlers see every change the command
            // makes to either collection.
            billPaymentCancelViewModel = new BillPaymentCancelViewModel();
            billPaymentCancelViewModel.PaymentScheduleResponseData.CollectionChanged += BillPaymentCancelViewModelCollectionChanged;
            billPaymentCancelViewModel.errorResponse.CollectionChanged += BillPaymentCancelViewModelErrorCollectionChanged;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragmentpaymentcancel, container, false);
            Button payCancel = rootView.FindViewById<Button>(Resource.Id.cancelpayment);
            tvError = rootView.FindViewById<TextView>(Resource.Id.tvError);
            tvLastUsedBankAcct = rootView.FindViewById<TextView>(Resource.Id.bankAcct);
            TextView accNo = rootView.FindViewById<TextView>(Resource.Id.accUserName);
            TextView payamt = rootView.FindViewById<TextView>(Resource.Id.paymntAmnt);
            TextView donotcancel = rootView.FindViewById<TextView>(Resource.Id.donotCancelCF);
            tvPayDate = rootView.FindViewById<TextView>(Resource.Id.editOn);

            TextView headerText = rootView.FindViewById<TextView>(Resource.Id.headerName);
            headerText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL_SCPAY");

            TextView inputAccountTextfield = rootView.FindViewById<TextView>(Resource.Id.txtAccNo);
            inputAccountTextfield.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");

            TextView tvPaySSC = rootView.FindViewById<TextView>(Resource.Id.confirmPay);
            tvPaySSC.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFIRMCANCEL");

            TextView amntLbl = rootView.FindViewById<TextView>(Resource.Id.txtPaymntamt);
            amntLbl.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYMNT_AMNT");



            donotcancel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_DONT_CANCL_PAYMNT");
            payCancel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CANCEL_TITLE");

            ImageView imgViewCancelScreen = rootView.FindViewById<ImageView>(Resource.Id.ivSettings);
            imgViewCancelScreen.Visibility = ViewStates.Visible;
            // The ivSettings image acts as a close control that pops the back stack.
            imgViewCancelScreen.Click += CloseCurrentFrag_Click;

            // Each value is put there by the screen that opened this one; a missing key gives
            // null.
            referenceId = Arguments.GetString("ReferenceId");
            accountNo = Arguments.GetString("AccountNo");
            paymentAmount = Arguments.GetString("PaymentAmount");
            paymentDate = Arguments.GetString("PaymentDate");
            bankAccountType = Arguments.GetString("BankAccountType");


            payamt.Text = "$" + paymentAmount;
            accNo.Text = Session.AccountId;
            // The wording depends on whether the payment falls today: cancel_payment_text1 if it
            // does, cancel_payment_text2 if not, each filled with the date string.
            if (DateFormatUtils.IsDateToday(paymentDate))
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.cancel_payment_text1), paymentDate);
            }
            else
            {
                tvPayDate.Text = string.Format(Resources.GetString(Resource.String.cancel_payment_text2), paymentDate);
            }

            // "27" selects the credit-card format and any other non-null type the debit-card one.
            // Unlike the confirmation screens, no "** " prefix is added, so "1234567890" puts just
            // "7890" into the format. accountNo needs at least four characters.
            if (bankAccountType != null)
            {
                if (bankAccountType.Equals("27"))
                {
                    tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.credit_card_account_no), accountNo.Substring(accountNo.Length - 4));
                }
                else
                {
                    tvLastUsedBankAcct.Text = string.Format(Resources.GetString(Resource.String.debit_card_account_no), accountNo.Substring(accountNo.Length - 4));
                }
            }

            // Logs an analytics event and starts the cancel request; an exception from either is
            // written to the console.
            payCancel.Click += delegate
            {
                try
                {
                    Analytics.TrackEvent("Payment", new Dictionary<string, string> {
                    { "Cancel Payment", "Click" }
                });
                    CancelPayment();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            };
            // Rebuilds the bill payment screen on the back stack, then adds the schedule screen on
            // top through AddFrag.
            donotcancel.Click += delegate
            {
                FragmentTransaction transaction = FragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.linFragContainer, BillPaymentFragment.NewInstance());
                transaction.AddToBackStack(null);
                transaction.Commit();
                AddFrag(BillScheduleFragment.NewInstance(), (typeof(BillPaymentFragment).Name));
            };

            return rootView;
        }

        /// <summary>
        /// Shows the loading indicator, builds the nested request objects around a
        /// CancelPaymentSchedule and hands the request to the view model; the result arrives later
        /// through the collection handlers.
        /// </summary>
        void CancelPayment()
        {
            ShowLoading(Activity);
            PaymentScheduleRequest paymentScheduleRequest = new PaymentScheduleRequest();
            paymentScheduleRequest.ManagePaymentScheduleRequest = new ManagePaymentScheduleRequest();
            paymentScheduleRequest.ManagePaymentScheduleRequest.ManagePaymentScheduleReq = new ManagePaymentScheduleReq();
            // Only the account id, user name, CSS user and reference id carry values here; the
            // person id and email are set to empty strings.
            paymentScheduleRequest.ManagePaymentScheduleRequest.ManagePaymentScheduleReq.CancelPaymentSchedule =
                new CancelPaymentSchedule() { AccountId = Session.AccountId, PersonId = "", EmailAddress = "", UserName = Session.UserName, CssUser = AppSettings.CSSUser, ReferenceId = referenceId };
            billPaymentCancelViewModel.BillPaymentCancelCommand.Execute(paymentScheduleRequest);
        }

        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Fires on any change to the response collection, including a clear. Only a non-empty
        /// collection counts as success: it passes the stored arguments on and dismisses the
        /// loading dialog.
        /// </summary>
        void BillPaymentCancelViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs args1)
        {
            ObservableCollection<PaymentScheduleResponse> paymentScheduleResponse = billPaymentCancelViewModel.PaymentScheduleResponseData;
            if (paymentScheduleResponse != null && paymentScheduleResponse.Count > 0)
            {
                Bundle bundle = new Bundle();
                bundle.PutString("PaymentAmount", paymentAmount);
                bundle.PutString("PaymentDate", paymentDate);
                bundle.PutString("ReferenceId", referenceId);
                bundle.PutString("AccountNo", accountNo);
                bundle.PutString("BankAccountType", bankAccountType);


                BillPaymentCancelConfirmationFragment billPaymentCancelConfirmationFragment = BillPaymentCancelConfirmationFragment.NewInstance();
                billPaymentCancelConfirmationFragment.Arguments = bundle;
                // Added under the BillPaymentFragment name, the same tag the other navigation on
                // these screens uses.
                AddFrag(billPaymentCancelConfirmationFragment, (typeof(BillPaymentFragment).Name));
                DismissDialog();
            }
        }

        /// <summary>
        /// The loop breaks after its first item, so only the earliest error appears in tvError.
        /// </summary>
        void BillPaymentCancelViewModelErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args1)
        {
            ObservableCollection<string> errors = billPaymentCancelViewModel.errorResponse;
            if (errors.Count >= 1)
            {
                foreach (var item in errors)
                {
                    ShowError(tvError, item);
                    break;
                }
            }
        }


    }


}
