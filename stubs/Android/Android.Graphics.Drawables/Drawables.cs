// Stand-in for android.graphics.drawable: drawables remember which resource or colour they stand for.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public string ResourceName { get; internal set; }
        public virtual int IntrinsicWidth => 48;
        public virtual int IntrinsicHeight => 48;
        public Drawable Current => this;
        public Rect Bounds { get; private set; } = new Rect();
        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public override string ToString() => ResourceName ?? base.ToString();
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }
        public void SetColor(int argb) => Color = new Color(argb);
    }
}
