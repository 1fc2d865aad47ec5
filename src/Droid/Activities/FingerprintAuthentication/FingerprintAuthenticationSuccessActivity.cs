using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using System;

namespace Garmenix.Com.Droid.Activities.FingerprintAuthentication
{
    /// <summary>
    /// Despite the Activity attribute, this is a fragment shown after a fingerprint scan. Its OK
    /// button finishes turning on fingerprint sign-in.
    /// </summary>
    [Activity(Label = "FingerprintAuthenticationSuccessActivity")]
    public class FingerprintAuthenticationSuccessActivity : BaseFragment
    {
        Button btnOk;
        TextView txttchidrdynxt;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.activity_fingerprint_success, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            btnOk = (Button)view.FindViewById(Resource.Id.buttonOk);
            txttchidrdynxt = (TextView)view.FindViewById(Resource.Id.txttchidrdynxt);
            btnOk.Click += ButtonOkClick;
            LoadSitecoreLabels();
        }

        /// <summary>
        /// Click handlers must be async void. Every exception is caught and logged so none escapes
        /// to the UI thread.
        /// </summary>
        async void ButtonOkClick(object sender, EventArgs e)
        {
            try
            {
                // If finger print is enabled we need to add IsLogedIN as true so session will not end automatically 
                // so only after click of ok button will make this as TRUE so tht we avoid login but from login screen we need to remove this from memory
                if (Session.IsManualLogin && !Session.IsSessionActive)
                {
                    Session.IsSessionActive = true;
                }
                

                // ideally once after successful login we should call HandleTimeOut() so timer should work accordingly
                // but there are some issues with that becuse after clicking on back button system is not showing login page and it maintains its state
                // so to resolve that issue we are calling StartTrackSession here only
                SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(600);
                // 600 seconds is a 10-minute session. Tracking is started without awaiting, so the
                // stored settings below do not wait on it.
                SessionManagement.Instance.StartTrackSessionAsync();


                var loginoption = await Session.GetLoginOptionTokenValue();

                // A user who already has a passcode option (CREATEPASSCODE or ALL) ends up with
                // ALL. Any other value, including none, becomes TOUCHID. Example: CREATEPASSCODE
                // becomes ALL, and nothing stored becomes TOUCHID.
                if (loginoption == "CREATEPASSCODE" || loginoption == "ALL")
                {

                    await Session.SetLoginOptionTokenValue("ALL"); // setting Login_options as all here
                }
                else
                {
                    await Session.SetLoginOptionTokenValue("TOUCHID"); // setting Login_options as TouchID here
                }

                // Persists the in-memory refresh token alongside the biometric flag set on the
                // next line.
                await Session.SetRefreshTokenValue(Session.RefreshToken); //Sets the token value 
                await Session.SetBiometricFingerprintTokenValue("YES"); //Sets the token value 
                Intent intent = new Intent(Activity, typeof(HomePageDummyActivity));
                StartActivity(intent);

            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        private void LoadSitecoreLabels()
        {
            btnOk.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK");
            txttchidrdynxt.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_TCHIDRDYNXT");
        }
    }
}
