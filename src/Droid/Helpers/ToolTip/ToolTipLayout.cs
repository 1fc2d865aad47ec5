/*
 * Overlay layout that holds the tooltips added to it and, on every layout pass, places each
 * tooltip view and its pointer next to the tooltip's anchor. The anchor's screen position minus
 * this layout's own screen position gives coordinates local to the layout. These are then shifted
 * by gravity so the tooltip sits above, below, left or right of the anchor. Dismissing empties
 * mToolTips, after which OnLayout moves no tooltip.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Garmenix.Com.Droid.Helpers.ToolTip
{
    public class ToolTipLayout : RelativeLayout
    {
        private List<Garmenix.Com.Droid.Helpers.ToolTip.ToolTip> mToolTips = new List<ToolTip>();
        private Dictionary<ToolTip, Java.Lang.Float> mFinalPositions = new
        Dictionary<ToolTip, Java.Lang.Float>();
        private ToolTip mToolTip;
        private View mToolTipView;
        private bool mDimensionsKnown;
        private int mTargetX;
        private int mTargetY;
        private WeakReference<View> mAnchorView;
        /// <summary>
        /// Public flag that the touch-to-dismiss handlers reset to false.
        /// </summary>
        public bool toolTipShowing = false;
        private bool mShouldRemoveObserver;
        /// <summary>
        /// Shared by all tooltips and kept across layout passes: once set to a non-zero value, they
        /// are reused instead of recomputed.
        /// </summary>
        private float pointerX = 0;
        private float pointerZ = 0;

        public ToolTipLayout(Context context) : base(context)
        {
        }

        public ToolTipLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ToolTipLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }


        public void Dismiss()
        {
            Dismiss(true);
        }

        /// <summary>
        /// The animated path fades each child to alpha 0 but leaves it attached; only the
        /// non-animated path removes the children.
        /// </summary>
        public void Dismiss(bool animate)
        {

            mToolTips.Clear();

            if (animate)
            {
                List<View> views = new List<View>();
                List<Animator> animators = new List<Animator>();
                for (var i = 0; i <ChildCount; i++)
                {
                    animators.Add(ObjectAnimator.OfFloat(GetChildAt(i), "alpha", 0f));
                    views.Add(GetChildAt(i));
                }
                AnimatorSet set = new AnimatorSet();
                set.PlayTogether(animators);
                set.Start();
            }
            else
            {
                RemoveAllViews();
            }
        }


        public void AddTooltip(ToolTip tooltip)
        {
            AddTooltip(tooltip, true);
        }

        public void AddTooltip(ToolTip tooltip, bool animate)
        {
            mToolTips.Add(tooltip);

            View v = tooltip.getView();

            // Taps on both the whole tooltip view and its inner tooltipcontent TextView dismiss
            // the tooltip. The content must contain a TextView with that id, or the lookup returns
            // null and subscribing throws.
            if(tooltip.isDismissOnTouch())
            {
                v.Click += (a, b) => {
                    Dismiss(false);
                   toolTipShowing = false;
                };

                var insidedeTV = v.FindViewById<TextView>(Resource.Id.tooltipcontent);
                insidedeTV.Click+= (sender1, e1) => {
                    Dismiss(false);
                    toolTipShowing = false;
                };

            }

            
            AddView(v);

            // Tooltips are positioned in OnLayout, so a layout pass is needed to place the new
            // view.
            RequestLayout();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            int[] screenPos1 = new int[2];
            GetLocationOnScreen(screenPos1);
            foreach (var tootltip in mToolTips)
            {
                
                int[] screenPos = new int[2];
                if (tootltip.getAnchorView() != null)
                {
                    tootltip.getAnchorView().GetLocationOnScreen(screenPos);
                }
                else
                {
                    // With no anchor, the reference point is half of this layout's own screen
                    // offset.
                    screenPos[0] = screenPos1[0] / 2;
                    screenPos[1] = screenPos1[1] / 2;
                }

                int x = screenPos[0] - screenPos1[0];
                int y = screenPos[1] - screenPos1[1];

                // Vertical gravity is checked first. Top lifts the tooltip by its own height so
                // its bottom meets the anchor's top, and Bottom moves it down by the anchor's
                // height. Left and Right shifts apply only when neither Top nor Bottom is set.
                if (((int)tootltip.getGravity() & (int)GravityFlags.VerticalGravityMask) == (int)GravityFlags.Top)
                {
                    y -= tootltip.getView().Height;
                }
                else if (((int)tootltip.getGravity() & (int)GravityFlags.VerticalGravityMask) == (int)GravityFlags.Bottom)
                {
                    if (tootltip.getAnchorView() != null)
                    {
                        y += tootltip.getAnchorView().Height;
                    }
                }
                else if (((int)tootltip.getGravity() & (int)GravityFlags.HorizontalGravityMask) == (int)GravityFlags.Left)
                {
                    x -= tootltip.getView().Width;
                }
                else if (((int)tootltip.getGravity() & (int)GravityFlags.HorizontalGravityMask) == (int)GravityFlags.Right)
                {
                    if (tootltip.getAnchorView() != null)
                    {
                        x += tootltip.getAnchorView().Width;
                    }
                }

                ToolTipPointerView pointerView = tootltip.getPointerView();

                // For vertical gravity only the tooltip's Y is set, and the pointer is slid toward
                // the anchor's horizontal centre. Both branches read the anchor's size, so
                // tooltips placed here need an anchor.
                if (Gravity.IsVertical(tootltip.getGravity()))
                {
                    x += tootltip.getAnchorView().Width / 2;
                    pointerView.SetX(x - screenPos1[0] - pointerView.Width / 2);
                    tootltip.getView().SetY(y);
                }
                else
                {
                    // Centres the tooltip on the anchor vertically: with an anchor height of 40
                    // and a tooltip height of 100, y moves by 20 - 50 = -30.
                    y += ((tootltip.getAnchorView().Height / 2) - (tootltip.getView().Height / 2));
                    tootltip.getView().SetY(y);
                    tootltip.getView().SetX(x);
                    tootltip.getPointerView().SetY((tootltip.getView().Height / 2) - (tootltip.getPointerView().Height / 2));

                    // Right gravity pins the pointer at x 20. Otherwise the first pass takes the
                    // pointer's current x minus 10, and later passes reuse that value.
                    if (((int)tootltip.getGravity() & (int)GravityFlags.HorizontalGravityMask) == (int)GravityFlags.Right)
                    {
                        pointerX = 20;
                    }
                    if (pointerX == 0)
                    {
                        pointerX = tootltip.getPointerView().GetX() - 10;
                    }
                    tootltip.getPointerView().SetX(pointerX);

                    // Raises the pointer 15 above its first measured Z; this value is computed
                    // only once.
                    if (pointerZ == 0)
                    {
                        pointerZ = tootltip.getPointerView().GetZ() + 15;
                    }
                    tootltip.getPointerView().SetZ(pointerZ);
                }
            }
        }



        public override bool OnTouchEvent(MotionEvent e)
        {
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Moves a pointer so its centre lines up with a screen coordinate along its gravity's
        /// axis. With the parent at screen x 100, position 250 and a 20-wide pointer, SetX(250 -
        /// 100 - 10) = 140.
        /// </summary>
        public void AlignPointer(View pointer, int position, GravityFlags gravity)
        {
            var parent = (View) pointer.Parent;
            int[] screenPos = new int[2];
            parent.GetLocationOnScreen(screenPos);

            if (Gravity.IsVertical(gravity))
            {
                pointer.SetX(position - screenPos[0] - pointer.Width / 2);
            }
            else
            {
                pointer.SetY(position - screenPos[1] - pointer.Height / 2);
            }
        }
    }
}
