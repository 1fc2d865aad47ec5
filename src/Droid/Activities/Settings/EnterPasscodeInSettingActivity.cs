/*
 * First step of setting a passcode from settings. It collects four digits and stores them at once
 * as the passcode token, then opens ConfirmPasscodeInSettingsActivity, which asks for the digits
 * again and compares them with that stored token. Keypad handling and the four indicator images
 * follow the pattern of the other passcode screens, with a shared PasscodeCommonFunctions instance
 * building the entry. Not Now clears any change-passcode marker before leaving.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;


namespace Garmenix.Com.Droid.Activities.Settings
{
    public class EnterPasscodeInSettingActivity : BaseFragment
    {
        private TextView txtFourDigtSecConv, txtEnterPasscode, txtLoginwithPasscode;
        private Button submitButton;
        private Button btnNotNow;
        /// <summary>
        /// Builds the entry across key presses; passcode only mirrors the value it returns.
        /// </summary>
        PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();
        private string passcode = string.Empty;
        private bool isCalledFromPasscodeFlow = true;
        ImageView image;
        private ImageView image1, image2, image3, image4;

        bool isDelete;
        public static EnterPasscodeInSettingActivity NewInstance()
        {
            var fragment = new EnterPasscodeInSettingActivity { Arguments = new Bundle() };
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.set_passcode, container, false);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            passcode = string.Empty;

            image = new ImageView(Activity);

            // Each digit key's TransitionName in the layout is what SetPasscodeForLogin receives.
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

            txtFourDigtSecConv = view.FindViewById<TextView>(Resource.Id.fouurdigitpassenterPrcd);
            txtEnterPasscode = view.FindViewById<TextView>(Resource.Id.LoginWithPasscode);
            // The field names are crossed relative to their ids: txtEnterPasscode is the
            // LoginWithPasscode view and txtLoginwithPasscode is the EnterPasscode view.
            // LoadSitecoreLabels writes to the views as found here.
            txtLoginwithPasscode = view.FindViewById<TextView>(Resource.Id.EnterPasscode);

            LoadSitecoreLabels();
            image1 = (ImageView)view.FindViewById(Resource.Id.imgPasscode1);
            image2 = (ImageView)view.FindViewById(Resource.Id.imgPasscode2);
            image3 = (ImageView)view.FindViewById(Resource.Id.imgPasscode3);
            image4 = (ImageView)view.FindViewById(Resource.Id.imgPasscode4);
        }
        /// <summary>
        /// Delete on an empty entry skips SetPasscodeForLogin, and length 0 in delete mode resets
        /// image1 again.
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
        /// The returned length picks the indicator to update, so a first digit updates image1; a
        /// length above 4 changes nothing.
        /// </summary>
        public void Button_Click(object sender, EventArgs e)
        {
            isDelete = false;

            Button button = sender as Button;
            string transision = button.TransitionName.ToString();
            passcode = objPasscode.SetPasscodeForLogin(transision);

            FillOrEmptyPasscodeImage(passcode.Length, isDelete);

        }
        /// <summary>
        /// The token is saved before the confirm screen is created, so confirmation compares with
        /// stored data rather than with anything passed between fragments. A short entry only shows
        /// a toast and keeps the digits typed so far.
        /// </summary>
        private async void SubmitButton_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(passcode) && passcode.Length == 4)
            {
                await Session.SetPasscodeTokenValue(passcode);
                AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                ConfirmPasscodeInSettingsActivity newPasscodeFragment = new ConfirmPasscodeInSettingsActivity();
                transaction.Replace(Resource.Id.fragment_container_dashboard, newPasscodeFragment);
                transaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentOpen);
                // The back-stack entry lets Back return here from the confirm screen.
                transaction.AddToBackStack(null);
                transaction.Commit();
            }
            else
            {
                Toast.MakeText(Activity, "Please enter the four digit Passcode.", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// The change marker is cleared before HomeLogin is checked, so it is removed on both
        /// exits. A missing HomeLogin extra defaults to true and leads home; an explicit false pops
        /// this fragment instead.
        /// </summary>
        private async void ButtonNotNow_Click(object sender, EventArgs e)
        {
            var changetokenValue = await Session.GetChangePasscodeTokenValue();
            if (!string.IsNullOrEmpty(changetokenValue))
            {
                SecureStorage.Remove("change_passcode_flow_key");
            }
            bool isHomePageClick = Activity.Intent.GetBooleanExtra("HomeLogin", true);
            if (isHomePageClick)
            {
                Intent i = new Intent(Activity, typeof(Home.HomePageDummyActivity));
                StartActivity(i);
            }
            else
                FragmentManager.PopBackStack();
        }

        private void LoadSitecoreLabels()
        {
            txtLoginwithPasscode.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGINPASSCODE");
            txtFourDigtSecConv.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FOURDIGTSECCONV");
            txtEnterPasscode.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ENTRPASS");
            submitButton.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NXT");
            btnNotNow.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }
        /// <summary>
        /// After a key press the length is the position just added, so 4 selects image4. After a
        /// delete 1 is added back: going from 1 to 0 selects image1. Results outside 1 to 4 change
        /// nothing.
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
