/*
 * Binds a list of key/value pairs into RecyclerView rows that each show one account label, and
 * passes row taps on to ItemClick subscribers. The adapter keeps a reference to the caller's list
 * rather than a copy, so UpdateData and ClearData change that same list before the view is told to
 * redraw. Each holder gets the adapter's OnClick, which raises ItemClick with the tapped view and
 * its position.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Models;
using AndroidX.RecyclerView.Widget;
using Java.Lang;

namespace Garmenix.Com.Droid.Adapters
{
    class AccountListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<ClickEventArgs> ItemClick;
        List<KeyValuePair<string,string>> suggestions;

        public AccountListAdapter(Activity activity, List<KeyValuePair<string, string>> suggestions)
        {
            
            this.suggestions = suggestions;

        }

        /// <summary>
        /// Empties the shared list and refills it from the argument. If the argument is the
        /// adapter's own list, Clear runs first and the list ends up empty.
        /// </summary>
        public void UpdateData(List<KeyValuePair<string,string>> list)
        {
            suggestions.Clear();
            suggestions.AddRange(list);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Clears whichever list is passed in. The row count drops only when that argument is the
        /// same instance the adapter was built with.
        /// </summary>
        public void ClearData(List<KeyValuePair<string, string>> list)
        {
            list.Clear();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AccountList, parent, false);

            AccountListViewHolder vh= new AccountListViewHolder(v, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            AccountListViewHolder holder = viewHolder as AccountListViewHolder;
            KeyValuePair<string, string> kvPairs = suggestions[position];
            // Falls back to the key when the value is null or empty; for example, ("1001", "")
            // shows "1001".
            if (string.IsNullOrEmpty(kvPairs.Value))
            {
                holder.AccountNickname.Text = kvPairs.Key.ToString();
            }
            else
            {
                holder.AccountNickname.Text = kvPairs.Value.ToString();
            }
            
        }
        public override int ItemCount
        {
            get
            {
                return suggestions.Count;
            }
        }
        void OnClick(ClickEventArgs args)
        {   
            ItemClick?.Invoke(this, args);
        }
    }
    public class AccountListViewHolder : RecyclerView.ViewHolder
    {
        public TextView AccountNickname { get; set; }
        

        public AccountListViewHolder(View itemView, Action<ClickEventArgs> clickListener) : base(itemView)
        {
            AccountNickname = itemView.FindViewById<TextView>(Resource.Id.accountnickname);   
            
            // The position is read when the tap happens, so it reflects where the row is at that
            // moment.
            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
