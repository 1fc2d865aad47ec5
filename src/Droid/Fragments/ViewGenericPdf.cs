/*
 * Shows one of two known PDFs in a WebView, chosen by the "pdf-url" argument: each known URL maps
 * to a title and a fixed file name in the documents folder, and any other or missing URL shows an
 * error and stops. OnCreate creates the view model and subscribes to its result and error
 * collections before the view exists, and OnViewCreated runs the fetch. When bytes arrive they are
 * saved and loaded into the bundled pdf.js viewer if storage permission is held; otherwise
 * permission is requested and OnResume completes the save. The close button pops the back stack
 * only when it has grown beyond the count passed in "previous-stack-count".
 */
using System;
using System.IO;
using System.Text;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.ViewModels.Common;
using Java.IO;
using Garmenix.Com.Helpers;
using System.Collections.Specialized;
using File = System.IO.File;
using toast = Android.Widget.Toast;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Garmenix.Com.Models;

namespace Garmenix.Com.Droid.Fragments
{
    public class ViewGenericPdf : BaseFragment
    {
        /// <summary>
        /// Back stack size passed by the caller as a string; a missing value becomes "0", and
        /// OnCloseClicked parses it.
        /// </summary>
        string previousStackCount;
        string pdfUrl;
        string pdfName;
        string filePath;
        string folderPath;

        /// <summary>
        /// Static and reassigned in each OnViewCreated according to the API level, so all instances
        /// share it.
        /// </summary>
        private static string[] requiredPermissions;

        WebView webview;
        ImageView ivClose;
        ImageView ivDownload;
        TextView tvError;
        RelativeLayout rlParentLayout;
        View errorView;

        /// <summary>
        /// Listener notified by LoadPdfInWebView once the PDF is shown; set through SetCallback.
        /// </summary>
        IViewPdf viewPdfCallback;
        /// <summary>
        /// Static view model replaced in every OnCreate; the handlers attached there belong to the
        /// newest instance.
        /// </summary>
        private static ViewGenericPdfViewModel ViewPdfViewModel { get; set; }

        /// <summary>
        /// Becomes true after the bytes are written, so OnResume does not save and reload again.
        /// </summary>
        bool isFileCreated;


        private static string[] storage_permissions = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };
        private static string[] storage_permissions_api33 = new string[] { "android.permission.READ_MEDIA_IMAGES", "android.permission.READ_MEDIA_VIDEO" };

        /// <summary>
        /// When true, SaveAndDisplayPdf picks a new "(n)" name instead of overwriting; both known
        /// URLs set it to false.
        /// </summary>
        bool useIncrementalFilenames;

        public ViewGenericPdf()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribing here, before the view is built, means the handlers are already attached
            // when the command runs in OnViewCreated.
            ViewPdfViewModel = new ViewGenericPdfViewModel();
            ViewPdfViewModel.GenericPdfResponse.CollectionChanged += GenericPdfResponseChanged;
            ViewPdfViewModel.GenericPdfErrorResponse.CollectionChanged += GenericPdfErrorResponseChanged;
           
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_view_generic_pdf, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            ShowLoading(Activity);

            rlParentLayout = view.FindViewById<RelativeLayout>(Resource.Id.rl_generic_pdf_parent);
            tvError = view.FindViewById<TextView>(Resource.Id.error_layout);
            webview = view.FindViewById<WebView>(Resource.Id.vu_viewgenericpdf);
            ivClose = view.FindViewById<ImageView>(Resource.Id.tv_cancel);
            ivDownload = view.FindViewById<ImageView>(Resource.Id.tv_download);

            // Tiramisu (API 33) and later ask for the media read permissions instead of the
            // external storage pair.
            requiredPermissions = Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu ? storage_permissions_api33 : storage_permissions;

            previousStackCount = Arguments.GetString("previous-stack-count");

            if (string.IsNullOrEmpty(previousStackCount))
            {
                previousStackCount = "0";
            }

            pdfUrl = Arguments.GetString("pdf-url");

