/*
 * Runs the screen for changing the signed-in account's password. OnViewCreated creates a fresh
 * view model, subscribes to its response and error collections, finds the widgets and wires their
 * events. As the user types a new password, ValidatePassword re-checks five rules, paints each
 * rule's icon and label, and enables the confirm field and submit button only when all five pass.
 * On submit, UpdateCurrentPassword checks the fields against each other and the session, encrypts
 * both passwords with RSAProvider and runs the view model command. Results come back through the
 * two collection-changed handlers, which navigate or show an error and dismiss the loading dialog
 * that submit opened.
 */
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.UpdateAccountPassword;
using Garmenix.Com.ViewModels;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Google.Android.Material.TextField;

namespace Garmenix.Com.Droid.Fragments
{
    public class UpdatePasswordFragment : BaseFragment
    {
        #region Declaration

        /// <summary>
        /// Parent view that ShowErrorView is given to host error messages.
        /// </summary>
        RelativeLayout mainLayout;
        /// <summary>
        /// Panel listing the password rules; it appears the first time the new-password field gains
        /// focus.
        /// </summary>
        LinearLayout conditionLayout;
        TextInputEditText currentPassword,newPassword,confirmPassword;
        /// <summary>
        /// Rule icons, paired by number with condition1 to condition5; ValidatePassword sets and
        /// reveals them.
        /// </summary>
        ImageView imageView1,imageView2,imageView3,imageView4,imageView5;
        /// <summary>
        /// The condition labels are recoloured per rule; the three show/hide labels both toggle
        /// masking and record the current state in their text.
        /// </summary>
        TextView condition1,condition2,condition3,condition4,condition5,showHideCurrentPassword,showHideNewPassword,showHideConfirmPassword;
        /// <summary>
        /// Request wrapper reused for every submit; each submit replaces its changeUserPassword
        /// before the command runs.
        /// </summary>
        LoggedInUserDetails userModel = new LoggedInUserDetails();
        Button nextButton;
        #endregion

        #region Constructor

        public UpdatePasswordFragment()
        {

        }
        #endregion

        #region Custom Method

        /// <summary>
        /// Builds the fragment with an empty argument bundle.
        /// </summary>
        public static UpdatePasswordFragment NewInstance()
        {
            return new UpdatePasswordFragment { Arguments = new Bundle() };
        }
        /// <summary>
        /// Static, so one instance is shared by every UpdatePasswordFragment; each OnViewCreated
        /// replaces it with a new view model and subscribes this fragment to it.
        /// </summary>
        static UpdateAccountPasswordViewModel updatePasswordViewModel
        {
            get;
            set;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.frag_updatepassword, container, false);

            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            //VM Object
            updatePasswordViewModel = new UpdateAccountPasswordViewModel();

            // Observable Collection
            updatePasswordViewModel.response.CollectionChanged += ModelViewUpdatePasswordCollectionChanged;
            // Errors arrive here rather than through response, so both handlers are needed to
            // close the loading dialog that submit shows.
            updatePasswordViewModel.ErrorResponse.CollectionChanged += ErrorOccurredCollectionChanged;

            //Widgets
            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.mainLayout);
            currentPassword = view.FindViewById<TextInputEditText>(Resource.Id.et_loginSec_current);
            newPassword = view.FindViewById<TextInputEditText>(Resource.Id.et_loginSec_new);
            confirmPassword = view.FindViewById<TextInputEditText>(Resource.Id.et_loginSec_confirm);
            conditionLayout = view.FindViewById<LinearLayout>(Resource.Id.include_loginSec_condition);
            showHideCurrentPassword = view.FindViewById<TextView>(Resource.Id.tv_loginSec_currentshow);
            showHideNewPassword = view.FindViewById<TextView>(Resource.Id.tv_loginSec_newshow);
            showHideConfirmPassword = view.FindViewById<TextView>(Resource.Id.tv_loginSec_confirmshow);
            // Submit button; ValidatePassword disables it until all five rules pass.
            nextButton = view.FindViewById<Button>(Resource.Id.btn_regName_next);

