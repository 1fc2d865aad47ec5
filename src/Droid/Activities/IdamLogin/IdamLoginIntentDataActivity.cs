/*
 * Runs the manual login step after identity sign-in: on creation it picks login-option labels by
 * Android version, shows a blocking progress dialog and asks IdamLoginViewModel for user details.
 * Results arrive through collection-change events rather than return values. A success with an
 * active session clears stored login settings, starts a 600-second session tracker, fetches the
 * data dictionary alongside and opens a single-choice dialog of login options. The chosen option
 * launches passcode or biometric authentication, or skips to the home page. Errors dismiss the
 * progress dialog and show an alert whose OK button returns to SplashActivity.
 */
namespace Garmenix.Com.Droid.Activities.IdamLogin
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using Garmenix.Com.Droid.Activities.PasscodeAuthentication;
    using Garmenix.Com.Droid.Helpers;
    using Garmenix.Com.Helpers;
    using Garmenix.Com.Models;
    using Garmenix.Com.Models.Enums;
    using Garmenix.Com.ViewModels;
    using Newtonsoft.Json;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    using Uri = Android.Net.Uri;

    using System.Collections.Generic;

    using Garmenix.Com.Droid.Activities.FingerprintAuthentication;

    using AndroidX.AppCompat.App;
    using AndroidX.Core.View;
    using AndroidX.Core.Content;
    using AndroidX.Fragment.App;
    using AlertDialog = Android.App.AlertDialog;

    using Microsoft.Maui.Storage;
    using AlertDialogWithCustomBackground = AndroidX.AppCompat.App.AlertDialog;

    [Activity(Name = "garmenix.com.droid.activities.idamLogin.idamloginintentdataactivity", ScreenOrientation = ScreenOrientation.Portrait,
       WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class IdamLoginIntentDataActivity : Activity, IDialogInterfaceOnClickListener, IDialogInterfaceOnMultiChoiceClickListener
    {
        /// <summary>
        /// Passed to the authentication activity to tell it whether the biometric label (API 28 and
        /// later) or the touch ID label was offered.
        /// </summary>
        bool isBiometricOptionDisplayed;
        Android.App.Dialog progressBarIndicator;
        /// <summary>
        /// Static, so it is shared by every instance of this activity; indexes 0 to 2 hold
        /// passcode, biometric or touch ID, and skip, the order the dialog lists them.
        /// </summary>
        static string[] loginOptions;
        /// <summary>
        /// Replaced on each HandleManualLoginFlow call; both user-details handlers read their
        /// response collections from it.
        /// </summary>
        static IdamLoginViewModel idam;
        static DataDictionaryViewModel viewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RequestedOrientation = ScreenOrientation.Portrait;
            // On a fresh start with no saved state, OnResume is called here as well as by the
            // normal lifecycle.
            if (savedInstanceState == null)
            {
                OnResume();
            }

            // API level 28 or higher selects the biometric label; for example API 26 gets
            // LGN_LBL_TCHID as the second option instead.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                loginOptions = new[] { DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CPASS"), DataDictionary.GetShortSiteCoreDescription("BMTRC_LGN_LBL_OPTION"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_SKP") };
                isBiometricOptionDisplayed = true;
            }
            else
            {
                loginOptions = new[] { DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CPASS"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TCHID"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_SKP") };
                isBiometricOptionDisplayed = false;
            }

            // Runs on every creation, including recreation from saved state, so user details are
            // requested each time.
            HandleManualLoginFlow();
        }

        /// <summary>
        /// Empty, so the back button does nothing here instead of finishing the activity.
        /// </summary>
        public override void OnBackPressed()
        {

        }

        #region Idam User Details Response
        void UserDetailsResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event fires on any change, including clears; only a non-empty response goes on.
            if (idam.UserDetailsResponse == null || idam.UserDetailsResponse.Count == 0) return;
            if (Session.IsSessionActive == true)
            {
                viewModel = new DataDictionaryViewModel();
                viewModel.DataDictionaryResponses.CollectionChanged += DictionaryResponse_CollectionChanged;
                // The dictionary download runs alongside the steps below; its result is handled in
                // DictionaryResponse_CollectionChanged.
                viewModel.DataDictionaryCommand.Execute(null);

                // The stored login option and biometric keys are removed only when a user id is
                // present.
                if (!string.IsNullOrEmpty(Session.userId))
                {
                    SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                    SecureStorage.Remove("GARMENIX");
                    SecureStorage.Remove("is_bimoteric_done");
                }

                _ = Session.GetLoginOptionTokenValue();

                // 600 seconds gives a 10 minute session; tracking is started without being
                // awaited.
                SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(600);
                SessionManagement.Instance.StartTrackSessionAsync();

                SecureStorage.Remove("login_attempt_count");

                if (progressBarIndicator != null)
                {
                    this.progressBarIndicator.Dismiss();
                }
                // Id 0 is the only id OnCreateDialog builds, giving the login-options list.
                ShowDialog(0);
            }
            else
            {
                // With no active session the progress dialog closes and no options dialog appears.
                if (progressBarIndicator != null)
                {
                    this.progressBarIndicator.Dismiss();
                }
            }
        }

        void UserDetailsErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (idam.UserDetailsErrorResponse != null && idam.UserDetailsErrorResponse.Count > 0)
            {
                if (progressBarIndicator != null)
                {
                    this.progressBarIndicator.Dismiss();
                }
                // Only the first error entry decides which message is shown.
                if (idam.UserDetailsErrorResponse[0] == "AccessTokenMissing")
                {
                    ShowMessage(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGIN"), "Access token is missing");
                }

                else
                {
                    ShowMessage(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGIN"), "Failed to load user details, please login later.");
                }
            }
        }
        #endregion

        #region Sitecore
        void DictionaryResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<List<LabelData>> dictionaryResponse = viewModel.DataDictionaryResponses;
            if (dictionaryResponse != null)
            {
                foreach (var dictionaryValue in dictionaryResponse)
                {
                    // A failure for one entry is swallowed and the loop moves on to the next.
                    try
                    {
                        // Every non-null list is written to this same file, so with several
                        // entries the last one written is what remains.
                        string dictionaryPath = System.IO.Path.Combine(Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DataDictionaryResponse.json");
                        if (dictionaryValue != null)
                        {
                            string jsonData = JsonConvert.SerializeObject(dictionaryValue);
                            Utils.writeJson(dictionaryPath, jsonData);
                            Utils.readJson(dictionaryPath);
                            // The version token is read from the dictionary only after the file
                            // has been written and read back.
                            Session.SetSitecoreVersionTokenValue(DataDictionary.GetShortSiteCoreDescription("CtDictionaryVersion"));
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        #endregion

        #region Manual  
        void HandleManualLoginFlow()
        {
            // The progress dialog cannot be cancelled and stays until a response handler dismisses
            // it.
            ShowProgressBar();

            Session.IsManualLogin = true;
            idam = new IdamLoginViewModel();
            // Handlers are attached before UpdateUserDetails so that responses raised by that call
            // are observed.
            idam.UserDetailsResponse.CollectionChanged += UserDetailsResponse_CollectionChanged;
            idam.UserDetailsErrorResponse.CollectionChanged += UserDetailsErrorResponse_CollectionChanged;
            idam.UpdateUserDetails();
            AutoLogOffHelper autoLogOffHelperObj = new AutoLogOffHelper();
            autoLogOffHelperObj.SessionInitiate();
        }
        #endregion

        #region Alert Dialog
        void ShowMessage(string title, string message)
        {
            var alert = new AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);
            // OK sends the user to SplashActivity with a data extra marking a cancelled or manual
            // login.
            alert.SetPositiveButton("Ok", (senderAlert, args) =>
            {
                var intent = new Intent(this, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                this.StartActivity(intent);
            });

            var dialog = alert.Create();
            // Outside taps do not close the alert, so OK is the only way out.
            dialog.SetCanceledOnTouchOutside(false);
            dialog.Show();
        }
        #endregion

        #region Alert Dialog - Login Options

        /// <summary>
        /// For id 0 the list starts with nothing checked (-1), and passing this routes taps to
        /// OnClick(dialog, which); any other id returns null.
        /// </summary>
        protected override Android.App.Dialog OnCreateDialog(int id)
        {
            switch (id)
            {
                case 0:
                    return new AlertDialog.Builder(this)
                        .SetTitle(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OPT"))
                        .SetSingleChoiceItems(loginOptions.ToArray(), -1, this).
                        SetCancelable(false).Create();
                default:
                    return null;
            }
        }

        #endregion

        #region Alert Dialog - Login Options Selection

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // On return from a launched activity the orientation is released from portrait to
            // follow the sensor.
            RequestedOrientation = ScreenOrientation.Sensor;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // which is the tapped index in loginOptions, matched against the LoginOptions
            // enumeration values; an index matching none does nothing.
            switch (Convert.ToInt32(which))
            {
                case (int)Enumerations.LoginOptions.EnterPasscode:
                    var intent = new Intent(this, typeof(Garmenix.Com.Droid.Activities.FingerprintAuthentication.AuthenticationActivity));
                    intent.PutExtra("enterpasscode", true);
                    this.StartActivity(intent);
                    break;
                case (int)Enumerations.LoginOptions.Biometric:
                    var fpIntent = new Intent(this, typeof(Garmenix.Com.Droid.Activities.FingerprintAuthentication.AuthenticationActivity));
                    fpIntent.PutExtra("isBiometricOptionDisplayed", isBiometricOptionDisplayed);
                    this.StartActivity(fpIntent);
                    break;
                case (int)Enumerations.LoginOptions.Skip:
                    try
                    {
                        // Skip marks the session active and starts the same 600 second tracking as
                        // a successful login before opening the home page; any exception is only
                        // written to the console.
                        Session.IsSessionActive = true;
                        SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(600);
                        SessionManagement.Instance.StartTrackSessionAsync();
                        this.StartActivity(new Intent(this, typeof(Garmenix.Com.Droid.Activities.Home.HomePageDummyActivity)));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                    break;
            }
        }

        public void OnClick(IDialogInterface dialog, int which, bool isChecked)
        {
            // Shows the label at the toggled index as a short toast; isChecked is not read.
            Android.Widget.Toast.MakeText(this, loginOptions[which], ToastLength.Short).Show();
        }

        #endregion

        #region Progress Dialog
        void ShowProgressBar()
        {
            // Each call overwrites the field with a new dialog, and the handlers dismiss whichever
            // instance it holds at that time.
            progressBarIndicator = null;
            progressBarIndicator = new Android.App.Dialog(this, Resource.Style.MyTheme);
            progressBarIndicator.SetContentView(Resource.Layout.ShowProgressBar);
            progressBarIndicator.SetCancelable(false);
            progressBarIndicator.Show();
        }
        #endregion

    }
}
