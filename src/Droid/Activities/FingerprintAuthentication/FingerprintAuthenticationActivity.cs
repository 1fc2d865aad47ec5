/*
 * A fragment that offers to enable fingerprint login, with labels loaded from DataDictionary. The
 * Touch ID button checks permission, hardware, enrolled fingerprints and a secure lock screen in
 * that order, and the first failed check shows an OK-only alert. When all checks pass, it shows an
 * authenticating alert, generates a key, initialises the cipher and starts authentication through
 * FingerprintHandler. The handler calls ShowSuccess, which swaps in the success fragment and
 * closes the alert. Both "Not now" and the alert's Cancel button start the session and open the
 * home page, except that "Not now" pops the back stack when the HomeLogin extra is false.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Java.IO;
using Javax.Crypto;
using System;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Storage;
using Garmenix.Com.Droid.Activities.Home;


namespace Garmenix.Com.Droid.Activities.FingerprintAuthentication
{
    public class FingerprintAuthenticationActivity : BaseFragment, FingerprintHandler.IShowSuccess
    {
        /// <summary>
        /// Flow name passed to FingerprintHandler.StartAuthentication.
        /// </summary>
        private readonly string FingerprintAuthenticationFlow = "FINGERPRINTAUTHENTICATION";
        Button buttonTouchID;
        Button buttonNotNow;
        TextView txtLoginWithTouchId;
        TextView txtLgnlbllogtchid;
        TextView txtLongDescTouchId;
        private AlertDialog.Builder dialog;
        AlertDialog alert;
        private KeyguardManager keyguardManager;
        private FingerprintManager fingerprintManager;
        FingerprintHandler handler;
        /// <summary>
        /// Reads the handler's cipher, which is set up by CipherInit; the handler is created in
        /// OnViewCreated, so reading this earlier throws a NullReferenceException.
        /// </summary>
        private Cipher cipher => handler.cipher;
        /// <summary>
        /// Starts false and is set true only in the ready branch of FingerprintAuthentication;
        /// every alert gets this field rather than a literal, and no shown code sets it back to
        /// false.
        /// </summary>
        private bool isSuccess;
        public static FingerprintAuthenticationActivity NewInstance()
        {
            // Arguments is set to an empty Bundle so it is never null.
            return new FingerprintAuthenticationActivity() { Arguments = new Bundle() };
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the view to the
            // container.
            return inflater.Inflate(Resource.Layout.login_with_fingerprint, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            buttonTouchID = view.FindViewById<Button>(Resource.Id.buttonTouchID);
            buttonNotNow = view.FindViewById<Button>(Resource.Id.buttonNotNow);
            txtLoginWithTouchId = view.FindViewById<TextView>(Resource.Id.txtLoginWithTouchId);
            txtLgnlbllogtchid = view.FindViewById<TextView>(Resource.Id.txtLgnlbllogtchid);
            txtLongDescTouchId = view.FindViewById<TextView>(Resource.Id.txtLongDescTouchId);
            buttonTouchID.Click += ButtonTouchID_Click;
            buttonNotNow.Click += ButtonNotNow_Click;
            dialog = new AlertDialog.Builder(Activity);
            // An alert exists from the start so that Dismiss in ShowSuccess has an object to act
            // on; DisplayAlertDialogForAuthentication replaces both fields on every call.
            alert = dialog.Create();
            // The handler receives this fragment as IShowSuccess, which is how ShowSuccess is
            // called back after a successful scan.
            handler = new FingerprintHandler(Activity, this);
            LoadSitecoreLabels();
        }
        private void ButtonTouchID_Click(object sender, EventArgs e)
        {
            FingerprintAuthentication();
        }

        private void ButtonNotNow_Click(object sender, EventArgs e)
        {
            try
            {

                // The default of true means a missing extra is treated as a home login.
                if (Activity.Intent.GetBooleanExtra("HomeLogin", true))
                {
                    AutoLogOffHelper logOffHelper = new AutoLogOffHelper();
                    logOffHelper.SessionInitiate();
                    // The session is marked active before the home page starts.
                    Session.IsSessionActive = true;
                    Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                    StartActivity(intent);
                }
                else
                {
                    // When the extra is false, this returns to the previous fragment instead of
                    // opening the home page.
                    FragmentManager.PopBackStack();
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }

        }


        private void LoadSitecoreLabels()
        {
            txtLoginWithTouchId.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGTCHID");
            txtLgnlbllogtchid.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGTCHIDTXT");
            txtLongDescTouchId.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TCHIDDESC");
            buttonTouchID.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_USETCHID");
            buttonNotNow.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_NOTNOW");
        }


        public void FingerprintAuthentication()
        {
            // Both system services are fetched again on each tap.
            keyguardManager = (KeyguardManager)Context.GetSystemService(Context.KeyguardService);
            fingerprintManager = (FingerprintManager)Context.GetSystemService(Context.FingerprintService);
            if (ContextCompat.CheckSelfPermission(Activity, global::Android.Manifest.Permission.UseFingerprint) != Permission.Granted)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_PRMSNDSBLD"), isSuccess);

            }
            else if (!fingerprintManager.IsHardwareDetected)
            {
                // This message is a literal, not a dictionary label.
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG"), "Touch Id is not supported for this device.", isSuccess);

            }
            else if (!fingerprintManager.HasEnrolledFingerprints)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TCHIDREG"), isSuccess);

            }
            else if (!keyguardManager.IsKeyguardSecure)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LKSECSET"), isSuccess);
            }
            else
            {
                isSuccess = true;
                // The alert is shown before key generation so that it stays visible while the
                // handler waits for a finger.
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_icon, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTH"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TOUCHIDAPS"), isSuccess);
                handler.GenKey();
                // If cipher setup fails, no authentication starts and the authenticating alert
                // stays open.
                if (handler.CipherInit())
                {
                    FingerprintManager.CryptoObject cryptoObject = new FingerprintManager.CryptoObject(cipher);
                    handler.StartAuthentication(fingerprintManager, cryptoObject, FingerprintAuthenticationFlow);
                }
            }
        }

        public void DisplayAlertDialogForAuthentication(int imageResourceId, string setTitle, string setMessage, bool isSuccess)
        {
            // Each call builds a new dialog and overwrites the alert field, so ShowSuccess
            // dismisses the most recent one.
            dialog = new AlertDialog.Builder(Activity);
            alert = dialog.Create();
            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            alert.SetCanceledOnTouchOutside(false);
            // True gives a Cancel button that skips fingerprint setup and goes home with an active
            // session; false gives an OK button that only closes the alert.
            if (isSuccess)
            {
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    alert.Dismiss();
                    try
                    {
                        AutoLogOffHelper logOffHelper = new AutoLogOffHelper();
                        logOffHelper.SessionInitiate();
                        Session.IsSessionActive = true;
                        Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                        StartActivity(intent);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex);
                    }
                });
            }
            else
            {
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    alert.Dismiss();
                });
            }
            alert.Show();
        }
        public void ShowSuccess()
        {
            AndroidX.Fragment.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
            FingerprintAuthenticationSuccessActivity fragment = new FingerprintAuthenticationSuccessActivity();
            // Replaces whatever is in fragmentContainer with the success fragment.
            transaction.Replace(Resource.Id.fragmentContainer, fragment);
            transaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentFade);
            // Added to the back stack, so Back returns to this fragment.
            transaction.AddToBackStack(null);
            transaction.Commit();
            // The alert is closed after the transaction commits.
            alert.Dismiss();
        }
    }
}
