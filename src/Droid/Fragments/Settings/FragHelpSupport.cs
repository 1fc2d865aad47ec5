/*
 * Shows either the help-and-support page or the contact-us page in a WebView, picking one by the
 * isContactUs flag in Arguments. OnViewCreated reads the flags, sets the title and WebView
 * settings, then calls ReloadWebViewData, which pull-to-refresh also calls. ReloadWebViewData
 * turns the spinner on, and WebViewClientClass turns it off when a page finishes.
 * WebViewClientClass also sends tel: links to the dialer and non-web links to an outside handler.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Newtonsoft.Json;

namespace Garmenix.Com.Droid.Fragments.Settings;

public class FragHelpSupport : BaseFragment
{
    WebView wvHelpSupport;
    TextView tvError;
    public SwipeRefreshLayout SwipeContainer;

    bool isContactUs;
    bool isFromDashboard;
    ICallbackHelper caller;

    /// <summary>
    /// Arguments starts as an empty bundle, so callers put isContactUs and isFromDashboard into it
    /// before the fragment is shown; a missing key reads as false, which selects the help page and
    /// skips the dashboard callback.
    /// </summary>
    public static FragHelpSupport NewInstance()
    {
        return new FragHelpSupport { Arguments = new Bundle() };
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.frag_web_help_support, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        isContactUs = Arguments.GetBoolean("isContactUs");
        isFromDashboard = Arguments.GetBoolean("isFromDashboard");
        view.FindViewById<TextView>(Resource.Id.tv_PageTitle).Text = isContactUs ? DataDictionary.GetShortSiteCoreDescription("SETT_CONTACTUS_TITLE") : Resources.GetString(Resource.String.settings_help_support);

        view.FindViewById<ImageView>(Resource.Id.img_back).Click += CloseCurrentFrag_Click;

        wvHelpSupport = view.FindViewById<WebView>(Resource.Id.wvHelpSupport);
        tvError = view.FindViewById<TextView>(Resource.Id.tvError);
        SwipeContainer = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);

        // SdkInt is cast to int and compared with API level 21; below that level the mixed-content
        // setting keeps the WebView default.
        if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
        {
            wvHelpSupport.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow; //For Android Version > Lolipop, if Webpage is using HTTP then it is not gonna display
        }

        wvHelpSupport.Settings.JavaScriptEnabled = true;
        wvHelpSupport.Settings.DomStorageEnabled = true; // i.e for the helpdesk screen after login in Zendesk help center thr is an delay and the content is not displayed. Using DOM any contents created using javascript can be cached and reused.

        ReloadWebViewData();

        SwipeContainer.Refresh += ReloadWebViewContent;
    }

    void ReloadWebViewData()
    {
        // A new client is attached on every reload, each bound to the same SwipeContainer, so any
        // finished page clears the spinner.
        wvHelpSupport.SetWebViewClient(new WebViewClientClass(SwipeContainer));

        if (IsOnline(Activity))
        {
            SwipeContainer.Refreshing = true;
            if (isContactUs)
            {
                wvHelpSupport.LoadUrl(AppSettings.SitecoreBaseURL + AppSettings.ContactUs);
            }
            else
            {
                wvHelpSupport.LoadUrl(AppSettings.HELP_SUPPORT_LINK);
            }
        }
        else
        {
            // Offline, no load starts, so OnPageFinished will not run; the spinner has to be
            // stopped here instead.
            ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            SwipeContainer.Refreshing = false;
        }
    }

    void ReloadWebViewContent(object sender, EventArgs e)
    {
        ReloadWebViewData();
    }

    void CloseCurrentFrag_Click(object sender, EventArgs e)
    {
        // The dashboard callback runs only when the flag from Arguments is set and SetCaller
        // supplied a caller; the fragment is popped from the back stack either way.
        if (isFromDashboard && caller != null)
        {
            caller.InvokeCallerBack();
        }
        FragmentManager.PopBackStack();
    }
    /// <summary>
    /// Must be called before the back button is tapped for the dashboard callback to run; passing
    /// null turns the callback off.
    /// </summary>
    public void SetCaller(ICallbackHelper callerObj)
    {
        caller = callerObj;
    }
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
        // Runs for every finished page, including pages reached by tapping links, so the spinner
        // never outlives a load.
        SwipeContainer.Refreshing = false;
    }
    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        string url = request.Url.ToString();
        if (url.StartsWith("tel:"))
        {
            // For tel:5551234 the text after the first colon, 5551234, goes to the dialer; the
            // reload keeps the WebView on its current page.
            Utils.PlacePhoneCall(url.Substring(url.IndexOf(':') + 1));
            view.Reload();
            return true;
        }
        // Schemes other than http and https go to an outside handler. Web links load in this same
        // WebView, and returning true marks the navigation as handled here.
        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
        {
            Utils.LaunchUrlInBrowser(new Uri(url));
            return true;
        }
        view.LoadUrl(url);
        return true;
    }
}
