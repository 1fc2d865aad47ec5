/*
 * Drives the screen where a user sets a new password after a reset. Each keystroke in the
 * new-password field is checked against five rules, and each rule's icon and label are recoloured
 * to match. The confirm field and the submit button are enabled only when all five rules pass. On
 * submit the two entries must match; the new password is then encrypted and sent, with the email
 * address taken from the fragment arguments, through ResetPasswordViewModel's command. The view
 * model answers through two observable collections, one for responses and one for errors, and
 * their change handlers either navigate to the confirmation screen or show an error, then close
 * the loading dialog that submit opened.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.ViewModels;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Android.Net;
using NotifyCollectionChangedEventArgs = System.Collections.Specialized.NotifyCollectionChangedEventArgs;
using Colors = Android.Graphics.Color;
using Android.Text;
using Microsoft.AppCenter.Analytics;
using Garmenix.Com.Droid.Util;
using static AndroidX.Preference.PreferenceFragmentCompat;

namespace Garmenix.Com.Droid.Fragments
{
    public class ForgotAccountPasswordFragment : BaseFragment
    {
        /// <summary>
        /// OnViewCreated reads "userEmailId" from these arguments, so the caller has to add that
        /// key to the bundle before the view is created. Bundle.GetString returns null for a
        /// missing key.
        /// </summary>
        public static ForgotAccountPasswordFragment NewInstance()
        {
            ForgotAccountPasswordFragment frag = new ForgotAccountPasswordFragment();
            frag.Arguments = new Bundle();

            return frag;
        }
        /// <summary>
        /// Being static, this property is shared by every instance of the fragment. Each
        /// OnViewCreated replaces it with a fresh view model and subscribes this instance's
        /// handlers to that new one.
        /// </summary>
        private static ResetPasswordViewModel ResetPasswordViewModel { get; set; }
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
             return inflater.Inflate(Resource.Layout.fragment_forgot_account_password, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // This email address is later sent in the reset request and passed on to the
            // confirmation screen.
            userEmailID = Arguments.GetString("userEmailId");
            ResetPasswordViewModel = new ResetPasswordViewModel();
            // The response and error handlers run when the view model changes these collections,
            // and that is how the result of Resetpasswordcommand reaches this fragment.
            ResetPasswordViewModel.ResetPasswordResponse.CollectionChanged += ModelViewResetPasswordCollectionChanged;
            ResetPasswordViewModel.ErrorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.main);
            newPassword = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.inputNewpassword);
            confirmPassword = view.FindViewById<Google.Android.Material.TextField.TextInputEditText>(Resource.Id.inputconfirmpwd);
            conditionLayout = view.FindViewById<LinearLayout>(Resource.Id.conditionLayout);
            nextButton = view.FindViewById<Button>(Resource.Id.buttonchangepwd);
            imageView1 = view.FindViewById<ImageView>(Resource.Id.imageView1);
            imageView2 = view.FindViewById<ImageView>(Resource.Id.imageView2);
            imageView3 = view.FindViewById<ImageView>(Resource.Id.imageView3);
            imageView4 = view.FindViewById<ImageView>(Resource.Id.imageView4);
            imageView5 = view.FindViewById<ImageView>(Resource.Id.imageView5);
            TextView headText = view.FindViewById<TextView>(Resource.Id.heading);
            TextView newPswrdTxt = view.FindViewById<TextView>(Resource.Id.textviewNewpwd);
            TextView confPswrdTxt = view.FindViewById<TextView>(Resource.Id.textviewPwdConfirm);
            TextView pwdInfoTxt = view.FindViewById<TextView>(Resource.Id.textviewPwdInfo);
            showHidePassword = view.FindViewById<TextView>(Resource.Id.textviewshownewPswrd);
            showHideConfirmPassword = view.FindViewById<TextView>(Resource.Id.textviewshowconfirmPswrd);
            condition1 = view.FindViewById<TextView>(Resource.Id.condition1);
            condition2 = view.FindViewById<TextView>(Resource.Id.condition2);
            condition3 = view.FindViewById<TextView>(Resource.Id.condition3);
            condition4 = view.FindViewById<TextView>(Resource.Id.condition4);
            condition5 = view.FindViewById<TextView>(Resource.Id.condition5);
            ImageView cancelButton = view.FindViewById<ImageView>(Resource.Id.imageviewback);

            // Every visible label is fetched by key from DataDictionary, so the text shown depends
            // on the loaded dictionary and not on the layout file.
            headText.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_UPDTACCPASS");
            newPswrdTxt.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_NEWPASS");
            confPswrdTxt.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_CONFPASS");
            pwdInfoTxt.Text = DataDictionary.GetShortSiteCoreDescription("UPS_LBL_RULESTITLE");
            showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
            condition1.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_8CHAR");
            condition2.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_UCLTR");
            condition3.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LCLTR");
            condition4.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NUMSPLCHAR");
            condition5.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NOSPC");
            ((TextView)nextButton).Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_RESETBTN");

            nextButton.Click += ResetPassword;
            cancelButton.Click += NavigateBackCurrentFrag_Click;

            newPassword.FocusChange += NewPassword_FocusChange;
            confirmPassword.FocusChange += ConfirmPassword_FocusChange;
            // Validation runs on every text change, so the rule icons and the enabled state of the
            // confirm field and button follow each keystroke.
            newPassword.TextChanged += (_, _) =>
            {
                ValidatePassword(newPassword.Text);
            };

            showHidePassword.Click += (_, _) =>
            {
                // The toggle has no separate flag. Its state is read from its own label, and when
                // the label equals the localized SHOW text the field is currently masked.
                if (showHidePassword.Text.ToString().Equals((DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW"))))
                {
                    // ClassText with TextVariationVisiblePassword shows the typed characters. The
                    // else branch restores TextVariationPassword, which masks them again.
                    newPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                    showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_HIDE");
                }
                else
                {
                    newPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                    showHidePassword.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW");
                }
            };
            showHideConfirmPassword.Click += (_, _) =>
            {
                if (showHideConfirmPassword.Text.ToString().Equals((DataDictionary.GetShortSiteCoreDescription("REG_LBL_SHOW"))))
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

        /// <summary>
        /// Scores the text against five rules, paints each rule's icon and label, and counts the
        /// passes in pwdvalid. Only a full score of five unlocks the confirm field and the submit
        /// button.
        /// </summary>
        private void ValidatePassword(string pwdtext)
        {
            int pwdvalid = 0;
            Regex capitalLetterPattern = new Regex("[A-Z]+");
            // This pattern is unanchored, so it matches any run of 8 characters anywhere in the
            // text. In effect it passes any text of 8 or more characters, whatever its total
            // length.
            Regex charLengthPattern = new Regex(".{8,15}");
            Regex smallLetterPattern = new Regex("[a-z]+");
            Regex numberPattern = new Regex("[!@#$%^&*+=]+");
            Regex charPattern = new Regex("[0-9]+");
            // Anchored at both ends, so the whole text must be one or more non-whitespace
            // characters. "ab cd" fails and "abcd" passes.
            Regex noSpacePattern = new Regex("^\\S+$");

            // The | operator evaluates both sides. An empty string satisfies the null test, so
            // clearing the field still runs all five checks, each one fails, and every icon shows
            // notChecked.
            if ((pwdtext != "") | (pwdtext is not null))
            {
                // Worked case: "abcdefgh" has Length 8, which fails Length > 8, but it matches
                // .{8,15}, so it passes. "abcdefg" has 7 characters and fails both.
                if ((pwdtext.Length > 8) | (charLengthPattern.IsMatch(pwdtext)))
                {
                    // Each passing rule adds exactly one to pwdvalid. The five rule blocks are
                    // independent, so the order in which they run does not change the total.
                    imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.Checked));
                    condition1.SetTextColor(Colors.Rgb(113, 112, 115));
                    pwdvalid++;
                }
                else
                {
                    imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                    condition1.SetTextColor(Colors.Rgb(237, 0, 29)); //Cardinal Red
                }

                if (!capitalLetterPattern.IsMatch(pwdtext))
                {
                    imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                    condition2.SetTextColor(Colors.Rgb(237, 0, 29)); //Cardinal Red
                }
                else
                {
                    imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.Checked));
                    condition2.SetTextColor(Colors.Rgb(113, 112, 115)); //printblack
                    pwdvalid++;
                }

                if (!smallLetterPattern.IsMatch(pwdtext))
                {
                    imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                    condition3.SetTextColor(Colors.Rgb(237, 0, 29)); //Cardinal Red
                }
                else
                {
                    imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.Checked));
                    condition3.SetTextColor(Colors.Rgb(113, 112, 115)); //printblack 
                    pwdvalid++;
                }

                // Despite the names, numberPattern holds the symbol set and charPattern holds the
                // digits. The rule passes if either one matches: "abc1" and "abc#" pass, and "abc"
                // fails.
                if (!numberPattern.IsMatch(pwdtext) && !charPattern.IsMatch(pwdtext))
                {
                    imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                    condition4.SetTextColor(Colors.Rgb(237, 0, 29)); //Cardinal Red
                }
                else
                {
                    imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.Checked));
                    condition4.SetTextColor(Colors.Rgb(113, 112, 115)); //printblack
                    pwdvalid++;
                }
                if (!noSpacePattern.IsMatch(pwdtext))
                {
                    imageView5.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                    condition5.SetTextColor(Colors.Rgb(237, 0, 29)); //Cardinal Red

                }
                else
                {
                    imageView5.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.Checked));
                    condition5.SetTextColor(Colors.Rgb(113, 112, 115)); //text box black
                    pwdvalid++;
                }

                // The icons become visible only once a check has run, so they stay hidden until
                // the user first types.
                imageView1.Visibility = ViewStates.Visible;
                imageView2.Visibility = ViewStates.Visible;
                imageView3.Visibility = ViewStates.Visible;
                imageView4.Visibility = ViewStates.Visible;
                imageView5.Visibility = ViewStates.Visible;
            }
            else
            {
                imageView1.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                imageView2.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                imageView3.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
                imageView4.SetImageDrawable(ContextCompat.GetDrawable(Activity, Resource.Drawable.notChecked));
            }

            // "Abcdefg1" scores 5: it has 8 characters, an uppercase A, lowercase letters, the
            // digit 1, and no space, so both controls are enabled. "abcdefg1" lacks an uppercase
            // letter, scores 4, and leaves both disabled.
            if (pwdvalid == 5)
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
        /// Submit handler. It checks that the two entries match, then builds the request and hands
        /// it to the view model. Navigation and error display happen later, in the collection
        /// handlers.
        /// </summary>
        private void ResetPassword(object sender, EventArgs e)
        {
            // This is a case-sensitive string comparison. A mismatch shows the error, marks both
            // fields, and returns without sending anything.
            if (confirmPassword.Text != newPassword.Text)
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_PWD_MISMATCH"), mainLayout);
                SetETError(newPassword);
                SetETError(confirmPassword);
                return;
            }
            else
            {
                HideErrorView();
                // The request is sent only when Validator.IsValidString accepts both entries.
                // Otherwise nothing happens, and no message is shown.
                if (Validator.IsValidString(newPassword.Text.ToString()) && Validator.IsValidString(confirmPassword.Text.ToString()))
                {
                    // The loading dialog stays open until one of the collection handlers calls
                    // DismissDialog.
                    ShowLoading(Activity);  
                    // Only the encrypted form of the password is placed in the request.
                    string EncryptedPassword = RSAProvider.Encrypt(newPassword.Text.ToString());
                    UserInfo userRequest = new UserInfo()
                    {
                        EmailAddress = userEmailID,
                        Password = EncryptedPassword,
                        CSSUser = "MOBAPP"
                    };
                    // userModel is a single request object for the fragment, and each submit
                    // overwrites its resetUserPassword.
                    userModel.resetUserPassword = userRequest;
                    // The outcome does not come back as a return value. It arrives through the
                    // ResetPasswordResponse or ErrorResponse collection that OnViewCreated
                    // subscribed to.
                    ResetPasswordViewModel.Resetpasswordcommand.Execute(userModel);
                }
            }
        }

        /// <summary>
        /// Gaining focus reveals the show/hide toggle and the rule list. This handler never hides
        /// them again.
        /// </summary>
        private void NewPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (newPassword.IsFocused)
            {
                showHidePassword.Visibility = ViewStates.Visible;
                conditionLayout.Visibility = ViewStates.Visible;
            }
        }

        private void ConfirmPassword_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (confirmPassword.IsFocused)
            {
                showHideConfirmPassword.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// This bundle becomes the arguments of the confirmation fragment, carrying the email under
        /// "userEmailId".
        /// </summary>
        private Bundle eMailId = new Bundle();
        /// <summary>
        /// The request is reused across submits; ResetPassword replaces its inner UserInfo each
        /// time.
        /// </summary>
        private ResetUserPasswordRequest userModel = new ResetUserPasswordRequest();
        private RelativeLayout mainLayout;
        private LinearLayout conditionLayout;
        Google.Android.Material.TextField.TextInputEditText newPassword;
        Google.Android.Material.TextField.TextInputEditText confirmPassword;
        ImageView imageView1;
        ImageView imageView2;
        ImageView imageView3;
        ImageView imageView4;
        ImageView imageView5;
        TextView condition1;
        TextView condition2;
        TextView condition3;
        TextView condition4;
        TextView condition5;
        TextView showHidePassword;
        TextView showHideConfirmPassword;
        Button nextButton;
        private string userEmailID;
    
        private void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
        {
                // PopBackStackImmediate runs synchronously and, with PopBackStackInclusive, pops
                // every entry down to and including the one named after this class.
                FragmentManager.PopBackStackImmediate(typeof(ForgotAccountPasswordFragment).Name, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
         }

        private void ModelViewResetPasswordCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (ResetPasswordViewModel.ResetPasswordResponse != null)
                {
                    // The loop walks the whole collection on every change event, not just the item
                    // that was added.
                    foreach (var x in ResetPasswordViewModel.ResetPasswordResponse)
                    {
                        if (x != null)
                        {
                            // Success navigates to the confirmation screen and logs a Success
                            // event. A non-success response only logs Failure and shows no message
                            // here.
                            if (x.IsSuccess == true)
                            {
                                //Navigate to Confirmation page
                                eMailId.PutString("userEmailId", userEmailID);
                                FragmentManager.BeginTransaction();
                                // The confirmation fragment reads the email under the same
                                // "userEmailId" key that this fragment put into eMailId.
                                ForgotPasswordConfirmationFragment frag = new ForgotPasswordConfirmationFragment();
                                frag.Arguments = eMailId;
                                ReplaceFrag(frag);

                                // Send events to App Center
                                Analytics.TrackEvent("Login", new Dictionary<string, string>
                                {
                                    { "Reset Password Confirmation", "Success" }
                                });
                            }
                            else
                            {
                                Analytics.TrackEvent("Login", new Dictionary<string, string>
                                {
                                    { "Reset Password Confirmation", "Failure" }
                                });
                            }
                        }
                        else
                        {
                            // A null entry in the responses is treated as user-not-found, shown to
                            // the user, and logged as a failure.
                            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FPW_ERR_USERNOTFND"), mainLayout);
                            Analytics.TrackEvent("Login", new Dictionary<string, string>
                                {
                                    { "Reset Password Confirmation", "Failure" }
                                });
                        }
                    }
                }
                // This closes the loading dialog that ResetPassword opened, whatever the responses
                // were.
                DismissDialog();
            }
            catch (NullReferenceException nullEx)
            {
                // The exception's own message is shown to the user, and the dialog is still
                // closed.
                ShowErrorView(nullEx.Message, mainLayout);
                Console.WriteLine("{0} Exception caught.", nullEx);
                DismissDialog();
            }
        }
        private void ErrorOccurredCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ResetPasswordViewModel is not null)
            {
                var errorMessage = ResetPasswordViewModel.ErrorResponse;
                // Only the first error is shown, because the loop breaks after one ShowErrorView,
                // even when the collection holds several.
                if (errorMessage.Count >= 1)
                {
                    Analytics.TrackEvent("Login", new Dictionary<string, string>
                    {
                        { "Reset Password Confirmation", "Failure" }
                    });
                    foreach (var message in errorMessage)
                    {
                        ShowErrorView(message, mainLayout);
                        break;
                    }
                }
            }
            // The dialog is dismissed on every error notification, even when the view model is
            // null or the collection is empty.
            DismissDialog();
        }

    }
}
