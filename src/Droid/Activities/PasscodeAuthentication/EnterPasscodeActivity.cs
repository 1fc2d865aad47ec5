/*
 * Collects a four-digit passcode on a keypad fragment. Digit and delete buttons pass their
 * TransitionName to a shared PasscodeCommonFunctions object, which keeps the running passcode and
 * returns it; after each press, one of four indicator images is updated to match the new length.
 * Submit accepts exactly four characters, saves them to secure storage and moves to
 * ConfirmPasscodeActivity, giving it the passcode, login-option and change-passcode tokens read
 * from Session. The change-passcode token also picks the heading and whether the back icon shows,
 * and both the back and Not Now buttons may remove the change-passcode storage key before leaving.
 */
namespace Garmenix.Com.Droid.Activities.PasscodeAuthentication
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Garmenix.Com.Droid.Fragments;
    using Garmenix.Com.Droid.Helpers;
    using Garmenix.Com.Helpers;
    using Garmenix.Com.Models;
    using System;
    using Android.Graphics.Drawables;
    using static Android.Provider.Settings;

    using Fragment = AndroidX.Fragment.App.Fragment;
    using AppCompatActivity = AndroidX.AppCompat.App.AppCompatActivity;
    using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
    using AndroidX.Preference;
    using System.Diagnostics;
    using Garmenix.Com.Droid.Activities.Home;
    using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
    using Microsoft.Maui.Storage;

    public class EnterPasscodeActivity : BaseFragment
    {
        /// <summary>
        /// Holds the digits entered so far; the passcode field below is only the string its
        /// SetPasscodeForLogin last returned, so both are reset together.
        /// </summary>
        PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();
        ImageView image;
        ImageView image1, image2, image3, image4;
        TextView enterPasscodeText, txtFourDigtSecConv, txtEnterPasscode;
        Button submitButton, btnBackIcon, btnNotNow;
        ISharedPreferences sharedPreferences;

        private string passcode = string.Empty;
        private string changePasscodeTokenVal;
        bool isCalledFromPasscodeFlow = true;
        bool isDelete = false;
        /// <summary>
        /// Creates the fragment with an empty argument bundle; none of the code here reads
        /// arguments.
        /// </summary>
        public static EnterPasscodeActivity NewInstance()
        {
            EnterPasscodeActivity reminderFrag = new EnterPasscodeActivity { Arguments = new Bundle() };
            return reminderFrag;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.enter_your_passcode_layout, container, false);
        }

        /// <summary>
        /// Declared async void because it awaits the change-passcode token. The keypad is wired and
        /// labelled first, so the heading and back icon are set only after that await completes.
        /// </summary>
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Clears both copies of the passcode so a new view starts with zero digits in the
            // helper and in this fragment.
            objPasscode.passcode = string.Empty;
            passcode = string.Empty;
            image = new ImageView(Activity);
            view.FindViewById<Button>(Resource.Id.number1).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number2).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number3).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number4).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number5).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number6).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number7).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number8).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number9).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.number0).Click += Button_Click;
            view.FindViewById<Button>(Resource.Id.buttonDel).Click += ButtonDel_Click;

            submitButton = (Button)view.FindViewById<Button>(Resource.Id.btnSubmit);
            submitButton.Click += SubmitButton_Click;
            
            btnNotNow = view.FindViewById<Button>(Resource.Id.buttonNotNow);
            btnNotNow.Click += ButtonNotNow_Click;

            enterPasscodeText = view.FindViewById<TextView>(Resource.Id.txtEnterPasscode);
            txtFourDigtSecConv = view.FindViewById<TextView>(Resource.Id.txtFourDigtSecConv);
            txtEnterPasscode = view.FindViewById<TextView>(Resource.Id.txtEnterNewpasscode);

            btnBackIcon = (Button)view.FindViewById<Button>(Resource.Id.btnBackIcon);
            btnBackIcon.Click += BackIcon_Click;
            image1 = (ImageView)view.FindViewById<ImageView>(Resource.Id.imageView1);
            image2 = (ImageView)view.FindViewById<ImageView>(Resource.Id.imageView2);
            image3 = (ImageView)view.FindViewById<ImageView>(Resource.Id.imageView3);
            image4 = (ImageView)view.FindViewById<ImageView>(Resource.Id.imageView4);
            LoadSitecoreLabels();
            changePasscodeTokenVal = await Session.GetChangePasscodeTokenValue();
            // Only the exact value CHANGEPASSCODEFLOW counts as the change-passcode flow. Any
            // other value, including null, gets the login heading and hides the back icon with
            // Invisible, which still keeps its space in the layout.
            if (changePasscodeTokenVal == "CHANGEPASSCODEFLOW")
            {
                enterPasscodeText.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CHNGPSCD");
                btnBackIcon.Visibility = ViewStates.Visible;
            }
            else
            {
                enterPasscodeText.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGINPASSCODE");
                btnBackIcon.Visibility = ViewStates.Invisible;
            }
        }

        private async void BackIcon_Click(object sender, EventArgs e)
        {
            // The storage key is removed only when the token is non-empty; AuthenticationActivity
            // is started with changepasscode set to true either way.
            if (!string.IsNullOrEmpty(await Session.GetChangePasscodeTokenValue()))
            {
                SecureStorage.Remove("change_passcode_flow_key");    
            }

            var intent = new Intent(Activity, typeof(Garmenix.Com.Droid.Activities.FingerprintAuthentication.AuthenticationActivity));
            intent.PutExtra("changepasscode", true);
            StartActivity(intent);
        }

        void ButtonDel_Click(object sender, EventArgs e)
        {
            isDelete = true;
            // The delete button's TransitionName goes to the same SetPasscodeForLogin used for
            // digits.
            var numberCode = (sender as Button).TransitionName.ToString();
            // With nothing entered the helper is not called, so the passcode stays empty and the
            // redraw below targets slot 1 (0 plus 1).
            if (passcode.Length != 0)
            {
                passcode = objPasscode.SetPasscodeForLogin(numberCode);
            }

            FillOrEmptyPasscodeImage(passcode.Length, isDelete);
        }

        public void Button_Click(object sender, EventArgs e)
        {
            isDelete = false;
            // The digit comes from the button's TransitionName; the length afterwards picks which
            // indicator is updated.
            var number = (sender as Button).TransitionName.ToString();
            passcode = objPasscode.SetPasscodeForLogin(number);
            FillOrEmptyPasscodeImage(passcode.Length, isDelete);
        }
        async void SubmitButton_Click(object sender, EventArgs e)
        {
            // Exactly four characters are required; anything else only shows a toast and stays on
            // this screen.
            if (!string.IsNullOrEmpty(passcode) && passcode.Length == 4)
            {
                // The passcode is kept in secure storage under tmp_entered_passcode rather than
                // set on the new fragment, while the three tokens are read here and assigned to it
                // directly.
                await Session.SetSecureStorageAsync("tmp_entered_passcode", passcode);

                var passcodeTokenVal = await Session.GetPasscodeTokenValue();
                var loginOptionTokenVal = await Session.GetLoginOptionTokenValue();
                var changePasscodeTokenVal = await Session.GetChangePasscodeTokenValue();

                ConfirmPasscodeActivity confirmPasscode = ConfirmPasscodeActivity.NewInstance();
                confirmPasscode.passcodeTokenVal = passcodeTokenVal;
                confirmPasscode.loginOptionTokenVal = loginOptionTokenVal;
                confirmPasscode.changePasscodeTokenVal = changePasscodeTokenVal;
                var fragment = this.FragmentManager.BeginTransaction();
                
                fragment.Replace(Resource.Id.fragmentContainer, confirmPasscode);
                fragment.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentOpen);
                // Added to the back stack, so going back from the confirm screen returns to this
                // fragment.
                fragment.AddToBackStack(null);
                fragment.Commit();
            }
            else
            {
                Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FRDGTPSCD"), ToastLength.Short).Show();
            }
        }

        private async void ButtonNotNow_Click(object sender, EventArgs e)
        {
            try
            {
                // The default of true means an intent with no HomeLogin extra starts a new session
                // and goes home; only an explicit false pops back to the previous fragment.
                if (Activity.Intent.GetBooleanExtra("HomeLogin",true))
                {
                    AutoLogOffHelper autoLogOffHelperObj = new AutoLogOffHelper();
                    autoLogOffHelperObj.SessionInitiate();
                    Session.IsSessionActive = true;
                        
                    if (!string.IsNullOrEmpty(await Session.GetChangePasscodeTokenValue()))
                    {
                        SecureStorage.Remove("change_passcode_flow_key");
                    }
                    
                    var intent = new Intent(Activity, typeof(HomePageDummyActivity));
                    StartActivity(intent);
                    
                   
                }
                else
                {
                    this.FragmentManager.PopBackStack();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        void LoadSitecoreLabels()
        {
            txtFourDigtSecConv.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FOURDIGTSECCONV");
            txtEnterPasscode.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ENTRPASS");
            submitButton.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NXT");
            btnNotNow.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }

        /// <summary>
        /// Maps a passcode length to one of four indicator slots. After a delete the length has
        /// already dropped, so one is added to reach the slot just vacated. For example, deleting
        /// from three digits gives length 2, plus 1 makes 3, so image3 is redrawn with the delete
        /// image. Lengths outside 1 to 4 match no case and change nothing.
        /// </summary>
        void FillOrEmptyPasscodeImage(int passcodeLength, bool isDelete)
        {
            if (isDelete)
            {
                passcodeLength += 1;
            }
            switch (passcodeLength)
            {
                case 1:
                    // isCalledFromPasscodeFlow starts true and is never reassigned in this class,
                    // so only isDelete changes the chosen resource.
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
