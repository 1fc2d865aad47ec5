// Stand-in for MAUI Essentials' application model: the main thread (through the device's main loop),
// Launcher and Browser (the URL or file is recorded in Device.OpenedUrls), AppInfo.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Garmenix.Stubs;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        public static bool IsMainThread => Device.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Device.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread) { action(); return Task.CompletedTask; }
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.Post(() =>
            {
                try { action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> action)
        {
            if (IsMainThread) return action();
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.Post(async () =>
            {
                try { await action(); done.SetResult(true); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }

    public class OpenFileRequest
    {
        public OpenFileRequest() { }
        public OpenFileRequest(string title, ReadOnlyFile file) { Title = title; File = file; }
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> OpenAsync(string uri) => Open(uri);
        public static Task<bool> OpenAsync(Uri uri) => Open(uri?.ToString());

        public static Task<bool> OpenAsync(OpenFileRequest request)
        {
            var path = request?.File?.FullPath ?? throw new ArgumentNullException(nameof(request), "OpenFileRequest.File is not set");
            return Open(new Uri(Path.GetFullPath(path)).AbsoluteUri);
        }

        static Task<bool> Open(string url)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentNullException(nameof(url));
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(url);
            return Task.FromResult(true);
        }
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri)
        {
            if (string.IsNullOrEmpty(uri)) throw new ArgumentNullException(nameof(uri));
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(uri);
            return Task.FromResult(true);
        }

        public static Task<bool> OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
    }

    /// <summary>The app's identity as its AndroidManifest.xml (in Device.AppDir) states it.</summary>
    public static class AppInfo
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static string PackageName => Manifest()?.Attribute("package")?.Value ?? "";
        public static string VersionString => Manifest()?.Attribute(AndroidNs + "versionName")?.Value ?? "1.0";
        public static string BuildString => Manifest()?.Attribute(AndroidNs + "versionCode")?.Value ?? "1";
        public static Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(1, 0);
        public static string Name => Manifest()?.Element("application")?.Attribute(AndroidNs + "label")?.Value ?? PackageName;

        static XElement Manifest()
        {
            var path = Path.Combine(Device.AppDir, "AndroidManifest.xml");
            return File.Exists(path) ? XDocument.Load(path).Root : null;
        }
    }
}
