/*
 * Runs Android fingerprint sign-in. StartAuthentication passes this object to FingerprintManager,
 * and the system then calls back OnAuthenticationSucceeded, OnAuthenticationFailed or
 * OnAuthenticationError. On success with a TOUCHID or ALL login option, the handler starts an IDAM
 * load and reacts through collection-changed events on the view model's response lists. Once user
 * details arrive, it opens the home screen and saves the data dictionary as a JSON file; other
 * login options report success through IShowSuccess instead. Failures and errors send the user to
 * the passcode screen or the splash screen, or to an alert built by DisplayAlertDialog, which
 * keeps at most one alert open. GenKey must run before CipherInit, because CipherInit reads the
 * key store that GenKey sets.
 */
using Garmenix.Com.Droid.Activities;
using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.ViewModels;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.Widget;
using AndroidX.Core.Content;
using Javax.Crypto;
using Android.Security.Keystore;
using Android.OS;
using Android.Runtime;
using Garmenix.Com.Models;
using Java.Security;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Java.Lang;
using String = System.String;
using Exception = System.Exception;
using Microsoft.Maui.Storage;
using Console = System.Console;

namespace Garmenix.Com.Droid.Helpers
{
    /// <summary>
    /// One instance serves one fingerprint session, so the counters and the open alert belong to
    /// it, while idam and viewModel are static and shared by every instance.
    /// </summary>
    class FingerprintHandler : FingerprintManager.AuthenticationCallback
    {
        Context mainActivity;
        IShowSuccess successFragment;
        string fpAuthenticationFlow = string.Empty;
        /// <summary>
        /// Used only to turn the failure count into a remaining-attempts number: with a limit of 4,
        /// the first failure gives 4 - 1 + 1 = 4 and the third gives 2.
        /// </summary>
        readonly int fpTotalAttemptLimit = 4;
        KeyStore keyStore;
        internal Cipher cipher;
        public static IdamLoginViewModel idam;
        public static DataDictionaryViewModel viewModel;

        /// <summary>
        /// Failures seen by this instance. It is never reset, so the cap of 5 in
        /// OnAuthenticationFailed counts over the whole life of the handler.
        /// </summary>
        int count = 0;
        int fpAttemptedCount = 0;

        /// <summary>
        /// calledFrom and calledFrominErrorFlow hold the flow keys that DisplayAlertDialog matches
        /// to choose its buttons.
        /// </summary>
        string calledFrom = string.Empty;
        string calledFrominErrorFlow = string.Empty;

        AlertDialog.Builder dialog;
        /// <summary>
        /// The one dialog this handler may have open; each path that shows a new dialog dismisses
        /// this one first so alerts never stack.
        /// </summary>
        AlertDialog alert;

        public FingerprintHandler(Context mainActivity, IShowSuccess successFragment)
        {
            this.mainActivity = mainActivity;
            this.successFragment = successFragment;
        }

        //Start authentication
        internal void StartAuthentication(FingerprintManager fingerprintManager,
                                         FingerprintManager.CryptoObject cryptoObject,
                                         string fingerprintAuthenticationFlow)
        {
            // Upper-cased once so later comparisons with upper-case flow names match whatever case
            // the caller used.
            fpAuthenticationFlow = fingerprintAuthenticationFlow.ToUpper();
            CancellationSignal cancellationSignal = new CancellationSignal();

            // Without the UseFingerprint permission the method returns before scanning, so no
            // callback ever fires and the caller gets no result.
            if (ContextCompat.CheckSelfPermission(mainActivity,Android.Manifest.Permission.UseFingerprint)!=Android.Content.PM.Permission.Granted)
            {
                return;
            }
            // With flags 0 and a null handler, the callbacks below arrive on the main looper and
            // may touch views directly.
            fingerprintManager.Authenticate(cryptoObject, cancellationSignal, 0, this, null);
        }



