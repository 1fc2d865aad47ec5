/*
 * Shows the receipt after a bill payment, and offers to save it as an image and to request an
 * in-app review. OnCreateView fills labels by key and picks the headline message from the
 * ResponseCode argument or the payment date. It formats the card or account suffix and labels the
 * payment method from IsSavedBankAccount. Saving follows the same path as the cancel confirmation:
 * the ivBackButton image sets isPrintClicked, saves at once if permissions are held, and otherwise
 * requests them so that OnResume finishes the save. The method also clears three session loaded
 * flags and schedules a store review request 1.5 seconds after the view is built.
 */
using Android;
using Android.Graphics;
using Android.Widget;
using Android.OS;
using Android.Content;
using System;
using Android.Views;
using Garmenix.Com.Helpers;
using AndroidX.Fragment.App;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;
using Garmenix.Com.Droid.Util;
using System.Threading.Tasks;
using static Garmenix.Com.Droid.Fragments.Settings.SettingsFragment;

namespace Garmenix.Com.Droid.Fragments
{
    public class BillPaymentConfirmationFragment : BaseFragment
    {
        private LinearLayout llPaymentConfirmation;
        private RelativeLayout rlBillConfirmationMainview;
        /// <summary>
        /// Reset in each OnCreateView, so it limits review requests to one per view creation.
        /// </summary>
        private bool isReviewDisplayed = false;
        private bool isPrintClicked = false;
        private string referenceId = "";

        /// <summary>
        /// Static and shared by every instance; it is set in OnCreateView before the print handler
        /// or OnResume reads it.
        /// </summary>
        private static string[] requiredPermissions;

        private static readonly string[] storage_permissions =
              {
                  Manifest.Permission.WriteExternalStorage,
                  Manifest.Permission.ReadExternalStorage,
              };



        /// <summary>
        /// From API 33 (Android 13), per-media read permissions replace the external storage pair.
        /// </summary>
        private static readonly string[] storage_permissions_api33 =
              {
                  Manifest.Permission.ReadMediaImages,
                  Manifest.Permission.ReadMediaVideo
              };



        public static BillPaymentConfirmationFragment NewInstance()
        {
            var fragment = new BillPaymentConfirmationFragment { Arguments = new Bundle() };
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var rootView = inflater.Inflate(Resource.Layout.billconfirmation, container, false);
            // Cleared here so that CheckAndDisplayReviewDialog, called at the end of this method,
            // schedules a review for this view.
            isReviewDisplayed = false;
            TextView paymntMsgLavel = rootView.FindViewById<TextView>(Resource.Id.msgLbl);
            TextView payOfnDate = rootView.FindViewById<TextView>(Resource.Id.cancelPaymntLabel);
            TextView payDate = rootView.FindViewById<TextView>(Resource.Id.paymentAmount);
            TextView tvPostedDate = rootView.FindViewById<TextView>(Resource.Id.postedDateValue);
            TextView paybillAgain = rootView.FindViewById<TextView>(Resource.Id.paybillagain);
            TextView tvReferenceId = rootView.FindViewById<TextView>(Resource.Id.confirmNo);
            TextView tvAccountNumber = rootView.FindViewById<TextView>(Resource.Id.acctNumEdit);
            TextView emailTv = rootView.FindViewById<TextView>(Resource.Id.emailtv);
            TextView tvBankAccount = rootView.FindViewById<TextView>(Resource.Id.bankAcct);
            TextView payMethodOnLabel = rootView.FindViewById<TextView>(Resource.Id.payMethodOnLabel);
            llPaymentConfirmation = rootView.FindViewById<LinearLayout>(Resource.Id.llConfermation);
            rlBillConfirmationMainview = rootView.FindViewById<RelativeLayout>(Resource.Id.rlPayBill);
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }



            TextView headerText = rootView.FindViewById<TextView>(Resource.Id.headerName);
            headerText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFIRM");


            TextView confNo = rootView.FindViewById<TextView>(Resource.Id.confirmationNum);
            confNo.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNO");

            TextView accNumText = rootView.FindViewById<TextView>(Resource.Id.accountNumberId);
            accNumText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");

            paymntMsgLavel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_POSTIMMDTLY");

            payOfnDate.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SCHDULED_PAYOF");

            paybillAgain.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ANOTHER_BILL");

            // The confirmation-email text is a format string from DataDictionary, with the session
            // email address put into its first placeholder.
            emailTv.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RECV_CONFEMAIL"), Session.emailId);

            ImageView imgViewSettingsScreen = rootView.FindViewById<ImageView>(Resource.Id.ivSettings);
            imgViewSettingsScreen.Visibility = ViewStates.Visible;
            imgViewSettingsScreen.Click += CloseCurrentFrag_Click;

            // Despite its id, this image is the save-receipt control; its click is wired further
            // down.
            ImageView imgViewPrintScreen = rootView.FindViewById<ImageView>(Resource.Id.ivBackButton);
            imgViewPrintScreen.Visibility = ViewStates.Visible;
            string paymentAmount = Arguments.GetString("PaymentAmount");
            string paymentDate = Arguments.GetString("PaymentDate");
            referenceId = Arguments.GetString("ReferenceId");
            // Defaults to an empty string, so the Equals checks below never run on a null type.
            string bankAccountType = Arguments.GetString("BankAccountType", "");
            string accountNo = Arguments.GetString("AccountNo");
            string responseCode = Arguments.GetString("ResponseCode");
            // The first match wins: each listed response code selects its own message key, and a
            // future date replaces the text only when no code matches. For example, no code with
            // today's date keeps the PAY_LBL_POSTIMMDTLY text set above, while no code with
            // tomorrow's date shows bill_pay_confirmation with that date.
            if (responseCode == "8040")
            {
                paymntMsgLavel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PWRAUTO");
            }
            else if (responseCode == "8041")
            {
                paymntMsgLavel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PWRREC");
            }
            else if (responseCode == "8042")
            {
                paymntMsgLavel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_NONEED");
            }
            else if (responseCode == "8013")
            {
                paymntMsgLavel.Text = DataDictionary.GetLongSiteCoreDescription("PAY_LBL_THKSAPS");
            }
            else if (!DateFormatUtils.IsDateToday(paymentDate))
            {
                paymntMsgLavel.Text = string.Format(Resources.GetString(Resource.String.bill_pay_confirmation), paymentDate);
            }
            payDate.Text = "$" + paymentAmount;
            tvPostedDate.Text = "on " + paymentDate;

