/*
 * Shows the confirmation screen after an outage report is accepted, built from four string
 * properties that the caller sets before the view is created. OnViewCreated fills the labels from
 * DataDictionary, hides or swaps sections when a value is missing, picks the storage permissions
 * for the running API level, and wires the download icon. Download captures the main layout as a
 * bitmap and saves it as a PNG. If permission is missing it is requested, and the isPrintClicked
 * flag lets OnResume finish the download after the permission dialog returns. Close and back both
 * pop the back stack up to and including the FragOutageCenter entry.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.Graphics;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Listeners;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.ReportOutage;
using System.Collections.Generic;
using Garmenix.Com.ViewModels.ReportOutage;
using Garmenix.Com.Droid.Activities;
using Garmenix.Com.Droid.Activities.Home;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Content.Res;
using AndroidX.Core.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Ca.Barrons.Android.Widget;
using Com.Google.Android.Material.Snackbar;
using Plugin.CurrentActivity;
using static Android.Icu.Text.CaseMap;
using Microsoft.AppCenter.Analytics;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// OnBackPressed always returns true after popping the back stack.
    /// </summary>
    public class FragOutageReportedSuccess : BaseFragment, IOutageBackPressListener
    {
        TextView tvExtOutage, tvExtOutageDesc, tvPowerOut, tvPowerOutTime, tvEtr, tvEtrTime, tvCauseLbl, tvCauseValue;
        RelativeLayout rlOutageReportedMainview;
        LinearLayout llPowerOut, llExtOutage;
        public static FragOutageReportedSuccess NewInstance()
        {
            FragOutageReportedSuccess frag = new FragOutageReportedSuccess { Arguments = new Bundle() };
            return frag;
        }

        /// <summary>
        /// These four values are read only in OnViewCreated, so they must be assigned between
        /// NewInstance and the view being created. A null or whitespace value hides its section or
        /// falls back to other text.
        /// </summary>
        public String EstimatedRestorationTime { get; set; }
        public String PowerWentOffTime { get; set; }
        /// <summary>
        /// ToLower makes the check case-insensitive, so "TRUE" or "True" shows the extended outage
        /// section and any other value hides it.
        /// </summary>
        public String ExtendedOutageFlag { get; set; }
        public String CauseCode { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The event is sent once per fragment creation, not per view creation.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Outage", (new Dictionary<string, string> { { "Report Outage Confirmation", "Success" } }));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FragOutageReportedSuccess, container, false);
        }

        /// <summary>
        /// Static, so it is shared by every instance. OnViewCreated assigns it, and the download
        /// click handler and OnResume read it.
        /// </summary>
        static string[] requiredPermissions;
        static readonly string[] storage_permissions = new[] {
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.ReadExternalStorage,
        };

        /// <summary>
        /// From API 33 the media read permissions are requested instead of the external storage
        /// pair.
        /// </summary>
        static readonly string[] storage_permissions_api33 = new[]
        {
            Android.Manifest.Permission.ReadMediaImages,
            Android.Manifest.Permission.ReadMediaVideo,
        };

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            view.FindViewById<ImageView>(Resource.Id.btnCloseOutageConfirmation).Click += CloseCurrentFrag_Click;
            view.FindViewById<TextView>(Resource.Id.tvStatusPageRptAnotherOutageBtn).Click += OpenEmptyReportPage_Click;
            view.FindViewById<ImageView>(Resource.Id.btnCloseOutageConfirmation).Visibility = ViewStates.Visible;
            view.FindViewById<TextView>(Resource.Id.tvOutageConfirmation).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_OUTGREPRTD");
            view.FindViewById<TextView>(Resource.Id.tvDownload).Text = DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_OUTRPRTED");
            view.FindViewById<TextView>(Resource.Id.tvStatusPageRptAnotherOutageBtn).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_REPANTHOUTG");

            tvExtOutage = view.FindViewById<TextView>(Resource.Id.tvExtOutage);
            tvExtOutageDesc = view.FindViewById<TextView>(Resource.Id.tvExtOutageDesc);
            tvPowerOut = view.FindViewById<TextView>(Resource.Id.tvPowerOut);
            tvPowerOutTime = view.FindViewById<TextView>(Resource.Id.tvPowerOutTime);
            tvEtr = view.FindViewById<TextView>(Resource.Id.tvEtr);
            tvEtrTime = view.FindViewById<TextView>(Resource.Id.tvEtrTime);
            tvCauseLbl = view.FindViewById<TextView>(Resource.Id.tvCauseLbl);
            tvCauseValue = view.FindViewById<TextView>(Resource.Id.tvCauseValue);
            llExtOutage = view.FindViewById<LinearLayout>(Resource.Id.llExtOutage);
            llPowerOut = view.FindViewById<LinearLayout>(Resource.Id.llPowerOut);
            rlOutageReportedMainview = view.FindViewById<RelativeLayout>(Resource.Id.rlOutageReportedMainview);
            var ivDownload = view.FindViewById<ImageView>(Resource.Id.ivDownload);

            // For example, SdkInt 34 selects the two media permissions and SdkInt 30 selects the
            // read/write external storage pair.
            if ((int)Build.VERSION.SdkInt >= 33)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }

            ivDownload.Visibility = ViewStates.Visible;
            //Outage
            if (!String.IsNullOrWhiteSpace(ExtendedOutageFlag) && ExtendedOutageFlag.ToLower() == "true")
            {
                tvExtOutage.Text = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_TITLE");
                string ext1 = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC1");
                string ext2 = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC2");
                string ext3 = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC3");
                // The link span covers only ext2. With ext1 "Abc" (length 3) and ext2 "Link"
                // (length 4), the text is "Abc Link ..." and the span runs from 4 to 8. The +1
                // skips the space joining the parts.
                SpannableString spannableString = new SpannableString(ext1+" "+ext2+" "+ ext3) ;
                spannableString.SetSpan(new CustomURLSpan(AppSettings.OutageCenterUrl), ext1.Length + 1, ext1.Length + ext2.Length + 1, 0);
                tvExtOutageDesc.TextFormatted = spannableString;
                // LinkMovementMethod is what makes the span clickable. Without it the URL span
                // renders but does nothing when tapped.
                tvExtOutageDesc.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
                tvExtOutageDesc.SetLinkTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.garmenix_link_blue)));
            }
            else
            {
                llExtOutage.Visibility = ViewStates.Gone;
            }

            //Power Went Off
            if (!String.IsNullOrWhiteSpace(PowerWentOffTime) && Garmenix.Com.Helpers.Utils.ConvertUTCTime(PowerWentOffTime) != null)
            {
                tvPowerOut.Text = DataDictionary.GetShortSiteCoreDescription("OUT_TIMEOFF_LBL");
                tvPowerOutTime.Text = Garmenix.Com.Helpers.Utils.ConvertUTCTime(PowerWentOffTime);
            }
            else
            {
                llPowerOut.Visibility = ViewStates.Gone;
            }

            //Estimated Time of Restoration
            if (!String.IsNullOrWhiteSpace(EstimatedRestorationTime) && Garmenix.Com.Helpers.Utils.ConvertUTCTime(EstimatedRestorationTime) != null)
            {
                tvEtr.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_RESTORE") + ":";
                tvEtrTime.Text = Garmenix.Com.Helpers.Utils.ConvertUTCTime(EstimatedRestorationTime);
            }
            else
            {
                tvEtr.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_THNKYOUREP");
                tvEtrTime.Visibility = ViewStates.Gone;
            }

            //Cause
            tvCauseLbl.Text = DataDictionary.GetShortSiteCoreDescription("RPT_STATUS_CAUSE");

            // A null or whitespace code shows the constant unknown-cause text. Any other code is
            // passed to GetOutageCauseMessage, whose result is shown as is.
            tvCauseValue.Text = !String.IsNullOrWhiteSpace(CauseCode) ? Garmenix.Com.Helpers.Utils.GetOutageCauseMessage(CauseCode) : Constants.ReportOutage.UnknownCauseMsg;

            // isPrintClicked is set before the permission check so that OnResume can start the
            // download once permission comes back granted. Permissions are requested twice:
            // through the activity with code 1, and through the fragment with code 1001.
            ivDownload.Click += (a, b) =>
            {
                isPrintClicked = true;
                if (HasPermission(Activity, requiredPermissions))
                {
                    DownloadReport();
                }
                else
                {
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            };

            // Clears the session flag, so code that reads it treats the active incidents as not
            // yet loaded.
            Session.IsGetActiveIncidentsApiLoaded = false;
        }

        /// <summary>
        /// Stays true until DownloadReport reaches its last try-block statement. If an exception is
        /// thrown it remains true, and each later OnResume with permission granted tries again.
        /// </summary>
        bool isPrintClicked;

        public override void OnResume()
        {
            base.OnResume();
            // Both conditions are needed, so resuming for other reasons does not save an image the
            // user did not ask for.
            if (HasPermission(Activity, requiredPermissions) && isPrintClicked)
            {
                DownloadReport();
            }
        }

        private void DownloadReport()
        {
            try
            {
                Analytics.TrackEvent("Outage", (new Dictionary<string, string> { { "Outage Confirmation Download", "Click" } }));

                // The whole confirmation layout, rlOutageReportedMainview, is captured, so the
                // image shows what the user sees.
                Android.Graphics.Bitmap outageConfirmationImg = SaveImage.GetBitmapFromView(rlOutageReportedMainview);

                if (outageConfirmationImg == null)
                    ShowSuccessView("Confirmation not saved: bitmap failure", rlOutageReportedMainview);

                // The file name uses the total seconds elapsed since DateTime.MinValue, a double
                // that can include a fraction, so saves a moment apart get different names.
                // SaveBitmap's boolean result picks the saved or failed message.
                if (SaveImage.SaveBitmap(Activity, outageConfirmationImg, "OutageReported_" + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + ".png"))
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVDOCS"), rlOutageReportedMainview);
                else
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVFAIL"), rlOutageReportedMainview);
                
                isPrintClicked = false;
            }
            catch (Exception ex)
            {
                // An exception shows the same failure text with a period added and writes the
                // message to the console.
                ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVFAIL") + ".", rlOutageReportedMainview);
                Console.WriteLine(ex.Message);
            }
        }

        private void EnterNewAddress_Click(object sender, EventArgs e)
        {
            AddFrag(FragNewOutageAddress.NewInstance(), nameof(FragOutageCenter));
        }

        private void OpenEmptyReportPage_Click(object sender, EventArgs e)
        {
            try
            {
                // Flag 1 pops inclusively, removing FragOutageCenter and everything above it. Then
                // the host activity, matched by its Java simple class name, is asked to start a
                // new report. Any other host only gets the pop.
                FragmentManager.PopBackStack(nameof(FragOutageCenter), 1);
                if (Activity.Class.SimpleName.Equals(nameof(HomePageDummyActivity)))
                {
                    ((HomePageDummyActivity)Activity).ReportAnotherOutage();
                }
                else if (Activity.Class.SimpleName.Equals(nameof(SplashActivity)))
                {
                    ((SplashActivity)Activity).ReportAnotherOutage();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // Only a HomePageDummyActivity host is asked to recheck status. The status bar reset
            // and inclusive pop happen for every host.
            if (Activity.Class.SimpleName.Equals(nameof(HomePageDummyActivity)))
            {
                ((HomePageDummyActivity)Activity).RecheckStatusAfterRptOtg();
            }
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack(nameof(FragOutageCenter), 1);
        }
        /// <summary>
        /// Back does the same inclusive pop as the close button but skips the status recheck.
        /// </summary>
        public bool OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack(nameof(FragOutageCenter), 1);
            return true;
        }
    }
}