        public async override void OnAuthenticationFailed()
        {
            count++;
            // Worked example: a second failure gives count 2 and fpAttemptedCount 4 - 2 + 1 = 3.
            fpAttemptedCount = fpTotalAttemptLimit - count + 1;
            var loginType = await Session.GetLoginOptionTokenValue();

            // A CREATEPASSCODE login option is checked before the flow name, so it opens passcode
            // confirmation even during the LOGINWITHFINGERPRINT flow.
            if (loginType == "CREATEPASSCODE")
            {
                Intent i = new Intent(mainActivity, typeof(AuthenticationActivity));
                i.PutExtra("confirmPasscode", true);
                mainActivity.StartActivity(i);
            }
            else if (fpAuthenticationFlow.ToUpper() == "FINGERPRINTAUTHENTICATION")
            {
                Intent i = new Intent(mainActivity, typeof(AuthenticationActivity));
                i.PutExtra("enterpasscode", true);
                mainActivity.StartActivity(i);
            }
            else
            {
                // After the fifth failure this branch is skipped and a further failed touch gives
                // no feedback.
                if (fpAuthenticationFlow.ToUpper() == "LOGINWITHFINGERPRINT" && count <= 5)
                {
                    if (loginType == "TOUCHID")
                    {
                        calledFrom = "FINGERPRINT";
                        // The fingerprint prompt's static builder is closed before the retry alert
                        // so only the alert stays on screen.
                        Activities.Login.LoginWithFingerprintActivity.builder.Dismiss();
                        if (alert != null)
                        {
                            alert.Dismiss();
                        }
                        DisplayAlertDialog(Resource.Drawable.AlertIcon, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TRYAGN"), 
                                            DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTHTOPRCD"), 
                                            fpAttemptedCount, calledFrom);
                    }
                    else if (loginType == "ALL")
                    {
                        calledFrom = "FINGERPRINTANDPASSCODE";
                        if (alert != null)
                        {
                            alert.Dismiss();
                        }
                        Activities.Login.LoginWithFingerprintActivity.builder.Dismiss();
                        DisplayAlertDialog(Resource.Drawable.AlertIcon, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TRYAGN"), 
                                            DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTHTOPRCD"), 
                                            fpAttemptedCount, calledFrom);
                    }
                    else
                    {
                        // Any other login option in this flow only shows a toast and leaves the
                        // scan running.
                        Toast.MakeText(mainActivity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FLDAUTH"), ToastLength.Long).Show();
                    }
                }

            }

        }



        public async override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            var loginType = await Session.GetLoginOptionTokenValue();
            // TOUCHID and ALL need a server login after the local match; every other option treats
            // the match alone as enough.
            if (loginType == "TOUCHID" || loginType == "ALL")
            {
                ProgressBarUtil.getInstance().showProgress(mainActivity);
                idam = new IdamLoginViewModel();

                // Handlers are attached before Execute so no response raised during the load is
                // missed. Each success builds a new idam, and handlers from earlier runs stay on
                // the old instance.
                idam.RetrieveTokenErrorResponse.CollectionChanged += RetrieveTokenErrorResponse_CollectionChanged;
                idam.ServerStatusErrorResponse.CollectionChanged += ServerStatusErrorResponse_CollectionChanged;
                idam.UserDetailsResponse.CollectionChanged += UserDetailsResponse_CollectionChanged;
                idam.UserDetailsErrorResponse.CollectionChanged += UserDetailsErrorResponse_CollectionChanged;
                idam.LoadIdamCommand.Execute(idam);

            }
            else
            {
                successFragment.ShowSuccess();
                AutoLogOffHelper autoLogoff = new AutoLogOffHelper();
                autoLogoff.SessionInitiate();
            }
        }

        private void RetrieveTokenErrorResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the first error string decides which message the user sees.
            if (idam.RetrieveTokenErrorResponse != null && idam.RetrieveTokenErrorResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                // On these two token errors the stored login option, the GARMENIX entry and the
                // biometric flag are removed, so the next start needs a full login.
                if (idam.RetrieveTokenErrorResponse[0] == "Unauthorized. Access token is missing or invalid." || idam.RetrieveTokenErrorResponse[0] == "login_expired")
                {
                    SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                    SecureStorage.Remove("GARMENIX");
                    SecureStorage.Remove("is_bimoteric_done");
                    CommonViewControls.ShowAlert(mainActivity, DataDictionary.GetShortSiteCoreDescription("LGN_EXPRD_ERR_ANDROID"));
                }
                else if (idam.RetrieveTokenErrorResponse[0] == Constants.ErrorCodes.errorFor500And503)
                {
                    // The errorFor500And503 constant is both the value compared and the text
                    // shown.
                    CommonViewControls.ShowAlert(mainActivity, Constants.ErrorCodes.errorFor500And503);
                }
                else
                {
                    CommonViewControls.ShowAlert(mainActivity, "Unexpected Error, Please login later");
                }
            }


        }

