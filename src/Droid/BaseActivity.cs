/*
 * Base activity giving subclasses shared UI helpers: a red snackbar, a dismissible inline error
 * banner that turns the status bar red while shown, an error background for input fields and a
 * reusable modal loading dialog. It also extends the user session on every user interaction. The
 * banner and the dialog are each tracked in one field, so showing a new banner first hides the one
 * it replaces.
 */
using System;
using Google.Android.Material.Snackbar;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using Garmenix.Com.Helpers;
using Google.Android.Material.TextField;

namespace Garmenix.Com.Droid
{
    public class BaseActivity : AppCompatActivity
    {
        View Errorview;
        Dialog progressBarIndicator;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Android calls this for every key, touch or trackball event sent to the activity, so any
        /// input keeps the session alive.
        /// </summary>
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            SessionManagement.Instance.ExtendSession();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected virtual int LayoutResource { get; }

        /// <summary>
        /// Static so it needs no activity instance; a null view is ignored, and failures are only
        /// written to the console.
        /// </summary>
        protected static void ShowSnack(View view, string msg)
        {
            if (view != null)
            {
                try
                {
                    var snack = Snackbar.Make(view, msg, Snackbar.LengthLong);

                    snack.View.SetBackgroundColor(Color.Red);
                    snack.Show();
                }
                catch (Exception e) { System.Console.WriteLine("Exception is Showsnack" + e); }
            }
        }

        public void DisplayErrorView(int ErrorMessageId, ViewGroup viewGrp)
        {
            DisplayErrorView(Resources.GetString(ErrorMessageId), viewGrp);
        }

        public void DisplayErrorView(string ErrorMessage, ViewGroup viewGrp)
        {
            // Hides any banner already shown, so only the newest message is visible and the status
            // bar colour matches it.
            HideErrorView();

            Errorview = LayoutInflater.From(this).Inflate(Resource.Layout.custom_error_message_view, null);
            TextView message = Errorview.FindViewById<TextView>(Resource.Id.config_digital_userinfo_errormsg);

            message.Text = !string.IsNullOrEmpty(ErrorMessage) ? ErrorMessage : "Error";

            var close = Errorview.FindViewById<ImageView>(Resource.Id.ErrorMsgCloseImage);
            close.Click += delegate {
                HideErrorView();
            };

            SetStatusBarColorErrorRed();

            viewGrp.AddView(Errorview);
        }

        public void HideErrorView()
        {
            // The view stays in its parent, collapsed with Gone; clearing the field means the next
            // DisplayErrorView inflates a new banner and a second call here does nothing.
            if (Errorview != null && Errorview.Visibility == ViewStates.Visible)
            {
                SetStatusBarColorPrimaryDark();
                Errorview.Visibility = ViewStates.Gone;
                Errorview = null;
            }
        }

        public void SetStatusBarColorErrorRed()
        {
            Util.WindowManager.SetStatusBarColor(this, new global::Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.error_red)));
        }

        public void SetStatusBarColorPrimaryDark()
        {
            Util.WindowManager.SetStatusBarColor(this, new global::Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.primary_dark)));
        }


        public void SetETError(TextInputEditText et)
        {
            et.SetBackgroundResource(Resource.Drawable.error_field);
        }

        public void ShowLoading(Context context)
        {
            try
            {
                // The dialog is built once with the first context passed in and reused on later
                // calls; it is not cancelable, so the back key does not close it and DismissDialog
                // must.
                if (progressBarIndicator == null)
                {
                    progressBarIndicator = null;
                    progressBarIndicator = new Dialog(context, Resource.Style.progressbardialog);

                    progressBarIndicator.SetContentView(Resource.Layout.custom_progressbar);
                    progressBarIndicator.SetCancelable(false);
                }
                // Showing only when not already showing makes repeated calls from overlapping
                // operations harmless.
                if (progressBarIndicator.IsShowing == false)
                {
                    progressBarIndicator.Show();
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Hides the dialog but keeps the instance, so the next ShowLoading reuses it.
        /// </summary>
        public void DismissDialog()
        {
            if (progressBarIndicator != null)
            {
                if (progressBarIndicator.IsShowing)
                {
                    progressBarIndicator.Dismiss();
                }
            }
        }
    }
}
