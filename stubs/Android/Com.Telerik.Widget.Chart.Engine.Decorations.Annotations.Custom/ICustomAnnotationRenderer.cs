// Stand-in for Telerik's custom annotation renderer contract.
using Com.Telerik.Android.Common.Math;

namespace Com.Telerik.Widget.Chart.Engine.Decorations.Annotations.Custom
{
    public interface ICustomAnnotationRenderer
    {
        RadSize MeasureContent(Java.Lang.Object content);
        void Render(Java.Lang.Object content, RadRect layoutSlot, global::Android.Graphics.Canvas canvas, global::Android.Graphics.Paint paint);
    }
}