        private void ServerStatusErrorResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (idam.ServerStatusErrorResponse != null && idam.ServerStatusErrorResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                CommonViewControls.ShowAlert(mainActivity, "Server status check failed!");
            }
        }

        private void UserDetailsResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (idam.UserDetailsResponse != null && idam.UserDetailsResponse.Count > 0)
            {

                ProgressBarUtil.getInstance().dismissProgress();

                // Home opens only while the session is active; otherwise the progress bar is
                // dismissed and nothing else happens.
                if (Session.IsSessionActive)
                {
                    viewModel = new DataDictionaryViewModel();
                    // Subscribed before Execute for the same reason as above. The home activity
                    // starts without waiting for the dictionary, which is handled later in
                    // DataDictionaryResponses_CollectionChanged.
                    viewModel.DataDictionaryResponses.CollectionChanged += DataDictionaryResponses_CollectionChanged;
                    viewModel.DataDictionaryCommand.Execute(null);
                    mainActivity.StartActivity(new Intent(mainActivity, typeof(Activities.Home.HomePageDummyActivity)));
                    AutoLogOffHelper autoLogoff = new AutoLogOffHelper();
                    autoLogoff.SessionInitiate();
                }

            }
        }

        private void UserDetailsErrorResponse_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (idam.UserDetailsErrorResponse != null && idam.UserDetailsErrorResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                if (idam.UserDetailsErrorResponse[0] == "AccessTokenMissing")
                {
                    CommonViewControls.ShowAlert(mainActivity, "Access token is missing");
                }
                else
                {
                    CommonViewControls.ShowAlert(mainActivity, "Failed to load user details, please login later.");
                }
            }
        }

        private async void DataDictionaryResponses_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<List<LabelData>>? dataDictionaryResponses = viewModel.DataDictionaryResponses;
            ObservableCollection<string>? errorResponse = viewModel.errorResponse;

            // Any error wins: the loop logs only the first one and returns, so no file is written
            // even if responses also arrived.
            if (errorResponse.Count >= 1)
            {
                foreach (string error in errorResponse)
                {
                    Console.WriteLine(error);
                    return;
                }
            }
            else
            {
                if (dataDictionaryResponses != null)

                {
                    // Each non-null list is serialized to the same DataDictionaryResponse.json
                    // path under MyDocuments. After each write, the dictionary's
                    // CtDictionaryVersion value is saved through Session.
                    foreach (List<LabelData>? data in dataDictionaryResponses)
                    {
                        try
                        {
                            string str = System.IO.Path.Combine(Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DataDictionaryResponse.json");

                            if (data != null)
                            {
                                string json = JsonConvert.SerializeObject(data);
                                Utils.writeJson(str, json);

                                Utils.readJson(str);
                                await Session.SetSitecoreVersionTokenValue(DataDictionary.GetShortSiteCoreDescription("CtDictionaryVersion"));
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                }

            }


        }
      
        public override async void OnAuthenticationError([GeneratedEnum] FingerprintState errorCode, ICharSequence errString)
        {

            // A cancel flagged in Session sends the user to the splash screen for manual login.
            // The flag is cleared so the next error is handled by the checks below.
            if (!String.IsNullOrEmpty(Session.IsCancel_Fingerprint) && Session.IsCancel_Fingerprint == "ISCANCEL_FINGERPRINT")
            {
                Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                mainActivity.StartActivity(mainIntent);
                if (alert != null)
                {
                    alert.Dismiss();
                }
                Session.IsCancel_Fingerprint = String.Empty;
                return;
            }

            var loginOption = await Session.GetLoginOptionTokenValue();

            // Lockout is detected either by the error code or by an exact match of the message
            // text, including its braces.
            if (loginOption == "ALL" && (errorCode == FingerprintState.ErrorLockout || errString.ToString() == "{ Too many attempts.Try again later.}"))
            {
                calledFrominErrorFlow = "LIMITEXCEEDEDINALL";
                DisplayAlertDialog(Resource.Drawable.AlertIcon, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG") + "\n", DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TMNYATMP") + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TLGNPSCD"), 0, calledFrominErrorFlow);
            }

            else if (loginOption == "TOUCHID" && (errorCode == FingerprintState.ErrorLockout || errString.ToString() == "{ Too many attempts.Try again later.}"))
            {
                if (Activities.Login.LoginWithFingerprintActivity.builder != null)
                {
                    Activities.Login.LoginWithFingerprintActivity.builder.Dismiss();
                }
                calledFrominErrorFlow = "LIMITEXCEEDEDINTOUCHID";
                DisplayAlertDialog(Resource.Drawable.AlertIcon, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG") + "\n", DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TMNYATMP") + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_MNLLGNWRNG"), 0, calledFrominErrorFlow);
            }
            else if (errorCode == FingerprintState.ErrorCanceled || errString.ToString() == "Fingerprint operation cancelled.")
            {
                // A cancel reopens the fingerprint login screen only when the session marked a
                // timeout. The flag is reset so a later plain cancel does nothing.
                if (Session.isFingrprintTimeout == true)
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(Activities.Login.LoginWithFingerprintActivity));
                    mainActivity.StartActivity(mainIntent);

                    Session.isFingrprintTimeout = false;
                }
            }
            else
            {
                // Every other error falls back to manual login through the splash screen.
                Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                mainActivity.StartActivity(mainIntent);
                if (alert != null)
                {
                    alert.Dismiss();
                }
            }



        }

        /// <summary>
        /// Builds and shows a non-cancellable alert whose buttons depend on calledFromFlow,
        /// compared after ToUpper. The count argument is not read here. An unknown flow reaches the
        /// final branch, which replaces setMessage with its own text.
        /// </summary>
        public void DisplayAlertDialog(int imageResourceId, String setTitle, String setMessage, int count, string calledFromFlow)
        {

            // Closing the previous alert first keeps one dialog on screen, and the button lambdas
            // below dismiss whichever alert the field holds when they run.
            if (alert != null)
            {
                alert.Dismiss();
            }
            dialog = new AlertDialog.Builder(mainActivity);
            alert = dialog.Create();

            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            // Touching outside does not close the alert, so the user must press one of its
            // buttons.
            alert.SetCanceledOnTouchOutside(false);

            if (calledFromFlow.ToUpper() == "FINGERPRINTANDPASSCODE")
            {
                // SetButton2 sets the negative button and SetButton the positive one, so Cancel
                // and Enter passcode sit on opposite sides.
                alert.SetButton2(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                    mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(mainIntent);
                    alert.Dismiss();
                });


                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ENTRPASS"), (c, ev) =>
                {
                    Intent i = new Intent(mainActivity, typeof(AuthenticationActivity));
                    i.PutExtra("confirmPasscode", true);
                    mainActivity.StartActivity(i);
                    alert.Dismiss();
                });

            }
            else if (calledFromFlow.ToUpper() == "FINGERPRINT")
            {
                // In the FINGERPRINT flow both buttons lead to the splash screen for manual login;
                // they differ only in their labels.
                alert.SetButton2(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_MNLLGN"), (c, ev) =>
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                    mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(mainIntent);
                    alert.Dismiss();
                });


                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                    mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(mainIntent);
                    alert.Dismiss();
                });


            }
            else if (calledFromFlow.ToUpper() == "LIMITEXCEEDEDINALL")
            {
                // After a lockout with the ALL option, OK leads to passcode confirmation, since
                // the passcode remains an allowed login.
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    Intent i = new Intent(mainActivity, typeof(AuthenticationActivity));
                    i.PutExtra("confirmPasscode", true);
                    mainActivity.StartActivity(i);
                    alert.Dismiss();
                });


            }
            else if (calledFromFlow.ToUpper() == "LIMITEXCEEDEDINTOUCHID")
            {
                // With TOUCHID only, OK after a lockout can lead only to manual login through the
                // splash screen.
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                    mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(mainIntent);
                    alert.Dismiss();
                });

            }
            else
            {
                // The caller's message is overwritten here, so any message passed with an unknown
                // flow is never shown.
                alert.SetMessage(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FPOPCNCLED") + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LGNAGN"));
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    Intent mainIntent = new Intent(mainActivity, typeof(SplashActivity));
                    mainIntent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(mainIntent);
                    alert.Dismiss();
                });
            }

            alert.Show();



        }

        //Init cipher
        public bool CipherInit()
        {
            try
            {
                // AES/CBC/PKCS7 matches the spec in GenKey; a different transformation would make
                // Init throw and the method return false.
                cipher = Cipher.GetInstance(
                   KeyProperties.KeyAlgorithmAes + "/"
                   + KeyProperties.BlockModeCbc + "/"
                   + KeyProperties.EncryptionPaddingPkcs7);

                // keyStore is set only by GenKey, so GenKey must run first. Any exception,
                // including a missing or invalidated GARMENIX key, is caught and turned into
                // false.
                keyStore.Load(null);
                IKey key = keyStore.GetKey("GARMENIX", null);
                cipher.Init(CipherMode.EncryptMode, key);

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        //Generate key
        public void GenKey()
        {
            // Uses the AndroidKeyStore provider so the key material stays in the platform key
            // store under the GARMENIX alias.
            keyStore = KeyStore.GetInstance("AndroidKeyStore");
            KeyGenerator keyGenerator = null;

            keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
            keyStore.Load(null);
            // SetUserAuthenticationRequired(true) makes the key usable only after the user
            // authenticates. Generating again under the same alias replaces the existing key.
            keyGenerator.Init(new KeyGenParameterSpec.Builder("GARMENIX", KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
            .SetBlockModes(KeyProperties.BlockModeCbc)
            .SetUserAuthenticationRequired(true)
            .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
            .Build());
            keyGenerator.GenerateKey();

        }

        //Callback

        public interface IShowSuccess
        {
            /// <summary>
            /// Called on a fingerprint match when the login option is neither TOUCHID nor ALL.
            /// </summary>
            void ShowSuccess();
        }

    }
}
