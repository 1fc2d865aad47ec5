/*
 * A ViewPager that returns false from both touch overrides, so it never intercepts or handles
 * touches and pages change only through code.
 */
using Android.Content;
using Android.Util;
using Android.Views;

namespace Garmenix.Com.Droid.Helpers
{
    public class NonSwipeableViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        private bool disable;
        public NonSwipeableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NonSwipeableViewPager(Context context) : base(context)
        {
        }

        /// <summary>
        /// Returning false lets child views still receive their own touches.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent? ev)
        {
            return false;
        }

        public override bool OnTouchEvent(MotionEvent? e)
        {
            return false;
        }

        public void disableScroll(bool disable)
        {
            this.disable = disable;
        }
    }
}
