/*
 * Runs the password-reset screen where the user types a six-character verification code, one
 * character per box. Each box's OtpTextWatcher hands its text back to CallAfterTextHandler, which
 * moves focus between boxes and, once all six boxes hold one character, sends the joined code with
 * the stored email address through the view model's validate command. OnViewCreated subscribes to
 * four observable collections on the view model, and their CollectionChanged handlers turn results
 * into UI changes. A verified code opens the new-password fragment, errors show messages or a
 * popup, and a successful resend clears the boxes. The email address comes in through Arguments
 * under "userEmailId" and is reused for validating, resending and the next fragment.
 */
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.ViewModels;
using Garmenix.Com.Helpers;
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Microsoft.Maui.Networking;
using AndroidApp = Android.App;
using Android.Text;
using Microsoft.AppCenter.Analytics;
using Garmenix.Com.Droid.Util;
namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Implements its own nested callback interface so that each OtpTextWatcher can report text
    /// changes back to this fragment instance.
    /// </summary>
    public class ForgotpasswordVerifycodeFragment : BaseFragment, ForgotpasswordVerifycodeFragment.ITextWatcherCallback
    {
        /// <summary>
        /// Arguments starts as an empty Bundle so the caller can put "userEmailId" into it before
        /// the fragment is shown. OnViewCreated reads that key.
        /// </summary>
        public static ForgotpasswordVerifycodeFragment NewInstance() => new ForgotpasswordVerifycodeFragment { Arguments = new Bundle() };

        /// <summary>
        /// Read from Arguments in OnViewCreated. The label is set only when Validator.IsValidString
        /// accepts the value, but the value goes into validate and resend requests either way.
        /// </summary>
        private string userEmailID;
        /// <summary>
        /// Bundle used as the Arguments of the new-password fragment. Because it is a field, every
        /// verified result writes into the same instance.
        /// </summary>
        Bundle eMailID = new Bundle();
        RelativeLayout mainLayout;
        /// <summary>
        /// The code boxes from first to last character. CallAfterTextHandler and CheckValidateCode
        /// depend on otp1 through otp6 being in that order.
        /// </summary>
        EditText otp1, otp2, otp3, otp4, otp5, otp6;
        public interface ITextWatcherCallback
        {
            void CallAfterTextHandler(View view, ICharSequence s);
        }
        /// <summary>
        /// Forwards only AfterTextChanged, together with the box it watches, so a single callback
        /// can tell the six boxes apart by view id.
        /// </summary>
        private class OtpTextWatcher : Java.Lang.Object, Android.Text.ITextWatcher

        {
            private ForgotpasswordVerifycodeFragment.ITextWatcherCallback caller;
            private View view;
            public OtpTextWatcher(ITextWatcherCallback caller, View view)
            {
                this.caller = caller;
                this.view = view;

            }
            public void AfterTextChanged(IEditable s)
            {
                // Null editables are dropped here, so the callback can call ToString on s without
                // checking for null.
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

        ResetPasswordViewModel resetpasswordViewModel;
        /// <summary>
        /// The setter returns early when the same instance is assigned. Otherwise it only swaps the
        /// backing field.
        /// </summary>
        ResetPasswordViewModel ResetPasswordViewModel
        {
            get => resetpasswordViewModel;
            set
            {
                if (resetpasswordViewModel == value)
                    return;

                resetpasswordViewModel = value;

            }
        }

        /// <summary>
        /// Request wrappers are kept as fields and reused. Each resend or validate overwrites the
        /// inner object before the command runs.
        /// </summary>
        SendVerificationCodeRequestResetPassword sendCodeRequest = new SendVerificationCodeRequestResetPassword();
        ValidateVerificationCodeRequest verifyCodeRequest = new ValidateVerificationCodeRequest();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_fp_enter_verificationcode, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // ViewModel Instantiations
            ResetPasswordViewModel = new ResetPasswordViewModel();
            // The collections are subscribed right after the view model is created and before any
            // button or box can trigger a command. That way every result added later reaches the
            // handlers below.
            ResetPasswordViewModel.ValidateCodeReponse.CollectionChanged += ValidateCodeCollectionChanged;
            ResetPasswordViewModel.ErrorResponse.CollectionChanged += ValidateCodeErrorCollectionChanged;
            ResetPasswordViewModel.VerificationCodeResponse.CollectionChanged += SendCodeCollectionChanged;
            ResetPasswordViewModel.ResendCodeErrorResponse.CollectionChanged += SendCodeErrorCollectionChanged;

            // Set layout members
            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.ChildLayout);
            TextView passcodeLabel = view.FindViewById<TextView>(Resource.Id.label);
            TextView reset = view.FindViewById<TextView>(Resource.Id.reset_txt);
            TextView emailShow = view.FindViewById<TextView>(Resource.Id.email_id);
            TextView sent = view.FindViewById<TextView>(Resource.Id.sent_txt1);
            TextView sentSecond = view.FindViewById<TextView>(Resource.Id.sent_txt2);
            otp1 = view.FindViewById<EditText>(Resource.Id.otpCodeOne);
            otp2 = view.FindViewById<EditText>(Resource.Id.otpCodeTwo);
            otp3 = view.FindViewById<EditText>(Resource.Id.otpCodeThree);
            otp4 = view.FindViewById<EditText>(Resource.Id.otpCodeFour);
            otp5 = view.FindViewById<EditText>(Resource.Id.otpCodeFive);
            otp6 = view.FindViewById<EditText>(Resource.Id.otpCodeSix);
            Button validatebutton = view.FindViewById<Button>(Resource.Id.validatebutton);
            Button resend = view.FindViewById<Button>(Resource.Id.resend);
            Button entermail = view.FindViewById<Button>(Resource.Id.entermail);
            ImageView back = view.FindViewById<ImageView>(Resource.Id.backLogin);


            // Add text
            passcodeLabel.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_VERCODE");
            reset.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_SENDVERCODE");
            sent.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_02");
            sentSecond.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_03");
            ((TextView)validatebutton).Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_CHKEMAIL");
            ((TextView)resend).Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_RSNDCODE");
            ((TextView)entermail).Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNTEMAILID");

            // Validation for typed code watcher
            ((TextView)otp1).AddTextChangedListener(new OtpTextWatcher(this, otp1));
            ((TextView)otp2).AddTextChangedListener(new OtpTextWatcher(this, otp2));
            ((TextView)otp3).AddTextChangedListener(new OtpTextWatcher(this, otp3));
            ((TextView)otp4).AddTextChangedListener(new OtpTextWatcher(this, otp4));
            ((TextView)otp5).AddTextChangedListener(new OtpTextWatcher(this, otp5));
            ((TextView)otp6).AddTextChangedListener(new OtpTextWatcher(this, otp6));

            ((View)validatebutton).Click += OnCheckEmailClicked;
            ((View)resend).Click += ButtonResendCode_Click;
            ((View)entermail).Click += ButtonEnterEmail_Click;
            ((View)back).Click += NavigateBackCurrentFrag_Click;

            // The key must match the one the previous step put into Arguments. GetString yields
            // null when the key is absent.
            userEmailID = Arguments.GetString("userEmailId");
            if (Validator.IsValidString(userEmailID))
            {
                emailShow.Text = this.userEmailID;
            }
        }

        /// <summary>
        /// Although it is wired to validatebutton, this handler does not check the code. It opens
        /// the device's email app through an ACTION_MAIN intent in the APP_EMAIL category, and it
        /// does so only when Connectivity reports internet access.
        /// </summary>
        private void OnCheckEmailClicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                try
                {
                    Intent mailIntent = new Intent(Intent.ActionMain);
                    mailIntent.AddCategory(Intent.CategoryAppEmail);
                    // NewTask starts the email app in its own task instead of on top of this
                    // activity's stack.
                    mailIntent.SetFlags(ActivityFlags.NewTask);
                    StartActivity(mailIntent);
                }
                catch (RuntimeException)
                {
                    // The Java RuntimeException branch catches, for example,
                    // ActivityNotFoundException when no app handles the email category. Any other
                    // exception falls through to the generic message.
                    ShowErrorView("Email app may be missing on the device", mainLayout);
                }
                catch (System.Exception)
                {
                    ShowErrorView("Could not launch email app", mainLayout);
                }
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), this.mainLayout);
            }
        }

        private void ButtonResendCode_Click(object sender, EventArgs e)
        {
            // Tracks the click under the "Registration" event name in App Center, then resends to
            // the stored address. The outcome is handled in SendCodeCollectionChanged or
            // SendCodeErrorCollectionChanged.
            Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Resend Code", "Click" } });
            ServiceToSendVerificationCode(userEmailID);
        }
        private void ButtonEnterEmail_Click(object sender, EventArgs e)
        {
            // Returns to the email entry step so a different address can be typed.
            ReplaceFrag(ForgotpasswordEmailFragment.NewInstance());
        }

        private void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
        {
            // Restarts SplashActivity with the "data" extra set. The receiving activity decides
            // what that value means.
            Intent intent = new Intent(Activity, typeof(SplashActivity));
            intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
            StartActivity(intent);
        }

        /// <summary>
        /// Example: typing 7 into otp3 gives strTemp "7" with length 1, so CheckValidateCode runs.
        /// If another box is still empty it returns false and focus moves to otp4. Clearing otp3
        /// gives length 0, so focus moves back to otp2. Lengths above one do nothing. otp1 has no
        /// backward step because it is the first box.
        /// </summary>
        public void CallAfterTextHandler(View view, ICharSequence s)
        {
            // Trim affects only this focus decision. A box holding only a space counts as empty
            // here, while CheckValidateCode measures the untrimmed Text.
            string strTemp = s.ToString().Trim();
            switch (view.Id)
            {
                case Resource.Id.otpCodeOne:
                    if (strTemp.Length == 1)
                    {
                        if (!CheckValidateCode())
                        {
                            otp2.RequestFocus();
                        }
                    }
                    break;
                case Resource.Id.otpCodeTwo:
                    if (strTemp.Length == 1)
                    {
                        if (!CheckValidateCode())
                            otp3.RequestFocus();
                    }
                    else if (strTemp.Length == 0)
                    {
                        otp1.RequestFocus();
                    }
                    break;
                case Resource.Id.otpCodeThree:
                    if (strTemp.Length == 1)
                    {
                        if (!CheckValidateCode())
                            otp4.RequestFocus();
                    }
                    else if (strTemp.Length == 0)
                    {
                        otp2.RequestFocus();
                    }
                    break;
                case Resource.Id.otpCodeFour:
                    if (strTemp.Length == 1)
                    {
                        if (!CheckValidateCode())
                            otp5.RequestFocus();
                    }
                    else if (strTemp.Length == 0)
                    {
                        otp3.RequestFocus();
                    }
                    break;
                case Resource.Id.otpCodeFive:
                    if (strTemp.Length == 1)
                    {
                        if (!CheckValidateCode())
                            otp6.RequestFocus();
                    }
                    else if (strTemp.Length == 0)
                    {
                        otp4.RequestFocus();
                    }
                    break;
                case Resource.Id.otpCodeSix:
                    if (strTemp.Length == 1)
                    {
                        // The last box has no next box, so a typed character only triggers the
                        // completeness check.
                        CheckValidateCode();
                    }
                    else if (strTemp.Length == 0)
                    {
                        otp5.RequestFocus();
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns true only after the code has been sent for validation. Callers use that result
        /// to skip moving focus forward.
        /// </summary>
        private bool CheckValidateCode()
        {
            // Joined in box order, so the sent string matches the order the user sees on screen.
            string code = this.otp1.Text + this.otp2.Text + this.otp3.Text + this.otp4.Text + this.otp5.Text + this.otp6.Text;
            // A total length of 1 means exactly one box holds one character, for example right
            // after ClearPasscode when the first digit is typed. That is when red borders from a
            // wrong code turn back to blue.
            if (code.Length == 1)
            {
                ChangeBoxBordersToBlue();
            }
            // Every box must hold exactly one character. A box holding two pasted characters keeps
            // this false even when the joined string has six or more characters.
            if (this.otp1.Text.Length == 1 && this.otp2.Text.Length == 1 && this.otp3.Text.Length == 1 && this.otp4.Text.Length == 1 && this.otp5.Text.Length == 1 && this.otp6.Text.Length == 1)
            {
                ValidateCode(code);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void ValidateCode(string code)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The loading indicator is dismissed in ValidateCodeCollectionChanged on a
                // verified item and in the attempts-exceeded branch of
                // ValidateCodeErrorCollectionChanged.
                ShowLoading(Activity);
                ValidateVerificationCode codeObj = new ValidateVerificationCode();
                codeObj.EmailAddress = userEmailID;
                codeObj.VerificationCode = code;
                verifyCodeRequest.validateVerificationCode = codeObj;
                // The outcome is picked up through the CollectionChanged handlers subscribed in
                // OnViewCreated, not through a return value.
                ResetPasswordViewModel.ValidateVerificationCodeCommand.Execute(verifyCodeRequest);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), this.mainLayout);
            }
        }


        /// <summary>
        /// Walks the whole collection on each change, so items already in it are visited again
        /// whenever it changes.
        /// </summary>
        private void ValidateCodeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ResetPasswordViewModel != null)
            {
                var response = ResetPasswordViewModel.ValidateCodeReponse;
                if (response != null)
                {
                    foreach (var item in response)
                    {
                        if (item != null)
                        {
                            if (item.isVerified)
                            {
                                // Passed on under the same key this fragment read, so the
                                // new-password fragment can read it the same way.
                                eMailID.PutString("userEmailId", userEmailID);
                                FragmentManager.BeginTransaction();
                                var transaction = new ForgotAccountPasswordFragment();
                                transaction.Arguments = eMailID;
                                DismissDialog();
                                // The boxes are emptied before the next fragment is added, which
                                // also returns focus to otp1 if the user comes back here.
                                ClearPasscode();
                                // The fragment is added with its type name as tag, on top of this
                                // one.
                                AddFrag(transaction, typeof(ForgotAccountPasswordFragment).Name);
                            }
                            else
                            {
                                ShowErrorView(item.ReturnMessage, mainLayout);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Kept as a field rather than a local so the popup's own handlers can set it back to null.
        /// </summary>
        AndroidApp.AlertDialog alertDlg;

        private void ValidateCodeErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {

            if (ResetPasswordViewModel != null)
            {
                var response = ResetPasswordViewModel.ErrorResponse;
                // Only the first item is handled, because the break at the end of the foreach
                // leaves after one message and one ClearPasscode.
                if (response.Count >= 1)
                {   // Indicates wrong code entered === Normal error handling
                    foreach (var item in response)
                    {
                        switch (item)
                        {
                            // Server messages are matched as exact strings. Anything unmatched
                            // reaches the default branch and is shown as it is.
                            case "Email not found or expired":
                                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_INVLDMAIL"), mainLayout);
                                break;
                            case "Verification code expired":
                                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_CODEEXPRSND"), mainLayout);
                                break;
                            case "Incorrect verification code":
                                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_INVALID_CODE"), mainLayout);
                                // The red borders stay until CheckValidateCode sees a total code
                                // length of one and switches back to blue.
                                ChangeBoxBordersToRed();
                                break;
                            case "Exceeded number of allowed attempts":
                                // A non-null alertDlg means the popup is already up, so repeated
                                // errors do not stack popups. It is reset to null by the popup's
                                // re-enter-email button or when the popup is cancelled with Back.
                                if (alertDlg == null)
                                {
                                    ShowPopUpAlert();
                                }
                                // The loading indicator is dismissed whether or not a new popup
                                // was shown.
                                DismissDialog();
                                break;
                            case "Enter valid email id":
                                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_EMAILREQ"), mainLayout);
                                break;
                            default:
                                ShowErrorView(item, mainLayout);
                                break;
                        }
                        // Each handled error empties all six boxes and puts focus back on otp1, so
                        // the next code is typed from the start.
                        ClearPasscode();
                        break;
                    }
                }
            }
        }

        private void ServiceToSendVerificationCode(string emailID)
        {
            // Paired with DismissDialog in SendCodeCollectionChanged, which runs when the response
            // collection holds at least one item.
            ShowLoading(Activity);
            SendVerificationCode sendCodeObj = new SendVerificationCode();
            sendCodeObj.EmailAddress = emailID;
            // PersonID is sent as an empty string, so only the email address is set on this
            // request.
            sendCodeObj.PersonID = string.Empty;
            sendCodeRequest.sendVerificationCodeRequest = sendCodeObj;
            ResetPasswordViewModel.SendVerificationCodeForResetPasswordCommand.Execute(sendCodeRequest);
        }

        private void SendCodeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            if (ResetPasswordViewModel != null)
            {
                var response = ResetPasswordViewModel.VerificationCodeResponse;
                if (response != null && response.Count > 0)
                {
                    foreach (var item in response)
                    {
                        if (item != null)
                        {
                            // On success the boxes are cleared so the freshly sent code is typed
                            // from otp1.
                            if (item.IsSuccess)
                            {
                                ClearPasscode();
                            }
                            else
                            {
                                ShowErrorView(item.ReturnMessage, mainLayout);
                            }
                        }
                    }
                    // Runs once per change after every item has been handled, and only when the
                    // collection is non-empty.
                    DismissDialog();
                }
            }
        }

        private void SendCodeErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ResetPasswordViewModel != null)
            {
                var response = ResetPasswordViewModel.ResendCodeErrorResponse;
                // Shows only the first error string, because of the break inside the loop. Unlike
                // the validate error path, the typed boxes are left as they are.
                if (response.Count >= 1)
                {
                    foreach (var item in response)
                    {
                        ShowErrorView(item, mainLayout);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each Text assignment fires the watchers. Emptying otp2 through otp6 makes each one
        /// request focus on the box before it, and otp1 has no empty case. The final RequestFocus
        /// makes sure focus ends on otp1.
        /// </summary>
        private void ClearPasscode()
        {
            otp1.Text = "";
            otp2.Text = "";
            otp3.Text = "";
            otp4.Text = "";
            otp5.Text = "";
            otp6.Text = "";
            otp1.RequestFocus();
        }
        private void ChangeBoxBordersToBlue()
        {
            // All six boxes change together, so the row always shows a single state.
            otp1.SetBackgroundResource(Resource.Drawable.BorderBlue);
            otp2.SetBackgroundResource(Resource.Drawable.BorderBlue);
            otp3.SetBackgroundResource(Resource.Drawable.BorderBlue);
            otp4.SetBackgroundResource(Resource.Drawable.BorderBlue);
            otp5.SetBackgroundResource(Resource.Drawable.BorderBlue);
            otp6.SetBackgroundResource(Resource.Drawable.BorderBlue);
        }
        private void ChangeBoxBordersToRed()
        {
            otp1.SetBackgroundResource(Resource.Drawable.BorderRed);
            otp2.SetBackgroundResource(Resource.Drawable.BorderRed);
            otp3.SetBackgroundResource(Resource.Drawable.BorderRed);
            otp4.SetBackgroundResource(Resource.Drawable.BorderRed);
            otp5.SetBackgroundResource(Resource.Drawable.BorderRed);
            otp6.SetBackgroundResource(Resource.Drawable.BorderRed);
        }
        private void ShowPopUpAlert()
        {
            // Builds a dialog with the custom popup_verify_error layout. Its re-enter-email button
            // leads back to the email entry step.
            var builder = new AndroidApp.AlertDialog.Builder(this.Activity);
            var view = LayoutInflater.From(Activity).Inflate(Resource.Layout.popup_verify_error, null);
            builder.SetView(view);
            var reenterEmail = view.FindViewById<TextView>(Resource.Id.reenterEmailButton);
            ((TextView)reenterEmail).Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNTEMAILID");
            var retrycodeText = view.FindViewById<TextView>(Resource.Id.retrycodeText);
            ((TextView)retrycodeText).Text = DataDictionary.GetShortSiteCoreDescription("FPW_ERR_NEW_VCODE");
            // Stored before the handlers are attached so both lambdas below reach this same dialog
            // through the field.
            alertDlg = builder.Create();
            alertDlg.CancelEvent += (s, e) => alertDlg = null;
            reenterEmail.Click += (object sender, EventArgs b) =>
            {
                // Dismissing and nulling the field first lets a later attempts-exceeded error show
                // a fresh popup.
                alertDlg.Dismiss();
                alertDlg = null;
                AddFrag(ForgotpasswordEmailFragment.NewInstance());
                // The email fragment is added first and the back stack is popped afterwards.
                FragmentManager.PopBackStack();
            };
            if (alertDlg != null)
            {
                alertDlg.Show();
            }
            // Touching outside the dialog does not close it, so only Back or the re-enter-email
            // button closes it.
            alertDlg.SetCanceledOnTouchOutside(false);
        }
    }
}
