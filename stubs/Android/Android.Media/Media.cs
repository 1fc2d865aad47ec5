// Stand-in for android.media.MediaScannerConnection (scanning is a no-op).
using Android.Content;

namespace Android.Media
{
    public class MediaScannerConnection : Java.Lang.Object
    {
        public static void ScanFile(Context context, string[] paths, string[] mimeTypes, Java.Lang.Object callback) { }
    }
}
