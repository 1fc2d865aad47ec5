/*
 * Drives the login and security settings screen: a link to change the password, a link to create
 * or change a passcode, and two switches for passcode and biometric (or touch) login. Labels are
 * loaded from DataDictionary by key, picking biometric or touch wording by whether the API level
 * is at least 28. OnResume reads the stored login option ("CREATEPASSCODE", "TOUCHID", "ALL" or
 * anything else) and sets both switches to match. While it does this, IsSwitchEventReady is held
 * false so the handlers ignore these programmatic changes. A user toggle either saves a new
 * combined option, removes the stored key when both switches are off, or opens a passcode or
 * biometric setup screen when the needed token is missing.
 */
using System;
using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
using Garmenix.Com.Droid.Activities.PasscodeAuthentication;
using Garmenix.Com.Droid.Activities.Settings;
using Garmenix.Com.Droid.Fragments.BiometricAuthentication;
using Garmenix.Com.Droid.Fragments.Settings;
using Garmenix.Com.Helpers;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Storage;
using Activity = Android.App.Activity;

namespace Garmenix.Com.Droid.Fragments
{
    public class LoginSecurityFragment : BaseFragment
    {
        RelativeLayout goToUpdatePassword, layoutChangePasscode;
        TextView textViewTouchId, txtViewUseSetPasscode;
        static Switch switchPasscode, switchTouchId;
        /// <summary>
        /// Gate for both CheckedChange handlers. It stays false from view creation until
        /// SetInitialToggleCheck has set both switches, so taps and programmatic Checked writes
        /// made before then are not treated as user choices.
        /// </summary>
        bool IsSwitchEventReady;

        public static LoginSecurityFragment NewInstance()
        {
            var frag = new LoginSecurityFragment { Arguments = new Bundle() };
            return frag;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.loginsecurity_layout, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            view.FindViewById<TextView>(Resource.Id.txtTitle).Click += CloseFragment_Clicked;

            goToUpdatePassword = (RelativeLayout)view.FindViewById(Resource.Id.change_password_option);
            goToUpdatePassword.Click += UpdatePassword_Clicked;


            textViewTouchId = (TextView)view.FindViewById(Resource.Id.txtViewUseSetTouchId);

            switchTouchId = (Switch)view.FindViewById(Resource.Id.switch_settings_passcodeTouchId);
            switchTouchId.CheckedChange += SwitchTouchId_CheckedChange;

            txtViewUseSetPasscode = (TextView)view.FindViewById(Resource.Id.txtViewUseSetPasscode);

            switchPasscode = (Switch)view.FindViewById(Resource.Id.switch_settings_passcode);
            switchPasscode.CheckedChange += SwitchPasscode_CheckedChange;

            layoutChangePasscode = (RelativeLayout)view.FindViewById(Resource.Id.change_passcode_layout);
            layoutChangePasscode.Click += ChangePasscode_Clicked;

            // Kept false here because SetInitialToggleCheck only runs from OnResume and awaits
            // storage first. Until it finishes, the switches' default states must not trigger
            // saves or navigation.
            IsSwitchEventReady = false;
            SetLabels(view);
        }
        public override void OnResume()
        {
            base.OnResume();
            // Calling this in OnResume resyncs the switches from storage every time the screen
            // returns, including after back navigation from the passcode or biometric setup
            // screens. There a switch may have been left checked without any option being saved.
            SetInitialToggleCheck();
        }

