/*
 * Holds the address TextView of one suggestion row and reports taps on the whole row;
 * AdapterPosition is read inside the handler, so the reported position is the row's position at
 * tap time, not at construction.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Adapters;
using Java.Lang;
using System;
using RecyclerViewHolder = AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder;

namespace Garmenix.Com.Droid.Adapters
{
    public class AddressListViewHolder : RecyclerViewHolder
    {
        public TextView Address { get; set; }

        public AddressListViewHolder(View itemView, Action<ClickEventArgs> clickListener) : base(itemView)
        {
            Address = itemView.FindViewById<TextView>(Resource.Id.adr);


            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
        }

    }
}
