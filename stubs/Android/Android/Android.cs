// Stand-in for the Android root namespace: Manifest permission names and framework resource ids.

namespace Android
{
    /// <summary>
    /// Permission names and framework resource ids kept as constants for code that requests or
    /// compares them.
    /// </summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadMediaImages = "android.permission.READ_MEDIA_IMAGES";
            public const string ReadMediaVideo = "android.permission.READ_MEDIA_VIDEO";
            public const string UseFingerprint = "android.permission.USE_FINGERPRINT";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int Text1 = 16908308;
        }
    }
}
