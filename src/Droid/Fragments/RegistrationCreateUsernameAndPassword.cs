/*
 * Runs one registration screen where the user picks a username and password, then sends them
 * through a two-step service flow. As the password is typed, ValidatePassword sets a checkmark or
 * alert icon for each rule, and it enables the confirm field only when the password meets those
 * rules; the submit button is enabled once all three fields are non-empty. On submit,
 * ButtonLogin_Click checks connectivity and the local username and password rules, then runs the
 * view model's username-availability command and subscribes to its observable collections. A
 * successful check builds a profile request from shared preferences and runs the complete-profile
 * command, and a successful profile pushes RegistrationConfirmationFragment. Every failure goes
 * through SetErrorView, which shows a red banner and dismisses the progress dialog opened by
 * ShowProgressBar.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Activities.UserRegistration;
using Garmenix.Com.Droid.Fragments.IdamLogin;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.ViewModels;
using Google.Android.Material.TextField;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace Garmenix.Com.Droid.Fragments
{
    public class RegistrationCreateUsernameAndPassword : BaseFragment, IOnBackPressed
    {
        /// <summary>
        /// Rule indicator icons. ValidatePassword makes each one visible and sets either the
        /// circle-checkmark or the circled-alert drawable on every password change.
        /// </summary>
        public ImageView eightCharacter;
        public ImageView oneUpperCharacter;
        public ImageView oneLowerCharacter;
        public ImageView oneSpecialCharacter;
        public ImageView noSpace;

        private TextInputEditText username;
        private TextInputEditText password;
        private TextInputEditText confirmPassword;
        private string userEmailId;
        private RelativeLayout rootView;
        private Activity activity;
        private RelativeLayout errorViewLayout;
        private ImageView errorCross;

        private ImageView passwordClear;
        private ImageView confirmPasswordClear;
        private Button completeProfile;
        /// <summary>
        /// A single request object kept for the fragment's lifetime; ValidateUsernameServiceCall
        /// overwrites only its Username on each submit.
        /// </summary>
        private ValidateUsernameRequest validateUsernameRequest = new ValidateUsernameRequest();
        private UserAuthenticationResponse userAuthenticationResponse = new UserAuthenticationResponse();

        private TextView textViewErrorMessage;

        private TextView showHidePasswordConfirmPassword;
        private Android.App.Dialog progressBarIndicator;
        private ProgressBar controlProgressIndicator;

        /// <summary>
        /// Kept for the fragment's lifetime; UserNameCollectionChanged replaces its
        /// createGarmenixCustomerProfileRequest before each complete-profile command.
        /// </summary>
        private CompleteUserProfileRequest completeUserProfileRequest = new CompleteUserProfileRequest();
        /// <summary>
        /// Counts SetErrorView calls and is never reset. From the second call onward, SetErrorView
        /// hides the banner first so that it is shown again with the new message.
        /// </summary>
        private int count;

        /// <summary>
        /// Creates the fragment with an empty Arguments bundle already attached.
        /// </summary>
        public static RegistrationCreateUsernameAndPassword NewInstance()
        {
            return new RegistrationCreateUsernameAndPassword() { Arguments = new Bundle() };
        }

        /// <summary>
        /// Replaced with a fresh instance in OnViewCreated, so the collections that the handlers
        /// below watch belong to the current view.
        /// </summary>
        public UserRegistrationViewModel UserRegistrationViewModel { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflater is cloned with a ContextThemeWrapper so that the layout's views resolve
            // attributes from AppTheme_NoActionBar instead of the host activity's theme.
            Context ctw = new ContextThemeWrapper(Activity, Resource.Style.AppTheme_NoActionBar);
            return inflater.CloneInContext(ctw).Inflate(Resource.Layout.registration_path_five, container, false);
        }

        /// <summary>
        /// Finds and labels every view through DataDictionary keys, then attaches all input, toggle
        /// and clear handlers. It also leaves the confirm field and its show/hide toggle disabled
        /// until ValidatePassword accepts the password.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            RelativeLayout textRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.rl_progress_bar);
            TextView title = view.FindViewById<TextView>(Resource.Id.title);
            title.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CRTUSRNMPASS");
            ImageView backArrow = view.FindViewById<ImageView>(Resource.Id.back_arrow);
            backArrow.SetImageResource(Resource.Drawable.svg__24__back_arrow__sepia_dark__vd_svg);
            backArrow.Click += CloseCurrentFragmentClick;

            // A new view model per view means earlier responses in its collections are not seen by
            // the handlers attached later.
            UserRegistrationViewModel = new UserRegistrationViewModel();

            rootView = view.FindViewById<RelativeLayout>(Resource.Id.root_view);
            errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.rl_error_view);
            textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.tv_error_message);
            errorCross = view.FindViewById<ImageView>(Resource.Id.error_cross);

            passwordClear = view.FindViewById<ImageView>(Resource.Id.password_clear);
            confirmPasswordClear = view.FindViewById<ImageView>(Resource.Id.confirm_password_clear);

            activity = Activity;
            // The border color set here is also what the banner's close handler,
            // CancelRegistration_Click and the success path restore after the banner has turned
            // the status bar red.
            activity.SetStatusBarColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity,Resource.Color.garmenix_border)));


            completeProfile = view.FindViewById<Button>(Resource.Id.confirmSubmit_button);
            completeProfile.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CMPLTPROF");
            completeProfile.Click += ButtonLogin_Click;
            // Starts disabled; OnTextChanged enables it once username, password and confirm
            // password all contain text.
            completeProfile.Enabled = false;

            TextInputLayout textInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.til_user);
            textInputLayout.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_USRNM"); ;
            username = view.FindViewById<TextInputEditText>(Resource.Id.et_user);

            TextInputLayout textInputLayoutPassword = view.FindViewById<TextInputLayout>(Resource.Id.til_password);
            textInputLayoutPassword.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_PASS");
            password = view.FindViewById<TextInputEditText>(Resource.Id.et_password);

            TextInputLayout textInputLayoutConfirmPassword = view.FindViewById<TextInputLayout>(Resource.Id.til_confirm_password);
            textInputLayoutConfirmPassword.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CNFPASS");
            confirmPassword = view.FindViewById<TextInputEditText>(Resource.Id.et_confirm_password);

            TextView cancelRegistration = (TextView)view.FindViewById(Resource.Id.tv_cancel);
            cancelRegistration.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CNCL");
            cancelRegistration.Click += CancelRegistration_Click;

            eightCharacter = (ImageView)view.FindViewById(Resource.Id.checked_eight_character);
            oneUpperCharacter = (ImageView)view.FindViewById(Resource.Id.checked_one_uppercase);
            oneLowerCharacter = (ImageView)view.FindViewById(Resource.Id.checked_one_lowerCase);
            oneSpecialCharacter = (ImageView)view.FindViewById(Resource.Id.checked_one_specialCharacter);
            noSpace = (ImageView)view.FindViewById(Resource.Id.checked_no_space);

            TextView showHidePassword = (TextView)view.FindViewById(Resource.Id.show_hide_password);
            showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");

            showHidePasswordConfirmPassword = (TextView)view.FindViewById(Resource.Id.show_hide_password_confirm_password);
            showHidePasswordConfirmPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");

            TextView tc1 = (TextView)view.FindViewById(Resource.Id.tv_8character);
            tc1.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_8CHAR");

            TextView tc2 = (TextView)view.FindViewById(Resource.Id.tv_one_uppercase);
            tc2.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_UCLTR");

            TextView tc3 = (TextView)view.FindViewById(Resource.Id.tv_one_lowercase);
            tc3.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LCLTR");

            TextView tc4 = (TextView)view.FindViewById(Resource.Id.tv_one_specialCharacter);
            tc4.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NUMSPLCHAR");

            TextView tc5 = (TextView)view.FindViewById(Resource.Id.tv_no_space);
            tc5.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NOSPC");

            TextView tc6 = (TextView)view.FindViewById(Resource.Id.ent_not_1);
            tc6.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_ENOT");

            TextView tc7 = (TextView)view.FindViewById(Resource.Id.ent_not_2);
            tc7.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_ENOTTEXT_01");

            TextView tc8 = (TextView)view.FindViewById(Resource.Id.ent_not_3);
            tc8.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_ENOTTEXT_02");


            // All three fields share one handler that recomputes whether the submit button is
            // enabled, so clearing any field disables it again.
            username.TextChanged += OnTextChanged;
            password.TextChanged += OnTextChanged;
            confirmPassword.TextChanged += OnTextChanged;

            // Re-evaluates the rule icons and the confirm-field gate on every password edit,
            // including the edit made by the clear button.
            password.TextChanged += (a, b) => {
                ValidatePassword(password.Text.ToString());
            };

            // The toggle keeps its state in its own label: if the label equals the localized
            // "show" text, the field switches to visible-password input and the label becomes
            // "hide"; otherwise the field goes back to ClassText with the password variation, and
            // the label goes back to "show".
            showHidePassword.Click += (a, b) =>
            {
                if (showHidePassword.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
                {
                    password.InputType = InputTypes.TextVariationVisiblePassword;
                    showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    password.InputType = InputTypes.TextVariationPassword | InputTypes.ClassText;
                    showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }
            };

            // The same label-driven show/hide toggle as above, applied to the confirm field. It is
            // clickable only after ValidatePassword enables it.
            showHidePasswordConfirmPassword.Click += (a, b) =>
            {
                if (showHidePasswordConfirmPassword.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
                {
                    confirmPassword.InputType = InputTypes.TextVariationVisiblePassword;
                    showHidePasswordConfirmPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    confirmPassword.InputType = InputTypes.TextVariationPassword | InputTypes.ClassText;
                    showHidePasswordConfirmPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }
            };

            // Turns two fixed character ranges of the third notice line into tappable links; see
            // MakeTextClickable.
            MakeTextClickable(tc8);

            // The confirm field and its toggle start disabled and grey. Rgb(113, 112, 115) is the
            // disabled text color, and ValidatePassword swaps in Rgb(0, 115, 177) when it enables
            // them.
            confirmPassword.Enabled = false;
            showHidePasswordConfirmPassword.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
            showHidePasswordConfirmPassword.Enabled = false;

            // Emptying the text raises TextChanged, which hides the icon, recomputes the submit
            // button and re-runs ValidatePassword on an empty string.
            passwordClear.Click += (a, b) =>
            {
                password.Text = "";
                passwordClear.Visibility = ViewStates.Invisible;
            };

            // The clear icon follows whether the field has text. The background is blue while the
            // field is focused or non-empty, and iron only when it is unfocused and empty.
            password.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (password.Text.Length > 0)
                {
                    passwordClear.Visibility = ViewStates.Visible;
                    passwordClear.Enabled = true;
                }
                else
                {
                    passwordClear.Visibility = ViewStates.Invisible;
                    passwordClear.Enabled = false;
                }

                if (password.HasFocus)
                {
                    password.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                }
                else
                {
                    if (password.Text.Length > 0)
                    {
                        password.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                    }
                    else
                    {
                        password.SetBackgroundResource(Resource.Drawable.angle_rounded_iron_background);
                    }
                }

            };


            // On focus change the clear icon appears only if the field both gains focus and has
            // text, so leaving a filled field hides the icon while the blue background stays.
            password.FocusChange += (object sender, View.FocusChangeEventArgs e) =>
            {

                if (e.HasFocus && password.Text.Length > 0)
                {
                    passwordClear.Visibility = ViewStates.Visible;
                    passwordClear.Enabled = true;
                }
                else
                {
                    passwordClear.Visibility = ViewStates.Invisible;
                    passwordClear.Enabled = false;
                }

                if (e.HasFocus)
                {
                    password.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                }
                else
                {
                    if (password.Text.Length > 0)
                    {
                        password.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                    }
                    else
                    {
                        password.SetBackgroundResource(Resource.Drawable.angle_rounded_iron_background);
                    }
                }
            };

            // Mirrors the password clear button for the confirm field; the TextChanged that
            // follows updates the icon and the submit button.
            confirmPasswordClear.Click += (a, b) => {
                confirmPassword.Text = "";
                confirmPasswordClear.Visibility = ViewStates.Invisible;
            };

            // The same clear-icon and background rules as the password field, applied to the
            // confirm field.
            confirmPassword.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (confirmPassword.Text.Length > 0)
                {
                    confirmPasswordClear.Visibility = ViewStates.Visible;
                    confirmPasswordClear.Enabled = true;
                }
                else
                {
                    confirmPasswordClear.Visibility = ViewStates.Invisible;
                    confirmPasswordClear.Enabled = false;
                }

                if (confirmPassword.HasFocus)
                {
                    confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                }
                else
                {
                    if (confirmPassword.Text.Length > 0)
                    {
                        confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                    }
                    else
                    {
                        confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_iron_background);
                    }
                }

            };

            // Focus handling for the confirm field, matching the password field: the icon shows
            // only while it is focused with text, and the background is iron only when it is
            // unfocused and empty.
            confirmPassword.FocusChange += (object sender, Android.Views.View.FocusChangeEventArgs e) =>
            {
                if (e.HasFocus && confirmPassword.Text.Length > 0)
                {
                    confirmPasswordClear.Visibility = ViewStates.Visible;
                    confirmPasswordClear.Enabled = true;
                }
                else
                {
                    confirmPasswordClear.Visibility = ViewStates.Invisible;
                    confirmPasswordClear.Enabled = false;
                }

                if (e.HasFocus)
                {
                    confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                }
                else
                {
                    if (confirmPassword.Text.Length > 0)
                    {
                        confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_blue_background);
                    }
                    else
                    {
                        confirmPassword.SetBackgroundResource(Resource.Drawable.angle_rounded_iron_background);
                    }
                }
            };

        }

        /// <summary>
        /// Hides the keyboard before popping, so it does not stay open over the previous screen.
        /// </summary>
        private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
            HideSoftKeypad();
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Checks only that the fields are non-empty. Length, character and match rules are applied
        /// later in ButtonLogin_Click.
        /// </summary>
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(username.Text) || string.IsNullOrEmpty(password.Text) || string.IsNullOrEmpty(confirmPassword.Text))
            {
                completeProfile.Enabled = false;
            }
            else
            {
                completeProfile.Enabled = true;
            }
        }

        /// <summary>
        /// Flag 1 is FragmentManager's inclusive pop, so everything down to and including the
        /// "ROOT_BEFORE_LOGIN" entry is removed; then the login fragment is placed under that same
        /// tag, and the banner and status bar color are reset.
        /// </summary>
        private void CancelRegistration_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack("ROOT_BEFORE_LOGIN", 1);
            ReplaceFrag(IdamLoginFragment.NewInstance(), "ROOT_BEFORE_LOGIN");
            errorViewLayout.Visibility = ViewStates.Gone;
            activity.SetStatusBarColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.garmenix_border)));
        }

        /// <summary>
        /// Colors, bolds and makes clickable the characters from offset 56 up to 72 and from 75 up
        /// to 94 (end exclusive). The first range opens the page with condition 1 and the second
        /// the page with condition 2. Because the offsets are fixed, the localized text must be at
        /// least 94 characters long or SetSpan throws, and the links cover whatever characters sit
        /// at those positions.
        /// </summary>
        private void MakeTextClickable(TextView termsandCondition)
        {
            SpannableString spannableString = new SpannableString(termsandCondition.Text);
            spannableString.SetSpan(new ForegroundColorSpan(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity,Resource.Color.garmenix_seablue))), 56, 72, 0);
            spannableString.SetSpan(new ForegroundColorSpan(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity,Resource.Color.garmenix_seablue))), 75, 94, 0);
            spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 56, 72, 0);
            spannableString.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 75, 94, 0);
            MyClickableSpan s1 = new MyClickableSpan();
            s1.Click += v => { GotToPrivacyPolicy(); };
            spannableString.SetSpan(s1, 56, 72, 0);
            MyClickableSpan s2 = new MyClickableSpan();
            s2.Click += v => { GoToTC(); };
            spannableString.SetSpan(s2, 75, 94, SpanTypes.ExclusiveExclusive);
            termsandCondition.TextFormatted = spannableString;
            // Without LinkMovementMethod, taps on the TextView are not passed to the ClickableSpan
            // objects, so the links would not react.
            termsandCondition.MovementMethod = new LinkMovementMethod();
        }

        /// <summary>
        /// Both link targets open StaticPageContent; the "condition" extra of 1 here and 2 in
        /// GoToTC selects which content it shows.
        /// </summary>
        private void GotToPrivacyPolicy()
        {
            Intent intent = new Intent(Activity, typeof(StaticPageContent));
            intent.PutExtra("condition", 1);
            StartActivity(intent);
        }

        private void GoToTC()
        {
            Intent intent = new Intent(Activity, typeof(StaticPageContent));
            intent.PutExtra("condition", 2);
            StartActivity(intent);
        }

        /// <summary>
        /// Runs checks in order and stops at the first failure, which shows the banner and marks
        /// the field. For example, "abc12" fails the 6–20 length rule, "john_doe1" fails the
        /// letters-and-digits pattern, and a 7-character password fails the minimum of 8. Only when
        /// all checks pass does it call the username service.
        /// </summary>
        private void ButtonLogin_Click(object sender, EventArgs e)
        {

            // Logged before any check, so every tap is counted, including taps that fail
            // validation or occur while offline.
            Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Complete Profile", "Click" } });


            // Connectivity.NetworkAccess must report full Internet access; a local-only or
            // constrained connection takes the no-internet branch.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (username.Text.ToString().Length < 6 || username.Text.ToString().Length > 20 || !Regex.IsMatch(username.Text.ToString(), "^[a-zA-Z0-9]+$"))
                {
                    SetErrorView("Usernames must be 6-20 chars in length and contain no special chars.");
                    SetETError(username);
                    return;
                }

                if (password.Text.ToString().Length <= 7)
                {
                    SetErrorView("Password should have min 8 characters.");
                    SetETError(password);
                    return;
                }

                // A mismatch turns the password field red and marks the confirm field through
                // SetETError, so both inputs are flagged.
                if (!(password.Text.ToString().Equals(confirmPassword.Text.ToString())))
                {
                    SetErrorView(DataDictionary.GetShortSiteCoreDescription("REG_ERR_PASSNOTMATCH"));
                    password.SetBackgroundResource(Resource.Drawable.angle_rounded_red_background);
                    SetETError(confirmPassword);
                    return;
                }

                ValidateUsernameServiceCall(username.Text.ToString());
            }
            else
            {
                SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }

        }

        /// <summary>
        /// Shows the blocking spinner, runs the availability command with the reused request, and
        /// only then attaches the response handlers, which react to collection changes raised after
        /// they are attached. The spinner closes through SetErrorView or the profile success path.
        /// </summary>
        private void ValidateUsernameServiceCall(string username)
        {
            validateUsernameRequest.Username = username;

            ShowProgressBar();

            UserRegistrationViewModel.UsernameAvailabilityCommand.Execute(validateUsernameRequest);

            UserNameServiceResponse();

        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated submits leave at most one
        /// subscription from this path. Any exception while subscribing, such as a missing
        /// collection, is only written to the console.
        /// </summary>
        private void UserNameServiceResponse()
        {
            try
            {
                UserRegistrationViewModel.validateUsernameResponseVo.CollectionChanged -= UserNameCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged -= ErrorOccurredCollectionChanged;
                UserRegistrationViewModel.validateUsernameResponseVo.CollectionChanged += UserNameCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
            }
        }

        /// <summary>
        /// Handles only the first entry, because the loop breaks after one pass. An entry equal to
        /// the 500/503 constant is shown as it is; otherwise, if DataDictionary maps the entry to a
        /// label, that label's text is shown; otherwise the raw entry is shown. A null or empty
        /// entry reaches SetErrorView empty, which then shows the reg_only_emailid string. The
        /// codes "409" and "100082" also mark the username field.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                ObservableCollection<string> userLoginResponse = UserRegistrationViewModel.errorResponse;
                if (userLoginResponse.Count >= 1)
                {
                    foreach (string errorResponse in userLoginResponse)
                    {
                        if (errorResponse != null && !string.IsNullOrEmpty(errorResponse))
                        {
                            if (errorResponse.Equals(Constants.ErrorCodes.errorFor500And503))
                            {
                                SetErrorView(errorResponse);
                            }
                            else if (!string.IsNullOrEmpty(DataDictionary.GetLabelValue(errorResponse)))
                            {
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription(DataDictionary.GetLabelValue(errorResponse)));
                            }
                            else
                            {
                                SetErrorView(errorResponse);
                            }
                        }
                        else
                        {
                            SetErrorView(errorResponse);
                        }

                        if (errorResponse == "409" || errorResponse == "100082")
                        {
                            SetETError(username);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Acts on every entry with a non-null inner response. A success triggers the profile step
        /// and a failure shows the service's ReturnMessage. Because this runs on any collection
        /// change, more than one successful entry would send the profile command more than once.
        /// </summary>
        private void UserNameCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                ObservableCollection<ValidateUsernameResponseVo> validateUsernameResponse = UserRegistrationViewModel.validateUsernameResponseVo;
                if (validateUsernameResponse != null && validateUsernameResponse.Count >= 1)
                {
                    foreach (ValidateUsernameResponseVo validateUsernameResponseWrapper in validateUsernameResponse)
                    {
                        if (validateUsernameResponseWrapper.validateUsernameResponse != null)
                        {
                            if (validateUsernameResponseWrapper.validateUsernameResponse.isSuccess)
                            {
                                Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Registration Confirmation", "Success" } });

                                // Reads the email under "UserEmailID" (falling back to "NA") and
                                // the "jsonData" string, which is deserialized into a
                                // ResCustAuthenticationService.
                                var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Activity);
                                userEmailId = sharedPreferences.GetString("UserEmailID", "NA");

                                ResCustAuthenticationService userRegAuthenticationService = JsonConvert.DeserializeObject<ResCustAuthenticationService>(sharedPreferences.GetString("jsonData", "NA"));
                                // The password is read from the field at this moment and passed
                                // through RSAProvider.Encrypt; the result is what goes into the
                                // request's Password.
                                string encryptedPassword = RSAProvider.Encrypt(password.Text.ToString());

                                // oldAccountToNewAccountIDValue is used four times: as AccountId,
                                // as DefaultAccountId, and as the only entry of each of the two
                                // one-item lists.
                                AccountDetailsList userOwnsDeviceList = new AccountDetailsList();
                                userOwnsDeviceList.AccountID = userRegAuthenticationService.oldAccountToNewAccountIDValue;
                                List<AccountDetailsList> accountDetailsList = new List<AccountDetailsList>();
                                accountDetailsList.Add(userOwnsDeviceList);

                                AccountList accountList = new AccountList();
                                accountList.AccountId = userRegAuthenticationService.oldAccountToNewAccountIDValue;
                                List<AccountList> garmenixAccountList = new List<AccountList>();
                                garmenixAccountList.Add(accountList);

                                // Username is used as both Username and RevisedBy, and PersonId
                                // comes from the deserialized preferences data.
                                CreateGarmenixCustomerProfileRequest createGarmenixCustomerProfileRequest = new CreateGarmenixCustomerProfileRequest()
                                {
                                    AccountId = userRegAuthenticationService.oldAccountToNewAccountIDValue,
                                    DefaultAccountId = userRegAuthenticationService.oldAccountToNewAccountIDValue,
                                    PersonId = userRegAuthenticationService.personId,
                                    Username = username.Text.ToString(),
                                    EmailAddress = userEmailId,
                                    RevisedBy = username.Text.ToString(),
                                    Password = encryptedPassword,
                                    AccountDetailsList = accountDetailsList,
                                    AccountList = garmenixAccountList
                                };

                                // The command runs before CreateCustomerProfileServiceResponse
                                // attaches its handlers, the same order as in the username step.
                                this.completeUserProfileRequest.createGarmenixCustomerProfileRequest = createGarmenixCustomerProfileRequest;
                                UserRegistrationViewModel.CompleteUserProfileCommand.Execute(this.completeUserProfileRequest);

                                CreateCustomerProfileServiceResponse();
                            }
                            else
                            {
                                Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Registration Confirmation", "Failure" } });
                                // SetErrorView also dismisses the spinner, so the user can submit
                                // again.
                                SetErrorView(validateUsernameResponseWrapper.validateUsernameResponse.ReturnMessage);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same remove-then-add pattern as UserNameServiceResponse. errorResponse is
        /// re-subscribed here as well, but it still ends up with only one handler from this code.
        /// </summary>
        private void CreateCustomerProfileServiceResponse()
        {
            try
            {
                UserRegistrationViewModel.completeProfileResponse.CollectionChanged -= CreateProfileCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged -= ErrorOccurredCollectionChanged;
                UserRegistrationViewModel.completeProfileResponse.CollectionChanged += CreateProfileCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
            }
        }

        /// <summary>
        /// On a success entry, dismisses the spinner and passes the username and stored email to
        /// RegistrationConfirmationFragment through its Arguments under "username" and "EmailID".
        /// It adds that fragment with its type name as the tag, then hides the banner and restores
        /// the status bar. On a failure entry, it shows returnMessage; a null message becomes "",
        /// which makes SetErrorView show its fallback string.
        /// </summary>
        private void CreateProfileCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                ObservableCollection<CreateGARMENIXCustomerProfileResponse3> completeProfileResponse = UserRegistrationViewModel.completeProfileResponse;
                if (completeProfileResponse != null && completeProfileResponse.Count > 0)
                {
                    foreach (CreateGARMENIXCustomerProfileResponse3 serviceResponse in completeProfileResponse)
                    {
                        if (serviceResponse != null)
                        {
                            if (serviceResponse.isSuccess == true)
                            {
                                Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Registration Confirmation", "Success" } });

                                if (progressBarIndicator != null)
                                {
                                    progressBarIndicator.Dismiss();
                                }
                                RegistrationConfirmationFragment registrationConfirmationFragment = RegistrationConfirmationFragment.NewInstance();
                                
                                Bundle outState = new Bundle();
                                outState.PutString("username", username.Text.ToString());
                                outState.PutString("EmailID", userEmailId);

                                registrationConfirmationFragment.Arguments = outState;

                                AddFrag(registrationConfirmationFragment, typeof(RegistrationConfirmationFragment).Name);
                                errorViewLayout.Visibility = ViewStates.Gone;
                                activity.SetStatusBarColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity,Resource.Color.garmenix_border)));



                            }
                            else
                            {
                                Analytics.TrackEvent("Registration", new Dictionary<string, string> { { "Registration Confirmation", "Failure" } });
                                SetErrorView(serviceResponse.returnMessage ?? "");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the five rule icons, then decides whether the confirm field is enabled. The
        /// length regex is unanchored, so for single-line text it matches whenever there are at
        /// least 8 characters; 7 characters show the alert and 8 show the checkmark. The upper and
        /// lower icons test ASCII A–Z and a–z. The special icon passes on any digit or any
        /// non-letter-or-digit. The no-space icon requires the whole string to be non-whitespace,
        /// so an empty string shows the alert.
        /// </summary>
        private void ValidatePassword(string passwordText)
        {
            Regex contianUpperCase = new Regex("[A-Z]+");
            Regex lentCharacter = new Regex(".{8,15}");
            Regex contianLowwerCase = new Regex("[a-z]+");
            Regex containNumber = new Regex("[0-9]+");
            Regex containWhiteSpace = new Regex(@"^\S+$");

            if (passwordText != "" || passwordText != null)
            {
                if (passwordText.Length > 8 || lentCharacter.IsMatch(passwordText))
                {
                    eightCharacter.Visibility = ViewStates.Visible;
                    eightCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circle_checkmark));
                }
                else
                {
                    eightCharacter.Visibility = ViewStates.Visible;
                    eightCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                }



                if (!contianUpperCase.IsMatch(passwordText))
                {
                    oneUpperCharacter.Visibility = ViewStates.Visible;
                    oneUpperCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                }
                else
                {
                    oneUpperCharacter.Visibility = ViewStates.Visible;
                    oneUpperCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circle_checkmark));
                }

                if (!contianLowwerCase.IsMatch(passwordText))
                {
                    oneLowerCharacter.Visibility = ViewStates.Visible;
                    oneLowerCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                }
                else
                {
                    oneLowerCharacter.Visibility = ViewStates.Visible;
                    oneLowerCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circle_checkmark));
                }


                if (!HasSpecialChars(passwordText) && !containNumber.IsMatch(passwordText))
                {
                    oneSpecialCharacter.Visibility = ViewStates.Visible;
                    oneSpecialCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(activity, Resource.Drawable.svg__16__circled_alert_confirm));
                }
                else
                {
                    oneSpecialCharacter.Visibility = ViewStates.Visible;
                    oneSpecialCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circle_checkmark));
                }


                if (!containWhiteSpace.IsMatch(passwordText))
                {
                    noSpace.Visibility = ViewStates.Visible;
                    noSpace.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                }
                else
                {
                    noSpace.Visibility = ViewStates.Visible;
                    noSpace.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circle_checkmark));
                }

                // The confirm gate uses char predicates, which also accept non-ASCII letters and
                // digits, and it rejects only the space character, so its result can differ from
                // the icons. For example, "Password1" has more than 7 characters, an upper case
                // letter, a lower case letter, no space and a digit, so it enables the confirm
                // field.
                if (password.Text.ToString().Length > 7)
                {
                    if (password.Text.ToString().Any(c => char.IsUpper(c)))
                    {
                        if (password.Text.ToString().Any(c => char.IsLower(c)))
                        {
                            if (!(password.Text.ToString().Contains(" ")))
                            {
                                if (password.Text.ToString().Any(c => char.IsDigit(c)))
                                {
                                    confirmPassword.Enabled = true;
                                    showHidePasswordConfirmPassword.SetTextColor(Android.Graphics.Color.Rgb(0, 115, 177));
                                    showHidePasswordConfirmPassword.Enabled = true;
                                    return;
                                }
                                else if (HasSpecialChars(password.Text.ToString()))
                                {
                                    confirmPassword.Enabled = true;
                                    showHidePasswordConfirmPassword.SetTextColor(Android.Graphics.Color.Rgb(0, 115, 177));
                                    showHidePasswordConfirmPassword.Enabled = true;
                                    return;
                                }
                            }
                        }
                    }
                }
                // Every failed gate check ends here. The confirm field is disabled and greyed out
                // but keeps any text it already has.
                confirmPassword.Enabled = false;
                showHidePasswordConfirmPassword.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                showHidePasswordConfirmPassword.Enabled = false;
            }
            else
            {
                eightCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                oneUpperCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                oneLowerCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                oneSpecialCharacter.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(Activity, Resource.Drawable.svg__16__circled_alert_confirm));
                confirmPassword.Enabled = false;
            }
        }

        /// <summary>
        /// True when any character fails char.IsLetterOrDigit, so spaces, punctuation and symbols
        /// all count. An empty string gives false.
        /// </summary>
        public bool HasSpecialChars(String yourString)
        {
            return yourString.Any(ch => !Char.IsLetterOrDigit(ch));

        }

        /// <summary>
        /// Always dismisses the progress dialog first. On later calls the banner is set to Gone so
        /// that the next block always shows it with the new text and a red status bar. A null or
        /// empty message is replaced by the reg_only_emailid string. The close icon hides the
        /// banner and restores the border status bar color.
        /// </summary>
        void SetErrorView(string errorMessage)
        {
            count++;
            if (progressBarIndicator != null)
            {
                progressBarIndicator.Dismiss();
            }
            if (count > 1)
            {
                errorViewLayout.Visibility = ViewStates.Gone;
            }
            if (errorViewLayout.Visibility == ViewStates.Gone)
            {
                errorViewLayout.Visibility = ViewStates.Visible;
                activity.SetStatusBarColor(Android.Graphics.Color.Red);
                textViewErrorMessage.Text = errorMessage;
                if (String.IsNullOrEmpty(errorMessage))
                {
                    textViewErrorMessage.Text = Resources.GetString(Resource.String.reg_only_emailid);
                }

            }

            if (errorViewLayout.Visibility == ViewStates.Visible)
            {
                errorCross.Click += (a, b) =>
                {
                    errorViewLayout.Visibility = ViewStates.Gone;
                    activity.SetStatusBarColor(new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity,Resource.Color.garmenix_border)));
                };
            }

        }

        /// <summary>
        /// Builds a new non-cancelable dialog on each call, so back and outside taps do not close
        /// it. Only SetErrorView or the profile success path dismisses the dialog held in
        /// progressBarIndicator.
        /// </summary>
        void ShowProgressBar()
        {
            progressBarIndicator = null;
            progressBarIndicator = new Android.App.Dialog(Activity, Resource.Style.SpinnerStyle);
            progressBarIndicator.SetContentView(Resource.Layout.spinner_progress_bar);
            progressBarIndicator.SetCancelable(false);
            controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.controlProgressRing);
            progressBarIndicator.Show();
        }

        /// <summary>
        /// Implements IOnBackPressed: it calls SetStatusBarColorPrimaryDark, hides the keyboard and
        /// pops this fragment off the back stack.
        /// </summary>
        public void OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            FragmentManager.PopBackStack();
        }
    }
}
