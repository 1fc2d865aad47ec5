// Stand-in for android.widget layouts (LinearLayout, RelativeLayout, FrameLayout, scroll views) and simple views.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Layout containers and simple views that keep whatever values are set as properties. Each
    /// layout hands out its own LayoutParams type, and LinearLayout takes its orientation from an
    /// XML attribute.
    /// </summary>
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum LayoutRules { AlignParentLeft = 9, AlignParentRight = 11 }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Orientation Orientation { get; set; }

        internal override void ApplyAttributes(XmlAttributeSet attrs)
        {
            if (attrs.Android("orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public new class LayoutParams : MarginLayoutParams
        {
            readonly System.Collections.Generic.Dictionary<LayoutRules, int> rules = new System.Collections.Generic.Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Drawable { get; private set; }
        public void SetImageResource(int resId) => Drawable = Resources.GetDrawable(resId);
        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public void SetImageBitmap(Bitmap bm) => Drawable = new BitmapDrawable(Resources, bm);

        protected internal override string Describe() => Drawable is BitmapDrawable { Bitmap: Bitmap bm } && bm.DarkRuns() > 0 ? $"bitmap {bm.Width}x{bm.Height}, {bm.DarkRuns()} bars" : "";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CalendarView : FrameLayout
    {
        public CalendarView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Nothing in this stub raises DateChange, and its arguments have no way to carry a date,
        /// so handlers never run; on Android the event fires when the user picks a day.
        /// </summary>
        public event EventHandler<DateChangeEventArgs> DateChange;

        public class DateChangeEventArgs : EventArgs
        {
            public int Year { get; }
            public int Month { get; }
            public int DayOfMonth { get; }
        }
    }
}

namespace Android.Views
{
}
