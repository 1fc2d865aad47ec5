// Stand-in for android.net: Uri wraps a string; connectivity follows Device.Online.
using Garmenix.Stubs;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        sealed class StringUri : Uri
        {
            readonly string value;
            public StringUri(string value) { this.value = value; }
            public override string ToString() => value;
        }

        public static Uri Parse(string uriString) => new StringUri(uriString);
        /// <summary>
        /// The path goes in unescaped; Android percent-encodes it, so a space becomes %20.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new StringUri("file://" + file.AbsolutePath);
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>Null while the device is offline.</summary>
        public NetworkInfo ActiveNetworkInfo => Device.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => Device.Online;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
    }
}
