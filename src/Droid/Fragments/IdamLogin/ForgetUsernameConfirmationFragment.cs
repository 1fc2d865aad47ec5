/*
 * Shows the confirmation after a forgot-username email has been requested. OnViewCreated fills the
 * localized labels, displays the address passed in the USER_EMAILID argument and wires three
 * actions. Check Email tries to open the device's email app, and Resend repeats the request
 * through ForgetUsernameViewModel when the device is online. The back arrow and system back both
 * replace this screen with a new ForgotUsernameFragment. Resend outcomes come back through the
 * view model's response and error collections, subscribed in OnCreate, which show a success or
 * error banner on the root layout.
 */
using Android.App;
using Android.Content;
using Android.OS;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Util;
using System.Collections.Specialized;
using System;
using Garmenix.Com.Droid.Activities.IdamLogin;
using Garmenix.Com.ViewModels;
using Garmenix.Com.Models.ForgetUsername;
using Garmenix.Com.Helpers;
using Microsoft.AppCenter.Analytics;

namespace Garmenix.Com.Droid.Fragments.IdamLogin
{
    public class ForgetUsernameConfirmationFragment : BaseFragment, IOnBackPressed
    {
        /// <summary>
        /// One request object is created with the fragment and reused; each resend overwrites its
        /// EmailID.
        /// </summary>
        ForgetUsernameRequestVo forgetUsernameRequestVo = new ForgetUsernameRequestVo();
        /// <summary>
        /// Read from the arguments in OnViewCreated and sent again on every resend.
        /// </summary>
        private string userEmailID;
        RelativeLayout rootViewUserCheckEmail;

        public ForgetUsernameViewModel ForgetUsernameViewModel { get; set; }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            ForgetUsernameViewModel = new ForgetUsernameViewModel();
            // Subscribed once in OnCreate; both handlers show banners on rootViewUserCheckEmail,
            // which is bound later in OnViewCreated.
            ForgetUsernameViewModel.forgetUsernameResponse.CollectionChanged += ForgetUsernameCollectionChanged;
            ForgetUsernameViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.idam_forgot_username_confirmation, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            rootViewUserCheckEmail = view.FindViewById<RelativeLayout>(Resource.Id.rootViewUserCheckEmail);
            TextView txt_forgot_username = view.FindViewById<TextView>(Resource.Id.txt_lbl_forgot_username);
            TextView txt_username_email_sent = view.FindViewById<TextView>(Resource.Id.txt_username_email_sent);
            TextView txtUserEmailId = view.FindViewById<TextView>(Resource.Id.txt_userEmailId);
            TextView txt_sent_verification_email = view.FindViewById<TextView>(Resource.Id.txt_loginsent_verification_email);
            ImageView navigateBackCurrentFrag = view.FindViewById<ImageView>(Resource.Id.btnNavigateBackCurrentFrag);
            Button btn_checkEmail = view.FindViewById<Button>(Resource.Id.btn_checkEmail);
            TextView txtResend = view.FindViewById<TextView>(Resource.Id.txt_resend);

            //setting labels
            txt_forgot_username.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_FRGUSRNM");
            txt_username_email_sent.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_USERNAMESEND");
            txt_sent_verification_email.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_03");
            btn_checkEmail.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_CHKEMAIL");
            txtResend.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_RSNDEMAIL");

            userEmailID = Arguments.GetString("USER_EMAILID");
            // The address is shown only when Validator.IsValidString accepts it; otherwise the
            // TextView keeps its layout text.
            if (Validator.IsValidString(userEmailID))
            {
                txtUserEmailId.Text = userEmailID;
            }

            btn_checkEmail.Click += ButtonCheckEmail_Click;
            navigateBackCurrentFrag.Click += NavigateBackCurrentFrag_Click;
            txtResend.Click += ResendEmail_Click;
        }

        /// <summary>
        /// Goes back by replacing this screen with a new ForgotUsernameFragment rather than popping
        /// the back stack.
        /// </summary>
        private void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
        {
            ReplaceFrag(ForgotUsernameFragment.NewInstance());
        }

        private void ButtonCheckEmail_Click(object sender, EventArgs e)
        {

            Analytics.TrackEvent("Registration", new Dictionary<string, string>() {
                    { "Check Email", "Click" },
            });

            // ActionMain with CategoryAppEmail asks for an email app's main screen rather than a
            // compose screen, and NewTask lets that app start in its own task.
            Intent emailIntent = new Intent(Intent.ActionMain);
            emailIntent.AddCategory(Intent.CategoryAppEmail);
            emailIntent.AddFlags(ActivityFlags.NewTask);

            // ResolveActivity returns null when no installed activity matches, so the missing-app
            // message is shown without trying to start anything; a start that still throws shows a
            // separate message.
            if (emailIntent.ResolveActivity(base.Context.PackageManager) == null)
            {
                ShowErrorView("Email app may be missing on the device", rootViewUserCheckEmail);
            }
            else
            {
                try
                {
                    StartActivity(emailIntent);
                }
                catch (Exception ex)
                {
                    ShowErrorView("Could not launch email app", rootViewUserCheckEmail);
                }
            }
        }

        private void ResendEmail_Click(object sender, EventArgs e)
        {
            // Connectivity is checked on each tap; when offline, the no-internet message is shown
            // and nothing is sent.
            if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                //Following is service call to get verification mail ID.
                ServiceToGetVerificationEmailId(userEmailID);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), rootViewUserCheckEmail);
            }
        }

        private void ServiceToGetVerificationEmailId(string emailID)
        {
            // The loading indicator is shown before the command runs.
            ShowLoading(Activity);
            forgetUsernameRequestVo.EmailID = emailID;
            ForgetUsernameViewModel.SendUsernameToEmailIDCommand.Execute(forgetUsernameRequestVo);
        }

        /// <summary>
        /// Any change that leaves the response collection non-empty shows the resend confirmation;
        /// the response contents are not inspected.
        /// </summary>
        private void ForgetUsernameCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (ForgetUsernameViewModel != null)
            {
                ObservableCollection<ForgetUsernameResponseVo> getForgetUsernameResponse = ForgetUsernameViewModel.forgetUsernameResponse;

                if (getForgetUsernameResponse != null && getForgetUsernameResponse.Count > 0)
                {
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("FUN_LBL_RSNDEMAILALERT"), rootViewUserCheckEmail);
                }
            }
        }

        /// <summary>
        /// Only the first error string is shown, because the loop returns after its first pass.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (ForgetUsernameViewModel != null)
            {
                ObservableCollection<string> observableRangeCollection = ForgetUsernameViewModel.errorResponse;

                if (observableRangeCollection.Count > 0)
                {
                    foreach (var error in observableRangeCollection)
                    {
                        ShowErrorView(error, rootViewUserCheckEmail);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// System back leads to the same screen as the back arrow, after resetting the status bar
        /// color and hiding the keyboard.
        /// </summary>
        public void OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            ReplaceFrag(ForgotUsernameFragment.NewInstance());
        }
    }
}
