// Stand-in for androidx.core: ContextCompat/ResourcesCompat over the app's resources; view/widget helpers.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Helpers that forward to the context's resources and its permission check.
    /// </summary>
    public class ContextCompat : Java.Lang.Object
    {
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// Any id gives the default typeface here; Android loads the font the id names.
        /// </summary>
        public static Typeface GetFont(Context context, int id) => Typeface.Default;
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Widget.FrameLayout
    {
        public NestedScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.App
{
    public class ComponentActivity : Android.App.Activity
    {
        public ComponentActivity() { }
    }

    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
    }
}
