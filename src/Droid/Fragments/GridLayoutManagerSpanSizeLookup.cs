/*
 * Adapts a delegate to GridLayoutManager.SpanSizeLookup, so each position's span size is whatever
 * the supplied function returns for it.
 */
using System;
using AndroidX.RecyclerView.Widget;

namespace Garmenix.Com.Droid.Fragments
{
    public class GridLayoutManagerSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private readonly Func<int, int> _getSpanSizeFunc;

        public GridLayoutManagerSpanSizeLookup(Func<int, int> getSpanSizeFunc)
        {
            _getSpanSizeFunc = getSpanSizeFunc;
        }

        public override int GetSpanSize(int position)
        {
            return _getSpanSizeFunc(position);
        }
    }
}
