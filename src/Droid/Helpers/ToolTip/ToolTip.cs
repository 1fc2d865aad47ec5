/*
 * Describes a tooltip: its content view, anchor, gravity, colour, pointer size and
 * touch-to-dismiss flag, collected through the nested Builder and fixed when Build runs. The
 * private constructor copies the builder's values, then calls makeView. makeView wraps the content
 * and a newly created triangular pointer in a LinearLayout whose orientation and child order
 * follow the gravity. ToolTipLayout later reads the built view, pointer, anchor and gravity back
 * through the getters to place them.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace Garmenix.Com.Droid.Helpers.ToolTip
{
    public class ToolTip
    {

        private View mAnchorView;
        private View mContentView;
        private ToolTipPointerView mPointerView;
        private GravityFlags mGravity;
        private Color mColor;
        private int mPointerSize;
        private bool mDismissOnTouch;
        private View mView;

        public View getView()
        {
            return mView;
        }

        public void setView(View view)
        {
            this.mView = view;
        }

        public View getAnchorView()
        {
            if (mAnchorView == null)
            {
                return null;
            }
            return mAnchorView;
        }

        public void setAnchorView(View anchorView)
        {
            this.mAnchorView = anchorView;
        }

        public View getContentView()
        {
            if (mContentView == null)
            {
                return null;
            }
            return mContentView;
        }

        public void setContentView(View view)
        {
            this.mContentView = view;
        }

        public ToolTipPointerView getPointerView()
        {
            return mPointerView;
        }

        public void setPointerView(ToolTipPointerView pointerView)
        {
            this.mPointerView = pointerView;
        }

        public GravityFlags getGravity()
        {
            return mGravity;
        }

        public void setGravity(GravityFlags gravity)
        {
            this.mGravity = gravity;
        }

        /// <summary>
        /// Returns the colour packed into one ARGB int through Color's int conversion.
        /// </summary>
        public int getColor()
        {
            return (int)mColor;
        }

        public void setColor(Color color)
        {
            this.mColor = color;
        }

        public int getPointerSize()
        {
            return mPointerSize;
        }

        public void setPointerSize(int pointerSize)
        {
            this.mPointerSize = pointerSize;
        }

        public bool isDismissOnTouch()
        {
            return mDismissOnTouch;
        }

        public void setDismissOnTouch(bool dismissOnTouch)
        {
            this.mDismissOnTouch = dismissOnTouch;
        }


        /// <summary>
        /// Builds the view tree and replaces mPointerView with a new pointer each time it runs, so
        /// callers must read the pointer after this call.
        /// </summary>
        public View makeView(Context context)
        {

            LinearLayout rootLayout = new LinearLayout(context);
            // With vertical gravity the root spans its parent's width, leaving room for the
            // pointer to be moved sideways above or below the anchor.
            if (Gravity.IsVertical(mGravity))
            {
                rootLayout.LayoutParameters = new ActionBar.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }

            mPointerView = new ToolTipPointerView(context, mColor, mGravity);
            // For horizontal gravity the pointer is 2 pointer sizes wide and 3 tall; otherwise 3
            // wide and 2 tall. With pointerSize 10 that gives 20 by 30 and 30 by 20 pixels.
            if (Gravity.IsHorizontal(mGravity))
            {
                mPointerView.LayoutParameters = new ActionBar.LayoutParams(mPointerSize * 2, mPointerSize * 3);
                rootLayout.Orientation = Orientation.Horizontal;
            }
            else
            {
                mPointerView.LayoutParameters = new ActionBar.LayoutParams(mPointerSize * 3, mPointerSize * 2);
                rootLayout.Orientation = Orientation.Vertical;
            }

            // Right or Bottom gravity puts the tooltip after the anchor, so the pointer is added
            // first and sits between anchor and content. Left or Top adds it after the content for
            // the same reason.
            if (((int)mGravity & (int)GravityFlags.Right) == (int)GravityFlags.Right ||
                ((int)mGravity & (int)GravityFlags.Bottom) == (int)GravityFlags.Bottom)
            {
                rootLayout.AddView(mPointerView);
            }

            rootLayout.AddView(mContentView);

            rootLayout.SetPadding(10, 10, 10, 10);
            rootLayout.SetPaddingRelative(10, 10, 10, 10);
            // Elevation and Z lift the tooltip above sibling views so it draws on top of them.
            rootLayout.Elevation = 100;
            rootLayout.SetZ((float)11);


            if (((int)mGravity & (int)GravityFlags.Left) == (int)GravityFlags.Left ||
                ((int)mGravity & (int)GravityFlags.Top) == (int)GravityFlags.Top)
            {
                rootLayout.AddView(mPointerView);
            }
            
            return rootLayout;
        }

        /// <summary>
        /// The setters run before makeView because makeView reads the gravity, colour, pointer size
        /// and content fields. makeView does not read dismissOnTouch, so setting it afterwards has
        /// no effect on the view.
        /// </summary>
        private ToolTip(Builder builder)
        {
            setContentView(builder.contentView);
            setGravity(builder.gravity);
            setColor(builder.color);
            setPointerSize(builder.pointerSize);
            setAnchorView(builder.anchor);
            setView(makeView(builder.context));
            setDismissOnTouch(builder.dismissOnTouch);
        }


        /// <summary>
        /// Fluent builder: each method stores one value and returns the same builder. Unset fields
        /// keep their defaults: null views, zero gravity, colour and pointer size, and false.
        /// </summary>
        public class Builder
        {
            public Context context;
            public View contentView;
            public View anchor;
            public GravityFlags gravity;
            public Color color;
            public int pointerSize;
            public bool dismissOnTouch;

            public Builder(Context context)
            {
                this.context = context;
            }

            public Builder ContentView(View v)
            {
                this.contentView = v;
                return this;
            }

            public Builder Gravity(GravityFlags gravity)
            {
                this.gravity = gravity;
                return this;
            }

            public Builder Color(Color color)
            {
                this.color = color;
                return this;
            }

            public Builder PointerSize(int size)
            {
                this.pointerSize = size;
                return this;
            }

            public Builder Anchor(View anchor)
            {
                this.anchor = anchor;
                return this;
            }

            public Builder DismissOnTouch(bool dismiss)
            {
                this.dismissOnTouch = dismiss;
                return this;
            }

            public ToolTip Build()
            {
                return new ToolTip(this);
            }
        }

    }
}
