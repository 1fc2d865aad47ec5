// Stand-in for android.view.View: keeps id, visibility, enabled, tag, focus and listeners; no drawing.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Garmenix.Stubs;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        static View focused;
        Dictionary<int, Java.Lang.Object> keyedTags;
        IOnClickListener clickListener;
        EventHandler click;
        IOnTouchListener touchListener;
        ViewTreeObserver treeObserver;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { AttributeSet = attrs; }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        public View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Context = Android.App.Application.Context; }

        /// <summary>The attributes this view was inflated with (null when made in code).</summary>
        internal IAttributeSet AttributeSet { get; }

        public Context Context { get; internal set; }
        public Resources Resources => Resources.Current;
        public virtual int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public string TransitionName { get; set; }
        public IViewParent Parent { get; internal set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public float Elevation { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        /// <summary>
        /// Width and Height come from the layout params, so match-parent, wrap-content or no params
        /// give 0; on Android they are the laid-out size (right minus left).
        /// </summary>
        public int Width => LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0;
        public int Height => LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        /// <summary>
        /// Each read builds a new Binder; on Android a view gives null until attached to a window
        /// and one shared token after that.
        /// </summary>
        public IBinder WindowToken => new Binder();
        public bool HasOnClickListeners => click != null || clickListener != null;
        public bool IsFocused => focused == this;
        public bool HasFocus => focused != null && (focused == this || focused.IsInside(this));
        public ViewTreeObserver ViewTreeObserver => treeObserver ??= new ViewTreeObserver();

        /// <summary>Wiring a click makes the view clickable, as on Android.</summary>
        public event EventHandler Click { add { click += value; Clickable = true; } remove => click -= value; }
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public View FindViewById(int id) => FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => id == Id && id != NoId ? this : null;

        public void SetOnClickListener(IOnClickListener listener) { clickListener = listener; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        /// <summary>Fires Click and the click listener, as a tap does.</summary>
        public virtual bool PerformClick()
        {
            bool handled = false;
            if (click != null) { click(this, EventArgs.Empty); handled = true; }
            if (clickListener != null) { clickListener.OnClick(this); handled = true; }
            return handled;
        }

        /// <summary>Whether a finger's touch stops at this view; otherwise it reaches the parent, as on Android.</summary>
        internal virtual bool TakesTouch => Clickable || touchListener != null || Touch != null;

        /// <summary>A finger tap: touch listeners and Touch see Down/Up, then the click runs unless handled or the view is not clickable. A disabled view ignores it.</summary>
        internal virtual void Tap()
        {
            if (!Enabled) return;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var ev = new MotionEvent(action);
                if (touchListener != null && touchListener.OnTouch(this, ev)) return;
                if (Touch != null)
                {
                    var args = new TouchEventArgs(true, ev);
                    Touch(this, args);
                    if (args.Handled) return;
                }
            }
            if (Clickable) PerformClick();
        }

        /// <summary>
        /// Returns true and takes focus whatever Focusable or Visibility say, and one static field
        /// holds focus for all views; Android returns false for a view that cannot take focus.
        /// </summary>
        public bool RequestFocus()
        {
            if (focused == this) return true;
            var old = focused;
            focused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public void ClearFocus()
        {
            if (focused != this) return;
            focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        internal bool IsInside(View ancestor)
        {
            for (var p = Parent as View; p != null; p = p.Parent as View)
                if (p == ancestor) return true;
            return false;
        }

        public Java.Lang.Object GetTag(int key) => keyedTags != null && keyedTags.TryGetValue(key, out var v) ? v : null;
        public void SetTag(int key, Java.Lang.Object tag) => (keyedTags ??= new Dictionary<int, Java.Lang.Object>())[key] = tag;

        public virtual void SetBackgroundResource(int resid) => Background = Resources.GetDrawable(resid);
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetPaddingRelative(int start, int top, int end, int bottom) => SetPadding(start, top, end, bottom);
        /// <summary>
        /// Does nothing here; nothing is laid out again, unlike Android.
        /// </summary>
        public void RequestLayout() { }
        public void RefreshDrawableState() { }
        public void SetX(float x) { x_ = x; }
        public void SetY(float y) { y_ = y; }
        public void SetZ(float z) { z_ = z; }
        float x_, y_, z_;
        public float GetX() => x_;
        public float GetZ() => z_;
        /// <summary>
        /// Reports only the values given to SetX and SetY, with no parent offsets or scroll, unlike
        /// Android's position on screen.
        /// </summary>
        public void GetLocationOnScreen(int[] location) { if (location?.Length >= 2) { location[0] = (int)x_; location[1] = (int)y_; } }
        public void BuildDrawingCache() { }
        public void BuildDrawingCache(bool autoScale) { }
        /// <summary>
        /// Returns a new blank bitmap on each call without drawing the view; on Android it holds
        /// the view's rendered pixels.
        /// </summary>
        public Bitmap GetDrawingCache(bool autoScale) => Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Bitmap.Config.Argb8888);
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { MeasuredWidth = measuredWidth; MeasuredHeight = measuredHeight; }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>Extra state the screen dump shows for this view (charts list series and points).</summary>
        protected internal virtual string Describe() => "";

        /// <summary>Text the screen dump shows for this view, null when it has none.</summary>
        internal virtual string ScreenText => null;

        /// <summary>Children the host walks (ViewGroup children).</summary>
        internal virtual IReadOnlyList<View> ChildViews => Array.Empty<View>();

        internal void FinishInflate() => OnFinishInflate();
        protected virtual void OnFinishInflate() { }

        /// <summary>Called after inflation with this element's attributes.</summary>
        internal virtual void ApplyAttributes(XmlAttributeSet attrs) { }

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
        }
    }

    /// <summary>
    /// Only AtMost exists here; Android also defines Exactly and Unspecified.
    /// </summary>
    public enum MeasureSpecMode { AtMost = -2147483648 }

    public interface IViewParent { }
    public interface IViewManager { }
}
