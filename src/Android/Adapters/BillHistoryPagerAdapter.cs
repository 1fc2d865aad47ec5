/*
 * Serves a fixed, caller-built list of fragments to a pager: the page count is the list size and
 * each position returns the fragment stored at that index, so the list order decides the page
 * order.
 */
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garmenix.Com.Droid.Adapters
{
    public class BillHistoryPagerAdapter : FragmentStatePagerAdapter
    {

        private List<Fragment> fragments;

        public BillHistoryPagerAdapter(FragmentManager fm, List<Fragment> fragments) : base(fm)
        {
            this.fragments = fragments;
        }

        public override int Count
        {
            get
            {
                return fragments.Count;
            }
        }

        public override Fragment GetItem(int position)
        {
            return fragments[position];
        }

    }

}