            // A null URL leaves filePath null and shows the error text without attaching click
            // handlers or fetching.
            if (pdfUrl == null)
            {
                filePath = null;
                ShowError(tvError, "Unable to download PDF details!");
                return;
            }
            // Compared by exact string equality against the configured URLs; each match sets the
            // title and a fixed file name.
            if (pdfUrl == AppSettings.understanding_bill_pdf_url)
            {
                folderPath = Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                view.FindViewById<TextView>(Resource.Id.top_bar_title).Text = DataDictionary.GetShortSiteCoreDescription("BIL_LBL_BILL");
               pdfName = Constants.Billing.understanding_billpdf;
                filePath = Path.Combine(folderPath, pdfName + ".pdf");
                useIncrementalFilenames = false;
            }
            else if (pdfUrl == AppSettings.AutoPayTermsUrl)
            {
                folderPath = Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                view.FindViewById<TextView>(Resource.Id.top_bar_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_TANDC_TITLE");
               ivDownload.Visibility=ViewStates.Visible;
                pdfName = Constants.Billing.AutoPayTermsPdfName;
                filePath = Path.Combine(folderPath, pdfName + ".pdf");
                useIncrementalFilenames = false;
            }
            else
            {
                // Any other URL is rejected in the same way as a missing one.
                filePath = null;
                ShowError(tvError, "Unable to download PDF details!");
                return;
            }


            // File access lets the asset viewer read the saved local file; universal access from
            // file URLs stays off.
            webview.Settings.JavaScriptEnabled = true;
            webview.Settings.AllowFileAccessFromFileURLs = true;
            webview.Settings.AllowFileAccess = true;
            webview.Settings.AllowUniversalAccessFromFileURLs = false;
            webview.Settings.BuiltInZoomControls = true;
            webview.Settings.SupportZoom();

            ivClose.Click += OnCloseClicked;
            
            ivDownload.Click += DownloadReport;

            // The response comes back through the collection handlers subscribed in OnCreate.
            ViewPdfViewModel.GetGenericPdfCommand.Execute(pdfUrl);
        }