        /// <summary>
        /// async void, so labels whose text depends on stored tokens fill in after the awaits
        /// finish, while the static labels are set at once.
        /// </summary>
        private async void SetLabels(View view)
        {
            view.FindViewById<TextView>(Resource.Id.txtViewLoginSecurity).Text = DataDictionary.GetShortSiteCoreDescription("ASC_LBL_LGNSEC");
            view.FindViewById<TextView>(Resource.Id.txtViewChngPass).Text = DataDictionary.GetShortSiteCoreDescription("SETT_LBL_UPD_PSWD");
            view.FindViewById<TextView>(Resource.Id.changePasscodeTextview).Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CHNGPSCD");

            // With a fingerprint token of exactly "YES" the label offers to use biometrics, and
            // otherwise to set them up. On API level 28 and above the biometric keys are used, and
            // below it the touch keys.
            if (await Session.GetBiometricFingerprintTokenValue() == "YES")
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                    textViewTouchId.Text = DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_USEBIOM");
                else
                    textViewTouchId.Text = DataDictionary.GetShortSiteCoreDescription("SETTINGS_LGNOPTION_USETCH");
            }
            else
            {
                if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                    textViewTouchId.Text = DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_SETBIOM");
                else
                    textViewTouchId.Text = DataDictionary.GetShortSiteCoreDescription("SETTINGS_LGNOPTION_SETTCH");
            }

            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                view.FindViewById<TextView>(Resource.Id.txtViewLSDesc).Text = DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_LSDESC");
                view.FindViewById<TextView>(Resource.Id.txtViewUseTouchDescrip).Text = DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_BIOMDESC");
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.txtViewLSDesc).Text = DataDictionary.GetShortSiteCoreDescription("SETT_LBL_LSDESC");
                view.FindViewById<TextView>(Resource.Id.txtViewUseTouchDescrip).Text = DataDictionary.GetShortSiteCoreDescription("LGN_TCH_OPTION_DESCR");
            }

            var passcode = await Session.GetPasscodeTokenValue();
            // A null or empty passcode token shows the create-passcode label, and any other value
            // shows the use-passcode label.
            if (string.IsNullOrEmpty(passcode) || passcode.Length == 0)
                txtViewUseSetPasscode.Text = DataDictionary.GetShortSiteCoreDescription("SETTINGS_LGNOPTION_CRTPSC");
            else
                txtViewUseSetPasscode.Text = DataDictionary.GetShortSiteCoreDescription("SETTINGS_LGNOPTION_USEPSC");
        }

        private async void SetInitialToggleCheck()
        {

            var UnsecureLoginOptionTokenValue = await Session.GetLoginOptionTokenValue();

            // Maps the stored option to the two switches: CREATEPASSCODE gives passcode only,
            // TOUCHID gives biometric only, ALL gives both, and any other value, including none,
            // gives neither.
            switch (UnsecureLoginOptionTokenValue)
            {
                case "CREATEPASSCODE":
                    // The gate is lowered before each Checked write because a CompoundButton
                    // raises CheckedChange synchronously when its state changes. Without it, these
                    // writes would re-save the option or open a setup screen.
                    IsSwitchEventReady = false;
                    switchPasscode.Checked = true;
                    switchTouchId.Checked = false;
                    IsSwitchEventReady = true;
                    break;
                case "TOUCHID":
                    IsSwitchEventReady = false;
                    switchTouchId.Checked = true;
                    switchPasscode.Checked = false;
                    IsSwitchEventReady = true;
                    break;
                case "ALL":
                    IsSwitchEventReady = false;
                    switchTouchId.Checked = true;
                    switchPasscode.Checked = true;
                    IsSwitchEventReady = true;
                    break;
                default:
                    IsSwitchEventReady = false;
                    switchPasscode.Checked = false;
                    switchTouchId.Checked = false;
                    IsSwitchEventReady = true;
                    break;
            }
        }

        private async void ChangePasscode_Clicked(object sender, EventArgs e)
        {
            // Track click
            Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Change Passcode", "On" } });

            // The passcode token decides the target screen: none stored opens
            // EnterPasscodeActivity to create one, otherwise ChangePasscodeActivity. Both replace
            // the main content frame and are added to the back stack, so Back returns here.
            FragmentTransaction ft = FragmentManager.BeginTransaction();
            // The HomeLogin extra is set to false on the host activity's intent before every
            // navigation to a passcode or biometric screen from this settings page.
            this.Activity.Intent.PutExtra("HomeLogin", false);
            var passcode = await Session.GetPasscodeTokenValue();
            if (string.IsNullOrEmpty(passcode) || passcode.Length == 0)
            {
                Fragment fragment = new EnterPasscodeActivity();
                ft.Replace(Resource.Id.MainContentFrame, fragment);
            }
            else
            {
                Fragment fragment = new ChangePasscodeActivity();
                ft.Replace(Resource.Id.MainContentFrame, fragment);
            }
            ft.SetTransition(FragmentTransit.FragmentFade);
            ft.AddToBackStack(null);
            ft.Commit();
        }

        /// <summary>
        /// Handles the biometric switch by its new state combined with the passcode switch's
        /// current state. Four cases: on alone saves TOUCHID, on with passcode saves ALL, off alone
        /// saves CREATEPASSCODE, and off with passcode also off removes the stored option. Turning
        /// it on without a fingerprint token of "YES" saves nothing and opens setup instead.
        /// </summary>
        private async void SwitchTouchId_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (IsSwitchEventReady)
            {
                var fingerprintToken = await Session.GetBiometricFingerprintTokenValue();
                if (e.IsChecked && !switchPasscode.Checked)
                {
                    // Track click
                    Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Use Biometric", "Off" } });

                    // An enrolled fingerprint token lets the option be saved directly. Otherwise
                    // the user is sent to enrol first, using BiometricAuthFragment on API level 28
                    // and above and FingerprintAuthenticationActivity below it.
                    if (fingerprintToken == "YES")
                    {
                        await Session.SetLoginOptionTokenValue("TOUCHID");
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_BIOM"), ToastLength.Short).Show();
                        else
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_TCH"), ToastLength.Short).Show();
                    }
                    else
                    {
                        FragmentTransaction ft = FragmentManager.BeginTransaction();
                        this.Activity.Intent.PutExtra("HomeLogin", false);
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                        {
                            Fragment fragment = new BiometricAuthFragment();
                            ft.Replace(Resource.Id.MainContentFrame, fragment);
                        }
                        else
                        {
                            Fragment fragment = new FingerprintAuthenticationActivity();
                            ft.Replace(Resource.Id.MainContentFrame, fragment);
                        }
                        ft.SetTransition(FragmentTransit.FragmentFade);
                        ft.AddToBackStack(null);
                        ft.Commit();
                    }
                }
                else if (e.IsChecked && switchPasscode.Checked)
                {
                    // Track click
                    Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Use Biometric", "On" } });

                    // Same enrolment check as the branch above. Here a null, empty or non-"YES"
                    // token sends the user to setup, and only an enrolled token saves ALL.
                    if (string.IsNullOrEmpty(fingerprintToken) || fingerprintToken != "YES")
                    {
                        FragmentTransaction ft = FragmentManager.BeginTransaction();
                        this.Activity.Intent.PutExtra("HomeLogin", false);
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                        {
                            Fragment fragment = new BiometricAuthFragment();
                            ft.Replace(Resource.Id.MainContentFrame, fragment);
                        }
                        else
                        {
                            Fragment fragment = new FingerprintAuthenticationActivity();
                            ft.Replace(Resource.Id.MainContentFrame, fragment);
                        }
                        ft.SetTransition(FragmentTransit.FragmentFade);
                        ft.AddToBackStack(null);
                        ft.Commit();
                    }
                    else
                    {
                        await Session.SetLoginOptionTokenValue("ALL");
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_BIOMPSC"), ToastLength.Short).Show();
                        else
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_TCHPSC"), ToastLength.Short).Show();
                    }
                }
                else if ((!e.IsChecked && !switchPasscode.Checked))
                {
                    // With both switches off, nothing is written. The stored key is removed
                    // instead, so the next SetInitialToggleCheck falls to its default case and
                    // leaves both switches off.
                    SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                    Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_NONE"), ToastLength.Short).Show();
                }
                else if ((!e.IsChecked && switchPasscode.Checked))
                {
                    await Session.SetLoginOptionTokenValue("CREATEPASSCODE");
                    Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_PSC"), ToastLength.Short).Show();
                }
            }
        }

        /// <summary>
        /// Mirror of the biometric handler for the passcode switch. On alone saves CREATEPASSCODE,
        /// on with biometric saves ALL, off alone removes the stored option, and off with biometric
        /// on saves TOUCHID. Turning it on with no passcode token opens
        /// EnterPasscodeInSettingActivity instead of saving.
        /// </summary>
        private async void SwitchPasscode_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (IsSwitchEventReady)
            {
                var passcodeToken = await Session.GetPasscodeTokenValue();

                if (e.IsChecked && !switchTouchId.Checked)
                {
                    // Track click
                    Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Use Passcode", "Off" } });

                    // Both "on" branches check the passcode token the same way. A null or empty
                    // token means no passcode exists yet, so the setup screen is pushed and no
                    // option is stored until the user returns.
                    if (string.IsNullOrEmpty(passcodeToken) || passcodeToken.Length == 0)
                    {
                        FragmentTransaction ft = FragmentManager.BeginTransaction();
                        this.Activity.Intent.PutExtra("HomeLogin", false);
                        Fragment fragment = new EnterPasscodeInSettingActivity();
                        ft.Replace(Resource.Id.MainContentFrame, fragment);
                        ft.SetTransition(FragmentTransit.FragmentFade);
                        ft.AddToBackStack(null);
                        ft.Commit();
                    }
                    else
                    {
                        await Session.SetLoginOptionTokenValue("CREATEPASSCODE");
                        Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_PSC"), ToastLength.Short).Show();
                    }
                }
                else if (e.IsChecked && switchTouchId.Checked)
                {
                    // Track click
                    Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Use Passcode", "On" } });

                    if (string.IsNullOrEmpty(passcodeToken) || passcodeToken.Length == 0)
                    {
                        FragmentTransaction ft = FragmentManager.BeginTransaction();
                        this.Activity.Intent.PutExtra("HomeLogin", false);
                        Fragment fragment = new EnterPasscodeInSettingActivity();
                        ft.Replace(Resource.Id.MainContentFrame, fragment);
                        ft.SetTransition(FragmentTransit.FragmentFade);
                        ft.AddToBackStack(null);
                        ft.Commit();
                    }
                    else
                    {
                        // The toast is shown before ALL is awaited into storage, so the message
                        // appears even while the save is still pending.
                        if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_BIOMPSC"), ToastLength.Short).Show();
                        else
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_TCHPSC"), ToastLength.Short).Show();

                        await Session.SetLoginOptionTokenValue("ALL");
                    }
                }
                else if (!e.IsChecked && !switchTouchId.Checked)
                {
                    SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                    Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_NONE"), ToastLength.Short).Show();
                }
                else if (!e.IsChecked && switchTouchId.Checked)
                {
                    // Turning the passcode off while biometrics stay on narrows the option to
                    // TOUCHID. The toast uses biometric wording on API level 28 and above and
                    // touch wording below it.
                    await Session.SetLoginOptionTokenValue("TOUCHID");

                    if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
                        Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("BMTRC_SETT_LBL_BIOM"), ToastLength.Short).Show();
                    else
                        Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("TCHID_SETT_LBL_TCH"), ToastLength.Short).Show();
                }
            }
        }

        private void UpdatePassword_Clicked(object sender, EventArgs e)
        {
            // Track click
            Analytics.TrackEvent("Settings", new System.Collections.Generic.Dictionary<string, string> { { "Update Password", "Click" } });

            // Password updates go through AddFrag, while the title tap uses ReplaceFrag back to
            // SettingsFragment; both helpers come from BaseFragment.
            AddFrag(UpdatePasswordFragment.NewInstance());
        }

        void CloseFragment_Clicked(object sender, EventArgs e)
        {
            ReplaceFrag(SettingsFragment.NewInstance());
        }
    }
}
