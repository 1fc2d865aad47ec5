/*
 * Shows a bill PDF inside a WebView. OnCreateView reads the "pdf-data" and "billid" arguments,
 * keeps the text after the last '?' of pdf-data as the request value, and fixes the output path to
 * Bill.pdf in the documents folder. OnViewCreated subscribes to the view model's result and error
 * collections and runs its fetch command. When bytes arrive they are written to disk and loaded
 * into a bundled pdf.js viewer if storage permission is held; otherwise permission is requested
 * and OnResume finishes the save. Each end path dismisses the loading dialog and notifies the
 * optional IViewPdf callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using System.Collections.Specialized;
using Garmenix.Com.ViewModels.Common;
using Android.Webkit;
using Java.IO;
using Garmenix.Com.Models;
using Garmenix.Com.Helpers;
using File = System.IO.File;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace Garmenix.Com.Droid.Fragments
{
    public class ViewBillingPdfFragment : BaseFragment
    {
        /// <summary>
        /// Optional listener told through ViewPdfLoaded when loading ends, whether by display,
        /// error or the no-content message; every use is null-checked, so SetCallback may be
        /// skipped.
        /// </summary>
        private IViewPdf viewBillingCallback;
        WebView webView;
        /// <summary>
        /// Set by the close button so that a later OnResume leaves the screen instead of trying to
        /// save or display the PDF.
        /// </summary>
        bool backPressed;
        string pdfData;
        /// <summary>
        /// Text after the last '?' of pdfData, e.g. "view?id=7" gives "id=7"; with no '?',
        /// LastIndexOf returns -1 and the whole string is kept.
        /// </summary>
        string pdf_data;
        string billId;
        /// <summary>
        /// Stays null on the argument-error path, which tells OnViewCreated not to start the fetch.
        /// </summary>
        string filePath;
        string folderPath;
        /// <summary>
        /// Static, so it is shared by all instances and reassigned by each OnCreateView according
        /// to the API level.
        /// </summary>
        private static string[] requiredPermissions;

        /// <summary>
        /// Becomes true once the bytes are written, so OnResume does not write and reload the file
        /// a second time.
        /// </summary>
        bool isFileCreated;

        public static string[] storage_permissions = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };
        /// <summary>
        /// Tiramisu (API 33) and later use the media read permissions instead of the external
        /// storage pair.
        /// </summary>
        private static string[] storage_permissions_api33 = new string[] { "android.permission.READ_MEDIA_IMAGES", "android.permission.READ_MEDIA_VIDEO" };

        LinearLayout llMessageLayout;
        LinearLayout llPdfBillLayout;
        LinearLayout errorViewLayout;

        ImageView ivClose;
        ImageView ivDownload;
        TextView tvErrorMessage;
        RelativeLayout rlMainLayout;
        /// <summary>
        /// Banner added by ShowSuccessView; HideSuccessView hides it and sets this back to null.
        /// </summary>
        View ErrorView;

        public ViewBillingPdfFragment()
        {


        }
        /// <summary>
        /// Static view model recreated on every OnCreateView; its collections are subscribed in
        /// OnViewCreated.
        /// </summary>
        private static ViewGenericPdfViewModel ViewBillPdfViewModel { get; set; }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_viewbill_pdf, container, false);

            view.FindViewById<TextView>(Resource.Id.top_bar_title).Text = DataDictionary.GetShortSiteCoreDescription("BIL_LBL_BILL");
            view.FindViewById<TextView>(Resource.Id.tv_billSummaryTitle).Text = DataDictionary.GetShortSiteCoreDescription("BIL_LBL_NOT_AVL");

            ivClose=view.FindViewById<ImageView>(Resource.Id.tv_cancel);
            ivDownload = view.FindViewById<ImageView>(Resource.Id.tv_download);
            webView = view.FindViewById<WebView>(Resource.Id.vu_viewbill);


            llMessageLayout = view.FindViewById<LinearLayout>(Resource.Id.ll_nocontent);
            llPdfBillLayout = view.FindViewById<LinearLayout>(Resource.Id.ll_contentloaded);
            errorViewLayout = view.FindViewById<LinearLayout>(Resource.Id.humanErrorView);
            tvErrorMessage = view.FindViewById<TextView>(Resource.Id.tvErrorHumanView);
            rlMainLayout = view.FindViewById<RelativeLayout>(Resource.Id.ll_ebill_layer);

            requiredPermissions = Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu ? storage_permissions_api33 : storage_permissions;

            // The loading dialog opened here is dismissed by DisplayMessage, SetErrorView or
            // LoadPdfInWebView, whichever ends the load.
            ShowLoading(Activity);

            ivClose.Clickable = true;
            ViewBillPdfViewModel = new ViewGenericPdfViewModel();
            pdfData = Arguments.GetString("pdf-data");
            billId = Arguments.GetString("billid");
           
            // Either argument missing: show the error and return before the close and download
            // click handlers are attached; filePath stays null so no fetch starts.
            if (string.IsNullOrEmpty(pdfData) || string.IsNullOrEmpty(billId))
            {
                filePath = null;
                ivDownload.Visibility = ViewStates.Gone;
                SetErrorView("Unable to download bill PDF details!");
                return view;
            }
           
            if (!string.IsNullOrEmpty(pdfData))
            {
                // pdfData is known to be non-empty here because the earlier check returned
                // otherwise.
                pdf_data = pdfData.Substring(pdfData.LastIndexOf("?") + 1);
            }

            if (!string.IsNullOrEmpty(billId))
            {
                folderPath = Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                filePath = Path.Combine(folderPath, "Bill.pdf");
            }

            // JavaScript and file access let the asset pdf.js viewer read the local file named in
            // its query string; universal access from file URLs stays off.
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.AllowFileAccessFromFileURLs = true;
            webView.Settings.AllowFileAccess = true;
            webView.Settings.AllowUniversalAccessFromFileURLs = false;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.SupportZoom();

            ivClose.Click += IvClose_Click;

            ivDownload.Click+= DownloadReport;

            return view;
        }

       

        /// <summary>
        /// Runs after OnCreateView; a null filePath means an error view is already showing, so
        /// nothing is subscribed or fetched.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            if (filePath == null)
            {
                return;
            }
            ViewBillPdfViewModel.BillPdfResponse.CollectionChanged += BillPdfResponseChanged;
            ViewBillPdfViewModel.errorResponse.CollectionChanged += BillPdfErrorResponseChanged;

            // The result arrives later through BillPdfResponseChanged or
            // BillPdfErrorResponseChanged, not as a return value.
            ViewBillPdfViewModel.ViewBillPdfCommand.Execute(pdf_data);
        }

        /// <summary>
        /// Either completes a close that was started earlier, or finishes a save that was waiting
        /// for permission; exceptions are only logged.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            try
            {
                if (backPressed)
                {
                    // With an empty back stack there is nothing to pop, so back handling goes to
                    // the activity.
                    if (FragmentManager.BackStackEntryCount == 0)
                    {

                        Activity.OnBackPressed();
                        return;
                    }
                    FragmentManager.PopBackStack();
                    return;
                }

                // Covers the return from the permission dialog: once granted, the already
                // downloaded bytes are saved and shown.
                if (HasPermission(Activity, requiredPermissions) && !isFileCreated)
                {
                    SaveAndDisplayPdf();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
           
        }

        /// <summary>
        /// Marks the fragment as closing, restores the primary status bar color and pops this
        /// fragment off the back stack.
        /// </summary>
        private void IvClose_Click(object sender, EventArgs e)
        {
            backPressed = true;
            SetPrimaryStatusBarColor();
            DummyHomeFragment.isFromPDFFrag = true;
            FragmentManager.PopBackStack();
            
        }

        /// <summary>
        /// Reacts to any change of the result collection but acts only when it holds at least one
        /// item, whose first element is the PDF bytes.
        /// </summary>
        void BillPdfResponseChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var BillPdfResponse = ViewBillPdfViewModel.BillPdfResponse;
            if (BillPdfResponse != null && BillPdfResponse.Count > 0)
            {
                if (HasPermission(Activity, requiredPermissions))
                {
                    SaveAndDisplayPdf();
                }
                else
                {
                    // Asks through the activity with code 1 and through the fragment with code
                    // 1001; no result callback is handled here, so OnResume performs the save
                    // after a grant.
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            }
        }
        /// <summary>
        /// An error of exactly "500" shows the no-content layout; any other string is shown
        /// verbatim in the error banner.
        /// </summary>
        void BillPdfErrorResponseChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var errorResponse = ViewBillPdfViewModel.errorResponse;

            if (errorResponse != null && errorResponse.Count > 0)
            {
                string error = errorResponse[0];
                if (error.Equals("500"))
                    DisplayMessage();
                else
                    SetErrorView(error);
            }
        }

        /// <summary>
        /// Creates the documents folder if needed, overwrites filePath with the first response
        /// element and loads it; any exception is shown as the error banner text.
        /// </summary>
        void SaveAndDisplayPdf()
        {
            var BillPdfResponse = ViewBillPdfViewModel.BillPdfResponse;
            if (BillPdfResponse != null && BillPdfResponse.Count > 0)
            {
                try
                {
                    Java.IO.File billFolder = new Java.IO.File(folderPath);
                    if (!billFolder.Exists())
                    {
                        billFolder.Mkdirs();
                    }

                    System.IO.File.WriteAllBytes(filePath, BillPdfResponse[0]);
                    isFileCreated = true;
                    LoadPdfInWebView(filePath);
                }
                catch (Exception ex)
                {
                    SetErrorView(ex.Message);
                }
            }
        }

        /// <summary>
        /// Recursively finds a free name: if "Bill.pdf" exists it tries "Bill(1).pdf"; if that
        /// exists it reads the single character after the first '(', "1", adds one and tries
        /// "Bill(2).pdf", stopping at the first name not on disk.
        /// </summary>
        string GetFilename(string filenameWithExt)
        {
            var filename = filenameWithExt.Substring(0, filenameWithExt.LastIndexOf("."));
            var fileExt = ".pdf";
            var file = new Java.IO.File(filenameWithExt);
            if (file.Exists())
            {
                var openParen = filename.IndexOf('(');
                if (openParen == -1)
                {
                    return GetFilename(filename + "(1)" + fileExt);
                }
                var id = filename.Substring(0, filename.LastIndexOf("("));
                var num = Convert.ToInt32(filename.Substring(openParen + 1, 1)) + 1;
                return GetFilename(id + "(" + (num).ToString() + ")" + fileExt);
            }
            else
            {
                return filenameWithExt;
            }
        }

        /// <summary>
        /// Shows the no-content message instead of the PDF and hides the download button, then ends
        /// the load.
        /// </summary>
        void DisplayMessage()
        {
            llMessageLayout.Visibility = ViewStates.Visible;
            llPdfBillLayout.Visibility = ViewStates.Gone;
            ivDownload.Visibility = ViewStates.Gone;
            DismissDialog();

            if (viewBillingCallback != null)
                viewBillingCallback.ViewPdfLoaded();
        }

        /// <summary>
        /// Only the first error is shown: while the banner is visible, later calls change nothing,
        /// including the red status bar.
        /// </summary>
        void SetErrorView(string errorMessage)
        {
            if (errorViewLayout.Visibility == ViewStates.Gone)
            {
                WindowManager.SetStatusBarColor(Activity, Android.Graphics.Color.Red);
                tvErrorMessage.Text = errorMessage;
                errorViewLayout.Visibility = ViewStates.Visible;

                DismissDialog();

                if (viewBillingCallback != null)
                    viewBillingCallback.ViewPdfLoaded();
            }
        }

        void LoadPdfInWebView(string path)
        {
            if (webView == null)
                return;

            // The local path is appended unencoded as the viewer's file query value, and the
            // fragment asks pdf.js to fit the page width.
            webView.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=" + path + "" + "#zoom=page-width");
            webView.Visibility = ViewStates.Visible;

            DismissDialog();

            if (viewBillingCallback != null)
                viewBillingCallback.ViewPdfLoaded();
        }

        /// <summary>
        /// Writes nothing itself, since the file was saved on load; it logs an analytics event and
        /// shows the banner only when the file exists, and otherwise shows nothing.
        /// </summary>
        private void DownloadReport(object sender, EventArgs e)
        {
            try
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Download Bill", "Click" } });
                if (System.IO.File.Exists(filePath))
                {
                    ShowSuccessView(Constants.Billing.BillLblDownloaded, rlMainLayout);
                }
            }
            catch (Exception ex)
            {
                ShowSuccessView(ex.Message, rlMainLayout, true);
            }
        }

        /// <summary>
        /// Builds a black banner with the message, falling back to "Error" when it is empty; for
        /// non-errors, tapping the text opens the saved file with the system launcher and failures
        /// are only logged.
        /// </summary>
        public void ShowSuccessView(string successMessage, ViewGroup viewGrp, bool isError = false)
        {
            DismissDialog();

            if (viewBillingCallback != null)
                viewBillingCallback.ViewPdfLoaded();

            HideErrorView();
            ErrorView =
              LayoutInflater.From(Activity)
                      .Inflate(Resource.Layout.activity_error_success_controller, null);

            var tvErrorText = ErrorView.FindViewById<TextView>(Resource.Id.textview_sessionexprired_message_error);
            var sessionErrorLayout = ErrorView.FindViewById<RelativeLayout>(Resource.Id.error_layout);

            sessionErrorLayout.SetBackgroundColor(Android.Graphics.Color.Black);
            tvErrorText.Text = !string.IsNullOrEmpty(successMessage) ? successMessage : "Error";

            var ivClose = ErrorView.FindViewById<ImageView>(Resource.Id.iv_close);
            ivClose.Click += (object sender, EventArgs e) =>
            {
                HideSuccessView();
            };

            if (!isError)
            {
                tvErrorText.Click += async (object sender, EventArgs e) =>
                 {
                     try
                     {
                         await Launcher.OpenAsync(new OpenFileRequest
                         {
                             File = new ReadOnlyFile(filePath)
                         });
                     }
                     catch (Exception ex)
                     {
                         System.Console.WriteLine(ex.Message);
                     }
                 };
            }

            SetStatusBarColorErrorBlack();

            // With a null container the banner is built but never displayed.
            if (viewGrp != null)
                viewGrp.AddView(ErrorView);
        }
        /// <summary>
        /// Acts only on a visible banner; clearing the field makes repeat calls do nothing, while
        /// the hidden view stays in its parent.
        /// </summary>
        private void HideSuccessView()
        {
            // hide statusbar frame view
            if (ErrorView != null && ErrorView.Visibility == ViewStates.Visible)
            {
                SetStatusBarColorPrimaryDark();
                ErrorView.Visibility = ViewStates.Gone;
                ErrorView=null;
            }
        }

        /// <summary>
        /// Must be called before loading finishes for the listener to hear about the result.
        /// </summary>
        public void SetCallback(IViewPdf viewBillingCallback)
        {
            this.viewBillingCallback = viewBillingCallback;
        }
    }
}
