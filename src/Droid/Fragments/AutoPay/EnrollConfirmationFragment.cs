/*
 * Shows the AutoPay enrollment confirmation screen, with labels looked up from DataDictionary,
 * bank details from the fragment's Arguments bundle and Session, and a balance row shown only when
 * the session balance is positive. OnViewCreated wires up the views and also marks the session as
 * enrolled in AutoPay from today, resetting two API-loaded flags. The download icon saves a bitmap
 * of the confirmation layout to storage after asking for storage or media permissions, and
 * OnResume finishes a pending save once permission is granted. A clickable span opens the terms
 * PDF in a ViewGenericPdf fragment, and ViewPdfLoaded re-enables the download icon. Closing or
 * paying the bill replaces the main container and calls the parent callback set through
 * SetParentCallback.
 */
#region

using Garmenix.Com.Helpers;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using static AndroidX.RecyclerView.Widget.RecyclerView;
using System;
using System.Collections.Generic;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using Microsoft.Maui.ApplicationModel;
using static AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager;
using Microsoft.AppCenter.Analytics;

#endregion


namespace Garmenix.Com.Droid.Fragments.AutoPay
{
    public class EnrollConfirmationFragment : BaseFragment, IViewPdf
    {
        #region Private Members
        private ImageView ivDownload;
        private Button payBillBtn;
        private TextView viewTitle;
        private TextView outstandingAmount;
        private LinearLayout llPrintConfirmation;
        private RelativeLayout rlAutopayConfirmation;
        /// <summary>
        /// Set through SetParentCallback; the close and pay-bill handlers check it for null before
        /// calling UpdateAutoPayDetails(false).
        /// </summary>
        private IAutoPayHelper parentViewCallback;
        private bool isUpdateAutoPay;
        private bool isSwitchToBank;
        /// <summary>
        /// Set when the user taps download so that OnResume can finish the save after a permission
        /// dialog; cleared only when SaveConfirmation completes without an exception.
        /// </summary>
        private bool isPrintClicked;
        private bool isFromDashboard;
        /// <summary>
        /// Static, so it is shared by all instances; OnViewCreated picks the permission set for the
        /// running API level, which happens before OnResume reads it.
        /// </summary>
        private static string[] requiredPermissions;
        // Storage Permissions
        private static readonly String[] storage_permissions = new[]
        {
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.ReadExternalStorage
        };

        /// <summary>
        /// On API 33 (Tiramisu) and later, these media permissions are requested instead of the
        /// external storage pair above.
        /// </summary>
        private static readonly String[] storage_permissions_api33 = new[]
        {
            Android.Manifest.Permission.ReadMediaImages, Android.Manifest.Permission.ReadMediaVideo
        };
        #endregion

        #region Public Methods
        public static EnrollConfirmationFragment NewInstance()
        {
            // Arguments starts empty; the caller must add AccountNo, RoutingNo and the three
            // flags, because OnViewCreated reads them and needs AccountNo to be present.
            var fragment = new EnrollConfirmationFragment {Arguments = new Bundle()};
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_enroll_confirmation, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            viewTitle = view.FindViewById<TextView>(Resource.Id.view_title);
            ivDownload = view.FindViewById<ImageView>(Resource.Id.iv_download);
            outstandingAmount = view.FindViewById<TextView>(Resource.Id.outstanding_amount);
            payBillBtn = view.FindViewById<Button>(Resource.Id.pay_bill_btn);
            llPrintConfirmation = view.FindViewById<LinearLayout>(Resource.Id.autopay_confirmation);
            rlAutopayConfirmation = view.FindViewById<RelativeLayout>(Resource.Id.rl_autopay_confirmation);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }
            LinearLayout next_due_date = view.FindViewById<LinearLayout>(Resource.Id.next_due_date);
            viewTitle.Typeface = Android.Graphics.Typeface.DefaultBold;
            ivDownload.Visibility = ViewStates.Visible;
            SetSiteCoreValues(view);
            SetConditionsText(view);
            isUpdateAutoPay = Arguments.GetBoolean("isUpdateAutoPay");
            isFromDashboard = Arguments.GetBoolean("isFromDashboard");
            isSwitchToBank = Arguments.GetBoolean("isSwitchToBank");
            string accNumber = Arguments.GetString("AccountNo");
            // Keeps only the last four characters, e.g. "123456789" becomes "****6789"; a value
            // shorter than four characters makes Substring throw.
            accNumber = "****" + accNumber.Substring(accNumber.Length - 4, 4);

            // acc_number shows the utility account from Session, while bank_no below shows the
            // masked bank account.
            view.FindViewById<TextView>(Resource.Id.acc_number).Text = Session.AccountId;
            view.FindViewById<TextView>(Resource.Id.route_number).Text = Arguments.GetString("RoutingNo");
            view.FindViewById<TextView>(Resource.Id.bank_no).Text = accNumber;

