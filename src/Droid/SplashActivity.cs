using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Activities.BiometricAuthentication;
using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
using Garmenix.Com.Droid.Activities.Login;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Fragments.IdamLogin;
using Garmenix.Com.Droid.Fragments.Settings;
using Garmenix.Com.Droid.Listeners;
using Garmenix.Com.ViewModels;

namespace Garmenix.Com.Droid
{
    /// <summary>
    /// Launcher and signed-out host. It loads the label dictionary, then hands a returning user to
    /// the stored quick login (TOUCHID or ALL: biometric prompt from API 28, else fingerprint;
    /// CREATEPASSCODE: passcode) unless started with data=USER_CANCEL_FP_OR_DO_MANUALLOGIN;
    /// otherwise it shows the landing screen in content_frame under ROOT_BEFORE_LOGIN, with the
    /// bottom bar for signed-out screens.
    /// </summary>
    [Activity(Label = "Garmenix", MainLauncher = true)]
    public class SplashActivity : BaseActivity
    {
        public bool IsTransactionSafe { get; private set; }
        public FragOutageCenter FragOutageCenterInstance { get; set; }
        public FragEnterNewAddress FragEnterNewAddr { get; set; }
        public RegistrationEmailVerificationFragment FragEmailVerification { get; set; }

        DataDictionaryViewModel dictionary;
        View[] tabs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);
            tabs = new[] { FindViewById(Resource.Id.nav_home), FindViewById(Resource.Id.nav_pay), FindViewById(Resource.Id.nav_usage), FindViewById(Resource.Id.nav_outages), FindViewById(Resource.Id.nav_settings) };
            for (int i = 0; i < tabs.Length; i++)
            {
                int tab = i;
                tabs[i].Click += (s, e) => OpenTab(tab);
            }
            // Labels must be loaded before the first screen sets its texts.
            dictionary = new DataDictionaryViewModel();
            dictionary.DataDictionaryResponses.CollectionChanged += Dictionary_CollectionChanged;
            dictionary.errorResponse.CollectionChanged += Dictionary_CollectionChanged;
            dictionary.DataDictionaryCommand.Execute(null);
        }

        async void Dictionary_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add || SupportFragmentManager.BackStackEntryCount != 0)
            {
                return;
            }
            var loginOption = Intent.GetStringExtra("data") == "USER_CANCEL_FP_OR_DO_MANUALLOGIN" ? null : await Session.GetLoginOptionTokenValue();
            if (loginOption == "TOUCHID" || loginOption == "ALL")
            {
                StartActivity(new Intent(this, (int)Build.VERSION.SdkInt >= 28 ? typeof(BiometricAutoLoginAuthActivity) : typeof(LoginWithFingerprintActivity)));
                Finish();
            }
            else if (loginOption == "CREATEPASSCODE")
            {
                var intent = new Intent(this, typeof(AuthenticationActivity));
                intent.PutExtra("confirmPasscode", true);
                StartActivity(intent);
                Finish();
            }
            else
            {
                OpenTab(0);
            }
        }

        /// <summary>
        /// Home shows the landing screen; Pay and Usage ask for a login first and carry on to that
        /// screen after it; Outages and Settings work signed out.
        /// </summary>
        void OpenTab(int tab)
        {
            SupportFragmentManager.PopBackStack(null, (int)PopBackStackFlags.Inclusive);
            AndroidX.Fragment.App.Fragment frag;
            switch (tab)
            {
                case 1:
                case 2:
                    frag = IdamLoginFragment.NewInstance();
                    frag.Arguments.PutString("user_login", "USERLOGIN");
                    frag.Arguments.PutBoolean(tab == 1 ? "PayNotLoggedIn" : "UsageNotLoggedIn", true);
                    break;
                case 3:
                    frag = FragOutageCenter.NewInstance();
                    break;
                case 4:
                    frag = SettingsFragment.NewInstance();
                    break;
                default:
                    frag = IdamLoginFragment.NewInstance();
                    break;
            }
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).AddToBackStack("ROOT_BEFORE_LOGIN").Commit();
            SetSelectedMenu(tab);
        }

        public void SetSelectedMenu(int position)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].Selected = i == position;
            }
        }

        public void ClearEnterAddressFragmentData() => FragEnterNewAddr?.ClearFieldsData();

        public void ClearEmailVerificationFragmentData() => FragEmailVerification?.ClearFieldsData();

        public void ReportAnotherOutage() => FragOutageCenterInstance?.RepostAnotherOutageIssue();

        protected override void OnResume()
        {
            base.OnResume();
            IsTransactionSafe = true;
        }

        protected override void OnPause()
        {
            IsTransactionSafe = false;
            base.OnPause();
        }

        /// <summary>
        /// The screen in content_frame handles back first when it asks to; back on another tab goes
        /// to the landing screen, and back on the landing screen leaves the app.
        /// </summary>
        public override void OnBackPressed()
        {
            var current = SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);
            if (current is IOnBackPressed screen)
            {
                screen.OnBackPressed();
            }
            else if (current is IOutageBackPressListener outageScreen && outageScreen.OnBackPressed())
            {
            }
            else if (SupportFragmentManager.BackStackEntryCount > 1)
            {
                SupportFragmentManager.PopBackStack();
            }
            else if (!tabs[0].Selected)
            {
                OpenTab(0);
            }
            else
            {
                FinishAffinity();
            }
        }
    }
}
