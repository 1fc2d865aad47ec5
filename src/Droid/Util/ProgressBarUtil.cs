/*
 * Shows and hides a single full-screen, non-cancelable progress dialog through a lazily created
 * shared instance. showProgress always closes any tracked dialog before building a new one on the
 * caller's context, so at most one dialog is tracked at a time. Dismissal checks the owning
 * activity's state first and swallows any exception thrown by Dismiss.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Garmenix.Com.Droid.Util
{
    public class ProgressBarUtil 
    {
        public static ProgressBarUtil progressBarUtil;
        public Dialog progressBarDialog;
        private ProgressBar progressbar;
        private Context context;
        /// <summary>
        /// Must be assigned before the first getInstance call, because that call is the only place
        /// it is read.
        /// </summary>
        public static Context static_Context;

        private ProgressBarUtil(Context context)
        {
            this.context = context;
        }
        /// <summary>
        /// Creates the instance on first use only. Later changes to static_Context do not affect an
        /// instance that already exists.
        /// </summary>
        public static ProgressBarUtil getInstance()
        {
            if (progressBarUtil == null)
            {
                progressBarUtil = new ProgressBarUtil(static_Context); 
            }
            return progressBarUtil;
        }

        public void showProgress(Context m_Context)
        {
            dismissProgress();
            progressBarDialog = null;
            // The dialog is built on the context passed in, not on the context stored at
            // construction.
            progressBarDialog = new Dialog(m_Context, Resource.Style.FullscreenDialogStyle);
            progressBarDialog.SetContentView(Resource.Layout.ProgressBarLayout);
            progressBarDialog.SetCancelable(false);
            progressbar = progressBarDialog.FindViewById<ProgressBar>(Resource.Id.animprogTxt);
            progressBarDialog.Show();
        }       

        public void dismissProgress()
        {
            if (progressBarDialog != null && progressBarDialog.IsShowing)
            {
                dismissProgressDialog(progressBarDialog);
            }
        }

        private void dismissProgressDialog(Dialog progressDialog)
        {
            // The dialog's context is cast to ContextWrapper and then tested as an Activity. Any
            // other context falls through to the unconditional dismiss.
            Android.App.Activity activity = ((ContextWrapper)progressDialog.Context) as Android.App.Activity;
            if (activity != null)
            {
                // IsDestroyed is only available from API 17, so older versions check IsFinishing
                // alone.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 17)
                {
                    if (!activity.IsFinishing && !activity.IsDestroyed)
                    {
                        DismissWithExceptionHandling(progressDialog);
                    }
                }
                else
                {
                    if (!activity.IsFinishing)
                    {
                        DismissWithExceptionHandling(progressDialog);
                    }
                }
            }
            else
            {
                DismissWithExceptionHandling(progressDialog);
            }
        }

        /// <summary>
        /// Any exception from Dismiss is caught and dropped, so callers never see a failure.
        /// </summary>
        private void DismissWithExceptionHandling(Dialog dialog)
        {
            try
            {
                dialog.Dismiss();
            }
            catch (Exception exp)
            {                
            }
        }
    }
}
