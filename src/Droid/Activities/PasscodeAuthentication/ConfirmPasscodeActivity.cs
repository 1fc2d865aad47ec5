/*
 * Drives the numeric passcode screen, used either to log in with a stored passcode or to confirm a
 * newly chosen one. Keypad taps build the pin through a PasscodeCommonFunctions helper and fill or
 * clear four dot images. In the login case, a full match starts the login command on a background
 * task, and the view model's collection-changed events bring success or failure back to the UI
 * thread. In the confirm case, Submit compares the pin with the first entry held in secure
 * storage, saves it and opens the home activity. OnCreate must subscribe to the view model before
 * any tap, and taps are ignored until OnViewCreated finishes its async setup.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.ViewModels;
using System;
using System.Collections.Specialized;
using System.IO;
using Java.Lang;
using Android.Views.Accessibility;
using Android.Text;
using System.Collections.Generic;
using Microsoft.Maui.Storage;
using Garmenix.Com.Helpers;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Garmenix.Com.Droid.Activities.Login;
using Garmenix.Com.Droid.Helpers;
using ZXing;
using Garmenix.Com.Models;
using Newtonsoft.Json;
using Garmenix.Com.Droid.Activities.Home;
using AndroidX.Preference;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Activities.BiometricAuthentication;


namespace Garmenix.Com.Droid.Activities.PasscodeAuthentication
{
    /// <summary>
    /// Fragment despite its name; it is created through NewInstance and reads its mode from the
    /// token properties and Session values.
    /// </summary>
    public class ConfirmPasscodeActivity : BaseFragment
    {
        /// <summary>
        /// Holds the digits typed so far; its passcode field is reset together with the local copy
        /// whenever a wrong entry is cleared.
        /// </summary>
        private PasscodeCommonFunctions objPasscode = new PasscodeCommonFunctions();
        /// <summary>
        /// Never reassigned here, so every dot-image lookup passes true to the helper.
        /// </summary>
        private bool isCalledFromPasscodeFlow = true;
        private ImageView image1;
        private ImageView image2;
        private ImageView image3;
        private ImageView image4;
        private TextView txtFourDigtSecConv;
        private TextView txtConfirmPasscode;
        private Button btnBackIcon;
        private Android.Widget.Button submitButton;
        private Android.Widget.Button btnNotNow;
        /// <summary>
        /// Current pin as returned by the helper; its length (0 to 4) selects which dot image
        /// changes.
        /// </summary>
        private string passcode = string.Empty;
        private string loginWithPasscode = string.Empty;
        private ISharedPreferences sharedPreferences;
        private ISharedPreferencesEditor editor;
        /// <summary>
        /// First-entry pin read from the "tmp_entered_passcode" secure key; it decides between the
        /// login layout and the confirm layout and is what Submit compares against.
        /// </summary>
        private string enteredPasscode = string.Empty;
        private bool isDelete;
        /// <summary>
        /// Stops a second home navigation when user details arrive more than once; OnResume clears
        /// it.
        /// </summary>
        private bool IsNavigatedToHome;
        /// <summary>
        /// Set only at the end of OnViewCreated, after the awaited setup, so that handlers which
        /// touch views or labels do nothing earlier.
        /// </summary>
        private bool isViewReady = false;
        /// <summary>
        /// Static, so every instance shares it, and each OnCreate replaces it with a fresh view
        /// model and subscribes again.
        /// </summary>
        public static IdamLoginViewModel idamLogin;
        public static DataDictionaryViewModel viewModel;
        /// <summary>
        /// Gives the fragment an empty argument bundle; callers set the token properties
        /// afterwards, before the view is inflated.
        /// </summary>
        public static ConfirmPasscodeActivity NewInstance()
        {
            var fragment = new ConfirmPasscodeActivity { Arguments = new Bundle() };
            return fragment;
        }
        /// <summary>
        /// Compared against a length of 4 in OnCreateView to detect that a passcode already exists.
        /// </summary>
        public string passcodeTokenVal { get; set; }
        public string loginOptionTokenVal { get; set; }
        public string changePasscodeTokenVal { get; set; }
        /// <summary>
        /// Subscriptions are made here, before any view exists, so that responses to the login
        /// command started from Button_Click always reach the handlers below.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            idamLogin = new IdamLoginViewModel();
            idamLogin.RetrieveTokenErrorResponse.CollectionChanged += RetrieveTokenErrorResponse_CollectionChanged;
            idamLogin.ServerStatusErrorResponse.CollectionChanged += ServerStatusErrorResponse_CollectionChanged;
            idamLogin.UserDetailsResponse.CollectionChanged += UserDetailsResponse_CollectionChanged;
            idamLogin.UserDetailsErrorResponse.CollectionChanged += UserDetailsErrorResponse_CollectionChanged;
        }
        /// <summary>
        /// Chooses the layout from the token properties, while SetupBasicUi repeats the same test
        /// against values read from Session; the two must agree, or the labels and buttons looked
        /// up will not match the inflated layout.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Login layout when only a passcode is set up and no first entry is pending, for
            // example loginOptionTokenVal "CREATEPASSCODE" with no change flag and an empty
            // enteredPasscode.
            if (loginOptionTokenVal == "CREATEPASSCODE" && string.IsNullOrEmpty(changePasscodeTokenVal) && string.IsNullOrEmpty(enteredPasscode))
            {
                return inflater.Inflate(Resource.Layout.passcode_screen, container, false);
            }
            else if ((loginOptionTokenVal == "ALL") && !string.IsNullOrEmpty(passcodeTokenVal)
                && (passcodeTokenVal.Length == 4) && string.IsNullOrEmpty(changePasscodeTokenVal) && string.IsNullOrEmpty(enteredPasscode))
            {
                return inflater.Inflate(Resource.Layout.passcode_screen, container, false);
            }
            else
            {
                // Any other combination, such as a pending first entry or an active change flow,
                // uses the confirm layout.
                return inflater.Inflate(Resource.Layout.arrghhh_passcode, container, false);
            }
        }
        /// <summary>
        /// async void, so the framework does not wait for it; the keypad is wired first, but the
        /// handlers return early until isViewReady is set at the end.
        /// </summary>
        public override async void OnViewCreated(View view, Bundle savedInstanceState)
        {

            var button0 = view.FindViewById<Button>(Resource.Id.button0);
            button0.Click += Button_Click;

            var button1 = view.FindViewById<Button>(Resource.Id.button1);
            button1.Click += Button_Click;

            var button2 = view.FindViewById<Button>(Resource.Id.button2);
            button2.Click += Button_Click;

            var button3 = view.FindViewById<Button>(Resource.Id.button3);
            button3.Click += Button_Click;

            var button4 = view.FindViewById<Button>(Resource.Id.button4);
            button4.Click += Button_Click;

            var button5 = view.FindViewById<Button>(Resource.Id.button5);
            button5.Click += Button_Click;

            var button6 = view.FindViewById<Button>(Resource.Id.button6);
            button6.Click += Button_Click;

            var button7 = view.FindViewById<Button>(Resource.Id.button7);
            button7.Click += Button_Click;

            var button8 = view.FindViewById<Button>(Resource.Id.button8);
            button8.Click += Button_Click;

            var button9 = view.FindViewById<Button>(Resource.Id.button9);
            button9.Click += Button_Click;

            var buttonDel = view.FindViewById<Button>(Resource.Id.Del);
            buttonDel.Click += ButtonDel_Click;

            submitButton = view.FindViewById<Android.Widget.Button>(Resource.Id.btnSubmit);
            submitButton.Click += SubmitButton_Click;

            // Must finish before enteredPasscode and the Not Now and back buttons are usable,
            // because it loads them from Session.
            await SetupBasicUi(view);

            TextView loginPasscode = view.FindViewById<TextView>(Resource.Id.txtActualPasscode);
            // The layout's transition name serves as a mode marker; Button_Click and
            // ButtonNotNow_Click compare it, upper-cased, with "LOGINWITHPASSCODE".
            loginWithPasscode = loginPasscode.TransitionName;

            image1 = (ImageView)view.FindViewById(Resource.Id.s1);
            image2 = (ImageView)view.FindViewById(Resource.Id.s2);
            image3 = (ImageView)view.FindViewById(Resource.Id.s3);
            image4 = (ImageView)view.FindViewById(Resource.Id.s4);

            passcode = string.Empty;
            txtFourDigtSecConv = view.FindViewById<TextView>(Resource.Id.txtFourDigtSecConv);
            LoadSitecoreLabels();


            // Set last so that taps during the awaits above are ignored.
            isViewReady = true;
        }
        /// <summary>
        /// Reads the login option, the stored passcode and the change-passcode flag, then labels
        /// the screen for one of three cases: create, login with fingerprint offered, or confirm.
        /// Any exception is reported as an analytics event and the rest of the setup is skipped.
        /// </summary>
        private async Task SetupBasicUi(View view)
        {
            try
            {
                string token = await Session.GetLoginOptionTokenValue();
                string passcodeToken = await Session.GetPasscodeTokenValue();
                string changePasscodeToken = await Session.GetChangePasscodeTokenValue();
                // The call stores its result in the shared Session.SecureStorageTokenVal, so the
                // value has to be copied right away, before another secure-storage read replaces
                // it.
                await Session.GetSecureStorageAsync("tmp_entered_passcode");
                enteredPasscode = Session.SecureStorageTokenVal;

                // Same conditions as OnCreateView, but built from Session values rather than
                // properties.
                if (token == "CREATEPASSCODE" && string.IsNullOrEmpty(changePasscodeToken) && string.IsNullOrEmpty(enteredPasscode))
                {
                    SetCommonUi(view, "LGN_LBL_ENTRPASS", "LGN_LBL_CNCL");
                }
                else if ((token == "ALL") && !string.IsNullOrEmpty(passcodeToken)
               && (passcodeToken.Length == 4) && string.IsNullOrEmpty(changePasscodeToken) && string.IsNullOrEmpty(enteredPasscode))
                {

                    SetCommonUi(view, "LGN_LBL_ENTRPASS", "LGN_LBL_CNCL");
                    // Only the login-with-existing-passcode case looks up this button, so the
                    // fingerprint handler is attached only when the user already has a four-digit
                    // passcode and the option is "ALL".
                    Button btnFingerprintSupport = (Button)view.FindViewById(Resource.Id.btnFingerprintSupport);
                    btnFingerprintSupport.Click += BtnFingerprintSupport_Click;
                    btnFingerprintSupport.Visibility = ViewStates.Visible;
                }
                else
                {
                    SetCommonUi(view, "LGN_LBL_CNFPASS", "LGN_LBL_NOTNOW");
                    btnBackIcon = (Button)view.FindViewById(Resource.Id.btnBackIcon);
                    btnBackIcon.Click += BackIcon_Click;
                    TextView LoginPasscode = view.FindViewById<TextView>(Resource.Id.txtActualPasscode);
                    // The back arrow is shown only while changing a passcode, where BackIcon_Click
                    // can restore the old one; on first setup it stays invisible but still takes
                    // up its space in the layout.
                    if (changePasscodeToken == "CHANGEPASSCODEFLOW")
                    {
                        LoginPasscode.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CHNGPSCD");
                        btnBackIcon.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        LoginPasscode.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGINPASSCODE");
                        btnBackIcon.Visibility = ViewStates.Invisible;
                    }

                }
            }
            catch (System.Exception ex)
            {
                Analytics.TrackEvent("Login", new Dictionary<string, string> { { ex.Message, "Exception while login on Passcode screen" } });
            }
        }
        /// <summary>
        /// Shared by all three cases: sets the heading and the secondary button from
        /// data-dictionary keys and hooks that button to ButtonNotNow_Click.
        /// </summary>
        private void SetCommonUi(View view, string confirmPasscodeTxt, string notNowTxt)
        {
            txtConfirmPasscode = view.FindViewById<TextView>(Resource.Id.txtConfirmPasscode);
            txtConfirmPasscode.Text = DataDictionary.GetShortSiteCoreDescription(confirmPasscodeTxt);
            btnNotNow = view.FindViewById<Android.Widget.Button>(Resource.Id.btnNotNow);
            btnNotNow.Click += ButtonNotNow_Click;
            btnNotNow.Text = DataDictionary.GetShortSiteCoreDescription(notNowTxt);
        }
        /// <summary>
        /// Relies on txtFourDigtSecConv and submitButton already being found in OnViewCreated.
        /// </summary>
        private void LoadSitecoreLabels()
        {
            txtFourDigtSecConv.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FOURDIGTSECCONV");
            submitButton.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_DONE");
        }
        /// <summary>
        /// Re-arms navigation when the user comes back to this screen, so a later successful login
        /// can open home again.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            IsNavigatedToHome = false;
        }
        /// <summary>
        /// Called only from SubmitButton_Click when a manual login has no active session yet; it
        /// starts session tracking with a 600 second (10 minute) duration before leaving the
        /// screen.
        /// </summary>
        private async void NavigateToDashboard()
        {
            //Set Session 
            SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(600);
            SessionManagement.Instance.StartTrackSessionAsync();

            AutoLogOffHelper autoLogOffhelper = new AutoLogOffHelper();
            autoLogOffhelper.SessionInitiate();

            // In a change flow only the flag is cleared; otherwise the login option is promoted
            // and the refresh token persisted.
            string changePasscodeFlow = await Session.GetChangePasscodeTokenValue();
            if (changePasscodeFlow == "CHANGEPASSCODEFLOW")
            {
                SecureStorage.Remove("change_passcode_flow_key");
            }
            else
            {
                string token = await Session.GetLoginOptionTokenValue();
                // A user who already had fingerprint login ("TOUCHID") or both methods ends up
                // with "ALL"; anyone else is set to passcode only.
                if (token == "TOUCHID" || token == "ALL")
                {
                    await Session.SetLoginOptionTokenValue("ALL");
                }
                else
                {
                    await Session.SetLoginOptionTokenValue("CREATEPASSCODE");
                }
                //save refresh token in secure storage
                await Session.SetRefreshTokenValue(Session.RefreshToken);
            }
            // The temporary first entry is removed only after the home activity has been started.
            Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
            StartActivity(intent);
            SecureStorage.Remove("tmp_entered_passcode");
        }
        /// <summary>
        /// Shows a dialog that the user cannot dismiss by tapping outside it; its OK button sends
        /// them to the splash activity with the manual-login extra, so the passcode screen is
        /// abandoned.
        /// </summary>
        private void DisplayAlertDialogForErrorOnPasscode(int imageResourceId, string setTitle, string setMessage)
        {
            AlertDialog alert = new AlertDialog.Builder(Activity).Create();
            alert.SetIcon(imageResourceId);
            alert.SetTitle(setTitle);
            alert.SetMessage(setMessage);
            alert.SetCanceledOnTouchOutside(false);
            // Only one button is added, so OK is the only way to close the dialog.
            alert.SetButton(DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK"), (c, ev) =>
            {
                Intent intent = new Intent(Activity, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                StartActivity(intent);
            });
            alert.Show();
        }
        /// <summary>
        /// Updates one dot per call. Adding digits passes the new length, so length 3 changes
        /// image3. Deleting passes the length after removal, plus one, so going from "123" to "12"
        /// gives 2 + 1 = 3 and empties image3. A value outside 1 to 4 changes nothing.
        /// </summary>
        private void FillorEmptyPasscodeImage(int passcodeLength, bool isDelete)
        {
            // With isDelete set, length 0 maps to image1, which is why deleting on an empty pin
            // only clears the first dot again.
            switch (isDelete ? passcodeLength + 1 : passcodeLength)
            {
                case 1:
                    image1.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 2:
                    image2.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 3:
                    image3.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
                case 4:
                    image4.SetImageResource(objPasscode.FillorEmptyPasscodeImage(isDelete, isCalledFromPasscodeFlow));
                    break;
            }
        }
        /// <summary>
        /// Empties all four dots and resets both the helper's pin and the local copy, so the next
        /// tap starts a new entry.
        /// </summary>
        private void EnteredWrongPassword()
        {
            isDelete = true;
            // Indices 0 to 3 become cases 1 to 4 through the delete offset, so every image is
            // covered.
            for (int i = 0; i < 4; i++)
            {
                FillorEmptyPasscodeImage(i, isDelete);
            }
            objPasscode.passcode = string.Empty;
            passcode = string.Empty;
        }
        /// <summary>
        /// The count is read from the shared Session.SecureStorageTokenVal after the call; when the
        /// value is null, Convert.ToInt32 gives 0.
        /// </summary>
        private static async Task<int> GetLoginAttemptCount()
        {

            await Session.GetSecureStorageAsync("login_attempt_count");
            // Convert.ToInt32 throws on text that is not a number, so the stored value must stay a
            // plain integer string, as SetLoginAttemptCount writes it.
            int loginAttemptCount = Convert.ToInt32(Session.SecureStorageTokenVal);
            return loginAttemptCount;
        }
        /// <summary>
        /// Writes the value as decimal text so that GetLoginAttemptCount can parse it back.
        /// </summary>
        private static async Task SetLoginAttemptCount(int count)
        {

            await Session.SetSecureStorageAsync("login_attempt_count", count.ToString());
        }
        /// <summary>
        /// Abandons a change-passcode confirmation: the saved old passcode is made current again,
        /// and then the previous fragment is shown.
        /// </summary>
        private async void BackIcon_Click(object sender, System.EventArgs e)
        {
            string oldPassword = await Session.GetOldPasscodeResetTokenValue();
            await Session.SetPasscodeTokenValue(oldPassword);
            FragmentManager.PopBackStack();
        }
        /// <summary>
        /// Only the login path is checked here; in the confirm layout the digits are only
        /// collected, and the check waits for Submit.
        /// </summary>
        public async void Button_Click(object sender, System.EventArgs e)
        {
            // Guards against taps that arrive while OnViewCreated is still awaiting SetupBasicUi.
            if (!isViewReady)
            {
                return;
            }
            isDelete = false;
            // The digit pressed is carried in the button's transition name, not in its text.
            string value = (sender as Button).TransitionName.ToString();
            // The helper adds the digit and returns the whole pin; the dot shown comes from the
            // returned length.
            passcode = objPasscode.SetPasscodeForLogin(value);//total pin code
            FillorEmptyPasscodeImage(passcode.Length, isDelete);
            ProgressBarUtil.getInstance().dismissProgress();
            string token = await Session.GetLoginOptionTokenValue();
            string passcodeToken = await Session.GetPasscodeTokenValue();
            // Login checks run only once a passcode option exists, and only when the layout
            // carries the login marker and four digits are present.
            if (token == "CREATEPASSCODE" || token == "ALL")
            {
                if (!string.IsNullOrEmpty(passcode)
                 && passcode.Length == 4
                 && loginWithPasscode.ToUpper() == "LOGINWITHPASSCODE")
                {
                    if (passcode == passcodeToken)
                    {
                        ProgressBarUtil.getInstance().showProgress(Activity);

                        // Starts the login command off the UI thread; the result comes back
                        // through the collection-changed handlers, which dismiss this progress
                        // bar.
                        Task.Run(() =>
                        {
                            idamLogin.LoadIdamCommand.Execute(idamLogin);
                        });

                    }

                    else
                    {
                        // Each mismatch adds one to a count kept in secure storage, so the count
                        // carries over between sessions until a successful login removes the key.
                        // Starting from 0, the first three wrong entries (counts 1 to 3) show a
                        // toast and clear the dots; the fourth (count 4, above 3) shows the
                        // blocking dialog.
                        int loginAttemptCount = await GetLoginAttemptCount();
                        int newLoginAttemptCount = loginAttemptCount + 1;
                        await SetLoginAttemptCount(newLoginAttemptCount);
                        if (newLoginAttemptCount > 3)
                        {
                            DisplayAlertDialogForErrorOnPasscode(Resource.Mipmap.LargeAlert, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_WRNG"), DataDictionary.GetShortSiteCoreDescription("LGN_LBL_PSCDLMT"));
                        }
                        else
                        {
                            // Clearing the pin here as well as in EnteredWrongPassword keeps the
                            // local copy and the helper's copy empty together.
                            Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_INVPSCD"), ToastLength.Short).Show();
                            passcode = string.Empty;
                            EnteredWrongPassword();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Confirms a new passcode by comparing the four digits with the first entry. A match saves
        /// the passcode and either goes through NavigateToDashboard (manual login, no active
        /// session) or updates the tokens itself and opens home. A mismatch clears the entry, and
        /// fewer than four digits only shows a toast.
        /// </summary>
        private async void SubmitButton_Click(object sender, System.EventArgs e)
        {
            if (!isViewReady)
            {
                return;
            }
            if (!string.IsNullOrEmpty(passcode) && passcode.Length == 4)
            {
                // enteredPasscode is the value loaded in SetupBasicUi from the
                // "tmp_entered_passcode" secure key.
                if (passcode == enteredPasscode)
                {
                    try
                    {
                        // Saved before either branch, so both paths keep the new passcode.
                        await Session.SetPasscodeTokenValue(passcode);
                        // Marks the session active before navigation, so that a
                        // UserDetailsResponse handled later takes its active-session branch.
                        if (Session.IsManualLogin && !Session.IsSessionActive)
                        {

                            Session.IsSessionActive = true;
                            NavigateToDashboard();
                            return;
                        }
                        // Same promotion rule as NavigateToDashboard: "TOUCHID" or "ALL" becomes
                        // "ALL", anything else "CREATEPASSCODE".
                        string token = await Session.GetLoginOptionTokenValue();
                        if (token == "TOUCHID" || token == "ALL")
                        {
                            await Session.SetLoginOptionTokenValue("ALL");
                        }
                        else
                        {
                            await Session.SetLoginOptionTokenValue("CREATEPASSCODE");
                        }
                        await Session.SetRefreshTokenValue(Session.RefreshToken);
                        // The temporary first entry and any change flag are cleared before
                        // leaving, so the next visit to this screen chooses its layout from fresh
                        // state.
                        SecureStorage.Remove("tmp_entered_passcode");
                        string changePasscodeFlow = await Session.GetChangePasscodeTokenValue();
                        if (changePasscodeFlow == "CHANGEPASSCODEFLOW")
                        {
                            SecureStorage.Remove("change_passcode_flow_key");
                        }
                        AutoLogOffHelper autoLogOffhelper = new AutoLogOffHelper();
                        autoLogOffhelper.SessionInitiate();
                        Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                        StartActivity(intent);
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine(ex);
                    }
                }
                else
                {
                    Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_INVPSCD"), ToastLength.Short).Show();
                    passcode = string.Empty;
                    EnteredWrongPassword();
                }
            }
            else
            {
                Toast.MakeText(Activity, DataDictionary.GetShortSiteCoreDescription("LGN_LBL_FRDGTPSCD"), ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// The deleted digit is handled by the same helper call as a key press, using the Del
        /// button's transition name as its value. The pin is left untouched when it is already
        /// empty.
        /// </summary>
        private void ButtonDel_Click(object sender, System.EventArgs e)
        {
            if (!isViewReady)
            {
                return;
            }
            isDelete = true;
            string value = (sender as Button).TransitionName.ToString();
            if (passcode.Length != 0)
            {
                passcode = objPasscode.SetPasscodeForLogin(value);
            }
            // isDelete shifts the index by one so that the dot just vacated is the one emptied.
            FillorEmptyPasscodeImage(passcode.Length, isDelete);
        }
        /// <summary>
        /// Handles the secondary button. In a change flow it restores the old passcode and opens
        /// home. On the login screen, or when the option is "ALL", it ends the session and returns
        /// to the splash screen for manual login. Otherwise it opens home without saving a
        /// passcode. The temporary first entry is removed in every branch that does not throw.
        /// </summary>
        private async void ButtonNotNow_Click(object sender, System.EventArgs e)
        {
            try
            {
                AutoLogOffHelper autoLogOffhelper = new AutoLogOffHelper();
                autoLogOffhelper.SessionInitiate();
                Session.IsSessionActive = true;
                string token = await Session.GetLoginOptionTokenValue();
                string changePasscodeFlow = await Session.GetChangePasscodeTokenValue();
                // Checked first, so a change flow restores the old passcode even when the login
                // option is "ALL".
                if (changePasscodeFlow == "CHANGEPASSCODEFLOW")
                {
                    string oldPasscode = await Session.GetOldPasscodeResetTokenValue();
                    SecureStorage.Remove("change_passcode_flow_key");
                    await Session.SetPasscodeTokenValue(oldPasscode);
                    Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                    StartActivity(intent);
                }
                else if (loginWithPasscode.ToUpper() == "LOGINWITHPASSCODE" || token == "ALL")
                {
                    Session.IsSessionActive = false;
                    Intent intent = new Intent(Activity, typeof(SplashActivity));
                    intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                    StartActivity(intent);
                }
                else
                {
                    Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                    StartActivity(intent);
                }

                // Runs after StartActivity on every branch, so a later visit does not mistake
                // stale data for a first entry.
                SecureStorage.Remove("tmp_entered_passcode");
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Any fingerprint dialog still held by LoginWithFingerprintActivity is closed before the
        /// new activity starts, so two prompts are not open together.
        /// </summary>
        private void BtnFingerprintSupport_Click(object sender, System.EventArgs e)
        {
            if (LoginWithFingerprintActivity.builder != null)
            {
                LoginWithFingerprintActivity.builder.Dismiss();
            }
            // Run Biometric for Android 9 and higher
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.P)
            {
                Intent intent = new Intent(Activity, typeof(BiometricAutoLoginAuthActivity));
                StartActivity(intent);
            }
            // Run Biometric for Android 8 and below
            else
            {
                Intent intent = new Intent(Activity, typeof(LoginWithFingerprintActivity));
                StartActivity(intent);
            }
        }
        /// <summary>
        /// Only the first error string is checked, against fixed messages, and each one maps to an
        /// alert. Exceptions raised while checking are caught and ignored.
        /// </summary>
        private void RetrieveTokenErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Activity is null once the fragment is detached; the check skips UI work in that
                // state.
                if (idamLogin.RetrieveTokenErrorResponse != null && idamLogin.RetrieveTokenErrorResponse.Count > 0 && Activity != null)
                {
                    Activity.RunOnUiThread(() =>
                    {
                        ProgressBarUtil.getInstance().dismissProgress();
                        // An unauthorized or expired login removes the stored login option and two
                        // other secure keys before the expiry alert is shown.
                        if (idamLogin.RetrieveTokenErrorResponse[0] == "Unauthorized. Access token is missing or invalid." || idamLogin.RetrieveTokenErrorResponse[0] == "login_expired")
                        {
                            SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                            SecureStorage.Remove("GARMENIX");
                            SecureStorage.Remove("is_bimoteric_done");
                            CommonViewControls.ShowAlert(Activity, DataDictionary.GetShortSiteCoreDescription("LGN_EXPRD_ERR_ANDROID"));
                        }
                        else if (idamLogin.RetrieveTokenErrorResponse[0] == Constants.ErrorCodes.errorFor500And503)
                        {
                            CommonViewControls.ShowAlert(Activity, Constants.ErrorCodes.errorFor500And503);
                        }
                        else if (idamLogin.RetrieveTokenErrorResponse[0] == "No internet connection\n Please check your connection to use GARMENIX app")
                        {
                            CommonViewControls.ShowAlert(Activity, "No internet connection\n Please check your connection to use GARMENIX app");
                        }
                        else
                        {
                            CommonViewControls.ShowAlert(Activity, "Unexpected Error, Please login later");
                        }
                    });
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Any server-status error gives one generic alert after the progress bar is dismissed.
        /// </summary>
        private void ServerStatusErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (idamLogin.ServerStatusErrorResponse != null && idamLogin.ServerStatusErrorResponse.Count > 0 && Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    ProgressBarUtil.getInstance().dismissProgress();
                    CommonViewControls.ShowAlert(Activity, "Server status check failed!");
                });
            }
        }
        /// <summary>
        /// On user details, and only when the session is active, this starts the data-dictionary
        /// download and opens home once. It also clears the change-passcode flag and the login
        /// attempt count.
        /// </summary>
        private async void UserDetailsResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (idamLogin.UserDetailsResponse != null && idamLogin.UserDetailsResponse.Count > 0 && Activity != null)
            {
                // Captured before the await inside the lambda, because Activity may be null by the
                // time the awaited call returns.
                var ctx = Activity;
                Activity.RunOnUiThread(async () =>
                {
                    ProgressBarUtil.getInstance().dismissProgress();
                    // With no active session nothing happens beyond dismissing the progress bar.
                    if (Session.IsSessionActive)
                    {
                        viewModel = new DataDictionaryViewModel();
                        viewModel.DataDictionaryResponses.CollectionChanged += DataDictionaryResponses_CollectionChanged;
                        viewModel.DataDictionaryCommand.Execute(null);

                        // IsNavigatedToHome stops repeated CollectionChanged events from starting
                        // home more than once.
                        if (!IsNavigatedToHome)
                        {
                            //Set Session 
                            AutoLogOffHelper autoLogOffhelper = new AutoLogOffHelper();
                            autoLogOffhelper.SessionInitiate();
                            string isChangePasscodeToken = await Session.GetChangePasscodeTokenValue();
                            if (!string.IsNullOrEmpty(isChangePasscodeToken))
                            {
                                SecureStorage.Remove("change_passcode_flow_key");
                            }
                            if (ctx == null)
                                return;
                            Intent intent = new Intent(ctx, typeof(HomePageDummyActivity));
                            StartActivity(intent);
                            IsNavigatedToHome = true;
                            // An int converted to text is never empty, so the attempt count is
                            // always removed once this point is reached.
                            string loginAttemptCounter = (await GetLoginAttemptCount()).ToString();
                            if (!string.IsNullOrEmpty(loginAttemptCounter))
                            {
                                SecureStorage.Remove("login_attempt_count");
                            }
                        }
                    }
                });
            }

        }

        /// <summary>
        /// "AccessTokenMissing" gets its own message; any other first error string gets a generic
        /// failure alert.
        /// </summary>
        private void UserDetailsErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (idamLogin.UserDetailsErrorResponse != null && idamLogin.UserDetailsErrorResponse.Count > 0 && Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    ProgressBarUtil.getInstance().dismissProgress();
                    if (idamLogin.UserDetailsErrorResponse[0] == "AccessTokenMissing")
                    {
                        CommonViewControls.ShowAlert(Activity, "Access token is missing");
                    }
                    else
                    {
                        CommonViewControls.ShowAlert(Activity, "Failed to load user details, please login later.");
                    }
                });
            }
        }
        /// <summary>
        /// Runs only when the view model reports no errors; each response is written on the UI
        /// thread.
        /// </summary>
        private async void DataDictionaryResponses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var DataDicitionary = viewModel.DataDictionaryResponses;
            if (viewModel.errorResponse.Count <= 0 && DataDicitionary != null && Activity != null)
            {
                // Every item is written to the same file path, so the file ends up holding
                // whichever item is serialized last.
                foreach (var requiredData in DataDicitionary)
                {
                    Activity.RunOnUiThread(async () =>
                    {
                        try
                        {
                            // The file is read back right after it is written, and the stored
                            // dictionary version is then set from the "CtDictionaryVersion" entry.
                            string filepath = Path.Combine(Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DataDictionaryResponse.json");
                            if (requiredData != null)
                            {
                                string jsonData = JsonConvert.SerializeObject(requiredData);
                                Utils.writeJson(filepath, jsonData);
                                Utils.readJson(filepath);
                                await Session.SetSitecoreVersionTokenValue(DataDictionary.GetShortSiteCoreDescription("CtDictionaryVersion"));
                            }
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine(ex);
                        }
                    });
                }
            }
        }
    }
}
