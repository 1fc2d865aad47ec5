// Stand-in for android.view.accessibility (imported only).
namespace Android.Views.Accessibility
{
    public class AccessibilityManager : Java.Lang.Object { }
}
