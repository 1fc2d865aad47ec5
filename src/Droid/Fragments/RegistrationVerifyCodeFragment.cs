/*
 * Collects a six-digit email verification code on an on-screen keypad during registration, sends
 * it through UserRegistrationViewModel and reacts to the results. Digit and delete keys update
 * passcode through objPasscode and redraw one of six indicator images. Reaching the sixth digit
 * submits the code when the device is online. Results don't come back from the calls: the view
 * model fills observable collections, and the CollectionChanged handlers attached in OnViewCreated
 * dismiss the loader, move on to the username step, confirm a resend, or show an error banner that
 * turns the status bar red.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.ViewModels;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Networking;
using System;
using System.Collections.Specialized;
using static Android.Views.View;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Implements IOnBackPressed so the host can route the back key here; all screen state is kept
    /// in the instance fields below.
    /// </summary>
    public class RegistrationVerifyCodeFragment : BaseFragment,IOnBackPressed
    {
        private string data;
        /// <summary>
        /// Read from shared preferences in OnViewCreated; both the code submission and the resend
        /// request carry this value.
        /// </summary>
        private string userEmailId;
        RelativeLayout rootView;
        Activity activity;
        RelativeLayout errorViewLayout;
        TextView textViewErrorMessage;
        TextView textView1, textView2;
        ImageView image, errorCross;
        ImageView image1, image2, image3, image4, image5, image6;
        public static RegistrationVerifyCodeFragment NewInstance() =>
      new RegistrationVerifyCodeFragment { Arguments = new Bundle() };

        /// <summary>
        /// Reused wrapper: each submission replaces its verifyCodeForResetRequest before the
        /// command runs.
        /// </summary>
        VerifyCodeRequest verifyCodeRequest = new VerifyCodeRequest();
        PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();
        /// <summary>
        /// Reused wrapper for resend requests; its inner request is replaced on every resend.
        /// </summary>
        SendVerificationCodetRequest sendVerificationCodetoEmailRequest = new SendVerificationCodetRequest();
        public UserRegistrationViewModel UserRegistrationViewModel { get; set; }
        /// <summary>
        /// Digits entered so far, as last returned by objPasscode.SetPasscode; its length chooses
        /// which indicator image is redrawn.
        /// </summary>
        string passcode = string.Empty;
        /// <summary>
        /// True when the last key was delete, which makes FillOrEmptyPasscodeImage target one slot
        /// past the current length.
        /// </summary>
        bool isDelete;
        Android.App.Dialog progressBarIndicator;
        ProgressBar controlProgressIndicator;
        /// <summary>
        /// Never assigned in this class, so false is always passed to FillorEmptyPasscodeImage.
        /// </summary>
        bool isCalledFromPasscodeFlow;
        /// <summary>
        /// Counts SetErrorView calls for the life of the fragment; from the second call on, the
        /// banner is hidden and shown again so the new message replaces the old one.
        /// </summary>
        int count;
        /// <summary>
        /// alert is non-null only while the attempts-exceeded dialog exists, which keeps repeated
        /// error notifications from opening a second one.
        /// </summary>
        Android.App.AlertDialog alert,alert1;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Wrapping the activity in MyDialogTheme and cloning the inflater makes the layout
            // take its theme attributes from that style rather than from the activity theme.
            Context bottomAlertDailogThemeContextWrapper = new ContextThemeWrapper(Activity, Resource.Style.MyDialogTheme);
            LayoutInflater customThemeInflater = inflater.CloneInContext(bottomAlertDailogThemeContextWrapper);
            return customThemeInflater.Inflate(Resource.Layout.LayoutRegistrationVerificationCode, container, false);

        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            RelativeLayout progressBarLayout = view.FindViewById<RelativeLayout>(Resource.Id.progressbarLayout);
            TextView textViewHeaderMessage = view.FindViewById<TextView>(Resource.Id.textViewHeaderMessage);
            textViewHeaderMessage.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VEREMAIL");      
            ImageView imageCancelEnterPasscode = view.FindViewById<ImageView>(Resource.Id.imageCancelEnterPasscode);
            imageCancelEnterPasscode.Click += CloseCurrentFragmentClick;
            UserRegistrationViewModel = new UserRegistrationViewModel();
            rootView = view.FindViewById<RelativeLayout>(Resource.Id.rootView_validatePasscode);
            data = Arguments.GetString("data");
            textView1 = (TextView)view.FindViewById(Resource.Id.textView1);
            textView2 = (TextView)view.FindViewById(Resource.Id.textView2);
            textView1.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VEREMAILID_01");
            textView2.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VEREMAILID_02");
            TextView textViewMobileNumber = (TextView)view.FindViewById(Resource.Id.textViewMobileNumber);
            // The address comes from default shared preferences under UserEmailID; "NA" is
            // returned when nothing was stored, and that value then goes into later requests.
            ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences(Activity);
            userEmailId = prefs.GetString("UserEmailID", "NA");
            TextView textViewResendCode = (TextView)view.FindViewById(Resource.Id.textViewResendCode);
            textViewResendCode.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNTEMAILID");
            // The address is shown only when it passes validation; the label, a space and the
            // address are coloured and bolded from character index 9 to the end of the text.
            if (Validator.IsValidString(userEmailId))
            {
                string changeColorText = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VEREMAILID_03") + " " + userEmailId;
                SpannableString ss = new SpannableString(changeColorText);
                ss.SetSpan(new ForegroundColorSpan(new Color(ContextCompat.GetColor(Activity, Resource.Color.orgColor))), 9, changeColorText.Length, 0);
                ss.SetSpan(new Android.Text.Style.StyleSpan(Android.Graphics.TypefaceStyle.Bold), 9, changeColorText.Length, 0);
                textViewMobileNumber.TextFormatted = ss;
            }
            // Each new view starts with no digits entered.
            passcode = string.Empty;
            image = new ImageView(Activity);
            Button buttonOne = (Button)view.FindViewById(Resource.Id.buttonOne);
            Button buttonDel = (Button)view.FindViewById(Resource.Id.buttonDel);
            Button buttonGetAuthenticateCode = (Button)view.FindViewById(Resource.Id.buttonGetAuthenticateCode);
            Button buttonTwo = (Button)view.FindViewById(Resource.Id.buttonTwo);
            Button buttonThree = (Button)view.FindViewById(Resource.Id.buttonThree);
            Button buttonFour = (Button)view.FindViewById(Resource.Id.buttonFour);
            Button buttonFive = (Button)view.FindViewById(Resource.Id.buttonFive);
            Button buttonSix = (Button)view.FindViewById(Resource.Id.buttonSix);
            Button buttonSeven = (Button)view.FindViewById(Resource.Id.buttonSeven);
            Button buttonEight = (Button)view.FindViewById(Resource.Id.buttonEight);
            Button buttonNine = (Button)view.FindViewById(Resource.Id.buttonNine);
            Button buttonZero = (Button)view.FindViewById(Resource.Id.buttonZero);

            // All ten digit buttons share one handler, which reads the digit from the button's
            // TransitionName, not from its text.
            buttonOne.Click += Button_Click;
            buttonTwo.Click += Button_Click;
            buttonThree.Click += Button_Click;
            buttonFour.Click += Button_Click;
            buttonFive.Click += Button_Click;
            buttonSix.Click += Button_Click;
            buttonSeven.Click += Button_Click;
            buttonEight.Click += Button_Click;
            buttonNine.Click += Button_Click;
            buttonZero.Click += Button_Click;
            buttonDel.Click += ButtonDel_Click;
            // This button requests a fresh code for the stored address; the resend text view below
            // instead returns to the email entry step.
            buttonGetAuthenticateCode.Click += GetAuthenticateCode_Click;
            buttonGetAuthenticateCode.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNDCODE");
            
            image1 = (ImageView)view.FindViewById(Resource.Id.image1);
            image2 = (ImageView)view.FindViewById(Resource.Id.image2);
            image3 = (ImageView)view.FindViewById(Resource.Id.image3);
            image4 = (ImageView)view.FindViewById(Resource.Id.image4);
            image5 = (ImageView)view.FindViewById(Resource.Id.image5);
            image6 = (ImageView)view.FindViewById(Resource.Id.image6);

            errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.errorViewLayout);
            textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.textViewErrorMessage);
            errorCross = view.FindViewById<ImageView>(Resource.Id.closeImage);
            activity = Activity;
            // Orange is the normal status bar colour here; SetErrorView turns it red, and the
            // success and banner-close paths set it back.
            WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.primary_orange)));

            
            // Opens the email verification step as an added fragment; this fragment is not popped.
            textViewResendCode.Click += delegate
            {
                RegistrationEmailVerificationFragment fragment = RegistrationEmailVerificationFragment.NewInstance();
                AddFrag(fragment, typeof(RegistrationEmailVerificationFragment).Name);
            };
            // The handlers are attached to collections of UserRegistrationViewModel, so these
            // calls must stay after it is created above.
            ServiceResponse();
            ServiceResponseForGettingCodeOnEmail();
        }
        /// <summary>
        /// Pops back to and including the entry named after this class, without the status bar and
        /// keypad steps done in OnBackPressed.
        /// </summary>
        private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
            FragmentManager.PopBackStackImmediate(typeof(RegistrationVerifyCodeFragment).Name, (int)PopBackStackFlags.Inclusive);
        }
        /// <summary>
        /// Runs six rounds so a full entry is emptied: while digits remain, each round passes
        /// "DELETE" to objPasscode, then redraws slot length+1. If six digits drop to five, round
        /// one redraws image6; once passcode is empty, the remaining rounds keep redrawing image1.
        /// </summary>
        public void ClearPasscode()
        {
            for (int i = 1; i <= 6; i++)
            {
                if (passcode.Length != 0)
                {
                    passcode = objPasscode.SetPasscode("DELETE");
                }
                FillOrEmptyPasscodeImage(passcode.Length, isDelete: true);
            }
        }

        /// <summary>
        /// Clears isDelete first, so the redraw targets the slot equal to the new length; for
        /// example, the third digit fills image3.
        /// </summary>
        public void Button_Click(object sender, EventArgs e)  
        {
            isDelete = false;
            string passcodeNumber = (sender as Button).TransitionName.ToString();
            passcode = objPasscode.SetPasscode(passcodeNumber);
            FillOrEmptyPasscodeImage(passcode.Length, isDelete);
        }
        /// <summary>
        /// Passes the delete button's own TransitionName to objPasscode, but only while digits
        /// remain. With none left, the redraw still runs and targets image1.
        /// </summary>
        private void ButtonDel_Click(object sender, EventArgs e)
        {
            isDelete = true;
            string passcodeNumber = (sender as Button).TransitionName.ToString();
            if (passcode.Length != 0)
            {
                passcode = objPasscode.SetPasscode(passcodeNumber);
            }
            FillOrEmptyPasscodeImage(passcode.Length, isDelete);
        }

        /// <summary>
        /// Only checks connectivity before sending. The reply arrives later through
        /// ResendCodeCollectionChanged or ErrorOccurredCollectionChanged.
        /// </summary>
        private void GetAuthenticateCode_Click(object sender, EventArgs e)
        {
            if(Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ServiceToGetVerificationCodeToEmailIdRequest(userEmailId);
            }
            else
            {
                SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
            
        }
        /// <summary>
        /// Maps a length to one of the six indicator images; on delete it adds one to reach the
        /// slot just vacated. Any value outside 1 to 6 matches no case, so nothing is drawn.
        /// </summary>
        private void FillOrEmptyPasscodeImage(int passcodeLength, bool isDelete)
        {
            switch (isDelete == true ? (passcodeLength + 1) : passcodeLength)
            {
                case 1:
                    image1.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 2:
                    image2.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 3:
                    image3.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 4:
                    image4.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 5:
                    image5.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                // Slot 6 is reached on the sixth digit, and also when a delete leaves five digits.
                // In that second case the code has five characters, so
                // SendCodetoServerForAuthenticateCode ignores it.
                case 6:
                    image6.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        SendCodetoServerForAuthenticateCode(userEmailId, passcode);
                    }
                    else
                    {
                        SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                    }
                    break;     
            }
        }
        private void SendCodetoServerForAuthenticateCode(string userEmailId, string code)
        {
            // This length check is what keeps the delete path through slot 6 from submitting
            // anything.
            if (code.Length == 6)
            {
                VerifyCodeForResetRequest verifyCodeForReset = new VerifyCodeForResetRequest
                {
                    EmailAddress = userEmailId,
                    VerificationCode = code
                };
                // The loader is shown before the command runs and is dismissed by the response or
                // error handlers.
                ShowProgressBar();
                verifyCodeRequest.verifyCodeForResetRequest = verifyCodeForReset;
                // The outcome is not returned here; it appears in verifyCodeReponse or
                // errorResponse and fires the handlers attached in OnViewCreated.
                UserRegistrationViewModel.SendAutenticateCodeCommand.Execute(verifyCodeRequest);
            }
        }
        /// <summary>
        /// A failure while attaching handlers is only written to the console, and that handler is
        /// then missing.
        /// </summary>
        private void ServiceResponse()
        {
            try
            {
                UserRegistrationViewModel.verifyCodeReponse.CollectionChanged += VerifyCodeCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Walks every response in the collection on each change, not just the new item. A verified
        /// response dismisses the loader, empties the indicators, adds the username-and-password
        /// step and resets the banner and status bar. Any other response shows its ReturnMessage.
        /// </summary>
        private void VerifyCodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var verifyCode = UserRegistrationViewModel.verifyCodeReponse;
                if (verifyCode != null && verifyCode.Count > 0)
                {
                    foreach (var obj in verifyCode)
                    {
                        if (obj != null && obj.verifyCodeForResetResponse != null)
                        {
                            if (obj.verifyCodeForResetResponse.isVerified == true)
                            {
                                if (progressBarIndicator != null)
                                {
                                    progressBarIndicator.Dismiss();
                                }
                                ClearPasscode();
                                RegistrationCreateUsernameAndPassword fragment = RegistrationCreateUsernameAndPassword.NewInstance();
                                AddFrag(fragment, typeof(RegistrationCreateUsernameAndPassword).Name);
                                errorViewLayout.Visibility = ViewStates.Gone;
                                WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.primary_orange)));
                                
                            }
                            else
                            {
                                SetErrorView(obj.verifyCodeForResetResponse.ReturnMessage);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only the first entry of errorResponse is handled, because every case returns. Known
        /// server strings map to localized messages, and any other string is shown as it stands.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var error = UserRegistrationViewModel.errorResponse;
                if (error.Count >= 1)
                {
                    foreach (var errorString in error)
                    {
                        switch (errorString)
                        {
                            case "Email not found or expired":
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_INVLDMAIL"));
                                return;
                            case "Verification code expired":
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription("REG_ERR_PIN_EXPIRED"));
                                return;
                            case "Incorrect verification code":
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription("REG_ERR_PIN_MISMATCH"));
                                return;
                            // Opens the attempts dialog only when none exists; alert goes back to
                            // null when that dialog is cancelled or its button is used.
                            case "Exceeded number of allowed attempts":
                                if(alert == null)
                                {
                                    errorViewLayout.Visibility = ViewStates.Gone;
                                WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.primary_orange)));
                                VerCodeShowpopupAlert();
                                progressBarIndicator.Dismiss();
                                }
                                return;
                            case "Enter valid email id":
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_EMAILREQ"));
                                return;
                            default:
                                SetErrorView(errorString);
                                return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the resend request from the stored address, registration constants, a fixed
        /// CSSUser value and the temporary person id kept in Session. The reply arrives through
        /// sendVerificationCodeResponse.
        /// </summary>
        private void ServiceToGetVerificationCodeToEmailIdRequest(string userEmailId)
        {
            SendVerificationCodeRequest sendVerificationCodeRequest = new SendVerificationCodeRequest
            {
                EmailAddress = userEmailId,
                EmailVerificationRequired = Constants.RegistrationConstants.iSEmailVerificationRequired,
                OperationType = Constants.RegistrationConstants.OperationType,
                CSSUser = "MOBAPP",
                PersonID = Session.TempPersonIdForRegistration
            };
            ShowProgressBar();
            sendVerificationCodetoEmailRequest.sendVerificationCodeRequest = sendVerificationCodeRequest;
            UserRegistrationViewModel.SendVerificationCodeCommand.Execute(sendVerificationCodetoEmailRequest);
        }
        private void ServiceResponseForGettingCodeOnEmail()
        {
            try
            {
                UserRegistrationViewModel.sendVerificationCodeResponse.CollectionChanged += ResendCodeCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Each change dismisses the loader and re-checks every item in the collection. Success
        /// opens the code-sent dialog, and failure shows ReturnMessage in the banner.
        /// </summary>
        private void ResendCodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var verifyCode = UserRegistrationViewModel.sendVerificationCodeResponse;

                if (verifyCode != null && verifyCode.Count >= 1)
                {
                    foreach (var obj in verifyCode)
                    {
                        if (obj != null)
                        {
                            if (progressBarIndicator != null)
                            {
                                progressBarIndicator.Dismiss();
                            }
                            if (obj.sendVerificationCodeResponse.isSuccess == true)
                            {
                                ResendCodeShowpopupAlert();
                            }
                            else
                            {
                                SetErrorView(obj.sendVerificationCodeResponse.ReturnMessage);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Dialog for too many attempts. Its button leads back to email verification, and touching
        /// outside it does not close it.
        /// </summary>
        private void VerCodeShowpopupAlert()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
            LayoutInflater mLayoutInflater = LayoutInflater.From(Activity);
            View view1 = mLayoutInflater.Inflate(Resource.Layout.errorpopup, null);
            builder.SetView(view1);
            view1.FindViewById<TextView>(Resource.Id.errorLabel).Text = DataDictionary.GetShortSiteCoreDescription("REG_ERR_INCORRECT_CODE");
            view1.FindViewById<TextView>(Resource.Id.buttonOkay).Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNTEMAILID");
            alert = builder.Create();
            // Clearing the field on cancel lets a later attempts error open the dialog again.
            alert.CancelEvent += (s, e) => alert = null;
            view1.FindViewById<TextView>(Resource.Id.buttonOkay).Click += delegate
            {
                alert.Dismiss();
                alert = null;
                // Adds the email verification step on top of this fragment instead of replacing
                // it.
                AddFrag(RegistrationEmailVerificationFragment.NewInstance());
            };
            if (alert != null)
                alert.Show();
            alert.SetCanceledOnTouchOutside(false);
        }
        /// <summary>
        /// Informational dialog after a successful resend; its OK button only dismisses it, and
        /// touches outside are ignored.
        /// </summary>
        private void ResendCodeShowpopupAlert()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(Activity);
            LayoutInflater mLayoutInflater = LayoutInflater.From(Activity);
            View view1 = mLayoutInflater.Inflate(Resource.Layout.errorpopup, null);
            builder.SetView(view1);
            view1.FindViewById<TextView>(Resource.Id.errorLabel).Text = DataDictionary.GetShortSiteCoreDescription("REG_ERR_CODE_SENT");
            view1.FindViewById<TextView>(Resource.Id.buttonOkay).Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK");
            Android.App.AlertDialog alert1 = builder.Create();
            view1.FindViewById<TextView>(Resource.Id.buttonOkay).Click += delegate
            {
                alert1.Dismiss();
                return;
            };
            if (alert1 != null && !alert1.IsShowing)
                alert1.Show();
            alert1.SetCanceledOnTouchOutside(false);

        }
        /// <summary>
        /// Every error also empties the entered digits and dismisses the loader. On the first call
        /// the text is set only if the banner is hidden. From the second call on, the banner is
        /// forced hidden first, so the next block always rewrites the message. A null or empty
        /// message falls back to the somethingWentWrong string.
        /// </summary>
        private void SetErrorView(string errorMessage)
        {
            ClearPasscode();
            count += 1;
            if (progressBarIndicator != null)
            {
                progressBarIndicator.Dismiss();
            }
            if (count > 1)
            {
                errorViewLayout.Visibility = ViewStates.Gone;
                WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.primary_orange)));
            }
            if (errorViewLayout.Visibility == ViewStates.Gone)
            {
                errorViewLayout.Visibility = ViewStates.Visible;
                WindowManager.SetStatusBarColor(activity, Color.Red);
                textViewErrorMessage.Text = errorMessage;
                if (string.IsNullOrEmpty(errorMessage))
                {
                    textViewErrorMessage.Text = Resources.GetString(Resource.String.somethingWentWrong);
                }
            }
            if(errorViewLayout.Visibility == ViewStates.Visible)
            {
                // The close icon hides the banner and restores the orange status bar.
                errorCross.Click += delegate
                {
                    errorViewLayout.Visibility = ViewStates.Gone;
                    WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.primary_orange)));

                };
            }
            
        }
        /// <summary>
        /// Each call replaces the reference with a new non-cancelable transparent dialog, so later
        /// Dismiss calls act on the newest one.
        /// </summary>
        private void ShowProgressBar()
        {
            progressBarIndicator = null;
            progressBarIndicator = new Android.App.Dialog(Activity, Resource.Style.Theme_Dialog_Transparent);
            progressBarIndicator.SetContentView(Resource.Layout.loaderview);
            progressBarIndicator.SetCancelable(false);            
            controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.proress_loader);
            
            progressBarIndicator.Show();
        }

        /// <summary>
        /// Unlike the close icon, this also restores the primary dark status bar and hides the soft
        /// keypad before popping back past this fragment's entry.
        /// </summary>
        public void OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            FragmentManager.PopBackStackImmediate(typeof(RegistrationVerifyCodeFragment).Name,
                (int)PopBackStackFlags.Inclusive);
        }
    }
}
