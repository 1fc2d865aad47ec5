// Stand-in for androidx.biometric.BiometricManager: the emulated phone has a sensor with an enrolled finger.
using Android.Content;

namespace AndroidX.Biometric
{
    public class BiometricManager : Java.Lang.Object
    {
        public const int BiometricSuccess = 0;
        public const int BiometricErrorHwUnavailable = 1;
        public const int BiometricErrorNoneEnrolled = 11;
        public const int BiometricErrorNoHardware = 12;

        BiometricManager() { }

        public static BiometricManager From(Context context) => new BiometricManager();

        public int CanAuthenticate() => BiometricSuccess;
    }
}
