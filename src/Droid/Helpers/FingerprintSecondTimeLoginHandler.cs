/*
 * Handles the outcome of a fingerprint scan for a returning user and routes the app to its next
 * screen. StartAuthentication records which flow started the scan and registers this object with
 * FingerprintManager, which then calls OnAuthenticationSucceeded, OnAuthenticationFailed or
 * OnAuthenticationError. On success a login view model is created and its observable response
 * collections are watched, so whichever collection fills first decides between the home screen and
 * an error alert. Failures and errors read the saved login option, then open a passcode screen,
 * return to the splash screen, or show a dialog from DisplayAlertDialog whose buttons do the
 * navigation. GenKey must run before CipherInit, because GenKey is the only place the key store
 * field is assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android;
using Android.App;
using Android.Content;
using Android.Hardware.Fingerprints;
using Android.OS;
using Android.Runtime;
using Android.Security.Keystore;
using Android.Widget;
using AndroidX.Core.Content;
using Debug = System.Diagnostics.Debug;
using Microsoft.Maui.Storage;
using Java.Security;
using Javax.Crypto;
using Garmenix.Com.Helpers;
using Garmenix.Com.Droid.Activities.Login;
using Garmenix.Com.Models;
using Garmenix.Com.ViewModels;
using Newtonsoft.Json;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Droid.Activities.FingerprintAuthentication;
using Garmenix.Com.Droid.Activities.PasscodeAuthentication;
namespace Garmenix.Com.Droid.Helpers
{
    /// <summary>
    /// Callback for fingerprint scans. The counters and dialog fields belong to each instance,
    /// while idam and viewModel are static and so are shared by every instance.
    /// </summary>
    class FingerprintSecondTimeLoginHandler : FingerprintManager.AuthenticationCallback
    {
        /// <summary>
        /// Context used for the permission check, starting activities, toasts and building dialogs.
        /// </summary>
        private Context mainActivity;
        private KeyStore keyStore;
        /// <summary>
        /// Set by CipherInit for encryption with the key-store key; other code in the assembly can
        /// read it once CipherInit returns true.
        /// </summary>
        internal Javax.Crypto.Cipher cipher;
        /// <summary>
        /// Number of failed scans seen by this instance. Nothing here resets it, so it keeps
        /// growing across failures.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// Remaining-attempt number for the retry dialog, recomputed from count on each failure.
        /// </summary>
        private int fpAttemptedCount = 0;
        /// <summary>
        /// Upper-cased flow name stored by StartAuthentication. OnAuthenticationFailed compares it
        /// with FINGERPRINTAUTHENTICATION and LOGINWITHFINGERPRINT.
        /// </summary>
        private string fpAuthenticationFlow = string.Empty;
        private readonly int fpTotalAttemptLimit = 4;
        /// <summary>
        /// Static, so each successful scan replaces the model that the response handlers below
        /// read.
        /// </summary>
        public static IdamLoginViewModel idam;
        AlertDialog.Builder dialog;
        /// <summary>
        /// Holds the dialog currently shown by this instance. DisplayAlertDialog dismisses it
        /// before building a new one, so dialogs replace each other instead of stacking.
        /// </summary>
        AlertDialog alert;
        /// <summary>
        /// Dialog variant chosen in the failure path and passed to DisplayAlertDialog.
        /// </summary>
        string calledFrom = string.Empty;
        /// <summary>
        /// Dialog variant chosen in the error path when a lockout is detected.
        /// </summary>
        string calledFrominErrorFlow = string.Empty;
        /// <summary>
        /// Static model for the label download that starts after login;
        /// DataDictionaryResponses_CollectionChanged reads it.
        /// </summary>
        public static DataDictionaryViewModel viewModel;
        public FingerprintSecondTimeLoginHandler(Context mainActivity)
        {
            this.mainActivity = mainActivity;
        }
        /// <summary>
        /// Starts a scan with this object as the callback. The flow name is upper-cased first, so
        /// callers may pass it in any case. Without the fingerprint permission the method returns
        /// silently and none of the callbacks run. A new CancellationSignal is created on each call
        /// and is not stored.
        /// </summary>
        internal void StartAuthentication(FingerprintManager fingerprintManager, FingerprintManager.CryptoObject cryptoObject, string fingerprintAuthenticationFlow)
        {
            fpAuthenticationFlow = fingerprintAuthenticationFlow.ToUpper();
            CancellationSignal cancellationSignal = new CancellationSignal();
            if (ContextCompat.CheckSelfPermission(mainActivity, Manifest.Permission.UseFingerprint) != Android.Content.PM.Permission.Granted)
            {
                return;
            }
            fingerprintManager.Authenticate(cryptoObject, cancellationSignal, 0, this, null);
        }

        /// <summary>
        /// Runs once for each finger that is not recognised. The counters are updated before the
        /// await and the routing happens after it. CREATEPASSCODE opens passcode confirmation. The
        /// FINGERPRINTAUTHENTICATION flow opens passcode entry. The LOGINWITHFINGERPRINT flow shows
        /// a retry dialog for TOUCHID or ALL, and a toast for any other option.
        /// </summary>
        public async override void OnAuthenticationFailed()
        {

            count = count + 1;
            // For example, after the second failure count is 2, and 4 - 2 + 1 gives 3.
            fpAttemptedCount = fpTotalAttemptLimit - count + 1;


            string login_opt_val = await Session.GetLoginOptionTokenValue();

            // The login option is tested before the flow, so CREATEPASSCODE takes priority
            // whatever flow started the scan.
            if (login_opt_val == "CREATEPASSCODE")
            {
                Intent intent = new Intent(mainActivity, typeof(AuthenticationActivity));
                intent.PutExtra("confirmPasscode", true);
                mainActivity.StartActivity(intent);

            }
            else if (fpAuthenticationFlow.ToUpper() == "FINGERPRINTAUTHENTICATION")
            {

                Intent intent = new Intent(mainActivity, typeof(EnterPasscodeActivity));
                intent.PutExtra("enterpasscode", true);
                mainActivity.StartActivity(intent);
            }
            else if (fpAuthenticationFlow.ToUpper() == "LOGINWITHFINGERPRINT")
            {
                // Only the first five failures produce a dialog or toast; from the sixth failure
                // on, nothing is shown.
                if (count <= 5)
                {
                    if (login_opt_val == "TOUCHID")
                    {
                        calledFrom = "FINGERPRINT";
                        // Closes the scan prompt on the login screen. This reads a static builder
                        // on that activity, which must already be set when this branch runs.
                        LoginWithFingerprintActivity.builder.Dismiss();

                        if (alert != null)
                        {
                            alert.Dismiss();
                        }
                        DisplayAlertDialog(Resource.Drawable.alert_icon_big, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TRYAGN"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTHTOPRCD"), fpAttemptedCount, calledFrom);

                    }
                    else if (login_opt_val == "ALL")
                    {
                        // ALL means a passcode is also available, so this dialog variant offers
                        // passcode entry alongside cancel.
                        calledFrom = "FINGERPRINTANDPASSCODE";

                        if (alert != null)
                        {
                            alert.Dismiss();
                        }

                        LoginWithFingerprintActivity.builder.Dismiss();
                        DisplayAlertDialog(Resource.Drawable.alert_icon_big, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TRYAGN"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_AUTHTOPRCD"), fpAttemptedCount, calledFrom);

                    }
                    else
                    {
                        // Reached for any login option other than TOUCHID or ALL in this flow.
                        Toast.MakeText(mainActivity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FLDAUTH"), Android.Widget.ToastLength.Long).Show();
                    }
                }
            }
        }

        /// <summary>
        /// The scan result itself is not read. Only the TOUCHID or ALL login options lead to a
        /// login; for any other option nothing happens. A new model is created on each success, and
        /// all four handlers are attached before LoadIdamCommand runs, so a response added during
        /// Execute still triggers them.
        /// </summary>
        public async override void OnAuthenticationSucceeded(FingerprintManager.AuthenticationResult result)
        {
            string ctx = await Session.GetLoginOptionTokenValue();
            if (ctx == "TOUCHID" || ctx == "ALL")
            {
                // The progress bar stays up until one of the response handlers below dismisses it.
                ProgressBarUtil.getInstance().showProgress(mainActivity);
                idam = new IdamLoginViewModel();
                idam.RetrieveTokenErrorResponse.CollectionChanged += RetrieveTokenErrorResponse_CollectionChanged;
                idam.ServerStatusErrorResponse.CollectionChanged += ServerStatusErrorResponse_CollectionChanged;
                idam.UserDetailsResponse.CollectionChanged += UserDetailsResponse_CollectionChanged;
                idam.UserDetailsErrorResponse.CollectionChanged += UserDetailsErrorResponse_CollectionChanged;
                idam.LoadIdamCommand.Execute(idam);
            }
        }
        /// <summary>
        /// Fires on any change to the token error list, but acts only when the list holds at least
        /// one item, and only the first item is compared. It hides the progress bar, then chooses
        /// an alert by exact string match; any text that does not match falls through to a generic
        /// message.
        /// </summary>
        private void RetrieveTokenErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != idam.RetrieveTokenErrorResponse && idam.RetrieveTokenErrorResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                if (idam.RetrieveTokenErrorResponse[0] == "Unauthorized. Access token is missing or invalid." ||
                    idam.RetrieveTokenErrorResponse[0] == "login_expired")
                {
                    // An expired or rejected token clears the saved login option and related
                    // entries. This SecureStorage entry named GARMENIX is separate from the
                    // keystore key of the same alias, which stays.
                    SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                    SecureStorage.Remove("GARMENIX");
                    SecureStorage.Remove("is_bimoteric_done");
                    CommonViewControls.ShowAlert(mainActivity, DataDictionary.GetShortSiteCoreDescription(
                                                          "LGN_EXPRD_ERR_ANDROID"));
                }
                else if (idam.RetrieveTokenErrorResponse[0] == Constants.ErrorCodes.errorFor500And503)
                {
                    // The same constant serves as both the text compared and the text shown.
                    CommonViewControls.ShowAlert(mainActivity, Constants.ErrorCodes.errorFor500And503);
                }
                else if (idam.RetrieveTokenErrorResponse[0] == "No internet connection\n Please check your connection to use GARMENIX app")
                {
                    CommonViewControls.ShowAlert(mainActivity, "No internet connection\n Please check your connection to use GARMENIX app");
                }
                else
                {
                    CommonViewControls.ShowAlert(mainActivity, "Unexpected Error, Please login later");
                }
            }
        }
        /// <summary>
        /// Any item in this list ends the wait with a fixed alert; the item's own text is not
        /// shown.
        /// </summary>
        private void ServerStatusErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != idam.ServerStatusErrorResponse && idam.ServerStatusErrorResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                CommonViewControls.ShowAlert(mainActivity, "Server status check failed!");
            }

        }
        /// <summary>
        /// User details arriving ends the wait. The home screen opens only when
        /// Session.IsSessionActive is true; otherwise only the progress bar closes. The label
        /// download starts before the home activity opens, AutoLogOffHelper.SessionInitiate runs
        /// after it, and the download result is handled later by
        /// DataDictionaryResponses_CollectionChanged.
        /// </summary>
        private void UserDetailsResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            if (null != idam.UserDetailsResponse && idam.UserDetailsResponse.Count > 0)
            {
                ProgressBarUtil.getInstance().dismissProgress();
                if (Session.IsSessionActive)
                {
                    viewModel = new DataDictionaryViewModel();
                    // The handler is attached before the command runs, so a response added during
                    // Execute is not missed.
                    viewModel.DataDictionaryResponses.CollectionChanged += DataDictionaryResponses_CollectionChanged;
                    viewModel.DataDictionaryCommand.Execute(null);
                    mainActivity.StartActivity(new Intent(mainActivity, typeof(Activities.Home.HomePageDummyActivity)));
                    AutoLogOffHelper autoLogOffHelper = new AutoLogOffHelper();
                    autoLogOffHelper.SessionInitiate();
                }
            }
        }

        /// <summary>
        /// Only the code AccessTokenMissing gets its own message; any other first item shows the
        /// generic failure text.
        /// </summary>
        private void UserDetailsErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (null != idam.UserDetailsErrorResponse && idam.UserDetailsErrorResponse.Count > 0)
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

        /// <summary>
        /// Runs on each change to the response list. If errorResponse has any entry, only the first
        /// is written to the console and nothing is saved. Otherwise each non-null list is
        /// serialised and written to one fixed path, so with several lists the last one written
        /// stays on disk. After each write the stored version is set from the CtDictionaryVersion
        /// label. A failure is logged and the loop moves on to the next list.
        /// </summary>
        private async void DataDictionaryResponses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<List<LabelData>> DataDictionaryResponses = viewModel.DataDictionaryResponses;

            ObservableCollection<string> DataDictionaryError = viewModel.errorResponse;
            if (DataDictionaryError.Count >= 1)
            {

                foreach (string errorresponse in DataDictionaryError)
                {
                    Console.WriteLine(errorresponse);
                    break;
                }
            }
            else
            {
                if (DataDictionaryResponses != null)
                {
                    foreach (List<LabelData> DataDictionaryResponse in DataDictionaryResponses)
                    {
                        try
                        {


                            // Every pass builds the same path under MyDocuments, so each write
                            // overwrites the previous one.
                            string directoryPath = System.IO.Path.Combine(Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DataDictionaryResponse.json");
                            if (DataDictionaryResponse != null)
                            {
                                //serializing
                                string json = JsonConvert.SerializeObject(DataDictionaryResponse);

                                //Writing json to Local Storage
                                Utils.writeJson(directoryPath, json);

                                //Persistence Of the written Json can be checked using below code
                                Utils.readJson(directoryPath);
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

        /// <summary>
        /// Handles scan errors, including cancel and lockout. A cancel marked in
        /// Session.IsCancel_Fingerprint takes priority: it sends the user to the splash screen for
        /// manual login, then clears the flag so the next error is routed normally. Otherwise, a
        /// lockout under ALL offers the passcode, and a lockout under TOUCHID offers manual login.
        /// A cancel reopens the fingerprint login screen only when Session.isFingrprintTimeout is
        /// set. Any other error goes to the splash screen.
        /// </summary>
        public async override void OnAuthenticationError([GeneratedEnum] FingerprintState errorCode, Java.Lang.ICharSequence errString)
        {

            if (!string.IsNullOrEmpty(Session.IsCancel_Fingerprint) && Session.IsCancel_Fingerprint == "ISCANCEL_FINGERPRINT")
            {


                Intent intent = new Intent(mainActivity, typeof(SplashActivity));

                {
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                }

                mainActivity.StartActivity(intent);
                if (alert != null)
                {
                    alert.Dismiss();
                }
                Session.IsCancel_Fingerprint = string.Empty;
            }
            else
            {
                var loginoption = await Session.GetLoginOptionTokenValue();

                // A lockout is matched either by its error code or by an exact message string, so
                // either one alone selects this branch.
                if (loginoption == "ALL" && (errorCode == FingerprintState.ErrorLockout || errString.ToString() == "{ Too many attempts.Try again later.}"))
                {

                    calledFrominErrorFlow = "LIMITEXCEEDEDINALL";
                    DisplayAlertDialog(Resource.Drawable.alert_icon_big, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG") + "\n", DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TMNYATMP")
                    + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TLGNPSCD"), 0, calledFrominErrorFlow);
                }
                else if (loginoption == "TOUCHID" && (errorCode == FingerprintState.ErrorLockout || errString.ToString() == "{ Too many attempts.Try again later.}"))
                {
                    // Closes the fingerprint prompt on the login screen before the lockout dialog
                    // appears.
                    if (LoginWithFingerprintActivity.builder != null)
                    {
                        LoginWithFingerprintActivity.builder.Dismiss();
                    }
                    calledFrominErrorFlow = "LIMITEXCEEDEDINTOUCHID";
                    DisplayAlertDialog(Resource.Drawable.alert_icon_big, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG") + "\n", DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TMNYATMP")
                        + ",\n" + DataDictionary.GetShortSiteCoreDescription("LGN_LBL_MNLLGNWRNG"), 0, calledFrominErrorFlow);
                }

                else if (errorCode == FingerprintState.ErrorCanceled || errString.ToString() == "Fingerprint operation cancelled.")
                {
                    // The flag is reset after use, so one timeout reopens the login screen only
                    // once; a cancel without it leaves the screen unchanged.
                    if (Session.isFingrprintTimeout == true)
                    {
                        Intent intent = new Intent(mainActivity, typeof(LoginWithFingerprintActivity));
                        mainActivity.StartActivity(intent);
                        Session.isFingrprintTimeout = false;
                    }
                }

                else
                {

                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));

                    {
                        intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    }

                    mainActivity.StartActivity(intent);
                    if (alert != null)
                    {
                        alert.Dismiss();
                    }

                }
            }
        }
        /// <summary>
        /// Shows one dialog whose buttons depend on calledFromFlow, compared without regard to
        /// case. Tapping outside does not close it, so the user must pick a button. Each button
        /// starts the next activity and then dismisses the dialog.
        /// </summary>
        public void DisplayAlertDialog(int imageResourceId, String setTitle, String setMessage, int count, string calledFromFlow)
        {
            if (alert != null)
            {
                alert.Dismiss();
            }
            dialog = new AlertDialog.Builder(mainActivity);
            alert = dialog.Create();
            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            alert.SetCanceledOnTouchOutside(false);

            if (calledFromFlow.ToUpper() == "FINGERPRINTANDPASSCODE")
            {
                // SetButton2 adds the negative button and SetButton the positive one. Here cancel
                // goes to the splash screen and the other button to passcode confirmation.
                alert.SetButton2(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(intent);
                    alert.Dismiss();
                });

                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_ENTRPASS"), (c, ev) =>
                {
                    Intent intent = new Intent(mainActivity, typeof(AuthenticationActivity));
                    intent.PutExtra("confirmPasscode", true);
                    mainActivity.StartActivity(intent);
                    alert.Dismiss();

                });
            }
            else if (calledFromFlow.ToUpper() == "FINGERPRINT")
            {
                // Both buttons in this variant go to the splash screen with the manual-login
                // extra; only their labels differ.
                alert.SetButton2(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_MNLLGN"), (c, ev) =>
                {
                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(intent);
                    alert.Dismiss();
                });

                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL"), (c, ev) =>
                {
                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    mainActivity.StartActivity(intent);
                    alert.Dismiss();


                });
            }
            else if (calledFromFlow.ToUpper() == "LIMITEXCEEDEDINALL")
            {

                // After a lockout with ALL, the single OK button leads to passcode confirmation.
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {

                    Intent intent = new Intent(mainActivity, typeof(AuthenticationActivity));
                    intent.PutExtra("confirmPasscode", true);
                    mainActivity.StartActivity(intent);
                    alert.Dismiss();
                });
            }
            else if (calledFromFlow.ToUpper() == "LIMITEXCEEDEDINTOUCHID")
            {

                // After a lockout with TOUCHID, the single OK button leads to the splash screen
                // for manual login.
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {

                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));

                    {
                        intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    }

                    mainActivity.StartActivity(intent);
                    alert.Dismiss();
                });
            }
            else
            {
                // For any unrecognised flow, the caller's message is replaced with a
                // cancelled-operation text.
                alert.SetMessage(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FPOPCNCLED") + ",\n" +
                DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LGNAGN"));
                alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
                {
                    Intent intent = new Intent(mainActivity, typeof(SplashActivity));

                    {
                        intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    }

                    mainActivity.StartActivity(intent);
                    alert.Dismiss();
                });
            }
            alert.Show();

        }
        /// <summary>
        /// Prepares cipher to encrypt with the key-store key, returning false on any exception
        /// after writing the stack trace to debug output. keyStore is set only by GenKey on this
        /// instance, so without that call the access throws and the catch returns false. The
        /// transformation must match the block mode and padding the key was generated with.
        /// </summary>
        public bool CipherInit()
        {
            try
            {
                cipher = Javax.Crypto.Cipher.GetInstance(
                    KeyProperties.KeyAlgorithmAes + "/" + KeyProperties.BlockModeCbc +
                    "/" + KeyProperties.EncryptionPaddingPkcs7);
                keyStore.Load(null);
                var key = keyStore.GetKey("GARMENIX", null);
                cipher.Init(Javax.Crypto.CipherMode.EncryptMode, key);
                return true;
            }
            catch (Exception e1)
            {
                Debug.WriteLine(e1.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Each call creates a new AES key under GARMENIX, replacing any earlier one. The key
        /// requires user authentication, so operations with it need a successful fingerprint scan.
        /// Keep the block mode and padding in step with CipherInit.
        /// </summary>
        public void GenKey()
        {
            // Stored in the field so that a later CipherInit call can load the key from it.
            keyStore = KeyStore.GetInstance("AndroidKeyStore");

            KeyGenerator keyGenerator = null;

            keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
            // An AndroidKeyStore instance must be loaded before use; no stream or password applies
            // to it.
            keyStore.Load(null);

            keyGenerator.Init(new KeyGenParameterSpec.Builder("GARMENIX",
                                                  KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                        .SetBlockModes(KeyProperties.BlockModeCbc)
                        .SetUserAuthenticationRequired(true)
                        .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                       .Build());

            keyGenerator.GenerateKey();
        }
    }
}
