using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using System;

namespace Garmenix.Com.Droid.Fragments
{
    public class NumberClickableSpan : ClickableSpan
    {
        /// <summary>
        /// Assigned by the caller; when it is null, taps on the span do nothing because OnClick
        /// uses a null-conditional invoke.
        /// </summary>
        public Action<View> Click;

        public override void OnClick(View widget)
        {
            Click?.Invoke(widget);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            // Base styling runs first so that the underline, text color and white background set
            // below override it.
            base.UpdateDrawState(ds);
            ds.UnderlineText = true;
            ds.Color = Color.ParseColor("#ED001D");
            ds.BgColor = (int)Color.White;
        }
    }
}
