// Stand-in for androidx.viewpager: pages come from the adapter (current page and its neighbours), the current one is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garmenix.Stubs;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        protected PagerAdapter() { }

        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.IllegalStateException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        bool populateQueued;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public int CurrentItem { get; private set; }
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) { adapter.Changed -= SchedulePopulate; DestroyAll(); }
                adapter = value;
                CurrentItem = 0;
                if (adapter != null) { adapter.Changed += SchedulePopulate; SchedulePopulate(); }
            }
        }

        /// <summary>
        /// An out-of-range item is ignored here, whereas AndroidX clamps it to the first or last
        /// page; smoothScroll has no effect.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || item < 0 || item >= adapter.Count) return;
            bool changed = item != CurrentItem;
            CurrentItem = item;
            Populate();
            if (changed) PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>
        /// Touch is never handled, so pages change only through SetCurrentItem, whereas AndroidX
        /// also pages on swipes.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        public override bool OnTouchEvent(MotionEvent e) => false;

        void SchedulePopulate()
        {
            if (populateQueued) return;
            populateQueued = true;
            Device.Post(() => { populateQueued = false; Populate(); });
        }

        void DestroyAll()
        {
            adapter.StartUpdate(this);
            foreach (var kv in pages.ToList()) adapter.DestroyItem(this, kv.Key, kv.Value);
            adapter.FinishUpdate(this);
            pages.Clear();
        }

        /// <summary>Instantiates the current page and its neighbours within the offscreen limit; destroys the rest.</summary>
        internal void Populate()
        {
            if (adapter == null) return;
            int count = adapter.Count;
            if (CurrentItem >= count) CurrentItem = Math.Max(0, count - 1);
            int limit = Math.Max(1, OffscreenPageLimit);
            adapter.StartUpdate(this);
            foreach (var kv in pages.ToList())
                if (kv.Key >= count || Math.Abs(kv.Key - CurrentItem) > limit)
                {
                    adapter.DestroyItem(this, kv.Key, kv.Value);
                    pages.Remove(kv.Key);
                }
            for (int i = Math.Max(0, CurrentItem - limit); i <= Math.Min(count - 1, CurrentItem + limit); i++)
                if (!pages.ContainsKey(i)) pages[i] = adapter.InstantiateItem(this, i);
            if (pages.TryGetValue(CurrentItem, out var current)) adapter.SetPrimaryItem(this, CurrentItem, current);
            adapter.FinishUpdate(this);
        }

        /// <summary>The screen shows only the current page.</summary>
        internal override IReadOnlyList<View> ChildViews
        {
            get
            {
                if (adapter == null || !pages.TryGetValue(CurrentItem, out var current)) return Array.Empty<View>();
                return base.ChildViews.Where(v => adapter.IsViewFromObject(v, current)).ToList();
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}

namespace AndroidX.Fragment.App
{
    using AndroidX.ViewPager.Widget;

    /// <summary>Pages are fragments added to the pager's container through the adapter's fragment manager.</summary>
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager manager;
        FragmentTransaction current;
        Fragment primary;

        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var name = $"android:switcher:{container.Id}:{GetItemId(position)}";
            var fragment = manager.FindFragmentByTag(name);
            if (fragment != null && fragment.IsAdded) return fragment;
            fragment = GetItem(position);
            if (fragment != primary) fragment.UserVisibleHint = false;
            (current ??= manager.BeginTransaction()).Add(container.Id, fragment, name);
            return fragment;
        }

        /// <summary>
        /// Removes the page fragment outright, whereas AndroidX's FragmentPagerAdapter only
        /// detaches it, keeping the instance in the manager so instantiateItem can reattach it.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            => (current ??= manager.BeginTransaction()).Remove((Fragment)@object);

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            if (fragment == primary) return;
            if (primary != null) primary.UserVisibleHint = false;
            fragment.UserVisibleHint = true;
            primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (current == null) return;
            var t = current;
            current = null;
            t.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>
    /// Acts exactly as FragmentPagerAdapter here, tags included, whereas AndroidX's version saves
    /// each removed page's state and tracks pages by position rather than by tag.
    /// </summary>
    public abstract class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
    }
}
