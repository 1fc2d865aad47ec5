/*
 * Confirms biometric login is ready. Its OK button starts a tracked session, stores the login
 * option, the refresh token and the fingerprint flag through Session, then opens the home
 * activity.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Helpers;
using static Garmenix.Com.Helpers.DataDictionary;
using System;
using Garmenix.Com.Droid.Helpers;
namespace Garmenix.Com.Droid.Fragments.BiometricAuthentication
{
    public class BiometricAuthSuccessFragment : BaseFragment
    {
        private Dialog progressBarIndicator;
        private TextView txtBiometricReady;
        private Button btnOk;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_biometric_auth_success, container, false);
            
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            txtBiometricReady = (TextView)view.FindViewById(Resource.Id.txtBiometricReady);
            btnOk = (Button)view.FindViewById(Resource.Id.btnOk);
            btnOk.Click += ButtonOkClick;

            LoadSitecoreLabels();
        }

        #region methods

        /// <summary>
        /// An async void handler. In the manual-login case with no active session, the flag is set
        /// first and exceptions are caught and printed; otherwise an exception from the save is not
        /// caught here.
        /// </summary>
        private async void ButtonOkClick(object sender, EventArgs e)
        {
            if (Session.IsManualLogin && !Session.IsSessionActive)
            {
                try
                {
                    Session.IsSessionActive = true;
                    await SetLoginOptionAndProceedToLogin();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
            else
            {
               await SetLoginOptionAndProceedToLogin();
            }
           
        }

        private void LoadSitecoreLabels()
        {
            txtBiometricReady.Text = GetShortSiteCoreDescription("BMTRC_LGN_LBL_SUCCESS");
            btnOk.Text = GetShortSiteCoreDescription("LGN_LBL_OK");
        }

        private async Task SetLoginOptionAndProceedToLogin()
        {
            // 600 seconds is a 10-minute session; StartTrackSessionAsync is not awaited, so
            // tracking starts without blocking the saves below.
            SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(600);
            SessionManagement.Instance.StartTrackSessionAsync();

            var loginOptionvalue =  await Session.GetLoginOptionTokenValue();
            // Example: a stored "CREATEPASSCODE" or "ALL" becomes "ALL", keeping passcode login
            // alongside biometrics; any other value, null included, becomes "TOUCHID".
            if (loginOptionvalue == "CREATEPASSCODE" || loginOptionvalue == "ALL")
            {
                await Session.SetLoginOptionTokenValue("ALL");
            }
            else
            {
                await Session.SetLoginOptionTokenValue("TOUCHID");
            }
           
            await Session.SetRefreshTokenValue(Session.RefreshToken);
            await Session.SetBiometricFingerprintTokenValue("YES");
            var intent = new Intent(Activity, typeof(HomePageDummyActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Shows a wait dialog that the user cannot cancel, replacing any dialog held in the field.
        /// </summary>
        private void ShowProgressBar()
        {
            progressBarIndicator = null;
            progressBarIndicator = new Dialog(Activity, Resource.Style.progressDialogWaitMessageStyle);
            progressBarIndicator.SetContentView(Resource.Layout.simple_wait_progress_bar);
            progressBarIndicator.SetCancelable(false);
            progressBarIndicator.Show();
        }
        #endregion methods

    }
}
