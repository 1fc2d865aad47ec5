/*
 * Shows address suggestions as RecyclerView rows of key/value pairs, displaying each pair's value
 * in an address_item layout. The adapter keeps the very list passed to its constructor and changes
 * it in place in UpdateData and ClearData, then asks the RecyclerView to rebind every row. Each
 * view holder gets OnClick, which raises row taps again as ItemClick with the tapped position.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Adapters;
using System;
using System.Collections.Generic;
using RecyclerViewAdapter = AndroidX.RecyclerView.Widget.RecyclerView.Adapter;

namespace Garmenix.Com.Droid.Adapters
{
    class AddressListAdapter :  RecyclerViewAdapter
    {
        public event EventHandler<ClickEventArgs> ItemClick;

        private List<KeyValuePair<string,string>> suggestions;

        public AddressListAdapter(List<KeyValuePair<string,string>> suggestions)
        {
            this.suggestions = suggestions;
        }

        /// <summary>
        /// Replaces the contents, not the reference, so the list object the caller passed to the
        /// constructor changes too.
        /// </summary>
        public void UpdateData(List<KeyValuePair<string, string>> list)
        {
            suggestions.Clear();
            suggestions.AddRange(list);
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            suggestions.Clear();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.address_item, parent, false);

            var vh = new AddressListViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as AddressListViewHolder;
            var listItem = suggestions[position];

            holder.Address.Text = listItem.Value.ToString();

            // Fresh wrap-content params are set on every bind, so a recycled row never keeps the
            // margin of the position it showed before.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);

            if(position == (suggestions.Count - 1))
            {
                layoutParams.BottomMargin = 0;
            }   
            else
            {
                // Converts 15 density-independent pixels to pixels and truncates, e.g. density 2.0
                // gives 30 and density 1.5 gives 22, while the last row gets no gap.
                layoutParams.BottomMargin = (int)(15 * Resources.System.DisplayMetrics.Density);
            }

            holder.Address.LayoutParameters = layoutParams;
        }

        public override int ItemCount
        {
            get { return suggestions.Count; }
        }

        void OnClick(ClickEventArgs args)
        {
            ItemClick?.Invoke(this, args);
        }
    }
}
