// Stand-in for android.view.animation (imported only).
namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object { }
}
