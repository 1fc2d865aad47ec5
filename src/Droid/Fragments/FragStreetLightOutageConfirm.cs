/*
 * Shows the confirmation after a street light outage report: it displays the returned ticket
 * identifier, lets the user save the success panel as a PNG image, and offers to start another
 * report. Saving needs storage or media read permission. A tap on the print icon sets a pending
 * flag. If permission is missing, the save is retried from OnResume once the prompt closes and
 * access has been granted. Closing and back both pop the back stack through the entry named after
 * FragOutageCenter.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using static Android.Content.ClipData;
using Android.Content;
using Microsoft.AppCenter.Analytics;
using Garmenix.Com.Droid.Listeners;
using AndroidX.Core.App;
using Android.Graphics;
using Garmenix.Com.Droid.Util;
using AndroidX.Core.Content;
using Android;
using DataDictionary = Garmenix.Com.Helpers.DataDictionary;
using Garmenix.Com.Models.StreetLightOutage;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragStreetLightOutageConfirm : BaseFragment,IOutageBackPressListener
    {
        ImageView icPrint;
        TextView tvSuccessResponse;
        RelativeLayout rlOutageReportedMainview;
        LinearLayout outageSuccessView;
        Button btnAnotherOutage;
        /// <summary>
        /// Set by a print tap and cleared at the end of a save that throws nothing, so OnResume
        /// saves only while a tap is still pending after the permission prompt.
        /// </summary>
        bool isPrintClicked;
        /// <summary>
        /// Static, so every instance shares it; it is chosen in OnCreateView, which runs before
        /// OnResume reads it.
        /// </summary>
        static string[] requiredPermissions;
        private static string[] storage_permissions = new string[]
       {
                Manifest.Permission.WriteExternalStorage,
                Manifest.Permission.ReadExternalStorage,
       };
        /// <summary>
        /// Used from API level 33, where these media read permissions take the place of the two
        /// external storage permissions.
        /// </summary>
        private static string[] storage_permissions_api33 = new string[]
      {
                Manifest.Permission.ReadMediaImages,
                Manifest.Permission.ReadMediaVideo,
      };

        public string ticketId;
        /// <summary>
        /// Filled by the contact fragment before this one is shown. It is handed to
        /// App.streetLightOutageData when another report is started, so the contact form can be
        /// prefilled.
        /// </summary>
        public StreetLightOutageRequest streetLightOutageData;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Analytics.TrackEvent("Outage", new Dictionary<string, string>
            {
                { "Report SL Outage Confirmation", "Success" }
            });
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View vwReportOutage = inflater.Inflate(Resource.Layout.frag_street_light_confirm, container, false);

            vwReportOutage.FindViewById<ImageView>(Resource.Id.close_outage).Visibility = ViewStates.Visible;
            vwReportOutage.FindViewById<ImageView>(Resource.Id.close_outage).Click += CloseCurrentFrag_Click;

            icPrint = vwReportOutage.FindViewById<ImageView>(Resource.Id.ic_print);
            tvSuccessResponse = vwReportOutage.FindViewById<TextView>(Resource.Id.success_response);
            rlOutageReportedMainview = vwReportOutage.FindViewById<RelativeLayout>(Resource.Id.rl_mainView);
            outageSuccessView = vwReportOutage.FindViewById<LinearLayout>(Resource.Id.outageSuccessView);
            btnAnotherOutage = vwReportOutage.FindViewById<Button>(Resource.Id.btnAnotherOutage);

            SetDictionaryData(vwReportOutage);
            if((int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }
            
            icPrint.Visibility = ViewStates.Visible;
            icPrint.SetImageResource(Resource.Mipmap.ic_print);
            tvSuccessResponse.Text = ticketId;
            // If the permissions are already held, the save runs at once; otherwise the prompt is
            // shown and OnResume completes the save afterwards.
            icPrint.Click += (a, b) =>
            {
                isPrintClicked = true;
                if (HasPermission(Activity, requiredPermissions))
                    DownloadReport();
                else
                {
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            };

            btnAnotherOutage.Click += (a, b) =>
            {
                // Flag 1 is the inclusive pop, so the entry named after FragOutageCenter and
                // everything above it are removed. The new report form is then added under that
                // same name.
                FragmentManager.PopBackStack(typeof(FragOutageCenter).Name, 1);
                App.streetLightOutageData = streetLightOutageData;
                AddFrag(FragStreetLightOutage.NewInstance(), typeof(FragOutageCenter).Name);
            };
            return vwReportOutage;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The permission prompt pauses the fragment, so this resume is where a granted
            // permission turns a pending print tap into a save.
            if (HasPermission(Activity, requiredPermissions))
            {
                if (isPrintClicked)
                {
                    DownloadReport();
                }
            }
        }
        void DownloadReport()
        {
            try
            {
                
                // Only the success panel is rendered into the image, not the whole screen.
                Bitmap report = SaveImage.GetBitmapFromView(outageSuccessView);
                if (report == null) 
                {
                    ShowSuccessView("Confirmation not saved: bitmap failure", rlOutageReportedMainview);
                }
                // The file name ends in the seconds elapsed since DateTime.MinValue. That value
                // grows with the clock, so repeated saves get different names. Being a double, its
                // text may carry a fractional part.
                if (SaveImage.SaveBitmap(this.Activity, report, "StreetLightOutageReported_" +
                                                                DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds
                                                                    .ToString() + ".png"))
                {
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVDOCS"),
                        rlOutageReportedMainview);
                }
                else
                {
                    ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVFAIL"),
                        rlOutageReportedMainview);
                }
                isPrintClicked = false;
            }
            catch (Exception ex)
            {
                // Any exception shows the failure label with a trailing period and leaves
                // isPrintClicked set, so a later resume with permission tries the save again.
                ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_SAVFAIL") + ".", rlOutageReportedMainview);
                Console.WriteLine(ex.Message);
            }
        }
        void SetDictionaryData(View view)
        {
            view.FindViewById<TextView>(Resource.Id.btnAnotherOutage).Text =DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_RPRTANTHSTRTOUTG");
        }
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // Same inclusive pop as OnBackPressed.
            FragmentManager.PopBackStack(typeof(FragOutageCenter).Name, 1);
        }
        public bool OnBackPressed()
        {
            FragmentManager.PopBackStack(typeof(FragOutageCenter).Name, 1);
            return true;
        }
    }
}
