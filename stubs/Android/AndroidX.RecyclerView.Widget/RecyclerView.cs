// Stand-in for androidx.recyclerview: every adapter position gets a bound view holder whose item view becomes a child.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garmenix.Stubs;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        bool rebuildQueued;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public LayoutManager Manager { get; private set; }

        /// <summary>
        /// The layout manager is only stored, so children keep adapter order whatever its
        /// orientation or span count.
        /// </summary>
        public void SetLayoutManager(LayoutManager layout) => Manager = layout;
        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null) this.adapter.Observer = null;
            this.adapter = adapter;
            if (adapter != null) adapter.Observer = this;
            ScheduleRebuild();
        }

        internal void ScheduleRebuild()
        {
            if (rebuildQueued) return;
            rebuildQueued = true;
            Device.Post(() => { rebuildQueued = false; Rebuild(); });
        }

        /// <summary>Creates and binds a holder for each position; the item views become the children in order.</summary>
        internal void Rebuild()
        {
            // Every position gets a fresh holder and all children are rebuilt on each change, with
            // no recycling or scrolling, whereas AndroidX creates holders only for visible items
            // and reuses them.
            RemoveAllViews();
            if (adapter == null) return;
            int count = adapter.ItemCount;
            for (int i = 0; i < count; i++)
            {
                var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(i));
                holder.Position = i;
                holder.Owner = this;
                adapter.OnBindViewHolder(holder, i);
                if (holder.ItemView.Parent is ViewGroup old) old.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Observer;

            protected Adapter() { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;

            public void NotifyDataSetChanged() => Observer?.ScheduleRebuild();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = -1;
            internal RecyclerView Owner;

            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            public View ItemView { get; }
            public int AdapterPosition => Owner != null && Owner.IndexOfChild(ItemView) >= 0 ? Position : (Owner == null ? Position : -1);
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// The reverseLayout argument is dropped here, whereas AndroidX keeps it.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }
        public int Orientation { get; set; }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public SpanSizeLookup Lookup { get; private set; }
        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => Lookup = spanSizeLookup;

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }
}
