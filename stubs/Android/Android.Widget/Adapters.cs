// Stand-in for android.widget adapters and adapter views: item views are asked from the adapter when shown.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garmenix.Stubs;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { bool IsEnabled(int position); }
    public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }
    public interface IFilterable { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<AdapterView> observers = new List<AdapterView>();

        protected BaseAdapter() { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool IsEnabled(int position) => true;

        /// <summary>The adapter views showing this adapter rebuild their items (on the next main-thread turn).</summary>
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToArray()) o.ScheduleRebuild(); }

        internal void Observe(AdapterView view) { if (!observers.Contains(view)) observers.Add(view); }
        internal void Unobserve(AdapterView view) => observers.Remove(view);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    public class ArrayAdapter : BaseAdapter, IFilterable
    {
        readonly int resource;
        int dropDownResource;
        internal readonly List<object> Items = new List<object>();

        public ArrayAdapter(Context context, int resource) { Context = context; this.resource = resource; dropDownResource = resource; }
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource)
        {
            foreach (var o in objects) Items.Add(o);
        }

        public Context Context { get; }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Items[position] is Java.Lang.Object o ? o : new Java.Lang.String(Items[position]?.ToString());
        public override long GetItemId(int position) => position;
        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        /// <summary>
        /// A new view is inflated on each call and convertView is ignored; Android's ArrayAdapter
        /// reuses convertView when one is given.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => Make(resource, position, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Make(dropDownResource, position, parent);

        View Make(int layout, int position, ViewGroup parent)
        {
            var view = LayoutInflater.From(Context).Inflate(layout, parent, false);
            // With a bare layout id, Android requires the whole inflated view to be a TextView and
            // throws IllegalStateException otherwise; here the code falls back to a child with the
            // text1 id, then to the first TextView in the tree.
            var tv = view as TextView ?? view.FindViewById<TextView>(Android.Resource.Id.Text1) ?? FirstText(view);
            if (tv != null) tv.Text = GetItem(position)?.ToString();
            return view;
        }

        static TextView FirstText(View v)
        {
            if (v is TextView t) return t;
            foreach (var c in v.ChildViews) if (FirstText(c) is TextView x) return x;
            return null;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, objects.ToList()) { }
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        IAdapter adapter;
        bool rebuildQueued;
        int selected = -1;
        int reported = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal IAdapter RawAdapter
        {
            get => adapter;
            set
            {
                (adapter as BaseAdapter)?.Unobserve(this);
                adapter = value;
                (adapter as BaseAdapter)?.Observe(this);
                // A spinner given items selects the first at once (Android's AbsSpinner.setAdapter); the listener hears of it when laid out.
                if (this is Spinner && selected < 0 && adapter?.Count > 0) selected = 0;
                ScheduleRebuild();
            }
        }

        public int SelectedItemPosition => selected;
        public int Count => adapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);

        /// <summary>The item views, one per adapter position (a spinner shows only its selected one).</summary>
        internal IReadOnlyList<View> ItemViews => ChildViews;

        public virtual void SetSelection(int position)
        {
            if (adapter == null || position < 0 || position >= adapter.Count) return;
            if (position == selected) return;
            selected = position;
            reported = position;
            if (this is Spinner) Rebuild();
            // ItemSelected fires at once inside SetSelection; on Android the listener hears of a
            // selection only after the next layout.
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, ChildViews.FirstOrDefault(), position, adapter.GetItemId(position)));
        }

        internal void ScheduleRebuild()
        {
            if (rebuildQueued) return;
            rebuildQueued = true;
            Device.Post(() => { rebuildQueued = false; Rebuild(); });
        }

        internal virtual void Rebuild()
        {
            RemoveAllViews();
            if (adapter == null) return;
            int count = adapter.Count;
            if (this is Spinner)
            {
                if (count == 0) { selected = -1; return; }
                if (selected >= count) selected = count - 1;
                if (selected < 0) selected = 0;
                AddView(adapter.GetView(selected, null, this));
                if (selected != reported)
                {
                    reported = selected;
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, ChildViews.FirstOrDefault(), selected, adapter.GetItemId(selected)));
                }
                return;
            }
            // Every position gets a view at once; Android creates views only for the visible rows
            // and recycles them.
            for (int i = 0; i < count; i++) AddView(adapter.GetView(i, null, this));
        }

        /// <summary>A tap on item N: the item view's own click listener if it has one, else ItemClick (a spinner selects it).</summary>
        internal void ClickItem(int position)
        {
            if (this is Spinner) { SetSelection(position); return; }
            var view = ChildViews[position];
            if (view.HasOnClickListeners) { view.Tap(); return; }
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, adapter?.GetItemId(position) ?? position));
        }

        internal override string ScreenText => null;

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual IListAdapter Adapter { get => RawAdapter as IListAdapter; set => RawAdapter = value; }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
    }

    public class ListView : AbsListView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int NumColumns { get; private set; } = 1;
        public void SetAdapter(IListAdapter adapter) => Adapter = adapter;
        public void SetNumColumns(int numColumns) => NumColumns = numColumns;
        /// <summary>
        /// Spacing and gravity are ignored here, and NumColumns is only stored; Android uses all of
        /// them to lay out the grid.
        /// </summary>
        public void SetHorizontalSpacing(int horizontalSpacing) { }
        public void SetVerticalSpacing(int verticalSpacing) { }
        public void SetGravity(GravityFlags gravity) { }
    }

    public abstract class AbsSpinner : AdapterView
    {
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ISpinnerAdapter Adapter { get => RawAdapter as ISpinnerAdapter; set => RawAdapter = value; }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected internal override string Describe() => Count > 0 ? $"[{Count} items]" : "";
    }
}
