/*
 * Verifies the user's current four-digit passcode before a new one can be chosen. Every keypad
 * button passes its TransitionName to a shared PasscodeCommonFunctions instance, which returns the
 * running entry, and four indicator images follow its length. Proceed compares the entry with the
 * stored passcode token. On a match it saves that token as the old-passcode reset value, sets the
 * change-passcode marker and swaps in EnterPasscodeActivity. Every failure path clears the entry
 * and all four indicators through WrongPassword.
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
    public class ChangePasscodeActivity : BaseFragment
    {
        private Button buttonProceed;
        private Button btnNotNow;
        /// <summary>
        /// Holds the buffer that SetPasscodeForLogin builds on; passcode is only the copy returned
        /// after each key press, so WrongPassword clears both.
        /// </summary>
        PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();

        EditText currentPasscode;
        TextView txtChangePasscode;
        TextView txtCurrentPasscode;

        ImageView image, image1, image2, image3, image4;
        bool isDelete;
        bool isCalledFromPasscodeFlow = true;
        /// <summary>
        /// Static, so one value is shared by every instance of this fragment and outlives its view;
        /// OnViewCreated resets it so each new view starts with an empty entry.
        /// </summary>
        public static string passcode = string.Empty;
        public static ChangePasscodeActivity NewInstance()
        {
            var fragment = new ChangePasscodeActivity { Arguments = new Bundle() };
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.enter_passcode_in_settings, container, false);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            buttonProceed = (Button)view.FindViewById(Resource.Id.setPasscodeinlogin_proceed);
            buttonProceed.Click += ProceedButton_Click;

            passcode = string.Empty;

            image = new ImageView(Activity);

            // All ten digit keys share Button_Click, and each key's TransitionName in the layout
            // is the only value passed on to SetPasscodeForLogin.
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

            btnNotNow = view.FindViewById<Button>(Resource.Id.dashboard_maintenancealert_notnow);
            btnNotNow.Click += ButtonNotNow_Click;
            txtChangePasscode = (TextView)view.FindViewById(Resource.Id.txtChangePasscode);
            txtCurrentPasscode = (TextView)view.FindViewById(Resource.Id.txtCurPassCode);

            image1 = (ImageView)view.FindViewById(Resource.Id.imgPasscode1);
            image2 = (ImageView)view.FindViewById(Resource.Id.imgPasscode2);
            image3 = (ImageView)view.FindViewById(Resource.Id.imgPasscode3);
            image4 = (ImageView)view.FindViewById(Resource.Id.imgPasscode4);

            // Runs after the lookups above because it writes into those text views and buttons;
            // called earlier, the fields would still be null.
            LoadSitecoreLabels();
        }

        private void LoadSitecoreLabels()
        {
            txtChangePasscode.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CHNGPSCD");
            txtCurrentPasscode.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ENTCRPSCD");
            buttonProceed.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NXT");
            btnNotNow.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }
        /// <summary>
        /// Accepts only an entry of exactly four characters; anything else shows a hint and resets.
        /// A four-character entry has three outcomes: no stored passcode, a match, or a mismatch,
        /// and only a match moves on.
        /// </summary>
        private async void ProceedButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(passcode) && passcode.Length == 4)
            {
                // An empty token means no passcode has been set, so there is nothing to verify
                // against.
                var tokenValue = await Session.GetPasscodeTokenValue();
                if (string.IsNullOrEmpty(tokenValue))
                {
                    Toast.MakeText(Activity, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_PSCDNTSET"), ToastLength.Short).Show();
                    passcode = string.Empty;
                    WrongPassword();
                }
                else if (passcode == tokenValue)
                {
                    // The current passcode is saved as the reset value before the change marker is
                    // set. ConfirmPasscodeInSettingsActivity's Not Now handler restores it when it
                    // finds the CHANGEPASSCODEFLOW marker.
                    await Session.SetOldPasscodeResetTokenValue(tokenValue);
                    await Session.SetChangePasscodeTokenValue("CHANGEPASSCODEFLOW");
                    AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    PasscodeAuthentication.EnterPasscodeActivity newPasscodeFragment = new PasscodeAuthentication.EnterPasscodeActivity();
                    transaction.Replace(Resource.Id.fragment_container_dashboard, newPasscodeFragment);
                    transaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentOpen);
                    // The back-stack entry lets Back return to this verification screen.
                    transaction.AddToBackStack(null);
                    transaction.Commit();
                }
                else
                {
                    Toast.MakeText(Activity, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_PSCDNTMTCH"), ToastLength.Short).Show();
                    passcode = string.Empty;
                    WrongPassword();
                }
            }
            else
            {
                Toast.MakeText(Activity, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FRDGTPSCD"), ToastLength.Short).Show();
                passcode = string.Empty;
                WrongPassword();
            }
        }
        /// <summary>
        /// Delete on an empty entry skips SetPasscodeForLogin but still updates the indicators.
        /// Length 0 in delete mode maps to image1, which is just reset again.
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

            FillOrEmptyPasscodeImage(passcode.Length, isDelete);

        }
        /// <summary>
        /// Passing 0 to 3 in delete mode reaches cases 1 to 4, so all four indicators are reset.
        /// Both the buffer in objPasscode and the local copy are then cleared, so the next key
        /// starts a new entry.
        /// </summary>
        private void WrongPassword()
        {
            isDelete = true;
            for (int i = 0; i < 4; i++)
            {
                FillOrEmptyPasscodeImage(i, isDelete);
            }
            objPasscode.passcode = string.Empty;
            passcode = string.Empty;
        }
        /// <summary>
        /// After each press the indicator matching the returned length is updated, so a third digit
        /// updates image3; a length above 4 matches no case and changes nothing.
        /// </summary>
        public void Button_Click(object sender, EventArgs e)
        {
            isDelete = false;

            Button button = sender as Button;
            string transision = button.TransitionName.ToString();
            passcode = objPasscode.SetPasscodeForLogin(transision);

            FillOrEmptyPasscodeImage(passcode.Length, isDelete);

        }

        private async void ButtonNotNow_Click(object sender, EventArgs e)
        {
            // The extra defaults to true, so a host intent without HomeLogin counts as coming from
            // the home page; only an explicit false pops this fragment instead.
            bool isHomePageClick = Activity.Intent.GetBooleanExtra("HomeLogin", true);
            if (isHomePageClick)
            {
                var changetokenValue = await Session.GetChangePasscodeTokenValue();
                if (!string.IsNullOrEmpty(changetokenValue))
                {
                    // Going home abandons any passcode change in progress, so its secure storage
                    // entry is removed first.
                    SecureStorage.Remove("change_passcode_flow_key");
                }
                Intent i = new Intent(Activity, typeof(HomePageDummyActivity));
                StartActivity(i);
            }
            else
                FragmentManager.PopBackStack();
        }
        /// <summary>
        /// Maps an entry length to one of the four indicators. After a key press the length equals
        /// the position just added, so 2 selects image2. After a delete the length has already
        /// dropped, so 1 is added back to reach the removed position: going from 3 to 2 selects
        /// image3. Results outside 1 to 4 change nothing.
        /// </summary>
        private void FillOrEmptyPasscodeImage(int passcodeLength, bool isDelete)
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
    }
}
