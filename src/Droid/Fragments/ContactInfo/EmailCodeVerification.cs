/*
 * Runs a six-box code entry screen that confirms a new email address. OnCreate reads the address
 * and subscribes to three view-model collections, and OnViewCreated binds the boxes, labels and
 * buttons. Each edit in a box passes through OtpTextWatcher to CallAfterTextHandler, which moves
 * focus and, once every box holds one character, sends the joined code to the view model. Replies
 * come back as collection changes: a verified code trims the back stack and opens
 * EmailUpdateConfirm, while errors turn the boxes red, show messages or open a lockout dialog.
 * Resend and cancel reuse the same address and back-stack rules.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.ViewModels;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.BottomSheet;
using Java.Lang;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static Android.Widget.LinearLayout;

namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    /// <summary>
    /// Implements ITextWatcherCallback so the six OtpTextWatcher instances can report edits back
    /// here. The ContactInfoSummary set through SetFragmentCallback is handed on to
    /// EmailUpdateConfirm and EmailEntry, and on cancel it is told to re-enable its email option.
    /// </summary>
    public class EmailCodeVerification : BaseFragment, ForgotpasswordVerifycodeFragment.ITextWatcherCallback
    {
        #region Properties

        /// <summary>
        /// Address the code was sent to, read from the NewEmail argument; it is shown on screen and
        /// used in both the verify and resend requests.
        /// </summary>
        string newEmail;
        /// <summary>
        /// Read in OnViewCreated, so it stays false until the view exists; it decides whether a
        /// lone back-stack entry is popped on success or cancel.
        /// </summary>
        bool isComingFromOutage;

        TextView tvError;
        /// <summary>
        /// One request wrapper reused for every validation; ValidateCode replaces its inner request
        /// each time.
        /// </summary>
        VerifyCodeRequest verifyCodeRequest = new VerifyCodeRequest();
        TextView tvInlineErrText;
        LinearLayout inlineError;
        LinearLayout cancelLink;
        Button btnGoToEmail;
        Button btnResendCode;
        EditText otp1, otp2, otp3, otp4, otp5, otp6;
        ContactInfoSummary callback;
        AlertDialog alert;

        UserRegistrationViewModel UserRegistrationViewModel { get; set; }
        ResetPasswordViewModel ResetPasswordViewModel { get; set; }
        #endregion


        #region LifeCycle


        /// <summary>
        /// Created fragment
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            newEmail = Arguments.GetString("NewEmail");

            UserRegistrationViewModel = new UserRegistrationViewModel();
            // Results arrive only through these collection events. The handlers use the view
            // fields, which OnViewCreated assigns.
            UserRegistrationViewModel.sendVerificationCodeResponse.CollectionChanged += SendCodeCollectionChanged;
            UserRegistrationViewModel.verifyCodeReponse.CollectionChanged += VerifyCodeCollectionChanged;
            UserRegistrationViewModel.errorResponse.CollectionChanged += SendCodeErrorCollectionChanged;

        }

        /// <summary>
        /// Only the first entry of verifyCodeReponse is read. A verified code clears the boxes,
        /// trims the back stack and opens EmailUpdateConfirm; an unverified one shows the server's
        /// ReturnMessage in tvError.
        /// </summary>
        private void VerifyCodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {

            var data = UserRegistrationViewModel.verifyCodeReponse;
            if (data != null && data.Count > 0)
            {

                var verifiedQuestionResponse = data[0] as VerifyCodeResponse;

                if (verifiedQuestionResponse != null)
                {
                    if (verifiedQuestionResponse.verifyCodeForResetResponse.isVerified)
                    {
                        ClearPasscode();
                        // With the outage flag and exactly one entry, that entry is popped.
                        // Otherwise all but the bottom entry are popped: with 3 entries the loop
                        // runs for i = 1 and 2, popping twice and leaving 1. Without the flag, 0
                        // or 1 entries means nothing is popped.
                        int backStackEntryCount = FragmentManager.BackStackEntryCount;
                        if (isComingFromOutage && backStackEntryCount == 1)
                        {
                            FragmentManager.PopBackStack();
                        }
                        else if (backStackEntryCount > 1)
                            for (int i = 1; i < backStackEntryCount; i++)
                            {
                                FragmentManager.PopBackStack();
                            }


                        // The confirmation screen receives the same address, the outage flag and
                        // the callback, and it is pushed on top of whatever the pops left.
                        var bundle = new Bundle();
                        bundle.PutString("NewEmail", newEmail);
                        bundle.PutBoolean("IsComingFromOutage", isComingFromOutage);
                        var fragment = EmailUpdateConfirm.NewInstance();
                        fragment.SetFragmentCallback(callback);
                        fragment.Arguments = bundle;
                        FragmentManager
                              .BeginTransaction()
                              .Replace(Resource.Id.container, fragment)
                              .AddToBackStack(null)
                              .Commit();

                        DismissDialog();

                    }
                    else
                    {
                        ShowError(tvError, verifiedQuestionResponse.verifyCodeForResetResponse.ReturnMessage);
                    }
                }

            }
        }

        /// <summary>
        /// layout
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            return inflater.Inflate(Resource.Layout.verify_code_layout, container, false);
        }




        /// <summary>
        /// Ui initilization and OnClick Listener
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            otp1 = view.FindViewById<EditText>(Resource.Id.ov_otp1);
            otp2 = view.FindViewById<EditText>(Resource.Id.ov_otp2);
            otp3 = view.FindViewById<EditText>(Resource.Id.ov_otp3);
            otp4 = view.FindViewById<EditText>(Resource.Id.ov_otp4);
            otp5 = view.FindViewById<EditText>(Resource.Id.ov_otp5);
            otp6 = view.FindViewById<EditText>(Resource.Id.ov_otp6);


            inlineError = view.FindViewById<LinearLayout>(Resource.Id.ov_inlineErrorView);


            btnGoToEmail = view.FindViewById<Button>(Resource.Id.ov_go_email_button);
            btnResendCode = view.FindViewById<Button>(Resource.Id.ov_resendCode);


            cancelLink = view.FindViewById<LinearLayout>(Resource.Id.ov_cancelLink);
            tvError = view.FindViewById<TextView>(Resource.Id.ov_error_message);
          

            tvInlineErrText = view.FindViewById<TextView>(Resource.Id.ov_inline_error_message);

            // Label texts come from DataDictionary keys; only the email label shows raw data, the
            // new address itself.
            view.FindViewById<TextView>(Resource.Id.ov_code_sent_label).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_TITLE");
            view.FindViewById<TextView>(Resource.Id.ov_enter_code_label).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_NEWEMLLBL");
            view.FindViewById<TextView>(Resource.Id.ov_email_text).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_CODELBL");
            view.FindViewById<TextView>(Resource.Id.cancelTextLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_CANCELLBL");
            btnGoToEmail.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_GOEML");
            btnResendCode.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_RESEND");
            view.FindViewById<TextView>(Resource.Id.hcv_email).Text = newEmail;
            tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_INCCODE");
            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", false);

            // Each box gets its own watcher that carries that box, so CallAfterTextHandler can
            // switch on the box's Id.
            otp1.AddTextChangedListener(new OtpTextWatcher(this, otp1));
            otp2.AddTextChangedListener(new OtpTextWatcher(this, otp2));
            otp3.AddTextChangedListener(new OtpTextWatcher(this, otp3));
            otp4.AddTextChangedListener(new OtpTextWatcher(this, otp4));
            otp5.AddTextChangedListener(new OtpTextWatcher(this, otp5));
            otp6.AddTextChangedListener(new OtpTextWatcher(this, otp6));

            // All six boxes share one focus handler, which resets the borders and highlights the
            // box that raised the event.
            otp1.FocusChange += Otp_FocusChange;
            otp2.FocusChange += Otp_FocusChange;
            otp3.FocusChange += Otp_FocusChange;
            otp4.FocusChange += Otp_FocusChange;
            otp5.FocusChange += Otp_FocusChange;
            otp6.FocusChange += Otp_FocusChange;

            btnGoToEmail.Click += GoToEmailBtn_Click;
            btnResendCode.Click += ResendBtn_Click;
            cancelLink.Click += CancelLink_Click;
        }

        #endregion



        #region Resend Code

        /// <summary>
        /// Handles resend replies. Every entry in the collection is checked, not just the first, so
        /// any earlier replies still held there are acted on again each time it changes. Success
        /// clears the boxes and dismisses the dialog; failure shows ReturnMessage.
        /// </summary>
        private void SendCodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {

            var data = UserRegistrationViewModel.sendVerificationCodeResponse;

            if (data != null && data.Count > 0)
            {

                foreach (var item in data)
                {
                    if (item != null && item.sendVerificationCodeResponse != null)
                    {
                        if (item.sendVerificationCodeResponse.isSuccess)
                        {
                            ClearPasscode();
                            DismissDialog();
                        }
                        else
                        {
                            ShowError(tvError, item.sendVerificationCodeResponse.ReturnMessage);                       
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles string errors and branches on the exact server message text in data[0]. Text
        /// that matches no case falls to default and is shown as it is.
        /// </summary>
        private void SendCodeErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {

            var data = UserRegistrationViewModel.errorResponse;
            if (data != null && data.Count >= 1)
            {
                // Clearing comes before the red borders and inline error are set. The clearing
                // triggers focus moves, and the focus handler resets the borders to blue and hides
                // the inline error, so setting the error state afterwards keeps it from being
                // overwritten.
                ClearPasscode();
                var error = data[0];
                switch (error)
                {

                    // Expired, missing or wrong codes all show the same incorrect-code inline
                    // message under red boxes.
                    case "Email not found or expired":
                    case "Verification code expired":
                    case "Incorrect verification code":
                        tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_INCCODE");
                        ChangeBoxBordersToRed();
                        inlineError.Visibility = ViewStates.Visible;
                        DismissDialog();
                        break;

                    case "Exceeded number of allowed attempts":
                        // alert doubles as the "lockout dialog is showing" flag. It keeps a
                        // repeated error from stacking dialogs, and it is reset when the resend
                        // link is tapped or the dialog is cancelled with Back.
                        if (alert == null)
                        {
                            VerCodeShowpopupAlert();
                            DismissDialog();
                        }
                        break;
                    // An invalid address is shown to the user with the same incorrect-code message
                    // as a bad code.
                    case "Enter valid email id":
                        tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_CODE_INCCODE");
                        ChangeBoxBordersToRed();
                        inlineError.Visibility = ViewStates.Visible;
                        DismissDialog();
                        break;

                    // Unknown messages go to tvError with red boxes instead of the inline error.
                    default:
                        ChangeBoxBordersToRed();
                        ShowError(tvError, error);
                        break;

                }
            }
        }

        /// <summary>
        /// Builds the lockout dialog from lockedout_dialog and stores it in alert. Its link closes
        /// it and replaces the container with EmailEntry, keeping this screen on the back stack.
        /// </summary>
        void VerCodeShowpopupAlert()
        {



            var builder = new AlertDialog.Builder(Activity);
            View dialoglayout = LayoutInflater.From(Activity).Inflate(Resource.Layout.lockedout_dialog, null);
            builder.SetView(dialoglayout);


            var txtLockOutMessage = dialoglayout.FindViewById<TextView>(Resource.Id.lockOutMsg);
            var txtRestEmail = dialoglayout.FindViewById<TextView>(Resource.Id.resendEmail);

            txtLockOutMessage.Text = DataDictionary.GetShortSiteCoreDescription("REG_ERR_INCORRECT_CODE");
            txtRestEmail.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNTEMAILID");
            alert = builder.Create();
            alert.CancelEvent += (s, e) => alert = null;

            txtRestEmail.Click += ((s, e) =>
            {
                // Dismiss does not raise CancelEvent, so alert is cleared here by hand.
                alert.Dismiss();
                alert = null;

                var fragment = EmailEntry.NewInstance();
                fragment.SetFragmentCallback(callback);
                FragmentManager.BeginTransaction()
                        .Replace(Resource.Id.container, fragment)
                        .AddToBackStack(null)
                        .Commit();
            });

            if (alert != null)
            {
                alert.Show();

            }
            // Touches outside the dialog can't cancel it, so it closes only through Back, which
            // raises CancelEvent, or through the link.
            alert.SetCanceledOnTouchOutside(false);


        }


        #endregion

        #region Otp code

        /// <summary>
        /// Sends the code only when there is internet access; otherwise tvError shows the
        /// no-internet text and the typed digits stay in the boxes. The loading indicator is shown
        /// before the length check. A code coming from CheckValidateCode always has six characters,
        /// because each box holds exactly one.
        /// </summary>
        private void ValidateCode(string code)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                  ShowLoading(Activity);

                if (code.Length == 6)
                {

                    var verifyCodeForResetRequest = new VerifyCodeForResetRequest()
                        {
                            EmailAddress = newEmail,
                            VerificationCode = code,
                        };

                    verifyCodeRequest.verifyCodeForResetRequest = verifyCodeForResetRequest;

                   
                    // The reply lands in verifyCodeReponse or errorResponse, and the matching
                    // collection handler takes over from there.
                    UserRegistrationViewModel.SendAutenticateCodeCommand.Execute(verifyCodeRequest);
                 
                }
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }


        }

        /// <summary>
        /// Moves focus along the boxes. The text is trimmed, so a lone space counts as empty, and
        /// text of two or more characters does nothing. One character in boxes 1 to 5 tries
        /// validation and moves to the next box if any box is still unfilled; empty text in boxes 2
        /// to 6 moves back one box. Example: with boxes 1 and 2 filled, typing 7 into box 3 makes
        /// CheckValidateCode return false, so focus goes to box 4.
        /// </summary>
        public void CallAfterTextHandler(View view, global::Java.Lang.ICharSequence s)
        {
            var newText = s.ToString().Trim();
            switch (view.Id)
            {

                //Current Otp code

                case Resource.Id.ov_otp1:

                    if (newText.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp2.RequestFocus();
                        }
                    }

                    break;

                case Resource.Id.ov_otp2:

                    if (newText.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp3.RequestFocus();
                        }
                    }
                    else if (newText.Length == 0)
                    {
                        otp1.RequestFocus();
                    }

                    break;

                case Resource.Id.ov_otp3:

                    if (newText.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp4.RequestFocus();
                        }
                    }
                    else if (newText.Length == 0)
                    {
                        otp2.RequestFocus();
                    }

                    break;

                case Resource.Id.ov_otp4:

                    if (newText.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp5.RequestFocus();
                        }
                    }
                    else if (newText.Length == 0)
                    {
                        otp3.RequestFocus();
                    }

                    break;

                case Resource.Id.ov_otp5:

                    if (newText.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp6.RequestFocus();
                        }
                    }
                    else if (newText.Length == 0)
                    {
                        otp4.RequestFocus();
                    }
                    break;
                case Resource.Id.ov_otp6:

                    // The last box never moves focus forward; filling it only tries validation.
                    if (newText.Length == 1)
                    {
                        CheckValidateCode();
                    }
                    else if (newText.Length == 0)
                    {
                        otp5.RequestFocus();
                    }
                    break;
            }
        }



        /// <summary>
        /// Raised on gaining and on losing focus alike, since e.HasFocus is not read. Each call
        /// hides the inline error, resets every box to the plain border and then gives the sender
        /// the selected background.
        /// </summary>
        void Otp_FocusChange(object sender, View.FocusChangeEventArgs e)
        {

            if (sender is EditText textview)
            {
                inlineError.Visibility = ViewStates.Gone;
                switch (textview.Id)
                {
                    case Resource.Id.ov_otp1:
                        ChangeBoxBordersToBlue();
                        otp1.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;

                    case Resource.Id.ov_otp2:
                        ChangeBoxBordersToBlue();
                        otp2.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;

                    case Resource.Id.ov_otp3:
                        ChangeBoxBordersToBlue();
                        otp3.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;

                    case Resource.Id.ov_otp4:
                        ChangeBoxBordersToBlue();
                        otp4.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;

                    case Resource.Id.ov_otp5:
                        ChangeBoxBordersToBlue();
                        otp5.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;

                    case Resource.Id.ov_otp6:
                        ChangeBoxBordersToBlue();
                        otp6.SetBackgroundResource(Resource.Drawable.on_focus_selected_edittext);
                        break;
                }
            }

        }
        #endregion

        #region Listeners

        /// <summary>
        /// Opens the device's email app through a main-action intent with the app-email category,
        /// and only when there is internet access. Android reports a missing activity as
        /// ActivityNotFoundException, a Java RuntimeException, and that lands in the first catch;
        /// other failures get the generic message. These two messages are fixed text, not
        /// DataDictionary entries.
        /// </summary>
        void GoToEmailBtn_Click(object sender, EventArgs e)
        {

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    var emailIntent = new Intent(Intent.ActionMain);
                    emailIntent.AddCategory(Intent.CategoryAppEmail);
                    emailIntent.SetFlags(ActivityFlags.NewTask);
                    StartActivity(emailIntent);
                }
                catch (Java.Lang.RuntimeException)
                {
                    ShowError(tvError, "Email app may be missing on the device");
                }
                catch (System.Exception)
                {
                    ShowError(tvError, "Could not launch email app");
                }
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }
        /// <summary>
        /// Asks the server to send a fresh code to newEmail. The analytics event is logged only
        /// when online. The outcome comes back through SendCodeCollectionChanged or
        /// SendCodeErrorCollectionChanged.
        /// </summary>
        void ResendBtn_Click(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                Analytics.TrackEvent("Settings", new Dictionary<string, string> {
                { "Resend Code", "Click" }
            });

                ShowLoading(Activity);
                // PersonID is read from shared Session state at click time, and CSSUser is fixed
                // to MOBAPP; the other two flags come from UpdateEmailConstants.
                var sendVerificationCode = new SendVerificationCodetRequest()
                {
                    sendVerificationCodeRequest = new SendVerificationCodeRequest()
                    {
                        EmailAddress = newEmail,
                        EmailVerificationRequired = Constants.UpdateEmailConstants.isEmailVerificationRequired,
                        OperationType = Constants.UpdateEmailConstants.OperationType,
                        CSSUser = "MOBAPP",
                        PersonID = Session.personID
                    }
                };

                UserRegistrationViewModel.SendVerificationCodeCommand.Execute(sendVerificationCode);
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }

        }

        /// <summary>
        /// Leaves the screen without verifying. The callback, when set, re-enables its email
        /// option, and then the back stack is trimmed by the same rules as a verified code, but no
        /// new screen is pushed.
        /// </summary>
        void CancelLink_Click(object sender, EventArgs e)
        {
            if (callback != null)
            {
                callback.EnableEmailOptionClick();
            }

            int backStackEntryCount = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && backStackEntryCount == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (backStackEntryCount > 1)
                for (int i = 1; i < backStackEntryCount; i++)
                {
                    FragmentManager.PopBackStack();
                }
        }


        #endregion

        /// <summary>
        /// Returns true only when all six boxes hold exactly one character, and only after starting
        /// validation; on true the caller leaves focus where it is.
        /// </summary>
        private bool CheckValidateCode()
        {
            var otp = otp1.Text + otp2.Text + otp3.Text + otp4.Text + otp5.Text + otp6.Text;

            // The joined length is 1 when a single box has a character, such as the first digit
            // typed after an error cleared the boxes. That digit hides the inline error and turns
            // the red borders back to blue.
            if (otp.Length == 1)
            {
                inlineError.Visibility = ViewStates.Gone;
                ChangeBoxBordersToBlue();
            }

            if (otp1.Text.Length == 1 && otp2.Text.Length == 1 && otp3.Text.Length == 1
                && otp4.Text.Length == 1 && otp5.Text.Length == 1 && otp6.Text.Length == 1)
            {
                ValidateCode(otp);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Plain border on every box; Otp_FocusChange then overrides it on the focused box.
        /// </summary>
        private void ChangeBoxBordersToBlue()
        {
            otp1.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
            otp2.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
            otp3.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
            otp4.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
            otp5.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
            otp6.SetBackgroundResource(Resource.Drawable.on_focus_edittext);
        }

        /// <summary>
        /// Error border on every box; it lasts until the next focus change or the first new digit.
        /// </summary>
        private void ChangeBoxBordersToRed()
        {
            otp1.SetBackgroundResource(Resource.Drawable.validation_error_bg);
            otp2.SetBackgroundResource(Resource.Drawable.validation_error_bg);
            otp3.SetBackgroundResource(Resource.Drawable.validation_error_bg);
            otp4.SetBackgroundResource(Resource.Drawable.validation_error_bg);
            otp5.SetBackgroundResource(Resource.Drawable.validation_error_bg);
            otp6.SetBackgroundResource(Resource.Drawable.validation_error_bg);
        }

        /// <summary>
        /// Each assignment runs that box's text watcher with empty text. The watcher only moves
        /// focus backward and never starts validation, so clearing cannot resend a code.
        /// </summary>
        private void ClearPasscode()
        {
            otp1.Text = "";
            otp2.Text = "";
            otp3.Text = "";
            otp4.Text = "";
            otp5.Text = "";
            otp6.Text = "";
        }


        /// <summary>
        /// Must be called before the fragment is shown for the cancel link and the following
        /// screens to reach the summary; without it a null callback is passed on.
        /// </summary>
        public void SetFragmentCallback(ContactInfoSummary contactInfoSummary)
        {
            this.callback = contactInfoSummary;
        }

        /// <summary>
        /// Starts with an empty Bundle so that OnCreate and OnViewCreated can read Arguments. The
        /// caller must put NewEmail and IsComingFromOutage into it: a missing NewEmail reads as
        /// null, and a missing flag reads as false.
        /// </summary>
        public static EmailCodeVerification NewInstance()
            => new EmailCodeVerification { Arguments = new Bundle() };


        #region OtpTextWatcher
        /// <summary>
        /// Adapts Android's ITextWatcher to the fragment's callback. Only AfterTextChanged is
        /// forwarded, together with the box this watcher was made for, so the handler sees the
        /// final text after each edit.
        /// </summary>
        class OtpTextWatcher : Java.Lang.Object, global::Android.Text.ITextWatcher
        {

            ForgotpasswordVerifycodeFragment.ITextWatcherCallback caller;
            View view;
            public OtpTextWatcher(ForgotpasswordVerifycodeFragment.ITextWatcherCallback caller, View view)
            {
                this.caller = caller;
                this.view = view;
            }
            public void AfterTextChanged(global::Android.Text.IEditable s)
            {
                if (s != null)
                {
                    caller.CallAfterTextHandler(view, s);

                }

            }

            public void BeforeTextChanged(ICharSequence s, int start, int count, int after)
            {
            }

            public void OnTextChanged(ICharSequence s, int start, int before, int count)
            {
            }
        }
        #endregion


    }
}
