/*
 * Drives a username and password sign-in screen. OnViewCreated binds the inflated views, fills
 * their labels from DataDictionary, restores a remembered username and wires the input handlers. A
 * Sign In tap, or an editor action in the password field, validates the trimmed input, can store
 * the username in default shared preferences, encrypts the password and runs the view model's
 * login command. Results arrive later through two view-model collections subscribed in OnCreate:
 * the response collection either hands off to IdamLoginIntentDataActivity or marks both fields
 * invalid, and the error collection shows the returned message. Three boolean arguments record
 * which not-logged-in flow opened the screen and are passed on to Session.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Garmenix.Com.Helpers;
using System.Collections.Specialized;
using System;
using Android.Views;
using Android.Widget;
using Garmenix.Com.ViewModels.ManualLogin;
using System.Collections.Generic;
using Garmenix.Com.Models.ManualLogin;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Preferences;
using Garmenix.Com.Droid.Util;
using Microsoft.AppCenter.Analytics;
using Garmenix.Com.Droid.Activities.IdamLogin;

namespace Garmenix.Com.Droid.Fragments.IdamLogin
{
    public class AccountLoginFragment : BaseFragment, IOnBackPressed
    {
        /// <summary>
        /// Trimmed field values captured on each sign-in attempt; SaveUsername reads username from
        /// here, so it has to be set before that call.
        /// </summary>
        private string username, password;
        /// <summary>
        /// These three flags are read from the fragment arguments in OnViewCreated and copied into
        /// Session only after a successful login.
        /// </summary>
        private bool isOutageNotLoggedInFlow = false;
        private bool isPayNotLoggedInFlow = false;
        private bool isUsageNotLoggedInFlow = false;
        Button signIn;
        Helpers.GBLineClearableInputEditTextLeftAlign editTextUsername;
        Helpers.GBLineClearableInputEditTextLeftAlign editTextPassword;
        CheckBox chkRememberMe;
        TextView forgotPwd, showHide, cancelLink;
        RelativeLayout loginParentView;
        /// <summary>
        /// Shared-preferences key under which SaveUsername writes a remembered username and
        /// OnViewCreated reads it back.
        /// </summary>
        static string usernamePrefKey = "UsernamePrefKey";
        ISharedPreferences loginPreferences;
        ISharedPreferencesEditor loginPrefsEditor;

        /// <summary>
        /// Starts with an empty Bundle so OnViewCreated can call Arguments.GetBoolean without a
        /// null check; a caller that wants a not-logged-in flow adds the OutageNotLoggedIn,
        /// PayNotLoggedIn or UsageNotLoggedIn key to this bundle before showing the fragment.
        /// </summary>
        public static AccountLoginFragment NewInstance()
        {
            return new AccountLoginFragment { Arguments = new Bundle() };
        }

        public ManualLoginViewModel LoginVm { get; set; }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            LoginVm = new ManualLoginViewModel();
            // Subscribed once per fragment instance, before any view exists; both handlers use
            // view fields bound in OnViewCreated, so they rely on responses arriving after the
            // view is created.
            LoginVm.ManualLoginResponse.CollectionChanged += LoginResponse_CollectionChanged;
            LoginVm.ManualLoginErrorResponse.CollectionChanged += LoginErrorResponse_CollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.idam_login_account, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            loginParentView = view.FindViewById<RelativeLayout>(Resource.Id.loginParentView);
            editTextUsername = view.FindViewById<Helpers.GBLineClearableInputEditTextLeftAlign>(Resource.Id.etxt_username);
            editTextPassword = view.FindViewById<Helpers.GBLineClearableInputEditTextLeftAlign>(Resource.Id.etxt_password);
            chkRememberMe = view.FindViewById<CheckBox>(Resource.Id.chk_rememberme);
            forgotPwd = view.FindViewById<TextView>(Resource.Id.txt_forgotUserName);
            showHide = view.FindViewById<TextView>(Resource.Id.txt_showhidepassword);
            cancelLink = view.FindViewById<TextView>(Resource.Id.txt_CancelLink);
            signIn = view.FindViewById<Button>(Resource.Id.btn_login);

            // SetSitecoreLabels and SetForgotUsernamePwdText write to showHide, signIn, cancelLink
            // and forgotPwd, so they must run after the FindViewById calls above.
            SetSitecoreLabels(view);

            SetForgotUsernamePwdText();

            // With the empty bundle from NewInstance, each flag falls back to false.
            isOutageNotLoggedInFlow = Arguments.GetBoolean("OutageNotLoggedIn", false);
            isPayNotLoggedInFlow = Arguments.GetBoolean("PayNotLoggedIn", false);
            isUsageNotLoggedInFlow = Arguments.GetBoolean("UsageNotLoggedIn", false);

            // SaveUsername fetches the preferences and editor again before writing, so these
            // fields are only used here for reading.
            loginPreferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
            loginPrefsEditor = loginPreferences.Edit();

            // Remember username text logic
            editTextUsername.Text = loginPreferences.GetString(usernamePrefKey, "");

            // The saved username is restored before TextChanged is subscribed, so filling it in
            // does not run OnUsernameTextChanged; a missing key gives an empty field.
            editTextUsername.TextChanged += OnUsernameTextChanged;
            editTextPassword.TextChanged += OnPasswordTextChanged;
            signIn.Click += OnSignInClicked;
            showHide.Click += ShowHidePassword;
            cancelLink.Click += OnCancelLinkClicked;
            editTextPassword.EditorAction += EditTextPassword_EditorAction;
        }

        /// <summary>
        /// Only the first entry is inspected, and only the exact string "Success" counts as a
        /// successful login; any other value shows the invalid-credentials message and styles both
        /// fields as errors. A change that leaves the collection empty, such as a clear, is ignored
        /// by the Count check.
        /// </summary>
        private void LoginResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Error Handling for manual login response
            if (LoginVm.ManualLoginResponse.Count > 0)
            {
                if (LoginVm.ManualLoginResponse[0] == "Success") // Login Successful
                {
                    // The flow flags are copied into Session before the next activity is started.
                    Session.IsOutageFlowWithoutLogin = isOutageNotLoggedInFlow;
                    Session.IsPayFlowWithoutLogin = isPayNotLoggedInFlow;
                    Session.IsUsageFlowWithoutLogin = isUsageNotLoggedInFlow;
                    StartActivity(new Intent(Activity, typeof(IdamLoginIntentDataActivity)));
                }
                else
                {
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("LGN_NTV_INVALID_ERR"), loginParentView);
                    SetETErrorTextColor(editTextUsername);
                    SetETErrorTextColor(editTextPassword);
                    SetETError(editTextUsername);
                    SetETError(editTextPassword);
                }
            }
        }

        /// <summary>
        /// Handles failures the view model reports separately from a normal response: the first
        /// entry is shown after a "Login failed: " prefix, and both fields get error styling.
        /// </summary>
        private void LoginErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //Error Handling for manual login error response
            if (LoginVm.ManualLoginErrorResponse.Count > 0)
            {
                ShowErrorView("Login failed: " + LoginVm.ManualLoginErrorResponse[0], loginParentView);
                SetETErrorTextColor(editTextUsername);
                SetETErrorTextColor(editTextPassword);
                SetETError(editTextUsername);
                SetETError(editTextPassword);
            }
        }
        private void OnSignInClicked(object sender, EventArgs e)
        {
            // The loading indicator is shown before any check, including the offline and
            // validation branches.
            ShowLoading(Activity);
            // Trimming makes input of only spaces count as empty: "   " becomes "" and falls into
            // the empty-field branches below.
            username = editTextUsername.Text.Trim().ToString();
            password = editTextPassword.Text.Trim().ToString();

            if (Microsoft.Maui.Networking.Connectivity.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                HideErrorView();

                //Validation logic
                if (username.Equals("") && password.Equals(""))
                {
                    editTextUsername.RequestFocus();
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("LGN_NTV_INVALID_ERR"), loginParentView);
                    SetETError(editTextUsername);
                    SetETError(editTextPassword);
                }
                else if (username.Equals(""))
                {
                    editTextUsername.RequestFocus();
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("LGN_NTV_INVALID_ERR"), loginParentView);
                    SetETError(editTextUsername);
                }
                else if (password.Equals(""))
                {
                    editTextPassword.RequestFocus();
                    ShowErrorView(DataDictionary.GetShortSiteCoreDescription("LGN_NTV_INVALID_ERR"), loginParentView);
                    SetETError(editTextPassword);
                }

                else
                {
                    // The username is stored before the request is sent, so it is kept even if
                    // that login then fails.
                    if (chkRememberMe.Checked)
                    {
                        SaveUsername();
                    }
                    LoginRequest loginService = new LoginRequest();
                    loginService.Username = username;
                    // The request carries the value returned by RSAProvider.EncryptLoginPwd, not
                    // the typed password.
                    loginService.Password = RSAProvider.EncryptLoginPwd(password);
                    // The outcome comes back through LoginResponse_CollectionChanged or
                    // LoginErrorResponse_CollectionChanged, not as a return value.
                    LoginVm.ManualLoginCommand.Execute(loginService);
                }
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), loginParentView);
            }
        }

        //To show and hide password by click on show and hide text.
        private void ShowHidePassword(object sender, EventArgs e)
        {
            // The toggle state is read from the label itself: if it equals the localized
            // REG_LBL_SHOW text, the password is revealed and the label changes to REG_LBL_HIDE;
            // otherwise it is masked again. SetSitecoreLabels starts the label at REG_LBL_SHOW, so
            // the first tap reveals.
            if (showHide.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
            {
                editTextPassword.InputType = Android.Text.InputTypes.TextVariationVisiblePassword;
                showHide.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                // Puts the cursor back at the end of the text after the input type changes.
                editTextPassword.SetSelection(editTextPassword.Text.Length);
                editTextPassword.Typeface = Android.Graphics.Typeface.DefaultBold;
            }
            else
            {
                editTextPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                showHide.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                editTextPassword.SetSelection(editTextPassword.Text.Length);
            }
        }
        /// <summary>
        /// Any edit clears the error banner and gives both fields their normal text color and
        /// PrimaryTextBox background again, undoing SetETError and SetETErrorTextColor.
        /// </summary>
        private void OnUsernameTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            HideErrorView();
            editTextUsername.SetTextColor(Color.ParseColor("#212121"));
            editTextPassword.SetTextColor(Color.ParseColor("#212121"));
            editTextUsername.SetBackgroundResource(Resource.Drawable.PrimaryTextBox);
            editTextPassword.SetBackgroundResource(Resource.Drawable.PrimaryTextBox);
        }
        /// <summary>
        /// Same reset as for the username field, so editing either field clears the error state on
        /// both.
        /// </summary>
        private void OnPasswordTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            HideErrorView();
            editTextUsername.SetTextColor(Color.ParseColor("#212121"));
            editTextPassword.SetTextColor(Color.ParseColor("#212121"));
            editTextUsername.SetBackgroundResource(Resource.Drawable.PrimaryTextBox);
            editTextPassword.SetBackgroundResource(Resource.Drawable.PrimaryTextBox);
        }
        /// <summary>
        /// Cancel clears the error banner and then reuses the back-press behavior.
        /// </summary>
        private void OnCancelLinkClicked(object sender, EventArgs e)
        {
            HideErrorView();
            OnBackPressed();
        }
        /// <summary>
        /// Any editor action on the password field, such as the keyboard's done key, hides the
        /// keyboard and submits the form as if Sign In were tapped.
        /// </summary>
        private void EditTextPassword_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            HideSoftKeypad();
            OnSignInClicked(sender, e);
        }
        //sitecore labels
        private void SetSitecoreLabels(View view)
        {
            view.FindViewById<TextView>(Resource.Id.txt_username_label).Text = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_USRNM_LBL");
            view.FindViewById<TextView>(Resource.Id.txt_password_label).Text = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_PSWD_LBL");
            view.FindViewById<TextView>(Resource.Id.txt_remember).Text = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_RMBR_USRNM");
            showHide.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
            signIn.Text = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_SIGNIN_BTN");
            cancelLink.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_CNCL");
        }

        private void SetForgotUsernamePwdText()
        {
            // If any step below throws, the exception is caught and forgotPwd keeps the text it
            // got from the layout.
            try
            {
                int start = 0;
                int end = 0;

                string forgotUsernamePart1 = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_FORGOT_PART1");
                string forgotUsernamePart2 = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_FORGOT_PART2");
                string forgotUsernamePart3 = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_FORGOT_PART3");
                string forgotUsernamePart4 = DataDictionary.GetShortSiteCoreDescription("LGN_NTV_FORGOT_PART4");

                // Four localized parts are joined with single spaces; every span offset below
                // assumes exactly one space between parts.
                string combinedString = forgotUsernamePart1 + " " + forgotUsernamePart2 + " " + forgotUsernamePart3 + " " + forgotUsernamePart4;

                SpannableString spannableString = new SpannableString(combinedString);

                //Forgot span
                start = 0;
                // Worked example: with part lengths 6, 8, 3 and 8, the spans cover 0–6, 7–15,
                // 16–19 and 20–28. This skips the spaces at 6, 15 and 19, and the last end equals
                // the full string length of 28.
                end = forgotUsernamePart1.Length;
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Normal), start, end, default(SpanTypes));
                spannableString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#000000")), start, end, default(SpanTypes));

                //Username clickable span
                start = end + 1;
                // Each end adds one for every space already passed, and start = end + 1 steps over
                // the next space.
                end = forgotUsernamePart1.Length + forgotUsernamePart2.Length + 1;
                MyClickableSpan usernameSpan = new MyClickableSpan();
                // A tap on this range runs ForgotUsername.
                usernameSpan.Click += (View v) => { ForgotUsername(); };
                spannableString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#0073B1")), start, end, default(SpanTypes));
                spannableString.SetSpan(usernameSpan, start, end, default(SpanTypes));
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), start, end, default(SpanTypes));

                //Forgot span
                start = end + 1;
                end = forgotUsernamePart1.Length + forgotUsernamePart2.Length + forgotUsernamePart3.Length + 2;
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Normal), start, end, default(SpanTypes));
                spannableString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#000000")), start, end, default(SpanTypes));

                //Password clickable span
                start = end + 1;
                end = forgotUsernamePart1.Length + forgotUsernamePart2.Length + forgotUsernamePart3.Length + forgotUsernamePart4.Length + 3;
                MyClickableSpan passwordSpan = new MyClickableSpan();
                passwordSpan.Click += (View v) => { ForgotPassword(); };
                spannableString.SetSpan(passwordSpan, start, end, default(SpanTypes));
                spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), start, end, default(SpanTypes));
                spannableString.SetSpan(new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#0073B1")), start, end, default(SpanTypes));

                forgotPwd.TextFormatted = spannableString;
                // LinkMovementMethod is what lets the clickable spans receive taps.
                forgotPwd.MovementMethod = new LinkMovementMethod();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Logs a "Login" analytics event, then calls AddFrag with a new ForgotUsernameFragment and
        /// this class's name as the second argument.
        /// </summary>
        void ForgotUsername()
        {
            Analytics.TrackEvent("Login", new Dictionary<string, string>() {
                    { "ForgotUsername", "Click" },
            });
            AddFrag(ForgotUsernameFragment.NewInstance(), nameof(AccountLoginFragment));
        }

        /// <summary>
        /// Same pattern as ForgotUsername, leading to ForgotpasswordEmailFragment.
        /// </summary>
        void ForgotPassword()
        {
            Analytics.TrackEvent("Login", new Dictionary<string, string>() {
                    { "ForgotPassword", "Click" },
            });
            AddFrag(ForgotpasswordEmailFragment.NewInstance(), nameof(AccountLoginFragment));
        }

        /// <summary>
        /// Writes the captured username under usernamePrefKey; Commit writes synchronously. The
        /// Remember Me checkbox is checked again here, although the caller has already checked it.
        /// </summary>
        private void SaveUsername()
        {
            if (chkRememberMe.Checked)
            {
                loginPreferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
                loginPrefsEditor = loginPreferences.Edit();
                loginPrefsEditor.PutString(usernamePrefKey, username);
                loginPrefsEditor.Commit();
            }
        }
        /// <summary>
        /// Pops the fragment back stack, then calls SetSelectedMenu on the host. The cast requires
        /// the host activity to be a SplashActivity; any other host throws InvalidCastException.
        /// </summary>
        public void OnBackPressed()
        {
            FragmentManager.PopBackStack();
            ((SplashActivity)Activity).SetSelectedMenu(0);
            return;
        }
    }
}