            // An empty string or a leading minus hides the row without parsing; otherwise the
            // value is parsed, so "0.00" also hides it and "42.10" shows it, while text that is
            // not a number throws.
            if (Session.CurrentBalance != string.Empty && !Session.CurrentBalance.StartsWith("-") && System.Convert.ToDouble(Session.CurrentBalance) > 0)
            {
                outstandingAmount.Text = string.Format("{0}", "$" + AdjustDecimal(Session.CurrentBalance));
                next_due_date.Visibility = ViewStates.Visible;
            }
            else
                next_due_date.Visibility = ViewStates.Gone;

            // Events
            view.FindViewById<ImageView>(Resource.Id.iv_close).Click += IvClose_Click;
            ivDownload.Click += OnSaveConfirmationScreen;
            payBillBtn.Click += OnPayBill_Click;

            // Records AutoPay as active with today's date in yyyy-MM-dd form, and marks the
            // payment schedule and AutoPay reads as not loaded.
            Session.hasAutoPay = "Y";
            Session.AutoPayStartDate = DateTime.Now.ToString("yyyy-MM-dd");
            Session.IsReadPaymentScheduleApiLoaded = false;
            Session.IsReadAutoPayApiLoaded = false;
        }

        public override void OnResume()
        {
            base.OnResume();
            // OnResume runs again when the permission dialog closes, so a save that was waiting
            // for permission is completed here.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked)
            {
                SaveConfirmation();
            }
        }

