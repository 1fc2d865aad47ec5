using Android.App;
using Android.Content;
using Android.Hardware.Biometrics;
using Android.OS;
using Android.Runtime;
using Garmenix.Com.Droid.Fragments.BiometricAuthentication;
using Java.Lang;
using System;
using static Android.Hardware.Biometrics.BiometricPrompt;
using static AndroidX.Biometric.BiometricManager;
using AndroidX.Biometric;
using Android.Content.PM;
using Java.Util.Concurrent;
using Garmenix.Com.Droid.Helpers;
using Android.Content.Res;
using Garmenix.Com.Helpers;
using Java.IO;
using AlertDialog = Android.App.AlertDialog;
using BiometricPrompt = Android.Hardware.Biometrics.BiometricPrompt;
using BiometricManager = AndroidX.Biometric.BiometricManager;
using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
using Microsoft.Maui.Storage;

namespace Garmenix.Com.Droid.Activities.BiometricAuthentication
{
    /// <summary>
    /// Activity that runs biometric sign-in at launch. It is the executor for the prompt's Cancel
    /// button and the receiver of prompt results through IHandleAuth.
    /// </summary>
    [global::Android.App.ActivityAttribute(Label = "BiometricAutoLoginAuthActivity")]
    public class BiometricAutoLoginAuthActivity : global::Android.App.Activity, IDialogInterfaceOnClickListener, IExecutor, IHandleAuth
    {
        BiometricPrompt builder;
        BiometricManager bioManager;
        private AlertDialog.Builder dialog;
        AlertDialog alert;
        private BiometricAuthHandler authHandler;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Change text to CharSequence type and add to CharSequence Cancel
            Java.Lang.ICharSequence cancel = new Java.Lang.String(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"));

            // Build biometric prompt
            builder = new BiometricPrompt.Builder(this)
                .SetTitle(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTH"))
                .SetDescription(DataDictionary.GetShortSiteCoreDescription("BMTRC_LGN_LBL_AUTHDESC"))
                .SetNegativeButton(cancel, this, this)
                .Build();

            // The AndroidX manager is used only for CanAuthenticate checks. The prompt itself is
            // the platform BiometricPrompt.
            bioManager = BiometricManager.From(this);
            // Forwards prompt results to the Handle* methods below.
            authHandler = new BiometricAuthHandler(this);
            AuthenticateUser();
        }

        /// <summary>
        /// Not reached from Cancel, because Execute receives the click runnable and never runs it.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            //user do nothing on back pressed
        }

        /**
         * Callback when user clicks Cancel Biometric
         */
        public void Execute(IRunnable command)
        {
            // Runs the fallback on the UI thread, since the executor may be called from another
            // thread. The Cancel runnable itself is dropped.
            try
            {
                RunOnUiThread(() =>
                {
                    FallbackToPasscodeOrLoginPage();
                });
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        /**
         * To check whether user can Authenticate and return the status
         */
        private int GetBiometricStatus()
        {
            return bioManager.CanAuthenticate();
        }


        /**
         * Start authenticate user biometric
         */
        private void AuthenticateUser()
        {
            // Order matters: no or unavailable hardware, then nothing enrolled, then an insecure
            // lock screen, and only then a prompt. Any other CanAuthenticate status shows neither
            // a prompt nor a dialog.
            var myKeyguardManager = (global::Android.App.KeyguardManager)GetSystemService(KeyguardService);

            if (GetBiometricStatus() == BiometricManager.BiometricErrorNoHardware || GetBiometricStatus() == BiometricManager.BiometricErrorHwUnavailable)
            {
                //biometric feature not supported
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG"), DataDictionary.GetShortSiteCoreDescription("BMTRC_ERR_NOSUPPORT"));

            }
            else if (GetBiometricStatus() == BiometricManager.BiometricErrorNoneEnrolled)
            {
                // user has not setup biometric feature in device
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("BMTRC_ERR_NOBIOMETRIC"));
            }
            else if (!myKeyguardManager.IsKeyguardSecure)
            {
                DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ERR"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LKSECSET"));
            }
            else if (GetBiometricStatus() == BiometricManager.BiometricSuccess)
            {
                //biometric is supported and ready to authenticate
                builder.Authenticate(new global::Android.OS.CancellationSignal(), MainExecutor, authHandler);
            }

        }
        /**
         * Display alert popup base
         */
        private void DisplayAlertDialogForAuthentication(int imageResourceId, string setTitle, string setMessage)
        {
            // Every error dialog's OK leads to the fallback, so the user moves on to passcode or
            // login.
            dialog = new AlertDialog.Builder(this);
            alert = dialog.Create();
            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
            {
                FallbackToPasscodeOrLoginPage();
                alert.Dismiss();
            });
            alert.Show();
        }
        /// <summary>
        /// ALL means a passcode exists, so the user confirms the passcode. Any other option goes to
        /// splash with a marker for manual login. The intent is built after the stored option is
        /// read, and only then is it started.
        /// </summary>
        private async void FallbackToPasscodeOrLoginPage()
        {
            Intent intent;
            if (await Session.GetLoginOptionTokenValue() == "ALL")
            {
                // pass extra
                intent = new Intent(this, typeof(AuthenticationActivity));
                intent.PutExtra("confirmPasscode", true);
            }
            else
            {
                // user do Manual LOgin or User cancel 
                intent = new Intent(this, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");

            }
            StartActivity(intent);

        }

        /**
         * biometric prompt callback when success
         */
        public void HandleSuccessfulAuth()
        {
            // Go to loading screen to retrieve token and user details
            StartActivity(new Intent(this, typeof(BiometricTempLoadingActivity)));
        }

        /**
         * biometric prompt callback when failed
         */
        public void HandleAuthFailure()
        {
        }

        /**
         * biometric prompt callback on error (EX: user exceeds the allowed attempts, this method is triggered)
         */
        public async void HandleAuthError(BiometricErrorCode errorCode)
        {

            // On lockout, users with a passcode fall back at once. Others see a warning dialog,
            // and its OK also falls back, which leads to splash.
            if (errorCode == BiometricErrorCode.Lockout)
            {

                if (await Session.GetLoginOptionTokenValue() == "ALL")
                {
                    // When Biometric got locked out, If "LOGIN VIA" contains Passcode then, Manually open Login page passing an extra params - confirmPasscode = true
                    FallbackToPasscodeOrLoginPage();

                }
                else
                {
                    DisplayAlertDialogForAuthentication(Resource.Drawable.touch_id_error, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TMNYATMP") + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_MNLLGNWRNG"));
                }
            }
            else if (errorCode == BiometricErrorCode.Timeout)
            {
                // A timeout restarts the prompt with a new CancellationSignal. User cancel and
                // permanent lockout fall back to passcode or login.
                builder.Authenticate(new global::Android.OS.CancellationSignal(), MainExecutor, authHandler);
            }
            else if (errorCode == BiometricErrorCode.UserCanceled || errorCode == BiometricErrorCode.LockoutPermanent)
            {
                FallbackToPasscodeOrLoginPage();
            }

        }
    }
}
