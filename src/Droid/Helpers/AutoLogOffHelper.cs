/*
 * Sets up session-timeout tracking on the shared SessionManagement instance. SessionInitiate sets
 * the duration from the manifest value, subscribes the expiry handler and then starts tracking.
 */
using Android.Content;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using AndroidX.AppCompat.App;
using Garmenix.Com.Helpers;
using Android.Util;

namespace Garmenix.Com.Droid.Helpers
{
    public class AutoLogOffHelper : AppCompatActivity
    {
        Util.Validator ObjValidator = new Util.Validator();
        public void SessionInitiate()
        {
            SessionManagement.Instance.SessionDuration = TimeSpan.FromSeconds(getSessionTimeOut());
            // Each call to SessionInitiate adds this handler again, so calling it twice runs
            // EndTrackSession twice on expiry.
            SessionManagement.Instance.OnSessionExpired += HandleSessionExpired;
            SessionManagement.Instance.StartTrackSessionAsync();
        }
        private void HandleSessionExpired(object sender, EventArgs e)
        {
            SessionManagement.Instance.EndTrackSession();		
        }

        public int getSessionTimeOut()
        {
            // An empty manifest reply falls back to "600", giving TimeSpan.FromSeconds(600), ten
            // minutes.
            return int.Parse(string.IsNullOrEmpty(ObjValidator.fetchDataFromManifest("SessionTimeout")) ? "600" : ObjValidator.fetchDataFromManifest("SessionTimeout"));

        }
    }
   
}
