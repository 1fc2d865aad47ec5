// Stand-in for the smaller android.view types: tree observer, motion events, gravity, window, menu items.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Garmenix.Stubs;

namespace Android.Views
{
    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> layoutListeners = new List<IOnGlobalLayoutListener>();
        readonly List<IOnScrollChangedListener> scrollListeners = new List<IOnScrollChangedListener>();

        /// <summary>Registers a listener; the next layout pass (queued on the main thread) calls it.</summary>
        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            layoutListeners.Add(listener);
            // The listener is called once, on the next posted turn, if it is still registered;
            // Android calls it on every global layout until it is removed.
            Device.Post(() => { if (layoutListeners.Contains(listener)) listener.OnGlobalLayout(); });
        }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => layoutListeners.Remove(listener);
        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener listener) => layoutListeners.Remove(listener);
        /// <summary>
        /// Scroll listeners are stored but never called here.
        /// </summary>
        public void AddOnScrollChangedListener(IOnScrollChangedListener listener) => scrollListeners.Add(listener);

        public interface IOnGlobalLayoutListener { void OnGlobalLayout(); }
        public interface IOnScrollChangedListener { void OnScrollChanged(); }
    }

    public abstract class InputEvent : Java.Lang.Object { }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public sealed class MotionEvent : InputEvent
    {
        internal MotionEvent(MotionEventActions action, float x = 0, float y = 0) { Action = action; x_ = x; y_ = y; }
        readonly float x_, y_;
        public MotionEventActions Action { get; }
        public float GetX() => x_;
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3, Right = 5, HorizontalGravityMask = 7,
        Top = 48, Bottom = 80, VerticalGravityMask = 112, Center = 17,
    }

    public static class Gravity
    {
        public static bool IsVertical(GravityFlags gravity) => gravity > 0 && (gravity & GravityFlags.VerticalGravityMask) != 0;
        public static bool IsHorizontal(GravityFlags gravity) => gravity > 0 && ((int)gravity & 0x800007) != 0;
    }

    public enum TextAlignment { Center = 4 }

    [Flags]
    public enum SoftInput { AdjustPan = 32 }

    [Flags]
    public enum WindowManagerFlags { TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = int.MinValue }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public float ScreenBrightness { get; set; } = -1f;
        public WindowManagerFlags Flags { get; set; }
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width; Height = o.Height; ScreenBrightness = o.ScreenBrightness; Flags = o.Flags;
            // Always returns 0; Android returns a bitmask of the fields that changed.
            return 0;
        }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Color StatusBarColor { get; private set; }
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
        protected ContextThemeWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public int ThemeResId { get; }
    }
}
