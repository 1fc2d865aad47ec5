using Android.Widget;
using Android.Views;
using System.Collections.Generic;
using System;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Activities.Usage;

namespace Garmenix.Com.Droid.Adapters
{
	/// <summary>
	/// Adapter for the usage filter list. It keeps the list reference it is given, so later changes
	/// to that list show only after a RecyclerView notify call.
	/// </summary>
	class UsageFilterTypesAdapter : RecyclerView.Adapter
	{
		public event EventHandler<UsageClickEventArgs> ItemClick;
		List<FilterTypes> llFilterTypes;
		public UsageFilterTypesAdapter(List<FilterTypes> llFilterTypes)
		{
			this.llFilterTypes = llFilterTypes;
		}
		// Create new views (invoked by the layout manager)
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.filter_custom_item, parent, false);
			var vh = new FilterViewHolder(view, OnClick);
			return vh;
		}

		// Replace the contents of a view (invoked by the layout manager)
		public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
		{
			var vh = viewHolder as FilterViewHolder;
			var item = llFilterTypes[position];
			vh.PlaceName.Text = item.Name;
		}

		// Return the number of view items in the list (invoked by the layout manager) which is used to determine when to invoke
		// OnCreateViewHolder and OnBindViewHolder.
		public override int ItemCount
		{
			get {
				// A null list is shown as an empty list instead of throwing.
				if (llFilterTypes == null)
				{
					return 0;
				}
				else
				{
					return llFilterTypes.Count;
				}
			}
		}

		/// <summary>
		/// With no ItemClick subscriber, clicks are dropped.
		/// </summary>
		void OnClick(UsageClickEventArgs args) {
			if (ItemClick != null)
				ItemClick(this, args);
		}
	}

	/// <summary>
	/// Holds the filter name view of an item and forwards clicks on the item.
	/// </summary>
	public class FilterViewHolder : RecyclerView.ViewHolder
	{
		public TextView PlaceName { get; private set; }

		public FilterViewHolder(View itemView, Action<UsageClickEventArgs> clickListener) : base(itemView)
		{
			PlaceName = itemView.FindViewById<TextView>(Resource.Id.txt_filter_name);
			
			// AdapterPosition is read when the click happens, not when the holder is created, so a
			// recycled holder reports its current row. It can be NoPosition (-1) while the item is
			// being removed.
			itemView.Click += (sender, e) => clickListener(new UsageClickEventArgs
			{
				View = itemView,
				Position = AdapterPosition
			});
		}
	}

	public class UsageClickEventArgs : EventArgs
	{
		public View View { get; set; }
		public int Position { get; set; }
	}
}
