/*
 * Hosts one in-app web page chosen by the ShowPage code and saves files the page offers for
 * download. OnViewCreated maps ShowPage to a title and URL, configures the WebView and calls
 * ReloadWebViewData, which pull-to-refresh reuses. The nested client clears the spinner and routes
 * tel: and outside links. MyDownloadListerner hands ordinary URLs to the system DownloadManager. A
 * data: URL is instead kept in the static downloadUrl and written to Downloads, either at once or
 * from OnResume once storage permission is granted. The static context field links the listener to
 * the current fragment.
 */
using System;
using System.Text;
using System.Threading;
using AndroidX.SwipeRefreshLayout.Widget;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Garmenix.Com.Droid.Fragments.Usage;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Fragments.Webview
{
    public class LoadWebUrl : BaseFragment
    {
        WebView WebView;
        TextView tvError;
        string webUrl;
        bool isFromDashboard;
        ICallbackHelper caller;
        public static LoadWebUrl NewInstance()
        {
            return new LoadWebUrl { Arguments = new Bundle() };
        }

        /// <summary>
        /// Set this after NewInstance and before the view is created. Left at 0 it shows the
        /// article page; a value outside 0 to 7 leaves webUrl null and the title unchanged.
        /// </summary>
        public int ShowPage { get; set; }

        public const int garmenixArticle = 0;
        public const int garmenixWayToSaveEnergy = 1;
        public const int planComparison = 2;
        public const int subscribeAlerts = 3;
        public const int privacyPolicy = 4;
        public const int termsOfUse = 5;
        public const int enrollBudgetBilling = 6;
        public const int usageWebWrapper = 7;

        public SwipeRefreshLayout SwipeContainer;

        public UsageWrapper UsageWrapper;
        MyDownloadListerner downloadListerner;
        bool shouldDisplayLoader = true;
        /// <summary>
        /// Static so that MyDownloadListerner, which holds no fragment reference, can reach the
        /// fragment; it points to whichever instance last ran OnViewCreated.
        /// </summary>
        static LoadWebUrl context;
        static string[] requiredPermissions;
        /// <summary>
        /// Holds a pending data: URL between OnDownloadStart and the save; empty means nothing is
        /// pending.
        /// </summary>
        static string downloadUrl = "";
        /// <summary>
        /// OnViewCreated picks between these two arrays: API 33 and later use the media read
        /// permissions, and older levels use the external storage pair.
        /// </summary>
        public static string[] storage_permissions = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };
        static string[] storage_permissions_api33 = new string[] { "android.permission.READ_MEDIA_IMAGES", "android.permission.READ_MEDIA_VIDEO" };

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_load_web_url, container, false);
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Set before the listener is created below, so any download the page starts already
            // finds this fragment.
            context = this;

            isFromDashboard = Arguments.GetBoolean("isFromDashboard");

            SwipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);

            switch (ShowPage)
            {
                case garmenixArticle:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_APSARTICLE");
                    webUrl = AppSettings.GarmenixArticleUrl;
                    break;

                case garmenixWayToSaveEnergy:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_WAYSTOSAV");
                    webUrl = AppSettings.WaysToSaveEnergyUrl;
                    break;
                case planComparison:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("TITLE_LBL_PLNCMPN");
                    // The session's access token and account id travel in the query string, so the
                    // requested page receives the signed-in account.
                    webUrl = AppSettings.SitecoreBaseURL + AppSettings.PlanComparisonUrl + "?accessToken=" + Session.AccessToken + "&accountId=" + Session.accountID;
                    break;

                case subscribeAlerts:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("ASC_LBL_NOTALRTS");
                    // Only this page replaces the back arrow with a cancel icon.
                    view.FindViewById<ImageView>(Resource.Id.img_back).SetImageResource(Resource.Drawable.cancel);
                    webUrl = AppSettings.SitecoreBaseURL + AppSettings.AlertsSubscriptionUrl + "?accessToken=" + Session.AccessToken + "&accountId=" + Session.accountID;
                    break;

                case privacyPolicy:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_PPLCY");
                    webUrl = AppSettings.SitecoreBaseURL + AppSettings.PrivacyPolicyUrl;
                    break;

                case termsOfUse:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("ASC_LBL_TRMSCOND");
                    webUrl = AppSettings.SitecoreBaseURL + AppSettings.TermsOfUseUrl;
                    break;
                case enrollBudgetBilling:
                    view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = DataDictionary.GetShortSiteCoreDescription("DBD_BB_ENROLL_LNK");
                    var valreUrl = AppSettings.SitecoreBaseURL + AppSettings.EnrollInBudgetBilling;
                    // The target URL is turned into base64 from its UTF-8 bytes and passed as
                    // RedirectUrl to the AppRedirect endpoint, with the token and account id
                    // beside it; base64 has no & or ?, so the target stays one parameter value.
                    var encodedUrl = Convert.ToBase64String(Encoding.UTF8.GetBytes(valreUrl));
                    webUrl = AppSettings.SitecoreBaseURL + "api/Mobile/Headless/AppRedirect?AccessToken=" + Session.AccessToken + "&AccountId=" + Session.accountID + "&RedirectUrl=" + encodedUrl;
                    break;
                case usageWebWrapper:
                    // The usage wrapper hides the header and disables pull-to-refresh, so the page
                    // loads only through the ReloadWebViewData call below.
                    view.FindViewById<RelativeLayout>(Resource.Id.rl_Header).Visibility = ViewStates.Gone;
                    shouldDisplayLoader = true;
                    SwipeContainer.Enabled = false;
                    SetPrimaryStatusBarColor();
                    var url = AppSettings.SitecoreBaseURL + AppSettings.UsageWrapperUrl + "&saId=" + Session.SAID;
                    var valUrl = Convert.ToBase64String(Encoding.UTF8.GetBytes(url));
                    webUrl = AppSettings.SitecoreBaseURL + "api/Mobile/Headless/AppRedirect?AccessToken=" + Session.AccessToken + "&AccountId=" + Session.accountID + "&RedirectUrl=" + valUrl;
                    break;
            }

            view.FindViewById<ImageView>(Resource.Id.img_back).Click += CloseCurrentFrag_Click;

            WebView = view.FindViewById<WebView>(Resource.Id.webView1);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            WebView.Settings.JavaScriptEnabled = true;
            WebView.Settings.SetSupportMultipleWindows(false);

            // Tiramisu is API level 33, the first level that uses the media read permissions.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.Tiramisu)
            {
                requiredPermissions = storage_permissions_api33;
            }
            else
            {
                requiredPermissions = storage_permissions;
            }

            // Webview File Download Stuff
            downloadListerner = new MyDownloadListerner();
            // The listener works through the static downloadUrl and context fields, so it acts on
            // whichever fragment context currently points to.
            WebView.SetDownloadListener(downloadListerner);

            ReloadWebViewData();

            SwipeContainer.Refresh += ReloadWebViewContent;
        }

        public override void OnResume()
        {
            base.OnResume();
            try
            {
                // Finishes a save that was put off for permission: when the fragment resumes with
                // access granted and a data: URL is still pending, it is written now. A failed
                // write leaves downloadUrl set, so the next resume tries again; the catch only
                // logs.
                if (HasPermission(Activity, requiredPermissions) && !string.IsNullOrEmpty(downloadUrl) && downloadListerner != null)
                {
                    downloadListerner.CreateAndSaveFileFromBase64Url();
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }

        void ReloadWebViewContent(object sender, EventArgs e)
        {
            ReloadWebViewData();
        }

        void ReloadWebViewData()
        {
            WebView.Settings.JavaScriptEnabled = true;
            WebView.Settings.DomStorageEnabled = true;
            // Inside this class the nested WebViewClientClass below wins name lookup, so it is the
            // one attached on each reload.
            WebView.SetWebViewClient(new WebViewClientClass(SwipeContainer));

            if (IsOnline(Activity))
            {
                // Clears any earlier offline message before the new load.
                HideErrorView();
                if (shouldDisplayLoader)
                {
                    SwipeContainer.Refreshing = true;
                }
                WebView.LoadUrl(webUrl);
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                // Offline, no load starts and OnPageFinished will not clear the spinner, so it is
                // stopped here.
                SwipeContainer.Refreshing = false;
            }
        }

        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // The dashboard callback runs only when the flag from Arguments is set and SetCaller
            // supplied a caller; the fragment is popped either way.
            if (isFromDashboard && caller != null)
            {
                caller.InvokeCallerBack();
            }
            FragmentManager.PopBackStack();
        }

        public class WebViewClientClass : WebViewClient
        {
            private SwipeRefreshLayout SwipeContainer;
            public WebViewClientClass(SwipeRefreshLayout SwipeContainer)
            {
                this.SwipeContainer = SwipeContainer;
            }
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                SwipeContainer.Refreshing = false;
            }
            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
                string url = request.Url.ToString();
                if (url.StartsWith("tel:"))
                {
                    // For tel:5551234 the text after the first colon, 5551234, goes to the dialer,
                    // and the reload keeps the current page shown.
                    Utils.PlacePhoneCall(url.Substring(url.IndexOf(':') + 1));
                    view.Reload();
                    return true;
                }
                // The comparison is exact string equality, so this URL with any extra query or
                // fragment still loads in the WebView.
                var learnAboutDemand = AppSettings.SitecoreBaseURL + AppSettings.LearnAboutDemand;
                if (url == learnAboutDemand || (!url.StartsWith("http://") && !url.StartsWith("https://")))//Learn about Demand page, or a link no web page can show
                {
                    Utils.LaunchUrlInBrowser(new Uri(url));
                    return true;
                }
                view.LoadUrl(url);
                return false;
            }
        }
        public void SetCaller(ICallbackHelper callerObj)
        {
            caller = callerObj;
        }
        #region FileDownloadTask
        //Class to handle the download of files in webview
        public class MyDownloadListerner : Java.Lang.Object, IDownloadListener
        {
            /// <summary>
            /// A data: URL carries the file itself and is saved locally. Any other URL is queued
            /// with DownloadManager, which shows a notification while it runs and after it
            /// completes.
            /// </summary>
            public async void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
            {
                try
                {
                    if (url.StartsWith("data:"))
                    {
                        downloadUrl = url;
                        // Without permission the save waits: downloadUrl stays set, and OnResume
                        // writes the file once access is granted.
                        if (context.HasPermission(context.Activity, requiredPermissions))
                        {
                            CreateAndSaveFileFromBase64Url();
                        }
                        else
                        {
                            context.Activity.RequestPermissions(requiredPermissions, 1);
                            context.RequestPermissions(requiredPermissions, 1001);
                        }
                        return;
                    }
                    global::Android.App.DownloadManager.Request request = new global::Android.App.DownloadManager.Request(global::Android.Net.Uri.Parse(url));
                    request.AllowScanningByMediaScanner();
                    request.SetNotificationVisibility(global::Android.App.DownloadVisibility.Completed | global::Android.App.DownloadVisibility.VisibleNotCompleted);

                    global::Android.App.DownloadManager dm = (global::Android.App.DownloadManager)Application.Context.GetSystemService(global::Android.Content.Context.DownloadService);
                    // Enqueue runs on a background thread so the callback returns at once.
                    Thread thread = new Thread(() =>
                    {
                        Thread.CurrentThread.IsBackground = true;
                        dm.Enqueue(request);
                    });
                    thread.Start();
                }
                catch (System.Exception ex)
                {
                    // A failure before queuing reaches UsageWrapper as a null path, the same
                    // signal CreateAndSaveFileFromBase64Url sends when a write fails.
                    System.Console.WriteLine(ex.Message);
                    if (context.UsageWrapper != null)
                    {
                        context.UsageWrapper.FileDownloaded(null);
                    }
                }
            }
            /// <summary>
            /// Writes the pending data: URL to the public Downloads folder and returns the file
            /// path, or an empty string on failure; UsageWrapper, when set, receives the path or
            /// null.
            /// </summary>
            public string CreateAndSaveFileFromBase64Url()
            {
                string type;
                string fileName;
                string base64 = downloadUrl;
                Java.IO.File myDir = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads);
                // URLs that contain this marker are always saved as .xml; all others take their
                // extension from the media type.
                if (base64.Contains("GreenButton"))
                {
                    type = "xml";
                    // DateTime.Now.Ticks gives each save a timestamped name, which keeps names
                    // distinct between saves.
                    fileName = "GreenButton_" + DateTime.Now.Ticks.ToString() + "." + type;
                }
                else
                {
                    // Example: for data:text/csv;base64,AAAA the text after the first slash is
                    // csv;base64,AAAA; cutting it at the semicolon gives csv, so the file is
                    // Usage_<ticks>.csv.
                    var tempType = base64.Substring(base64.IndexOf("/") + 1);
                    type = tempType.Substring(0, tempType.IndexOf(";"));
                    fileName = "Usage_" + DateTime.Now.Ticks.ToString() + "." + type;
                }
                Java.IO.File file = new Java.IO.File(myDir, fileName);
                try
                {
                    if (!myDir.Exists())
                    {
                        myDir.Mkdirs();
                    }
                    if (!file.Exists())
                    {
                        file.CreateNewFile();
                    }
                    // Only the text after the first comma, the payload past the base64 header, is
                    // decoded; in the example above that is AAAA.
                    byte[] data = Base64.Decode(base64.Substring(base64.IndexOf(",") + 1), Base64Flags.Default);
                    System.IO.File.WriteAllBytes(file.AbsolutePath, data);
                    // Cleared only after the write succeeds, so OnResume does not save the same
                    // file a second time.
                    downloadUrl = "";
                    if (context.UsageWrapper != null)
                    {
                        context.UsageWrapper.FileDownloaded(file.Path);
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine(ex.Message);
                    if (context.UsageWrapper != null)
                    {
                        context.UsageWrapper.FileDownloaded(null);
                    }
                    return "";
                }
                return file.Path;
            }
        }
        #endregion
    }
}