            imageView1 = view.FindViewById<ImageView>(Resource.Id.img_loginSec_condition1);
            imageView2 = view.FindViewById<ImageView>(Resource.Id.img_loginSec_condition2);
            imageView3 = view.FindViewById<ImageView>(Resource.Id.img_loginSec_condition3);
            imageView4 = view.FindViewById<ImageView>(Resource.Id.img_loginSec_condition4);
            imageView5 = view.FindViewById<ImageView>(Resource.Id.img_loginSec_condition5);
            condition1 = view.FindViewById<TextView>(Resource.Id.tv_loginSec_condition1);
            condition2 = view.FindViewById<TextView>(Resource.Id.tv_loginSec_condition2);
            condition3 = view.FindViewById<TextView>(Resource.Id.tv_loginSec_condition3);
            condition4 = view.FindViewById<TextView>(Resource.Id.tv_loginSec_condition4);
            condition5 = view.FindViewById<TextView>(Resource.Id.tv_loginSec_condition5);
            ImageView arrowBack = view.FindViewById<ImageView>(Resource.Id.img_backarrow);

            //Assigning Values
            nextButton.Text = DataDictionary.GetShortSiteCoreDescription("UPS_LBL_UPDATEPWD");
            // Labels for the five rules, in the order ValidatePassword checks them: length,
            // uppercase, lowercase, digit or special character, no spaces.
            condition1.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_8CHAR");
            condition2.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_UCLTR");
            condition3.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LCLTR");
            condition4.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NUMSPLCHAR");
            condition5.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NOSPC");
            view.FindViewById<TextView>(Resource.Id.titleView).Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_UPDTACCPASS");
            view.FindViewById<TextView>(Resource.Id.tx_loginSec_current).Text = DataDictionary.GetShortSiteCoreDescription("UPS_LBL_CURRPASS");
            view.FindViewById<TextView>(Resource.Id.tx_loginSec_new).Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_NEWPASS");
            view.FindViewById<TextView>(Resource.Id.tx_loginSec_confirm).Text = DataDictionary.GetShortSiteCoreDescription("UPS_LBL_NEWPASS");

            //Events

            nextButton.Click += UpdateCurrentPassword;

            // Back arrow swaps in the login security screen instead of popping the back stack.
            arrowBack.Click += NavigateBackCurrentFrag_Click;

            //password field focus events

            currentPassword.FocusChange += CurrentPassword_FocusChange;
            // The focus handlers only ever show their controls, so once shown they stay visible.
            newPassword.FocusChange += NewPassword_FocusChange;
            confirmPassword.FocusChange += ConfirmPassword_FocusChange;

            //on new password text change listener
            newPassword.TextChanged += (sender, e) =>
            {
                // Re-runs every rule on each keystroke, so icons, colours and the enabled state
                // always match the current text.
                ValidatePassword(newPassword.Text);
            };

