/*
 * Confirms a newly chosen four-digit passcode by asking for it again and comparing it with the
 * passcode token already stored, then records how the user may log in. Digit keys feed a shared
 * PasscodeCommonFunctions buffer, and the returned entry drives four indicator images. Done checks
 * for a match, updates the login-option and refresh tokens and opens the home activity. Not Now
 * picks one of three exits, depending on whether a passcode change is in progress and how login is
 * set up.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;


namespace Garmenix.Com.Droid.Activities.Settings
{
    public class ConfirmPasscodeInSettingsActivity : BaseFragment
    {
        private ImageView image1, image2, image3, image4;
        private TextView enterPasscodeText;
        private TextView txtFourDigtSecConv, txtConfirmPasscode;
        private Button submitButton;
        private Button btnNotNow;
        /// <summary>
        /// The copy of the running entry returned by objPasscode after each key; WrongPassword
        /// clears it together with the buffer inside objPasscode.
        /// </summary>
        string passcode = string.Empty;
        bool isDelete;
        Android.App.AlertDialog.Builder dialog;
        Android.App.AlertDialog alert;
        PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();
        bool isCalledFromPasscodeFlow = true;

        /// <summary>
        /// Read from the EnterPasscode text view's TransitionName in OnViewCreated. It is compared,
        /// upper-cased, with LOGINWITHPASSCODE when the user declines.
        /// </summary>
        string loginWithPasscode = string.Empty;
        public static ConfirmPasscodeInSettingsActivity NewInstance()
        {
            var fragment = new ConfirmPasscodeInSettingsActivity { Arguments = new Bundle() };
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.confirm_passcode_in_settings, container, false);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            dialog = new Android.App.AlertDialog.Builder(Activity);
            alert = dialog.Create();

            passcode = string.Empty;

            Button setBtnSeven = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_7);
            setBtnSeven.Click += Button_Click;

            Button setBtnOne = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_1);
            setBtnOne.Click += Button_Click;

            Button setBtnTwo = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_2);
            setBtnTwo.Click += Button_Click;

            Button setBtnThree = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_3);
            setBtnThree.Click += Button_Click;

            Button setBtnFour = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_4);
            setBtnFour.Click += Button_Click;

            Button setBtnFive = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_5);
            setBtnFive.Click += Button_Click;

            Button setBtnSix = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_6);
            setBtnSix.Click += Button_Click;

            Button setBtnEight = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_8);
            setBtnEight.Click += Button_Click;

            Button setBtnNine = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_9);
            setBtnNine.Click += Button_Click;

            Button setBtnZero = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_0);
            setBtnZero.Click += Button_Click;

            Button setBtnDelete = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_del);
            setBtnDelete.Click += ButtonDel_Click;

            submitButton = (Button)view.FindViewById(Resource.Id.Bl_Passcode_Submit);
            submitButton.Click += SubmitButton_Click;

            btnNotNow = view.FindViewById<Button>(Resource.Id.dashboard_maintenancealert_notnow);
            btnNotNow.Click += ButtonNotNow_Click;

            // MediumTextView and enterPasscodeText resolve the same view id; MediumTextView is
            // used only to read that view's TransitionName below.
            TextView MediumTextView = view.FindViewById<TextView>(Resource.Id.EnterPasscode);
            enterPasscodeText = view.FindViewById<TextView>(Resource.Id.EnterPasscode);
            txtFourDigtSecConv = view.FindViewById<TextView>(Resource.Id.fouurdigitpassenterPrcd);
            txtConfirmPasscode = view.FindViewById<TextView>(Resource.Id.txtConPasscode);

            // Must follow the lookups of the text views and both buttons, which it writes into;
            // the indicator images are found afterwards because it does not touch them.
            LoadSitecoreLabels();
            loginWithPasscode = MediumTextView.TransitionName;
            image1 = (ImageView)view.FindViewById(Resource.Id.imgPasscode1);
            image2 = (ImageView)view.FindViewById(Resource.Id.imgPasscode2);
            image3 = (ImageView)view.FindViewById(Resource.Id.imgPasscode3);
            image4 = (ImageView)view.FindViewById(Resource.Id.imgPasscode4);
        }
        /// <summary>
        /// Every digit key routes here, and the returned entry's length picks the indicator to
        /// update; a length of 4 updates image4.
        /// </summary>
        public void Button_Click(object sender, EventArgs e)
        {
            isDelete = false;

            Button button = sender as Button;
            string transision = button.TransitionName.ToString();
            passcode = objPasscode.SetPasscodeForLogin(transision);

            FillorEmptyPasscodeImage(passcode.Length, isDelete);

        }

        /// <summary>
        /// A short entry only shows a toast and keeps the digits typed so far. A four-digit entry
        /// is compared with the stored passcode token, which EnterPasscodeInSettingActivity writes
        /// before opening this screen.
        /// </summary>
        private async void SubmitButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(passcode) && passcode.Length == 4)
            {
                var tokenValue = await Session.GetPasscodeTokenValue();
                if (passcode == tokenValue)
                {
                    // An existing touch-ID option is widened to ALL so that both methods stay
                    // available; otherwise CREATEPASSCODE is recorded as the login option.
                    var tokenValueLoginOption = await Session.GetLoginOptionTokenValue();
                    if (tokenValueLoginOption == "TOUCHID" || tokenValueLoginOption == "ALL")
                    {
                        await Session.SetLoginOptionTokenValue("ALL");
                    }
                    else
                        await Session.SetLoginOptionTokenValue("CREATEPASSCODE");
                    // Stores the current Session.RefreshToken through the refresh-token setter
                    // before going home.
                    await Session.SetRefreshTokenValue(Session.RefreshToken);
                    Intent i = new Intent(Activity, typeof(HomePageDummyActivity));
                    StartActivity(i);
                }
                else
                {
                    // A mismatch clears the entry and all indicators, so the user must retype all
                    // four digits.
                    Toast.MakeText(Activity, "Incorrect passcode", ToastLength.Short).Show();
                    passcode = string.Empty;
                    WrongPassword();
                }
            }
            else
            {
                Toast.MakeText(Activity, "Please enter the four digit Passcode.", ToastLength.Short).Show();
            }
        }



        /// <summary>
        /// Delete on an empty entry skips SetPasscodeForLogin; with length 0 in delete mode, image1
        /// is just reset again.
        /// </summary>
        private void ButtonDel_Click(object sender, EventArgs e)
        {
            isDelete = true;

            Button button = sender as Button;
            string transision = button.TransitionName.ToString();
            if (passcode.Length != 0)
            {
                passcode = objPasscode.SetPasscodeForLogin(transision);
            }

            FillorEmptyPasscodeImage(passcode.Length, isDelete);
        }
        /// <summary>
        /// Branch order matters: a passcode change in progress is handled first, whatever the login
        /// setup. In that case the old passcode saved as the reset token is written back as the
        /// passcode token, replacing the new one stored by the entry screen, and the change marker
        /// is removed. Otherwise, a LOGINWITHPASSCODE screen or an ALL login option restarts at
        /// SplashActivity with a cancel value in the data extra. Any other case removes two
        /// login-related secure storage entries and goes home.
        /// </summary>
        private async void ButtonNotNow_Click(object sender, EventArgs e)
        {
            // Both tokens are read before branching because the first and second branches each
            // depend on one of them.
            var tokenValue1 = await Session.GetLoginOptionTokenValue();
            var tokenValuePasscodeChange = await Session.GetChangePasscodeTokenValue();
            if (tokenValuePasscodeChange == "CHANGEPASSCODEFLOW")
            {
                var tokenValue = await Session.GetOldPasscodeResetTokenValue();
                SecureStorage.Remove("change_passcode_flow_key");
                await Session.SetPasscodeTokenValue(tokenValue);
                Intent iPasscodeChange = new Intent(Activity, typeof(HomePageDummyActivity));
                StartActivity(iPasscodeChange);
            }
            else if (loginWithPasscode.ToUpper() == "LOGINWITHPASSCODE" || tokenValue1 == "ALL")
            {
                Intent i = new Intent(Activity, typeof(SplashActivity));
                i.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                StartActivity(i);
            }
            else
            {
                SecureStorage.Remove("GARMENIX");
                SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                Intent i = new Intent(Activity, typeof(HomePageDummyActivity));
                StartActivity(i);
            }
        }
        private void LoadSitecoreLabels()
        {
            enterPasscodeText.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGINPASSCODE");
            txtFourDigtSecConv.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FOURDIGTSECCONV");
            txtConfirmPasscode.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNFPASS");
            submitButton.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_DONE");
            btnNotNow.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }
        /// <summary>
        /// After a key press the entry length is the position just added, so 3 selects image3.
        /// After a delete 1 is added back: going from 2 to 1 selects image2. Results outside 1 to 4
        /// change nothing.
        /// </summary>
        private void FillorEmptyPasscodeImage(int passcodeLength, bool isDelete)
        {
            int lengthToCheck = isDelete ? (passcodeLength + 1) : passcodeLength;

            switch (lengthToCheck)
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
            }
        }
        /// <summary>
        /// Lengths 0 to 3 in delete mode become cases 1 to 4, which resets every indicator before
        /// both copies of the entry are cleared.
        /// </summary>
        private void WrongPassword()
        {
            isDelete = true;
            for (int i = 0; i < 4; i++)
            {
                FillorEmptyPasscodeImage(i, isDelete);
            }
            objPasscode.passcode = string.Empty;
            passcode = string.Empty;
        }
    }
}