            tvReferenceId.Text = referenceId;
            tvAccountNumber.Text = Session.AccountId;

            // "27" uses the credit-card format and "37" the debit-card one, each given "** " plus
            // the last four characters; any other type leaves the layout text. accountNo needs at
            // least four characters here.
            if (bankAccountType.Equals("27"))
            {
                tvBankAccount.Text = string.Format(Resources.GetString(Resource.String.credit_card_account_no), "** " + accountNo.Substring(accountNo.Length - 4));
            }
            else if (bankAccountType.Equals("37"))
            {
                tvBankAccount.Text = string.Format(Resources.GetString(Resource.String.debit_card_account_no), "** " + accountNo.Substring(accountNo.Length - 4));
            }
            // A missing flag counts as false, which gives the bank account label.
            bool isSavedBankAccount = Arguments.GetBoolean("IsSavedBankAccount", false);
            if (isSavedBankAccount)
            {
                payMethodOnLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_SAVEDBNK");
            }
            else
            {
                payMethodOnLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BNKACNT");
            }
            // Rebuilds the bill payment screen on the back stack and adds the add-payment screen
            // on top; an exception is caught and the tap ends without a message.
            paybillAgain.Click += delegate
            {
                try
                {
                    FragmentTransaction transc = FragmentManager.BeginTransaction();
                    transc.Replace(Resource.Id.linFragContainer, BillPaymentFragment.NewInstance());
                    transc.AddToBackStack(null);
                    transc.Commit();
                    AddFrag(BillPaymentAddFragment.NewInstance(), (typeof(BillPaymentFragment).Name));
                }
                catch (Exception e)
                {

                }

            };

            imgViewPrintScreen.Click += delegate
            {
                // Set before the permission check so that a request that pauses the fragment still
                // ends in a save on resume.
                isPrintClicked = true;
                if (HasPermission(Activity, requiredPermissions))
                {
                    DownloadReport();
                }
                else
                {
                    // The same permissions are requested through the activity with code 1 and
                    // through the fragment with code 1001.
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            };
            // Clears the loaded flags for account details, payment schedule and alerts, so code
            // that checks them treats that data as not loaded after a payment.
            Session.IsAccountDetailsDashboardApiLoaded = false;
            Session.IsReadPaymentScheduleApiLoaded = false;
            Session.IsCcbAlertsApiLoaded = false;
            // Called last, after the view is set up; it only schedules work and returns at once.
            CheckAndDisplayReviewDialog();
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Finishes a save left pending by the permission dialog; once a save runs without an
            // exception, isPrintClicked is cleared and later resumes do not save again.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked == true)
            {
                DownloadReport();
            }
        }

        /// <summary>
        /// Pushes a new bill payment screen onto the back stack rather than popping this one.
        /// </summary>
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.linFragContainer, BillPaymentFragment.NewInstance());
            transaction.AddToBackStack(null);
            transaction.Commit();
        }
        /// <summary>
        /// Waits 1500 ms, then starts RequestReviewDisplayAsync in a continuation. The resulting
        /// task is held only in a local and never awaited, so view creation goes on at once and the
        /// review outcome is not observed here.
        /// </summary>
        private void CheckAndDisplayReviewDialog()
        {
            if (!isReviewDisplayed)
            {
                var sdlsaaa = Task.Delay(1500).ContinueWith(_ =>
                {
                    return RequestReviewDisplayAsync();
                });
                isReviewDisplayed = true;
            }
        }
        /// <summary>
        /// Initializes StoreReviewManager and awaits its review request.
        /// </summary>
        private async Task RequestReviewDisplayAsync()
        {
            await StoreReviewManager.Init().RequestReview();
        }
        private void DownloadReport()
        {
            string filename = string.Empty;
            try
            {
                // The analytics event is logged on every save attempt, before the bitmap is
                // captured, including retries from OnResume.
                Analytics.TrackEvent("Payment", new Dictionary<string, string> {
                    { "Confirmation Receipt", "Click" }
                });
                Bitmap newBitmap = SaveImage.GetBitmapFromView(llPaymentConfirmation);
                if (newBitmap == null)
                {
                    ShowSuccessView("Confirmation not saved: bitmap failure", rlBillConfirmationMainview);
                }
                // Built the same way as the cancel receipt's name, but ending in "_bill.png"
                // instead of "_bill_cancel.png".
                filename = referenceId + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + "_bill.png";
                bool isSaved = SaveImage.SaveBitmap(Activity, newBitmap, filename);
                if (isSaved)
                {
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFSAVED"), rlBillConfirmationMainview);
                }
                else
                {
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNOTSAVED"), rlBillConfirmationMainview);
                }
                isPrintClicked = false;
            }
            catch (Exception exc)
            {
                // Any exception shows the not-saved message with a trailing period and leaves
                // isPrintClicked set, so the next resume with permissions retries the save.
                ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNOTSAVED") + ".", rlBillConfirmationMainview);
                Console.WriteLine(exc.Message);
            }
        }
    }
}
