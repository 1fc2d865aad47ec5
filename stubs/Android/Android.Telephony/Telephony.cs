// Stand-in for android.telephony (imported only).
namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object { }
}
