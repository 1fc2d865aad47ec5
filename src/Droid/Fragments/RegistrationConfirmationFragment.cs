/*
 * Shows the registration confirmation with the new user name and email taken from the fragment
 * arguments. It offers a login button and a print action that saves the confirmation layout as a
 * PNG. The print action first checks the storage or media permissions for the running API level.
 * If they are missing, it requests them and leaves isPrintClicked set, so OnResume completes the
 * save once they are granted. Closing clears the back stack down to the root entry and shows the
 * login fragment.
 */
using System;
using Garmenix.Com.ViewModels;
using Google.Android.Material.TextField;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Android;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Fragments.IdamLogin;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using AndroidX.Fragment.App;
using Xamarin.Google.Android.Play.Core.AppUpdate;

namespace Garmenix.Com.Droid.Fragments
{
    public class RegistrationConfirmationFragment : BaseFragment
    {
        private LinearLayout registrationConfirmation;
        /// <summary>
        /// Set when print is tapped and cleared after a successful save, so OnResume retries the
        /// save only for a pending print.
        /// </summary>
        private bool isPrintClicked;

        public static RegistrationConfirmationFragment NewInstance()
        {
            return new RegistrationConfirmationFragment
            {
                Arguments = new Bundle()
            };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var contextThemeWrapper =
                new ContextThemeWrapper(Activity, AndroidX.AppCompat.Resource.Style.Base_Theme_AppCompat_Light);
            return inflater.CloneInContext(contextThemeWrapper)
                .Inflate(Resource.Layout.fragment_register_thankyou, container, false);
        }

        private static string[] storage_permissions = new string[]
        {
            Manifest.Permission.WriteExternalStorage,
            Manifest.Permission.ReadExternalStorage,
        };

        private static string[] storage_permissions_api33 = new string[]
        {
            Manifest.Permission.ReadMediaImages,
            Manifest.Permission.ReadMediaVideo
        };

        /// <summary>
        /// Static and chosen in OnViewCreated: the media-read permissions on API 33 and later, the
        /// external-storage pair below that.
        /// </summary>
        private static string[] requiredPermissions;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleRelativeLayout = view.FindViewById<RelativeLayout>(Resource.Id.headerLayout);

            var headerTitle = view.FindViewById<TextView>(Resource.Id.headertext);
            headerTitle.Text =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_ONLNPROFILECONF");

            var closeButton = view.FindViewById<ImageView>(Resource.Id.close);
            var printButton = view.FindViewById<ImageView>(Resource.Id.printButton);
            printButton.Visibility = ViewStates.Visible;
            closeButton.Click += CloseCurrentFragmentClick;

            if ((int) Build.VERSION.SdkInt >= 33)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }

            // Missing arguments become empty strings, which fail Validator.IsValidString, so the
            // fields below stay blank.
            var EmailID = Arguments.GetString("EmailID") ?? string.Empty;
            var userName = Arguments.GetString("username") ?? string.Empty;

            ((TextView)view.FindViewById(Resource.Id.thank_youMessage)).Text =
                DataDictionary.GetShortSiteCoreDescription("RPT_LBL_THNKYOU");
            ((TextView)view.FindViewById(Resource.Id.sucessMessage)).Text =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_PROFILESUC");

            ((TextInputLayout)view.FindViewById(Resource.Id.UserNameInputLayout)).Hint =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_USRNM");
            var mTextViewUserName = (EditText)view.FindViewById(Resource.Id.userNameTextInput);
            ((TextInputLayout)view.FindViewById(Resource.Id.emailInputLayout)).Hint =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_EMAILID");
            var mTextViewEmail = (EditText)view.FindViewById(Resource.Id.emailTextInput);
            var loginButton = (Button)view.FindViewById(Resource.Id.LogInButton);
            loginButton.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LOGIN");

            if (Validator.IsValidString(userName))
            {
                mTextViewUserName.Text = userName;
            }

            if (Validator.IsValidString(EmailID))
            {
                mTextViewEmail.Text = EmailID;
            }

            loginButton.Click += (a, b) =>
            {
                // Restarts at SplashActivity with the "data" extra set to
                // "USER_CANCEL_FP_OR_DO_MANUALLOGIN".
                Intent intent = new Intent(Activity, typeof(SplashActivity));
                intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                StartActivity(intent);
            };

            registrationConfirmation = view.FindViewById<LinearLayout>(Resource.Id.loginActivity);
            printButton.Click += (a, b) =>
            {
                isPrintClicked = true;
                // With permission, the save runs at once; without it, permission is requested and
                // isPrintClicked stays true for OnResume.
                if (HasPermission(Activity, requiredPermissions))
                {
                    DownloadReport();
                }
                else
                {
                    ((Android.App.Activity)Activity).RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            };
        }

        public override void OnResume()
        {
            base.OnResume();
            // Completes a pending print after the permission prompt, when the fragment resumes
            // with the permissions granted.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked)
            {
                DownloadReport();
            }
        }

        private void DownloadReport()
        {
            try
            {
                // Captures the whole confirmation layout as a bitmap and saves it through
                // SaveImage.
                Bitmap bitmap = Util.SaveImage.GetBitmapFromView(registrationConfirmation);
                Util.SaveImage.SaveBitmap(Activity, bitmap,
                    $"RegistrationConfirmation_{DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString()}.png");
                // Cleared only on success; if the save throws, the flag stays set and OnResume
                // tries again.
                isPrintClicked = false;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }
        private void CloseCurrentFragmentClick(object sender, System.EventArgs e)
        {
            // Clear all backstack entries to the first entry
            FragmentManager.PopBackStack("ROOT_BEFORE_LOGIN", (int) Android.App.PopBackStackFlags.Inclusive);
            // After the inclusive pop removes the root entry as well, the login fragment is added
            // under the same tag, so later closes can pop back to it.
            ReplaceFrag(IdamLoginFragment.NewInstance(), "ROOT_BEFORE_LOGIN");
          }
    }
}