            //show hide buttons
            showHideCurrentPassword.Click += (sender, e) =>
            {
                // The decision is made on the label's text: if it reads the localized show text
                // the field is unmasked and the label flips to hide; any other text masks the
                // field and resets the label to show.
                if (showHideCurrentPassword.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
                {
                    currentPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    showHideCurrentPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    currentPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    showHideCurrentPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }

            };

            // Same show/hide toggle as the current-password field, applied to the new password.
            showHideNewPassword.Click += (sender, e) =>
            {
                if (showHideNewPassword.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
                {
                    newPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    showHideNewPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    newPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    showHideNewPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }

            };
            // Same show/hide toggle, applied to the confirmation field.
            showHideConfirmPassword.Click += (sender, e) =>
            {
                if (showHideConfirmPassword.Text.ToString().Equals(DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW")))
                {
                    confirmPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    showHideConfirmPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    confirmPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    showHideConfirmPassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }

            };
        }
        //to validate password
        void ValidatePassword(string newpassword)
        {
            // Counts passed rules; only a count of 5 enables the confirm field and submit button.
            int conditionPassed = 0;
            var charChecker = new Regex("[A-Z]+");
            // Unanchored, so it matches any run of 8 characters; text of eight or more characters
            // passes.
            var noChecker = new Regex(@".{8,15}");
            var alphaChecker = new Regex("[a-z]+");
            // Only these listed symbols count as special characters for rule four.
            var splChecker = new Regex("[!@#$%^&*+=]+");
            var numChecker = new Regex("[0-9]+");
            // Anchored on both ends: passes only for non-empty text with no whitespace anywhere.
            var spcChecker = new Regex("^\\S+$");

            if (newpassword != "" || newpassword != null)
            {
                // Rule one, length. For example "Abcdefg1" has 8 characters, so the pattern
                // matches and the rule passes.
                if (newpassword.Length > 8 || noChecker.IsMatch(newpassword))
                {
                    // Passing rules get the regcurrent icon and grey text (113, 112, 115); failing
                    // rules get regignore and red text (237, 0, 29).
                    imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regcurrent));
                    condition1.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                    conditionPassed += 1;
                }
                else
                {
                    imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                    condition1.SetTextColor(Android.Graphics.Color.Rgb(237, 0, 29));
                }
                // Rule two: at least one uppercase A to Z.
                if (!charChecker.IsMatch(newpassword))
                {
                    imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                    condition2.SetTextColor(Android.Graphics.Color.Rgb(237, 0, 29));
                }
                else
                {
                    imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regcurrent));
                    condition2.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                    conditionPassed += 1;

                }
                // Rule three: at least one lowercase a to z.
                if (!alphaChecker.IsMatch(newpassword))
                {
                    imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                    condition3.SetTextColor(Android.Graphics.Color.Rgb(237, 0, 29));
                }
                else
                {
                    imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regcurrent));
                    condition3.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                    conditionPassed += 1;
                }
                // Rule four fails only when the text has neither a listed symbol nor a digit, so
                // one of either is enough.
                if (!splChecker.IsMatch(newpassword) && !numChecker.IsMatch(newpassword))
                {
                    imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                    condition4.SetTextColor(Android.Graphics.Color.Rgb(237, 0, 29));
                }
                else
                {
                    imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regcurrent));
                    condition4.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                    conditionPassed += 1;
                }
                // Rule five: no whitespace, as checked by spcChecker.
                if (!spcChecker.IsMatch(newpassword))
                {
                    imageView5.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                    condition5.SetTextColor(Android.Graphics.Color.Rgb(237, 0, 29));
                }
                else
                {
                    imageView5.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regcurrent));
                    condition5.SetTextColor(Android.Graphics.Color.Rgb(113, 112, 115));
                    conditionPassed += 1;
                }

                // Icons are revealed only after the first validation, so no tick or cross shows
                // before typing starts.
                imageView1.Visibility = ViewStates.Visible;
                imageView2.Visibility = ViewStates.Visible;
                imageView3.Visibility = ViewStates.Visible;
                imageView4.Visibility = ViewStates.Visible;
                imageView5.Visibility = ViewStates.Visible;

            }
            else
            {
                imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
                imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.regignore));
            }
            // Worked example: "Password1" has 9 characters, 'P', lowercase letters, the digit '1'
            // and no spaces, so the count is 5 and both controls are enabled; "password1" lacks an
            // uppercase letter, the count is 4, and both are disabled.
            if (conditionPassed == 5)
            {
                confirmPassword.Enabled = true;
                nextButton.Enabled = true;
            }
            else
            {
                confirmPassword.Enabled = false;
                nextButton.Enabled = false;
            }
        }

        /// <summary>
        /// Submit handler. The checks run in order, and each failure shows a single message and
        /// marks the fields involved.
        /// </summary>
        void UpdateCurrentPassword(object sender, EventArgs e)
        {

            // Rejects a new password equal to the current one, the session user name or the
            // session email, using a single message key for all three cases.
            if (currentPassword.Text == newPassword.Text || newPassword.Text == Session.UserName || newPassword.Text == Session.emailId)
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("UPS_ERR_PASSNOTMATCHED_WITHEMAIL"), mainLayout);
                SetETError(newPassword);
            }
            else if (confirmPassword.Text != newPassword.Text)
            {
                // A confirmation that differs from the new password marks both fields.
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("UPS_ERR_PASSNOTMATCH"), mainLayout);
                SetETError(newPassword);
                SetETError(confirmPassword);
            }
            else
            {
                //hiding error view
                HideErrorView();
                // Sends only when Util.Validator.IsValidString accepts all three fields; otherwise
                // nothing happens and no message is shown.
                if (Util.Validator.IsValidString(currentPassword.Text.ToString()) && Util.Validator.IsValidString(newPassword.Text.ToString()) &&
                        Util.Validator.IsValidString(confirmPassword.Text.ToString()))
                {
                    // This loading dialog stays open until one of the collection-changed handlers
                    // calls DismissDialog.
                    ShowLoading(Activity);
                    string password = currentPassword.Text.ToString();
                    string newpass = newPassword.Text.ToString();
                    // Both passwords are encrypted with RSAProvider before they are placed in the
                    // request; the plain text is not stored in userModel.
                    var encryptedPremierPassword = RSAProvider.Encrypt(password);
                    string encryptedNewPass = RSAProvider.Encrypt(newpass);

                    // The user name and email come from Session, not from the form, and CSSUser is
                    // fixed to "MOBAPP".
                    ChangeUserPassword changeUserPassword = new ChangeUserPassword
                    {
                        UserName = Session.UserName,
                        CurrentPassword = encryptedPremierPassword,
                        NewPassword = encryptedNewPass,
                        CSSUser = "MOBAPP",
                        EmailAddress = Session.emailId

                    };
                    // The command receives userModel; its outcome arrives through response or
                    // ErrorResponse rather than as a return value.
                    userModel.changeUserPassword = changeUserPassword;
                    // Execute command
                    updatePasswordViewModel.command.Execute(userModel);

                }
            }
        }


        void CurrentPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Shows the show/hide label only when the field has focus.
            if (currentPassword.IsFocused)
            {
                showHideCurrentPassword.Visibility = ViewStates.Visible;
            }
        }
        void NewPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // The rule panel appears together with the show/hide label on the first focus.
            if (newPassword.IsFocused)
            {
                showHideNewPassword.Visibility = ViewStates.Visible;
                conditionLayout.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Reveals the confirmation's show/hide label on focus. The field itself stays disabled
        /// until the new password passes all rules.
        /// </summary>
        void ConfirmPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (confirmPassword.IsFocused)
            {
                showHideConfirmPassword.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Back arrow handler; replaces this screen with a new LoginSecurityFragment.
        /// </summary>
        void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
        {
            ReplaceFrag(LoginSecurityFragment.NewInstance());
        }

        #endregion

        #region ModelViewCollectionChange

        /// <summary>
        /// Walks the whole response collection on every change, not just the added items, so each
        /// item present is handled again whenever the collection changes.
        /// </summary>
        void ModelViewUpdatePasswordCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (updatePasswordViewModel.response != null)
                {
                    foreach (var item in updatePasswordViewModel.response)
                    {
                        if (item != null)
                        {

                            // On success it moves to the confirmation screen and logs success; a
                            // non-null failed item is only logged, with no message shown.
                            if (item.IsSuccess)
                            {
                                ReplaceFrag(UpdatePasswordConfirmationFragment.NewInstance());

                                Analytics.TrackEvent("Settings", new Dictionary<string, string>
                                {
                                    {"Update Password Confirmation","Success"}
                                });
                            }
                            else
                            {
                                Analytics.TrackEvent("Settings", new Dictionary<string, string>
                                {
                                    {"Update Password Confirmation","Failure"}
                                }); 
                            }
                        }
                        else
                        {
                            // A null entry is treated as a failed change: a generic error is shown
                            // and the failure is logged.
                            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("UPS_ERR_PASSNOTCHANGED"), mainLayout);

                            Analytics.TrackEvent("Settings", new Dictionary<string, string>
                            {
                                {"Update Password Confirmation","Failure"}
                            });
                        }
                    }
                    // Closes the loading dialog after the loop, whether it saw success or failure.
                    DismissDialog();
                }
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException raised during handling is shown to the user as its raw
                // message, and the dialog is closed here as well.
                ShowErrorView(ex.Message, mainLayout);
                Console.WriteLine("{0} Exception caught.", ex);
                DismissDialog();
            }
        }

        // Collection error occurred callback
        void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Guards against the static view model being unset before reading its errors.
            if (updatePasswordViewModel != null)
            {
                // Collection
                ObservableCollection<string> error = updatePasswordViewModel.ErrorResponse;
                // Logs one failure event per change, however many error strings are present.
                if (error.Count >= 1)
                {
                    // Displaying error
                    Analytics.TrackEvent("Settings", new Dictionary<string, string>
                            {
                                {"Update Password Confirmation","Failure"}
                            });
                    // The break means only the first error string is ever shown.
                    foreach (var item in error)
                    {
                        // This exact server text is mapped to a localized message and flags the
                        // current-password field; any other text is shown as received.
                        if (item == "Invalid user name or Password")
                        {
                            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("UPS_ERR_PASSNOTVALID"), mainLayout);
                            SetETError(currentPassword);
                        }
                        else
                        {
                            ShowErrorView(item, mainLayout);
                        }
                        break;
                    }
                    // Closes the loading dialog opened by submit once an error has been shown.
                    DismissDialog();
                }
            }
        }

        #endregion 
    }
}
