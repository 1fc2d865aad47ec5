/*
 * Looks up the date, amount, link and divider views of one bill history row once, so the adapter
 * can fill them on each bind.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Adapters;
using System;
using Java.Lang;
using RecyclerViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;

namespace Garmenix.Com.Droid.Adapters
{
    public class BillHistoryListViewHolder : RecyclerViewHolder
    {
        public TextView BillDate { get; set; }
        public TextView BillAmount { get; set; }
        public TextView ViewBillLink { get; set; }

        public View ListDivider { get; set; }

        public BillHistoryListViewHolder(View itemView, Action<ClickEventArgs> clickListener) : base(itemView)
        {
            BillDate = itemView.FindViewById<TextView>(Resource.Id.tv_bill_From_To);
            BillAmount = itemView.FindViewById<TextView>(Resource.Id.tv_bill_amount_value);
            ViewBillLink = itemView.FindViewById<TextView>(Resource.Id.tv_view_bill);
            ListDivider = itemView.FindViewById<View>(Resource.Id.list_divider);

            // Only the link is clickable, but the event still carries the whole row view;
            // AdapterPosition is read at tap time, so it matches the row's current position.
            ViewBillLink.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
