// Stand-in for android.view.textservice (imported only).
namespace Android.TextServices
{
    public class TextServicesManager : Java.Lang.Object { }
}
