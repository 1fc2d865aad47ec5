// Stand-in for android.webkit: a WebView records the URLs it is asked to load and runs its client's page callbacks;
// on the bundled pdf.js viewer page it shows the text of the PDF file named in the URL.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Garmenix.Stubs;

namespace Android.Webkit
{
    public enum CacheModes { NoCache = 2 }
    public enum MixedContentHandling { AlwaysAllow = 0 }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public CacheModes CacheMode { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public bool SupportZoom() => zoom;
        public void SetAppCacheEnabled(bool flag) { }
        public void SetSupportMultipleWindows(bool support) { }
        bool zoom = true;
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : AbsoluteLayout
    {
        WebViewClient client;
        IDownloadListener downloadListener;
        int loads;

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        /// <summary>HTML handed over with LoadData.</summary>
        public string Data { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetDownloadListener(IDownloadListener listener) => downloadListener = listener;

        /// <summary>Records the URL (WebView.Url, Device.OpenedUrls); the page callbacks follow on the main thread.</summary>
        public void LoadUrl(string url)
        {
            loads++;
            var mimeType = DownloadType(url);
            if (downloadListener != null && mimeType != null)
            {
                var listener = downloadListener;
                Device.Post(() => listener.OnDownloadStart(url, "", "attachment", mimeType, 0));
                return;
            }
            Url = url;
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(url);
            PageLoad(url);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            Data = data;
            PageLoad("data:" + mimeType);
        }

        public void Reload() { if (Url != null) PageLoad(Url); }
        public void ClearCache(bool includeDiskFiles) { }

        void PageLoad(string url)
        {
            var c = client;
            if (c == null) return;
            Device.Post(() =>
            {
                c.OnPageStarted(this, url, null);
                c.OnPageFinished(this, url);
            });
        }

        /// <summary>
        /// The type of a URL the browser would hand to the download listener rather than show: a
        /// data: URL, or a file other than a web page.
        /// </summary>
        static string DownloadType(string url)
        {
            if (url.StartsWith("data:", StringComparison.Ordinal))
            {
                return url.Substring(5).Split(';', ',')[0];
            }
            var path = Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : "";
            return System.IO.Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".pdf" => "application/pdf",
                ".csv" => "text/csv",
                ".xml" => "text/xml",
                ".zip" => "application/zip",
                _ => null,
            };
        }

        /// <summary>A tap on a link in the page: the client may take it, else the page loads.</summary>
        internal void FollowLink(string url)
        {
            var before = loads;
            // A client that loads the URL itself while letting the navigation go on leads to one load.
            if (client != null && client.ShouldOverrideUrlLoading(this, new Request(url)) || loads != before) return;
            LoadUrl(url);
        }

        sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(string url) { Url = Android.Net.Uri.Parse(url); }
            public Android.Net.Uri Url { get; }
        }

        protected internal override string Describe() => Url != null ? "url=" + Url + ViewerText(Url) : Data != null ? "html" : "";

        /// <summary>What the bundled pdf.js viewer shows for its file= document: the strings the PDF's plain content streams draw.</summary>
        static string ViewerText(string url)
        {
            var at = url.IndexOf("viewer.html?file=", StringComparison.Ordinal);
            if (at < 0) return "";
            var path = Uri.UnescapeDataString(url.Substring(at + 17).Split('#', '&')[0]);
            if (!File.Exists(path)) return " (no file " + path + ")";
            var pdf = Encoding.Latin1.GetString(File.ReadAllBytes(path));
            var lines = Regex.Matches(pdf, @"\(((?:\\.|[^\\)])*)\)\s*Tj").Select(m => Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1"));
            return " pdf=\"" + string.Join(" | ", lines) + "\"";
        }
    }
}