        /// <summary>
        /// Handles the return from the permission dialog: if access is now held and nothing has
        /// been saved yet, the downloaded bytes are written and shown.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (HasPermission(Activity, requiredPermissions) && !isFileCreated)
            {
                SaveAndDisplayPdf();
            }
        }

        /// <summary>
        /// Does nothing until the response holds an item; then it creates the folder if needed,
        /// writes the first element to filePath and loads it.
        /// </summary>
        void SaveAndDisplayPdf()
        {
            var GenericPdfResponse = ViewPdfViewModel.GenericPdfResponse;
            if (GenericPdfResponse != null && GenericPdfResponse.Count > 0)
            {
                Java.IO.File billFolder = new Java.IO.File(folderPath);
                if (!billFolder.Exists())
                {
                    billFolder.Mkdirs();
                }

                if (useIncrementalFilenames)
                {
                    filePath = GetFilename(filePath);
                }

                System.IO.File.WriteAllBytes(filePath, GenericPdfResponse[0]);
                isFileCreated = true;
                LoadPdfInWebView(filePath);
            }
        }

        /// <summary>
        /// Returns the first name not on disk: "Terms.pdf" existing gives "Terms(1).pdf", and if
        /// that exists the single character after the first '(' is read, incremented and tried as
        /// "Terms(2).pdf".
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
                else
                {
                    var id = filename.Substring(0, filename.LastIndexOf("("));
                    var num = Convert.ToInt32(filename.Substring(openParen + 1, 1)) + 1;
                    return GetFilename(id + "(" + (num).ToString() + ")" + fileExt);
                }
            }
            else
            {
                return filenameWithExt;
            }
        }

        void LoadPdfInWebView(string filepath)
        {
            // The path goes unencoded into the pdf.js viewer query, with the fragment set to fit
            // the page width.
            webview.LoadUrl("file:///android_asset/pdfjs/web/viewer.html?file=" + filepath + "" + "#zoom=page-width");
            webview.Visibility = ViewStates.Visible;
            DismissDialog();
            viewPdfCallback.ViewPdfLoaded();
        }

        /// <summary>
        /// Only confirms a file already saved on load; when it is absent nothing is shown, and
        /// exceptions become an error banner.
        /// </summary>
        private void DownloadReport(object sender, EventArgs e)
        {
            try
            {
                if (File.Exists(filePath))
                {                    
                    ShowSuccessView(Constants.Billing.BillLblDownloaded, rlParentLayout);
                }
            }
            catch (Exception ex)
            {
                ShowSuccessView(ex.Message, rlParentLayout,true);
            }
        }

        /// <summary>
        /// Inflates a black banner with the message, or "Error" when it is empty; for non-errors,
        /// tapping the text opens the saved file with the system launcher, and any failure there is
        /// only logged.
        /// </summary>
        public void ShowSuccessView(string successMessage, ViewGroup viewGrp, bool isError = false)
        {
            HideErrorView();
            errorView =
              LayoutInflater.From(Activity)
                      .Inflate(Resource.Layout.activity_error_success_controller, null);

            var tvErrorText = errorView.FindViewById<TextView>(Resource.Id.textview_sessionexprired_message_error);
            var sessionErrorLayout = errorView.FindViewById<RelativeLayout>(Resource.Id.error_layout);

            sessionErrorLayout.SetBackgroundColor(Android.Graphics.Color.Black);
            tvErrorText.Text = !string.IsNullOrEmpty(successMessage) ? successMessage : "Error";

            var ivClose = errorView.FindViewById<ImageView>(Resource.Id.iv_close);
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

            // A null container means the banner is created but never added to the screen.
            if (viewGrp != null)
                viewGrp.AddView(errorView);
        }
        /// <summary>
        /// Acts only on a visible banner; setting the field to null makes repeat calls do nothing,
        /// while the hidden view stays in its parent.
        /// </summary>
        private void HideSuccessView()
        {
            // hide statusbar frame view
            if (errorView != null && errorView.Visibility == ViewStates.Visible)
            {
                SetStatusBarColorPrimaryDark();
                errorView.Visibility = ViewStates.Gone;
                errorView = null;
            }
        }

        /// <summary>
        /// Compares the current back stack size with the caller's count: e.g. a count of 2 with 3
        /// entries pops one, and 2 with 2 stays; an unparsable count is treated as 0.
        /// </summary>
        void OnCloseClicked(object sender, EventArgs e)
        {
            var stackCount = FragmentManager.BackStackEntryCount;
            SetStatusBarColorPrimaryDark();

            int _previousStackCount;
            try
            {
                _previousStackCount = int.Parse(previousStackCount);
            }
            catch (FormatException)
            {
                _previousStackCount = 0;
            }
           
            // An empty stack has nothing to pop, so back handling is passed to the activity.
            if (stackCount == 0)
            {
                // Finish the App
                Activity.OnBackPressed();
                return;
            }

            if (stackCount > _previousStackCount)
            {
                FragmentManager.PopBackStack();
            }
        }

        /// <summary>
        /// Acts only when the result collection holds an item; without permission it asks through
        /// the activity with code 1 and the fragment with code 1001, leaving the save to OnResume.
        /// </summary>
        void GenericPdfResponseChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var GenericPdfResponse = ViewPdfViewModel.GenericPdfResponse;
            if (GenericPdfResponse != null && GenericPdfResponse.Count > 0)
            {
                if (HasPermission(Activity, requiredPermissions))
                {
                    SaveAndDisplayPdf();
                }
                else
                {
                    Activity.RequestPermissions(requiredPermissions, 1);
                    RequestPermissions(requiredPermissions, 1001);
                }
            }
        }

        /// <summary>
        /// Shows the first error string as given, with no special case for any code.
        /// </summary>
        void GenericPdfErrorResponseChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var errorResponse = ViewPdfViewModel.GenericPdfErrorResponse;
            if (errorResponse != null && errorResponse.Count > 0)
            {
                string error = errorResponse[0];
                ShowError(tvError, error);
            }
        }

        public void SetCallback(IViewPdf viewPdfCallback)
        {
            this.viewPdfCallback = viewPdfCallback;
        }
    }
}