        private void ViewTermsAndConditions()
        {
            // Disabled while the terms PDF opens; ViewPdfLoaded re-enables it, and so does the
            // offline branch below.
            ivDownload.Enabled = false;

            if (IsOnline(Activity))
            {
                // Any earlier PDF fragment with the same tag is removed first, so the manager
                // never holds two of them.
                var prevFrag = FragmentManager.FindFragmentByTag(nameof(ViewGenericPdf));

                // clean up the previous fragment
                if (prevFrag != null)
                    FragmentManager.BeginTransaction().Remove(prevFrag).Commit();

                var ft = FragmentManager.BeginTransaction();
                var pdfFragment = new ViewGenericPdf();
                pdfFragment.SetCallback(this);
                var pdfBundle = new Bundle();
                pdfBundle.PutString("previous-stack-count", "3");
                pdfBundle.PutString("pdf-url", AppSettings.AutoPayTermsUrl);
                pdfFragment.Arguments = pdfBundle;
                // The PDF is shown in place of the confirmation layout and added to the back
                // stack, so Back returns to the confirmation.
                ft.Replace(Resource.Id.rl_autopay_confirmation, pdfFragment, nameof(ViewGenericPdf));
                ft.SetTransition(FragmentTransaction.TransitFragmentFade);
                ft.AddToBackStack(null);
                ft.Commit();
            }
            else
            {
                ivDownload.Enabled = true;
                ShowError(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        private void OnPayBill_Click(object sender, EventArgs e)
        {
            if (parentViewCallback != null)
                parentViewCallback.UpdateAutoPayDetails(false);
            // Replaces the main container with the bill payment screen, which stays on the back
            // stack.
            Fragment fragment = new BillPaymentFragment();
            var ft = FragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.fragment_container, fragment);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        private void OnSaveConfirmationScreen(object sender, EventArgs e)
        {
            isPrintClicked = true;
            if (HasPermission(Activity, requiredPermissions))
            {
                SaveConfirmation();
            }
            else
            {
                // Permission is requested at both the activity level (code 1) and the fragment
                // level (code 1001); in either case OnResume checks the permission again and
                // completes the pending save.
                Activity.RequestPermissions(requiredPermissions, 1);
                RequestPermissions(requiredPermissions, 1001);
            }
        }

        private void SaveConfirmation()
        {
            try
            {
                Analytics.TrackEvent("AutoPay", new Dictionary<string, string> { { "Confirmation Receipt", "Click" } });
                // Only the llPrintConfirmation layout is captured, not the whole screen.
                var bitmap = SaveImage.GetBitmapFromView(llPrintConfirmation);
                if (bitmap == null)
                {
                    ShowSuccessView("Confirmation not saved: bitmap failure", rlAutopayConfirmation);
                }

                // The file name is the number of seconds since DateTime.MinValue plus
                // "_autopay.png", so saves made at different moments get distinct names.
                var result = SaveImage.SaveBitmap(Activity, bitmap, (DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + "_autopay.png"));
                if (result)
                {
                    ShowSuccessView("AutoPay confirmation has been saved", rlAutopayConfirmation);
                }
                else
                {
                    ShowSuccessView("AutoPay confirmation could not be saved", rlAutopayConfirmation);
                }


                // Clearing the flag stops later OnResume calls from saving the image again.
                isPrintClicked = false;
            }
            catch (Exception exception)
            {
                // Any exception shows the failure message and leaves isPrintClicked set, so the
                // next OnResume with permission tries the save again.
                ShowSuccessView("AutoPay confirmation could not be saved.", rlAutopayConfirmation);
                System.Console.WriteLine(exception.Message);
            }
        }

        private void IvClose_Click(object sender, EventArgs e)
        {
            if (parentViewCallback != null)
                parentViewCallback.UpdateAutoPayDetails(false);
            // The close target depends on where the flow started: the dashboard leads to
            // DummyHomeFragment, and anything else leads to BillPaymentFragment.
            Fragment fragment = isFromDashboard ? new DummyHomeFragment() : new BillPaymentFragment();
            var ft = FragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.fragment_container, fragment);
            ft.AddToBackStack(null);
            ft.Commit();
            if (isUpdateAutoPay || isSwitchToBank)
            {
                // For an update or a switch to bank, UpdateAutoPaySetupFragment is also added,
                // tagged with the BillPaymentFragment name.
                AddFrag(UpdateAutoPaySetupFragment.NewInstance(), nameof(BillPaymentFragment));
            }
        }

        /// <summary>
        /// Every label comes from a DataDictionary key, so the wording can change without a layout
        /// change.
        /// </summary>
        private void SetSiteCoreValues(View view)
        {
            viewTitle.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_TITLE");
            payBillBtn.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_PAY_BTN");
            view.FindViewById<TextView>(Resource.Id.success_label).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_SUCCESS_LBL");
            view.FindViewById<TextView>(Resource.Id.acc_label).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_ACC_LBL");
            view.FindViewById<TextView>(Resource.Id.aba_label).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_ABA_LBL");
            view.FindViewById<TextView>(Resource.Id.bank_label).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_BANK_LBL");
            view.FindViewById<TextView>(Resource.Id.success_txt).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_SUCCESS_TXT");
            view.FindViewById<TextView>(Resource.Id.outstanding_label).Text =
                DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_DUE_LBL");
        }

        /// <summary>
        /// Joins the three parts with single spaces and styles each range by offsets. For example,
        /// with lengths 10, 5 and 8 the text is 25 characters long and the ranges are [0,10) gray,
        /// [11,16) blue, bold and clickable, and [17,25) gray. The two spaces stay unstyled.
        /// </summary>
        private void SetConditionsText(View view)
        {
            var prev = 0;
            var next = 0;

            var firstSentence = DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_PRINT_PART1");
            var secondSentence = DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_PRINT_PART2");
            var thirdSentence = DataDictionary.GetShortSiteCoreDescription("AUTO_CNF_PRINT_PART3");
            var completeText = new SpannableString(firstSentence + " " + secondSentence + " " + thirdSentence);

            // Exclusive-exclusive spans do not grow when text is inserted at their edges.
            next = firstSentence.Length;
            completeText.SetSpan(new StyleSpan(TypefaceStyle.Normal), prev, next, SpanTypes.ExclusiveExclusive);
            completeText.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#707070")), prev, next,
                             SpanTypes.ExclusiveExclusive);

            prev = next + 1;
            next = firstSentence.Length + secondSentence.Length + 1;

            // Tapping the middle part opens the AutoPay terms PDF.
            var termsClickableSpan = new MyClickableSpan();
            termsClickableSpan.Click += v => { ViewTermsAndConditions(); };

            completeText.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#0073B1")), prev, next,
                             SpanTypes.ExclusiveExclusive);
            completeText.SetSpan(termsClickableSpan, prev, next, SpanTypes.ExclusiveExclusive);
            completeText.SetSpan(new StyleSpan(TypefaceStyle.Bold), prev, next, SpanTypes.ExclusiveExclusive);

            prev = next + 1;
            next = firstSentence.Length + secondSentence.Length + thirdSentence.Length + 2;
            completeText.SetSpan(new StyleSpan(TypefaceStyle.Normal), prev, next, SpanTypes.ExclusiveExclusive);
            completeText.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#707070")), prev, next,
                             SpanTypes.ExclusiveExclusive);

            view.FindViewById<TextView>(Resource.Id.print_message_text).TextFormatted = completeText;
            // Without LinkMovementMethod, the ClickableSpan would not receive taps.
            view.FindViewById<TextView>(Resource.Id.print_message_text).MovementMethod = new LinkMovementMethod();
        }

        /// <summary>
        /// This is the IViewPdf callback registered through SetCallback(this); it undoes the
        /// disable done in ViewTermsAndConditions.
        /// </summary>
        public void ViewPdfLoaded()
        {
            ivDownload.Enabled = true;
        }

        /// <summary>
        /// The stored callback is used by the close and pay-bill handlers, and a null value is
        /// skipped there.
        /// </summary>
        public void SetParentCallback(IAutoPayHelper viewCallback)
        {
            parentViewCallback = viewCallback;
        }
        #endregion
    }
}
