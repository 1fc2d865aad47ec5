/*
 * Shows the success screen after a password reset, filling its labels from DataDictionary and
 * displaying the email address passed in the fragment arguments under "userEmailId". The login
 * button and the close icon both start SplashActivity with the same "data" extra, so the two exits
 * behave the same.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Helpers;
using System;

namespace Garmenix.Com.Droid.Fragments
{
    public class ForgotPasswordConfirmationFragment : BaseFragment
    {
        public string userEmailID;

        public static ForgotPasswordConfirmationFragment NewInstance()
        {
            ForgotPasswordConfirmationFragment frag = new ForgotPasswordConfirmationFragment();
            frag.Arguments = new Bundle();
            return frag;
        }
        public Bundle eMailID = new Bundle();

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Use this to return your custom view for this Fragment
             return inflater.Inflate(Resource.Layout.fragment_forgot_password_confirmation, container, false);
        }
       
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The key matches the one ForgotAccountPasswordFragment puts into this fragment's
            // arguments. If the key is absent, GetString returns null and the email label shows
            // nothing.
            userEmailID = Arguments.GetString("userEmailId");

            TextView headText = view.FindViewById<TextView>(Resource.Id.heading);
            TextView titleText = view.FindViewById<TextView>(Resource.Id.textviewHead);
            TextView staticText = view.FindViewById<TextView>(Resource.Id.textView2);
            TextView emailIDText = view.FindViewById<TextView>(Resource.Id.emailID);
            TextView staticText2 = view.FindViewById<TextView>(Resource.Id.textView3);
            ImageView closeIcon = view.FindViewById<ImageView>(Resource.Id.imageviewback);
            TextView button_Login = view.FindViewById<TextView>(Resource.Id.buttonLogin);

            headText.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_UPDTCNF");
            titleText.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_SUCCESS");
            // The same key, FPS_LBL_CONFIRMATION, is fetched here in its long form and below in
            // its short form for staticText2.
            staticText.Text = DataDictionary.GetLongSiteCoreDescription("FPS_LBL_CONFIRMATION");
            emailIDText.Text = userEmailID;
            staticText2.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_CONFIRMATION");
            button_Login.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LOGIN");


            button_Login.Click += ButtonLogin_Click;
            closeIcon.Click += CloseCurrentFrag_Click;
        }

        private void ButtonLogin_Click(object sender, EventArgs e)
        {
            // SplashActivity receives this marker under "data". CloseCurrentFrag_Click sends the
            // identical extra, so either exit leads to the same start.
            Intent nextScreen = new Intent(Activity, typeof(SplashActivity));
            nextScreen.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
            StartActivity(nextScreen);
        }

       
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            Intent nextScreen = new Intent(Activity, typeof(SplashActivity));
            nextScreen.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
            StartActivity(nextScreen);
        }
    }
}
