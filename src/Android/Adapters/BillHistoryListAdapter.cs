/*
 * Lists bill payment history entries in a RecyclerView, one bill_history_item row per entry,
 * showing a labelled date, the amount and a link text. Only taps on that link are passed on,
 * through CustomClickEvent, with the row's position.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Models.ViewBill;
using Garmenix.Com.Droid.Adapters;
using Java.Lang;
using RecyclerViewAdapter = AndroidX.RecyclerView.Widget.RecyclerView.Adapter;

using System;
using System.Collections.Generic;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Adapters
{
    public class BillHistoryListAdapter : RecyclerViewAdapter
    {
        public event System.EventHandler<ClickEventArgs> CustomClickEvent;

        private List<BillPaymentHistoryList> itemList = null;

        public BillHistoryListAdapter(List<BillPaymentHistoryList> itemList)
        {
            this.itemList = itemList;
        }

        public override int ItemCount
        {
            get { return itemList.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.bill_history_item, parent, false);

            var vh = new BillHistoryListViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = viewHolder as BillHistoryListViewHolder;

            var PayHistoryItem = itemList[position];
            // Binding is skipped when the entry is null or the holder is not a
            // BillHistoryListViewHolder, so such a row keeps whatever text it last showed.
            if (PayHistoryItem != null && holder != null)
            {
                // The label is looked up in DataDictionary by key and joined to the formatted date
                // with a single space.
                holder.BillDate.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BH_BILDON") + " " + Utils.BillDateInMMMDDYYYY(PayHistoryItem.Date);
                holder.BillAmount.Text = PayHistoryItem.Amount;
                holder.ViewBillLink.Text = DataDictionary.GetShortSiteCoreDescription("DBD_BH_VIEWBILL");
                // Hides the divider under the final row only; with one entry, that single row has
                // no divider.
                holder.ListDivider.Visibility = (position == (itemList.Count - 1)) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        void OnClick(ClickEventArgs args)
        {
            CustomClickEvent?.Invoke(this, args);
        }
    }
}
