/*
 * Shows the confirmation screen after a scheduled payment is cancelled, and lets the user save
 * that screen as an image. OnCreateView fills labels by key and reads the amount, date, reference
 * id, account number and account type from the arguments bundle. It also picks storage or media
 * permissions by Android API level. Tapping the ivBackButton image saves a bitmap of the
 * confirmation panel, asking for permissions first if they are not held. OnResume finishes that
 * save once permissions are granted, while isPrintClicked is still set. The remaining controls
 * rebuild the bill payment screen.
 */
using Android;
using Android.OS;
using Android.Content;
using Android.Widget;
using System;
using Android.Views;
using Garmenix.Com.Helpers;
using Garmenix.Com.Droid.Util;
using Android.Graphics;
using AndroidX.Fragment.App;

namespace Garmenix.Com.Droid.Fragments
{
    public class BillPaymentCancelConfirmationFragment : BaseFragment
    {
        private LinearLayout llPaymentConfirmation;
        private RelativeLayout rlBillConfirmationMainview;
        /// <summary>
        /// Keeps a pending save request alive across the permission dialog so that OnResume can
        /// finish it; it is cleared only after a save attempt ends without an exception.
        /// </summary>
        private bool isPrintClicked = false;
        /// <summary>
        /// Shown on screen, and also used as the prefix of the saved file name.
        /// </summary>
        private String referenceId = "";
        /// <summary>
        /// Static, so every instance of this class shares it; OnCreateView sets it before any click
        /// handler or OnResume can read it.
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
        public static BillPaymentCancelConfirmationFragment NewInstance()
        {
            var fragment = new BillPaymentCancelConfirmationFragment { Arguments = new Bundle() };
            return fragment;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.billconfirmationcancel, container, false);

            var headerText = rootView.FindViewById<TextView>(Resource.Id.headerName);
            headerText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CANCELCONFIRM");


            TextView confNo = rootView.FindViewById<TextView>(Resource.Id.confirmationNum);
            confNo.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNO");

            TextView accNumText = rootView.FindViewById<TextView>(Resource.Id.accountNumberId);
            accNumText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");

            TextView fromBankAcct = rootView.FindViewById<TextView>(Resource.Id.fromBankAcctLabel);
            fromBankAcct.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAID_FROM");

            TextView cancelText = rootView.FindViewById<TextView>(Resource.Id.cancelPaymntLabel);
            cancelText.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CANCL_PAYOF");

            TextView tvPaymentAmount = rootView.FindViewById<TextView>(Resource.Id.paymentAmount);
            TextView tvPaymentDate = rootView.FindViewById<TextView>(Resource.Id.postedDateValue);
            TextView tvReferenceId = rootView.FindViewById<TextView>(Resource.Id.confirmNo);
            TextView tvAccountNo = rootView.FindViewById<TextView>(Resource.Id.acctNumEdit);
            TextView tvBankAccount = rootView.FindViewById<TextView>(Resource.Id.bankAcct);
            ImageView imgCancel = rootView.FindViewById<ImageView>(Resource.Id.ivBackButton);
            ImageView imgPrint = rootView.FindViewById<ImageView>(Resource.Id.ivSettings);
            Button paybillAgain = rootView.FindViewById<Button>(Resource.Id.paybillagain);
            llPaymentConfirmation = rootView.FindViewById<LinearLayout>(Resource.Id.llConfermation);
            rlBillConfirmationMainview = rootView.FindViewById<RelativeLayout>(Resource.Id.rlPayBill);


            // For example, API 34 requests the media pair, while API 30 requests the write and
            // read external storage pair.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }
            // The ivSettings image does not open settings; it pushes a fresh bill payment screen.
            imgPrint.Click += CloseCurrentFrag_Click;
            imgPrint.Visibility = ViewStates.Visible;

            imgCancel.Visibility = ViewStates.Visible;


            paybillAgain.Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAY_BILL");


            string paymentAmount = Arguments.GetString("PaymentAmount");
            string paymentDate = Arguments.GetString("PaymentDate");
            referenceId = Arguments.GetString("ReferenceId");
            string accountNo = Arguments.GetString("AccountNo");

            string bankAccountType = Arguments.GetString("BankAccountType");
            // The amount and date are shown exactly as passed in; a missing amount leaves just the
            // dollar sign.
            tvPaymentAmount.Text = "$" + paymentAmount;
            tvPaymentDate.Text = "on " + paymentDate;

            tvReferenceId.Text = referenceId;
            // The displayed account number comes from the session; the AccountNo argument is used
            // only for the card suffix below.
            tvAccountNo.Text = Session.AccountId;

            // With no account type, the bank account text keeps its layout default. "27" selects
            // the credit-card format and any other value the debit-card one, each given "** " plus
            // the last four characters; for example "1234567890" gives "** 7890". accountNo needs
            // at least four characters, or Substring throws.
            if (bankAccountType != null)
            {
                if (bankAccountType.Equals("27"))
                {
                    tvBankAccount.Text = string.Format(Resources.GetString(Resource.String.credit_card_account_no), "** " + accountNo.Substring(accountNo.Length - 4));
                }
                else
                {
                    tvBankAccount.Text = string.Format(Resources.GetString(Resource.String.debit_card_account_no), "** " + accountNo.Substring(accountNo.Length - 4));
                }
            }
            // Replaces the container with the bill payment screen on the back stack, then adds the
            // add-payment screen through AddFrag under the BillPaymentFragment name; an exception
            // here is caught and the tap ends without a message.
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

            imgCancel.Click += delegate
            {
                // Set before the permission check so that, if the request dialog pauses the
                // fragment, OnResume can still complete the save.
                isPrintClicked = true;
                if (HasPermission(Activity, requiredPermissions))
                {
                    DownloadReport();
                }
                else
                {
                    // The same permissions are requested twice: through the activity with code 1
                    // and through the fragment with code 1001.
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            };

            // Clears the session flag so that code checking it treats the payment schedule as not
            // loaded after the cancellation.
            Session.IsReadPaymentScheduleApiLoaded = false;

            return rootView;
        }

        public override void OnResume()
        {

            base.OnResume();
            // Runs on every resume, including the one after the permission dialog closes; the
            // isPrintClicked check stops an ordinary resume from saving again.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked == true)
            {
                DownloadReport();
            }


        }


        /// <summary>
        /// Captures llPaymentConfirmation as a bitmap, writes it through SaveImage under a name
        /// built from the reference id and the current time, and reports the outcome in a message
        /// over the main view.
        /// </summary>
        private void DownloadReport()
        {
            string filename = string.Empty;
            try
            {
                Bitmap newBitmap = SaveImage.GetBitmapFromView(llPaymentConfirmation);
                if (newBitmap == null)
                {
                    ShowSuccessView("Confirmation not saved: bitmap failure", rlBillConfirmationMainview);
                }
                // The seconds elapsed since DateTime.MinValue change between saves, which varies
                // the name; for example, reference "R1" gives "R1", then that seconds value, then
                // "_bill_cancel.png".
                filename = referenceId + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + "_bill_cancel.png";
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
                // Any exception from capturing or writing shows the not-saved message with a
                // trailing period and leaves isPrintClicked set, so the next resume with
                // permissions tries again.
                ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNOTSAVED") + ".", rlBillConfirmationMainview);
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Pushes a new bill payment screen rather than popping, so pressing back returns here.
        /// </summary>
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.linFragContainer, BillPaymentFragment.NewInstance());
            transaction.AddToBackStack(null);
            transaction.Commit();
        }
    }
}
