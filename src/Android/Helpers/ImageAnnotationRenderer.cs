/*
 * Draws a bitmap as a custom chart annotation. MeasureContent reports the bitmap's pixel size, and
 * Render centers the bitmap horizontally on the slot's X. For example, an X of 100 with a slot
 * width of 40 gives a left edge of 80. Null content measures as empty and draws nothing.
 */
using Android.Graphics;

namespace Garmenix.Com.Droid.Helpers;

public class ImageAnnotationRenderer : Java.Lang.Object, global::Com.Telerik.Widget.Chart.Engine.Decorations.Annotations.Custom.ICustomAnnotationRenderer
{
    public global::Com.Telerik.Android.Common.Math.RadSize MeasureContent(Java.Lang.Object content)
    {
        if (content == null)
        {
            return global::Com.Telerik.Android.Common.Math.RadSize.Empty;
        }

        var image = (Bitmap)content;
        var size = new global::Com.Telerik.Android.Common.Math.RadSize(image.Width, image.Height);
        return size;
    }
    public void Render(Java.Lang.Object content, global::Com.Telerik.Android.Common.Math.RadRect layoutSlot, Canvas canvas, Paint paint)
    {
        if (content == null)
        {
            return;
        }

        var image = (Bitmap)content;
        // When the flag is set, the image hangs down from the slot's Y. Otherwise its bottom edge
        // sits on Y, so a Y of 200 with a 30-pixel image puts the top at 170.
        if (Session.IsUpwardImage)
        {
            canvas.DrawBitmap(image, (float)(layoutSlot.GetX() - layoutSlot.Width / 2), (float)layoutSlot.GetY(), paint);
        }

        else
        {
            canvas.DrawBitmap(image, (float)(layoutSlot.GetX() - (layoutSlot.Width / 2)), (float)layoutSlot.GetY() - image.Height, paint);
        }

    }
}
