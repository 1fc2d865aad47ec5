/*
 * Static helpers used across screens: a fixed alert whose OK button restarts the splash screen,
 * the main display width, and toggling the usage tab of the home activity according to session and
 * address state.
 */
using System;
using Android.App;
using Android.Content;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Helpers;
using Microsoft.Maui.Devices;

namespace Garmenix.Com.Droid.Helpers
{
    class CommonViewControls
    {
        public static void ShowAlert(Context context, string message)
        {
            var alert = new AlertDialog.Builder(context).Create();
            alert.SetTitle("Alert");
            alert.SetMessage(message);
            // Tapping outside does not close the dialog, so the user leaves it only through the OK
            // button.
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton("Ok", (c, ev) =>
             {
                 alert.Dismiss();
                 var intent = new Intent(context, typeof(SplashActivity));
                 // The splash activity receives this value under the "data" extra.
                 intent.PutExtra("data", "USER_CANCEL_FP_OR_DO_MANUALLOGIN");
                 context.StartActivity(intent);
             });
            alert.Show();
        }

        public static int GetScreenWidth()
        {
            try
            {
                // The MAUI display info width is in pixels, not density-independent units.
                var displayInfo = DeviceDisplay.MainDisplayInfo;
                return (int)displayInfo.Width;
            }
            catch (Exception)
            {
                // Callers get 0 rather than an exception when the display info cannot be read, so
                // they must handle a zero width.
                return 0;
            }
        }

        public static void EnableDisableUsageTab(Activity activity)
        {
            // The tab is disabled when there is no SAID in the session or the address is
            // non-metered; the activity passed in must be a HomePageDummyActivity or the cast
            // throws.
            if (Session.SAID == null || Utils.IsNonMeteredAddress())
            {
                ((HomePageDummyActivity)activity).DisableTab(Resource.Id.nav_usage);
            }
            else
            {
                ((HomePageDummyActivity)activity).EnableTab(Resource.Id.nav_usage);
            }
        }
    }
}
