/*
 * Picks one fragment from the launching intent's boolean extras and places it in
 * fragmentContainer. The extras are tested in a fixed order, so when several are true the first
 * match wins: enterpasscode, confirmPasscode, changepasscode, isBiometricOptionDisplayed, and
 * otherwise the fingerprint setup fragment. Only the confirm screen receives data: three token
 * values read from Session before the fragment is shown.
 */
using Android.App;
using Android.OS;
using Garmenix.Com.Droid.Activities.PasscodeAuthentication;
using Garmenix.Com.Droid.Activities.Settings;
using Garmenix.Com.Droid.Fragments.BiometricAuthentication;
using Garmenix.Com.Helpers;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garmenix.Com.Droid.Activities.FingerprintAuthentication
{
    /// <summary>
    /// Hosts the quick-login screens in fragmentContainer: creating a passcode (enterpasscode),
    /// signing in with it (confirmPasscode), changing it (changepasscode), or else setting up
    /// biometric login, with the system prompt where the login options offered it.
    /// </summary>
    [Activity(Label = "Garmenix")]
    public class AuthenticationActivity : BaseActivity
    {
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_authentication);
            Fragment fragment;
            if (Intent.GetBooleanExtra("enterpasscode", false))
            {
                fragment = EnterPasscodeActivity.NewInstance();
            }
            else if (Intent.GetBooleanExtra("confirmPasscode", false))
            {
                var confirmPasscode = ConfirmPasscodeActivity.NewInstance();
                // The fields are set before the fragment is committed, so the fragment has the
                // tokens when its own lifecycle starts. While a read is still pending, the
                // container stays empty.
                confirmPasscode.passcodeTokenVal = await Session.GetPasscodeTokenValue();
                confirmPasscode.loginOptionTokenVal = await Session.GetLoginOptionTokenValue();
                confirmPasscode.changePasscodeTokenVal = await Session.GetChangePasscodeTokenValue();
                fragment = confirmPasscode;
            }
            else if (Intent.GetBooleanExtra("changepasscode", false))
            {
                fragment = ChangePasscodeActivity.NewInstance();
            }
            else if (Intent.GetBooleanExtra("isBiometricOptionDisplayed", false))
            {
                fragment = BiometricAuthFragment.NewInstance();
            }
            else
            {
                fragment = FingerprintAuthenticationActivity.NewInstance();
            }
            // Replace without AddToBackStack, so the transaction cannot be popped back to the
            // empty container.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragmentContainer, fragment).Commit();
        }
    }
}
