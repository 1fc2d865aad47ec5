/*
 * Collects an email address for a forgotten password, checks connectivity and format, and asks
 * ResetPasswordViewModel to send a verification code. The response and error collections are
 * subscribed just before each request. On a success response, the entered address is passed under
 * "userEmailId" to ForgotpasswordVerifycodeFragment. A touch on the background layout closes the
 * keyboard, and back navigation restores the status bar colour before popping the stack.
 */
using Android.App;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using static AndroidX.Preference.PreferenceFragmentCompat;

namespace Garmenix.Com.Droid.Fragments
{
    public class ForgotpasswordEmailFragment : BaseFragment, View.IOnTouchListener, IOnBackPressed
    {
        #region reportsViewModelEvents
        /// <summary>
        /// Unlike the static one in ForgotAccountPasswordFragment, this view model belongs to the
        /// instance and is created fresh in each OnViewCreated.
        /// </summary>
        private ResetPasswordViewModel ResetPasswordViewModel { get; set; }
        #endregion
        public static ForgotpasswordEmailFragment NewInstance()
        {
            ForgotpasswordEmailFragment frag = new ForgotpasswordEmailFragment();
            frag.Arguments = new Bundle();
            return frag;
        }
        /// <summary>
        /// This bundle is reused as the arguments of the verify-code fragment.
        /// </summary>
        private Bundle eMailID = new Bundle();
        private SendVerificationCodeRequestResetPassword sendCodeRequest = new SendVerificationCodeRequestResetPassword();
        /// <summary>
        /// emailAddress is kept in step with the input by the TextChanged handler below. It stays
        /// null until the user first types.
        /// </summary>
        private string emailAddress;
        LinearLayout touchInterceptor;
        GBLineClearableInputEditText emailID;
        TextView staticText;
        TextView heading;
        ImageView navigateBack;
        RelativeLayout main;
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
             return inflater.Inflate(Resource.Layout.fragment_forgot_password_email, container, false);
        }
       
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            ResetPasswordViewModel = new ResetPasswordViewModel();

            touchInterceptor = view.FindViewById<LinearLayout>(Resource.Id.touchInterceptor);
            main = view.FindViewById<RelativeLayout>(Resource.Id.main);
            emailID = view.FindViewById<GBLineClearableInputEditText>(Resource.Id.edittextEmail);
            navigateBack = view.FindViewById<ImageView>(Resource.Id.imageviewback);
            staticText = view.FindViewById<TextView>(Resource.Id.textView2);
            heading = view.FindViewById<TextView>(Resource.Id.heading);

