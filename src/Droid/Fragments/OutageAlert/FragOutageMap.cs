/*
 * Shows a web page inside a fragment, with the swipe-refresh layout acting only as a loading
 * spinner. OnViewCreated chooses the title and address from ShowPage, wires the close button, then
 * calls LoadWebViewData. That method turns caching off and starts the load only when online.
 * WebViewClientClass shares the same layout, stops its spinner when a page finishes, and keeps
 * link navigation in the WebView.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using System;
using AndroidX.SwipeRefreshLayout.Widget;

namespace Garmenix.Com.Droid.Fragments.OutageAlert
{
    public class FragOutageMap : BaseFragment
    {
        WebView webView;
        TextView tvError;
        /// <summary>
        /// ShowPage is an int property defaulting to 0, so it matches OUTAGE_MAP unless set
        /// otherwise.
        /// </summary>
        public const int OUTAGE_MAP = 0;
        string webUrl;
        public SwipeRefreshLayout SwipeContainer;
        bool isFromDashboard;

        ICallbackHelper caller;
        public static FragOutageMap NewInstance()
        {
            var fragment = new FragOutageMap { Arguments = new Bundle() };

            return fragment;
        }

        public int ShowPage { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_outage_map, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // NewInstance supplies an empty Bundle, so this reads false unless the creator adds
            // the flag.
            isFromDashboard = Arguments.GetBoolean("isFromDashboard");

            if (ShowPage == OUTAGE_MAP)
            {
                view.FindViewById<TextView>(Resource.Id.tvSubCategoryTitle).Text = Activity.Resources.GetString(Resource.String.Report_An_Outage);
                webUrl = "https://outagemap.utility.example/outageviewer/?from=nativeapp";
            }

            view.FindViewById<ImageView>(Resource.Id.ivClose).Click += CloseCurrentFrag_Click;

            webView = view.FindViewById<WebView>(Resource.Id.webView);

            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            SwipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeContainer);

            // Pull-to-refresh is disabled; the spinner is driven only from code.
            SwipeContainer.Enabled = false;
            LoadWebViewData();
        }

        private void LoadWebViewData()
        {
            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            // With the cache cleared and caching disabled, each open fetches the page fresh.
            webView.ClearCache(true);
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.Settings.SetAppCacheEnabled(false);
            webView.SetWebViewClient(new WebViewClientClass(SwipeContainer));

            if (IsOnline(Activity))
            {
                // WebViewClientClass.OnPageFinished switches this spinner off again.
                SwipeContainer.Refreshing = true;
                webView.LoadUrl(webUrl);
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                SwipeContainer.Refreshing = false;
            }
        }

        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // The caller is notified only when the fragment was opened from the dashboard and
            // SetCaller ran; the back stack is popped either way.
            if (isFromDashboard && caller != null)
            {
                caller.InvokeCallerBack();
            }
            FragmentManager.PopBackStack();
        }

        public void SetCaller(ICallbackHelper callerObj)
        {
            this.caller = callerObj;
        }
    }

    public class WebViewClientClass : WebViewClient
    {
        SwipeRefreshLayout SwipeContainer;

        public WebViewClientClass(SwipeRefreshLayout SwipeContainer)
        {
            this.SwipeContainer = SwipeContainer;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            SwipeContainer.Refreshing = false;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // Returning true after loading in the same view keeps links inside this WebView.
            view.LoadUrl(url);
            return true;
        }
    }
}
