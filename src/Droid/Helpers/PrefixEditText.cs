/*
 * Text input that draws a fixed "$" before the typed text. On the first measure it widens the left
 * padding by the prefix's rendered width, so the text starts after the prefix. Each draw then
 * paints the prefix at the original left padding on the first line's baseline.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.TextField;

namespace Garmenix.Com.Droid.Helpers
{
	public class PrefixEditText : TextInputEditText
    {
        string mPrefix = "$";
        float mOriginalLeftPadding = -1;

        public PrefixEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PrefixEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        void CalculatePrefix()
        {
            // The -1 sentinel makes the widening happen once. Without it, each measure would add
            // the prefix width again.
            if (mOriginalLeftPadding == -1)
            {
                float[] widths = new float[mPrefix.Length];
                Paint.GetTextWidths(mPrefix, widths);
                float textWidth = 0;
                foreach (float w in widths)
                {
                    textWidth += w;
                }
                mOriginalLeftPadding = PaddingLeft;
                SetPadding((int)(textWidth + mOriginalLeftPadding), PaddingTop, PaddingRight, PaddingBottom);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            CalculatePrefix();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // GetLineBounds returns the first line's baseline, and x is the old padding, so the
            // prefix fills the added space.
            canvas.DrawText(mPrefix, mOriginalLeftPadding, GetLineBounds(0, null), Paint);
        }
    }
}
