// Stand-in for MAUI Essentials' application model: the main thread (through the device's main loop),
// Launcher (the URL or file is recorded in Device.OpenedUrls).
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
    }

    public class OpenFileRequest
    {
        public OpenFileRequest() { }
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> OpenAsync(Uri uri) => Open(uri?.ToString());

        public static Task<bool> OpenAsync(OpenFileRequest request)
        {
            var path = request?.File?.FullPath ?? throw new ArgumentNullException(nameof(request), "OpenFileRequest.File is not set");
            return Open(new Uri(Path.GetFullPath(path)).AbsoluteUri);
        }

        static Task<bool> Open(string url)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentNullException(nameof(url));
            // Nothing is opened here: the URL is only recorded and true returned, whereas MAUI's
            // Launcher hands it to the system.
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(url);
            return Task.FromResult(true);
        }
    }
}
