/*
 * Offers to turn on biometric login. The Use button checks hardware, enrollment and a secure lock
 * screen before showing a BiometricPrompt. Prompt outcomes come back through BiometricAuthHandler,
 * which calls this fragment's IHandleAuth methods. Success swaps in BiometricAuthSuccessFragment,
 * and a lockout shows an alert. The prompt's cancel button and the Not Now button both either open
 * the home activity or pop the back stack, depending on the "HomeLogin" intent extra.
 */
using System;
using Android.App;
using Android.Content;
using Android.Hardware.Biometrics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Helpers;
using static Garmenix.Com.Helpers.DataDictionary;
using AlertDialog = Android.App.AlertDialog;
using BiometricManager = AndroidX.Biometric.BiometricManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Fragments.BiometricAuthentication
{
    public class BiometricAuthFragment : BaseFragment, IDialogInterfaceOnClickListener, Java.Util.Concurrent.IExecutor, IHandleAuth
    {
        /// <summary>
        /// Holds the built prompt, not a builder; it is rebuilt each time the view is created.
        /// </summary>
        private BiometricPrompt builder;
        private BiometricManager bioManager;
        private AlertDialog.Builder dialog;
        private AlertDialog alert;
        private BiometricAuthHandler authHandler;
        private Button buttonUseBiometric;
        private Button buttonNotNow;
        private TextView txtLoginWithBiometric;
        private TextView txtLoginBiometricDescr;
        private TextView txtBiometricDeviceInfo;

        public static BiometricAuthFragment NewInstance()
        {
            var fragment = new BiometricAuthFragment { Arguments = new Bundle() };
            return fragment;
        }       

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_biometric_auth, container, false);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // This fragment is passed as both the executor and the click listener of the negative
            // button, so pressing cancel in the prompt ends up in Execute.
            builder = new BiometricPrompt.Builder(this.Context)
                       .SetTitle(GetShortSiteCoreDescription("LGN_LBL_AUTH"))
                       .SetDescription(GetShortSiteCoreDescription("BMTRC_LGN_LBL_AUTHDESC"))
                       .SetNegativeButton(new Java.Lang.String(GetShortSiteCoreDescription("LGN_LBL_CNCL")), this, this)
                       .Build();

            bioManager = BiometricManager.From(Context);
            authHandler = new BiometricAuthHandler(this);

            txtLoginWithBiometric = view.FindViewById<TextView>(Resource.Id.txtLoginWithBiometric);
            txtLoginBiometricDescr = view.FindViewById<TextView>(Resource.Id.txtLoginBiometricDescr);
            txtBiometricDeviceInfo = view.FindViewById<TextView>(Resource.Id.txtBiometricDeviceInfo);
            
            buttonUseBiometric = view.FindViewById<Button>(Resource.Id.buttonUseBiometric);
            buttonUseBiometric.Click += ButtonUseBiometric_Click;

            buttonNotNow = view.FindViewById<Button>(Resource.Id.buttonNotNow);
            buttonNotNow.Click += ButtonNotNow_Click;

            LoadSitecoreLabels();
        }

        #region methods
        /// <summary>
        /// The negative button hands its click to Execute as a runnable, and Execute never runs
        /// that runnable, so this listener does nothing on that path.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
        }

        /// <summary>
        /// Ignores command and does the navigation itself. A missing "HomeLogin" extra counts as
        /// true, so the default is to open the home activity on the UI thread; false pops back to
        /// the previous fragment. Exceptions are only written to the console.
        /// </summary>
        public void Execute(Java.Lang.IRunnable command)
        {
            try
            {
                if (Activity.Intent.GetBooleanExtra("HomeLogin", true))
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ProceedToLogin();
                    });
                }
                else
                {
                    FragmentManager.PopBackStack();
                }
            } 
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Asks BiometricManager on each call, so ButtonUseBiometric_Click queries the status again
        /// for every comparison.
        /// </summary>
        private int GetBiometricStatus()
        {
            return bioManager.CanAuthenticate();
        }

        private void LoadSitecoreLabels()
        {
            txtLoginWithBiometric.Text = GetShortSiteCoreDescription("BMTRC_LGN_LBL_TITLE");
            txtLoginBiometricDescr.Text = GetShortSiteCoreDescription("BMTRC_LGN_LBL_INTRO");
            txtBiometricDeviceInfo.Text = GetShortSiteCoreDescription("BMTRC_LGN_LBL_DESC");

            buttonUseBiometric.Text = GetShortSiteCoreDescription("BMTRC_LGN_LBL_OPTION");
            buttonNotNow.Text = GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }

        /// <summary>
        /// Checks run in a fixed order: no or unavailable hardware, then no enrolled biometrics,
        /// then a lock screen that is not secure, and only then a success status shows the prompt.
        /// Example: hardware present and a fingerprint enrolled but no screen lock shows the
        /// lock-settings alert. A status matching none of these does nothing.
        /// </summary>
        private void ButtonUseBiometric_Click(object sender, EventArgs e)
        {
            var keyguardManager = (KeyguardManager)Context.GetSystemService(Context.KeyguardService);

            if (GetBiometricStatus() == BiometricManager.BiometricErrorNoHardware || GetBiometricStatus() == BiometricManager.BiometricErrorHwUnavailable)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.caution, GetShortSiteCoreDescription("LGN_LBL_WRNG"), GetShortSiteCoreDescription("BMTRC_ERR_NOSUPPORT"));
            }
            else if (GetBiometricStatus() == BiometricManager.BiometricErrorNoneEnrolled)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.caution, GetShortSiteCoreDescription("LGN_LBL_ERR"), GetShortSiteCoreDescription("BMTRC_ERR_NOBIOMETRIC"));
            }
            else if (!keyguardManager.IsKeyguardSecure)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.caution, GetShortSiteCoreDescription("LGN_LBL_ERR"), GetShortSiteCoreDescription("LGN_LBL_LKSECSET"));
            }
            else if (GetBiometricStatus() == BiometricManager.BiometricSuccess)
            {
                // The CancellationSignal is not kept, so this code never cancels the prompt;
                // callbacks run on the main executor.
                builder.Authenticate(new CancellationSignal(), Context.MainExecutor, authHandler);
            }
        }

        /// <summary>
        /// Same branching as Execute, but called on the UI thread already, so ProceedToLogin runs
        /// directly.
        /// </summary>
        private void ButtonNotNow_Click(object sender, EventArgs e)
        {
            try
            {
                if (Activity.Intent.GetBooleanExtra("HomeLogin", true))
                {
                    ProceedToLogin();
                }
                else
                {
                    FragmentManager.PopBackStack();
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Each call replaces the dialog and alert fields. Touching outside does not close the
        /// alert; only the OK button does.
        /// </summary>
        private void DisplayAlertDialogForAuthentication(int imageResourceId, string setTitle, string setMessage)
        {
            dialog = new AlertDialog.Builder(Activity);
            alert = dialog.Create();
            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            alert.SetCanceledOnTouchOutside(false);

            alert.SetButton(GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
            {
                alert.Dismiss();
            });
            alert.Show();
        }

        /// <summary>
        /// Starts the auto-log-off session and marks it active before opening the home activity;
        /// this activity is not finished here.
        /// </summary>
        private void ProceedToLogin()
        {
            var helper = new AutoLogOffHelper();
            helper.SessionInitiate();
            Session.IsSessionActive = true;
            var intent = new Intent(Activity, typeof(HomePageDummyActivity));
            StartActivity(intent);
        }

        #endregion methods

        /// <summary>
        /// Returns quietly if the fragment is detached. Unlike ProceedToLogin, this does not set
        /// Session.IsSessionActive; BiometricAuthSuccessFragment checks that flag when OK is
        /// pressed.
        /// </summary>
        public void HandleSuccessfulAuth()
        {
            if (FragmentManager == null) return;

            var fragmentTransaction = FragmentManager.BeginTransaction();
            if (fragmentTransaction == null) return;

            var fragment = new BiometricAuthSuccessFragment();
            fragmentTransaction.Replace(Resource.Id.fragment_biometric_auth_root_frame_layout, fragment);
            fragmentTransaction.SetTransition(FragmentTransaction.TransitFragmentFade);
            fragmentTransaction.AddToBackStack(null);
            fragmentTransaction.Commit();
            
            var helper = new AutoLogOffHelper();
            helper.SessionInitiate();
        }
        
        /// <summary>
        /// An unmatched attempt takes no action here.
        /// </summary>
        public void HandleAuthFailure()
        {
        }

        /// <summary>
        /// Only the two lockout codes produce an alert; any other error code, such as the user
        /// cancelling, is ignored. The message joins two texts with a comma and a line break.
        /// </summary>
        public void HandleAuthError(BiometricErrorCode errorCode)
        {
            // These are the realistic error codes that happens during Biometric Authentication

            if (errorCode == BiometricErrorCode.Lockout)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.caution, GetShortSiteCoreDescription("LGN_LBL_ERR"), GetShortSiteCoreDescription("BMTRC_ERR_TMNYINCATMP") + ",\n" + GetShortSiteCoreDescription("BMTRC_ERR_TEMPLOCK"));
            }
            else if (errorCode == BiometricErrorCode.LockoutPermanent)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.caution, GetShortSiteCoreDescription("LGN_LBL_ERR"), GetShortSiteCoreDescription("BMTRC_ERR_TMNYINCATMP") + ",\n" + GetShortSiteCoreDescription("BMTRC_ERR_PERMLOCK"));
            }
        }
    }
    /// <summary>
    /// Adapts the prompt's callbacks to IHandleAuth, running each base method first and then
    /// forwarding to the fragment passed to the constructor.
    /// </summary>
    public class BiometricAuthHandler : BiometricPrompt.AuthenticationCallback
    {
        private IHandleAuth callingFragment;

        public BiometricAuthHandler(IHandleAuth successFragment)
        {
            callingFragment = successFragment;
        }

        public override void OnAuthenticationSucceeded(BiometricPrompt.AuthenticationResult result)
        {
            base.OnAuthenticationSucceeded(result);
            callingFragment.HandleSuccessfulAuth();
        }

        public override void OnAuthenticationFailed()
        {
            base.OnAuthenticationFailed();

            callingFragment.HandleAuthFailure();
        }

        public override void OnAuthenticationError(BiometricErrorCode errorCode, Java.Lang.ICharSequence errString)
        {
            base.OnAuthenticationError(errorCode, errString);
            callingFragment.HandleAuthError(errorCode);
        }
    }
}
