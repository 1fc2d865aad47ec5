/*
 * Runs a fingerprint login. On creation it checks, in order, fingerprint permission, sensor
 * hardware, enrolled fingerprints and a secure lock screen, and the first failing check shows an
 * alert whose button leads back to SplashActivity. When all checks pass, it creates a
 * FingerprintSecondTimeLoginHandler, shows a progress dialog with a Cancel button, and asks the
 * handler to generate a key and initialise its cipher. Only if that initialisation succeeds does
 * it wrap the cipher in a CryptoObject and start authentication under the LOGINWITHFINGERPRINT
 * flow tag. The back key is disabled, so the dialog buttons are the way out.
 */
namespace Garmenix.Com.Droid.Activities.Login
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Hardware.Fingerprints;
    using Android.OS;
    using Android.Widget;
    using Garmenix.Com.Droid.Helpers;
    using Javax.Crypto;
    using Garmenix.Com.Helpers;
    using System;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.Views;
    using AndroidX.Core.App;

    [Activity(Label = "LoginWithFingerprintActivity")]
    public class LoginWithFingerprintActivity : Activity
    {
        FingerprintSecondTimeLoginHandler handler;
        FingerprintManager fingerprintManager;
        /// <summary>
        /// Reads the handler's cipher on every access, so it throws if used before
        /// FingerprintAuthentication creates the handler, and it is only used here after CipherInit
        /// returns true.
        /// </summary>
        Cipher cipher => handler.cipher;
        View viewLoginWithFingerprint;
        /// <summary>
        /// Public and static, so the progress dialog can be reached without a reference to this
        /// activity; each call to ShowFingerprintAuthenticationDialog replaces it.
        /// </summary>
        public static AlertDialog builder;
        TextView txtTouchIdGarmenix, txtAuthProceed;

        KeyguardManager keyguardManager;
        AlertDialog.Builder adBuilder;
        AlertDialog alertDialog;
        readonly string fingerprintAuthenticationFlow = "LOGINWITHFINGERPRINT";
        /// <summary>
        /// Passed to every alert raised by the checks in FingerprintAuthentication; while it is
        /// false, each alert gets the OK button that returns to SplashActivity.
        /// </summary>
        bool isSuccess = false;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            adBuilder = new AlertDialog.Builder(this);
            alertDialog = adBuilder.Create();
            FingerprintAuthentication();
        }
        public void ShowFingerprintAuthenticationDialog()
        {
            viewLoginWithFingerprint = LayoutInflater.Inflate(Resource.Layout.AuthenticationInProgress, null);
            builder = new AlertDialog.Builder(this).Create();
            builder.SetView(viewLoginWithFingerprint);
            builder.SetCanceledOnTouchOutside(false);
            Button btnCancel = viewLoginWithFingerprint.FindViewById<Button>(Resource.Id.btnCancel);
            txtTouchIdGarmenix = viewLoginWithFingerprint.FindViewById<TextView>(Resource.Id.txtTouchIdaps);
            txtAuthProceed = viewLoginWithFingerprint.FindViewById<TextView>(Resource.Id.txtAuthProceed);
            btnCancel.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL");
            txtTouchIdGarmenix.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TOUCHIDAPS");
            txtAuthProceed.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTHTOPRCD");
            
            // Cancel marks the session as a cancelled fingerprint login and opens SplashActivity
            // with the manual-login extra, then closes the dialog; this activity itself is not
            // finished here.
            btnCancel.Click += (object sender, EventArgs e) =>
            {
                Session.IsCancel_Fingerprint = "ISCANCEL_FINGERPRINT";
                var intent = new Intent(this, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                this.StartActivity(intent);
                builder.Dismiss();
            };
            builder.Show();
        }
        public void FingerprintAuthentication()
        {
            keyguardManager = (KeyguardManager)GetSystemService(Android.Content.Context.KeyguardService);
            fingerprintManager = (FingerprintManager)GetSystemService(Android.Content.Context.FingerprintService);

            // Each failed check returns at once, so HasEnrolledFingerprints and the keyguard check
            // run only after permission and hardware are confirmed.
            if (ActivityCompat.CheckSelfPermission(this, Android.Manifest.Permission.UseFingerprint) != Permission.Granted)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.garmenix_logo, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_PRMSNDSBLD"), isSuccess);
                return;
            }
            if (!fingerprintManager.IsHardwareDetected)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.garmenix_logo, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG"), "Touch Id is not supported for this device.", isSuccess);
                return;
            }
            else
            {
                if (!fingerprintManager.HasEnrolledFingerprints)
                {
                    DisplayAlertDialogForAuthentication(Resource.Drawable.garmenix_logo, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TCHIDREG"), isSuccess);
                    return;
                }
                if (!keyguardManager.IsKeyguardSecure)
                {
                    DisplayAlertDialogForAuthentication(Resource.Drawable.garmenix_logo, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LKSECSET"), isSuccess);
                    return;
                }

                handler = new FingerprintSecondTimeLoginHandler(this);
                // The progress dialog appears before key generation and cipher setup. If
                // CipherInit returns false, authentication never starts and the dialog stays up
                // until Cancel is pressed.
                ShowFingerprintAuthenticationDialog();

                handler.GenKey();

                if (handler.CipherInit())
                {
                    var cryptoObject = new FingerprintManager.CryptoObject(cipher);
                    handler.StartAuthentication(fingerprintManager, cryptoObject, fingerprintAuthenticationFlow);
                }
            }
        }
        /// <summary>
        /// Builds a fresh dialog on each call and stores it in alertDialog, so the button callback
        /// dismisses the dialog that was shown. With isSuccess true, the button uses the cancel
        /// label and opens HomePageDummyActivity; otherwise OK opens SplashActivity with the
        /// manual-login extra and finishes this activity.
        /// </summary>
        public void DisplayAlertDialogForAuthentication(int imageResourceId, string setTitle, string setMessage, bool isSuccess)
        {
            adBuilder = new AlertDialog.Builder(this);
            alertDialog = adBuilder.Create();
            alertDialog.SetIcon(imageResourceId);
            alertDialog.SetTitle(setTitle);
            alertDialog.SetMessage(setMessage);
            alertDialog.SetCanceledOnTouchOutside(false);
            if (isSuccess)
            {
                alertDialog.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    alertDialog.Dismiss();
                    var intent = new Intent(this, typeof(Home.HomePageDummyActivity));
                    this.StartActivity(intent);
                });
            }
            else
            {
                alertDialog.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    alertDialog.Dismiss();
                    var intent = new Intent(this, typeof(SplashActivity));
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    StartActivity(intent);
                    Finish();
                });
            }
            alertDialog.Show();
        }

        /// <summary>
        /// Ignores the back key without calling the base method, so back cannot close this
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
            return;
        }
    }
}
