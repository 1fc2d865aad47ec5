/*
 * Draws a tooltip's triangular pointer, aimed according to its gravity. The same path is drawn
 * twice: first with the 17-wide outline paint, then filled with the tooltip colour. The fill
 * covers the inner half of the stroke, so the outline shows only as a fringe around the triangle.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Garmenix.Com.Droid.Helpers.ToolTip
{
    public class ToolTipPointerView : View
    {
        private Paint mPaint;
        private Paint paint;
        private GravityFlags mGravity;


        public ToolTipPointerView(Context context, Color color, GravityFlags gravity) : base(context)
        {
            mGravity = gravity;
            mPaint = new Paint(PaintFlags.AntiAlias);
            mPaint.Color = color;
            mPaint.AntiAlias = true;
            mPaint.StrokeWidth = 16;
            mPaint.SetStyle(Paint.Style.Fill);

            paint = new Paint();
            paint.Color = Color.ParseColor("#74D1D1D1");
            paint.AntiAlias = true;
            paint.StrokeWidth = 17;
            paint.SetStyle(Paint.Style.Stroke);
        }


        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            int width = Width;
           
            int height = Height;

            // The triangle leaves a 15-pixel strip unused: a 45-pixel-wide view draws a 30-wide
            // triangle with its middle point at x 15.
            int halfWidth = (Width - 15) / 2;
            Android.Graphics.Path path = new Android.Graphics.Path();
            width = Width-15;
            // 0x70 isolates the vertical gravity bits. Top draws the apex at the bottom edge,
            // pointing down at an anchor below the tooltip; Bottom draws it at the top edge.
            if ((0x70 & (int)mGravity) == (int)GravityFlags.Top) { // top
                path.MoveTo(0, 0);
                path.LineTo(halfWidth, height);
                path.LineTo(width, 0);

                path.LineTo(0, 0);
            }
            else if ((0x70 & (int)mGravity) == (int)GravityFlags.Bottom)
            { // bottom
                path.MoveTo(0, height);
                path.LineTo(halfWidth, 0);
                path.LineTo(width, height);
                path.LineTo(0, height);
            }
            else if ((0x3 & (int)mGravity) == (int)GravityFlags.Left)
            { // left
                path.MoveTo(0, 0);
                path.LineTo(width, height / 2);
                path.LineTo(0, height);
                path.LineTo(0, 0);
            }
            else if ((0x5 & (int)mGravity) == (int)GravityFlags.Right)
            { // right
                // Right gravity uses the full width and puts the apex at x 15 on the left,
                // pointing back at an anchor to the left.
                width = Width;
                path.MoveTo(width, 0);
                path.LineTo(15, height / 2);
                path.LineTo(width, height);
                path.LineTo(width, 0);
            }

            canvas.DrawPath(path, paint);
            canvas.DrawPath(path, mPaint);
        }
    }
}
