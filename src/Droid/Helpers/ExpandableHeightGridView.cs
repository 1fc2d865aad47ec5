/*
 * A grid view that, while expanded, measures itself tall enough to lay out every row instead of
 * scrolling internally. OnMeasure replaces the height constraint with a large upper bound and
 * copies the resulting height into the layout parameters.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace Garmenix.Com.Droid.Helpers
{
	public class ExpandableHeightGridView : GridView
	{
		/// <summary>
		/// Starts true, so the expanded measuring path is taken by default.
		/// </summary>
		bool expanded = true;

		public ExpandableHeightGridView(Context context) : base(context) { }

		public ExpandableHeightGridView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public ExpandableHeightGridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

		public ExpandableHeightGridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

		protected ExpandableHeightGridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public bool isExpanded()
		{
			return expanded;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			if (isExpanded())
			{
				// AtMost with a very large size lets the grid grow to the full height of its
				// contents rather than to the height the parent offered.
				int expandSpec = MeasureSpec.MakeMeasureSpec(16777215, MeasureSpecMode.AtMost);
				base.OnMeasure(widthMeasureSpec, expandSpec);
				// Writing the measured height into the layout parameters makes later layout passes
				// use the full content height.
				this.LayoutParameters.Height = this.MeasuredHeight;
			}
			else
			{
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			}
		}
	}
}