            Google.Android.Material.TextField.TextInputLayout editTextEmailHint = view.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.editTextEmail);
            Button button_Submit = view.FindViewById<Button>(Resource.Id.buttonSubmit);

            heading.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_FRGPASS");
            staticText.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_ENTREMAIL");
            editTextEmailHint.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_EMAILID");
            ((TextView)button_Submit).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_SUBMIT");

            // Touches on the background layout go to OnTouch, which drops focus from the email
            // field.
            touchInterceptor.SetOnTouchListener(this);
            button_Submit.Click += ButtonSubmit_Click;
            navigateBack.Click += NavigateBackCurrentFrag_Click;
            emailID.TextChanged += (_, _) =>
            {
                emailAddress = emailID.Text.ToString();
            };
        }

        private void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }
        /// <summary>
        /// Checks in order: network, then non-empty, then format. Each failing check shows its own
        /// message, and only a fully valid address leads to a request.
        /// </summary>
        private void ButtonSubmit_Click(object sender, EventArgs e)
        {
            // With no internet access, the field is not marked as an error and no request is made.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (Validator.IsValidString(emailAddress)
                && Validator.isValidEmail(emailAddress))
                {
                    Analytics.TrackEvent("Registration", new Dictionary<string, string>
                    {
                        { "Resend Code", "Click" }
                    });
                    ServiceToGetVerificationCodeToEmailId(emailAddress);
                    HideErrorView();
                }
                else if (Validator.IsValidString(emailAddress) && !Validator.isValidEmail(emailAddress))
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_INVLDMAIL"), main);
                    SetETError(emailID);
                }
                else
                {
                    // This branch is reached when Validator.IsValidString rejects the text, which
                    // includes an untouched field whose emailAddress is still null.
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_EMAILREQ"), main);
                    SetETError(emailID);

                }
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), main);

            }


        }
        /// <summary>
        /// Returning false leaves the touch unconsumed, so the layout's normal touch handling still
        /// runs after the keyboard is hidden.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            int id = v.Id;

            if (id == Resource.Id.touchInterceptor)
            {
                if (emailID.HasFocus == true)
                {
                    HideSoftKeypad();
                    emailID.ClearFocus();
                }
            }
            return false;
        }
        /// <summary>
        /// Inside this method, emailID is the string parameter and not the input field of the same
        /// name.
        /// </summary>
        private void ServiceToGetVerificationCodeToEmailId(string emailID)
        {
            ShowLoading(Activity);
            // Handlers are attached here rather than in OnViewCreated, so they are re-attached each
            // time a code is requested.
            ResetPasswordViewModel.VerificationCodeResponse.CollectionChanged -= SendCodeCollectionChanged;
            ResetPasswordViewModel.ErrorResponse.CollectionChanged -= SendCodeErrorCollectionChanged;
            // Removing each handler before adding it keeps exactly one subscription per handler.
            // Without this, a second submit would make each response be handled twice.
            ResetPasswordViewModel.VerificationCodeResponse.CollectionChanged += SendCodeCollectionChanged;
            ResetPasswordViewModel.ErrorResponse.CollectionChanged += SendCodeErrorCollectionChanged;

            SendVerificationCode reset = new SendVerificationCode()
            {
                EmailAddress = emailID,
                PersonID = string.Empty
            };

            // The request object is shared by the fragment, and its inner SendVerificationCode is
            // replaced on each submit.
            sendCodeRequest.sendVerificationCodeRequest = reset;

            // The result reaches SendCodeCollectionChanged or SendCodeErrorCollectionChanged
            // through the collections subscribed above.
            ResetPasswordViewModel.SendVerificationCodeForResetPasswordCommand.Execute(sendCodeRequest);

        }
        /// <summary>
        /// Walks every response on each change. A success moves on to the verify-code screen, and a
        /// failure shows the server's ReturnMessage.
        /// </summary>
        private void SendCodeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            try
            {
                if (ResetPasswordViewModel is not null)
                {
                    var responseResetPwd = ResetPasswordViewModel.VerificationCodeResponse;
                    if (responseResetPwd != null)
                    {
                        if (responseResetPwd.Count > 0)
                        {
                            foreach (var response in responseResetPwd)
                            {
                                if (response != null)
                                {
                                    if (response.IsSuccess == true)
                                    {
                                        //Navigate to Verify Code page
                                        HideSoftKeypad();
                                        DismissDialog();
                                        // This reads the input field's current text, not the
                                        // emailAddress copy, and stores it under the "userEmailId"
                                        // key that the later reset screens read.
                                        eMailID.PutString("userEmailId", emailID.Text);
                                        FragmentManager.BeginTransaction();
                                        ForgotpasswordVerifycodeFragment frag = new ForgotpasswordVerifycodeFragment();
                                        frag.Arguments = eMailID;
                                        ReplaceFrag(frag);
                                    }
                                    else
                                    {
                                        ShowErrorView(response.ReturnMessage, main);

                                    }
                                }
                            }
                            // This closes the loading dialog after the loop, whether the responses
                            // succeeded or failed.
                            DismissDialog();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception in the handler is reported through the error view using its own
                // message.
                ShowErrorView(exception.Message, main);
            }
        }
        private void SendCodeErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            try
            {
                if (ResetPasswordViewModel is not null)
                {
                    var errorMessage = ResetPasswordViewModel.ErrorResponse;
                    if (errorMessage.Count >= 1)
                    {
                        // Only the first error is displayed, because the loop breaks after one
                        // message.
                        foreach (var message in errorMessage)
                        {
                            ShowErrorView(message, main);
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ShowErrorView(exception.Message, main);
            }
        }
        /// <summary>
        /// Back handling restores the dark primary status bar colour and hides the keyboard before
        /// popping this fragment.
        /// </summary>
        public void OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            FragmentManager.PopBackStack();
        }
    }
}
