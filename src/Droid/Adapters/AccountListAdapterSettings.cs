/*
 * Shows key/value pairs as settings rows labelled with the value. The row that matches the current
 * session gets a check icon and every other row gets a forward arrow. Row taps go from each
 * holder's item click through OnClick to ItemClick subscribers, with the view and its adapter
 * position. The adapter holds the caller's list by reference, so UpdateData and ClearData change
 * that list before notifying the view.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Models;
using AndroidX.RecyclerView.Widget;
using Java.Lang;

namespace Garmenix.Com.Droid.Adapters
{
    class AccountListAdapterSettings : RecyclerView.Adapter
    {
        public event EventHandler<ClickEventArgs> ItemClick;
        List<KeyValuePair<string,string>> suggestions;
        readonly Activity activity;
        public bool type =false;

        public AccountListAdapterSettings(Activity activity, List<KeyValuePair<string, string>> suggestions)
        {

            this.suggestions = suggestions;
            this.activity = activity;

        }

        /// <summary>
        /// Replaces the shared list's contents. Passing the adapter's own list empties it, since
        /// Clear runs before AddRange.
        /// </summary>
        public void UpdateData(List<KeyValuePair<string, string>> list)
        {
            suggestions.Clear();
            suggestions.AddRange(list);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Clears only the argument; the displayed count changes only when that argument is the
        /// list given to the constructor.
        /// </summary>
        public void ClearData(List<KeyValuePair<string, string>> list)
        {
            list.Clear();
            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AccountListSettings, parent, false);

            AccountListViewHolderSettings vh= new AccountListViewHolderSettings(v, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            AccountListViewHolderSettings holder = viewHolder as AccountListViewHolderSettings;
            KeyValuePair<string, string> kvPairs = suggestions[position];
            holder.AccountName.Text =  kvPairs.Value.ToString();

            // Matching uses substrings, not equality: the value is tested against
            // Session.AccountId first, then the key against Session.SAID, and either hit gets the
            // check icon. For example, with Session.AccountId "55", a value of "Account 5501" also
            // matches.
            if (Session.AccountId != null && kvPairs.Value.ToString().Contains(Session.AccountId))
            {
                // SetCompoundDrawablesWithIntrinsicBounds takes left, top, right and bottom
                // resource ids, so the icon sits after the label and 0 leaves the other sides
                // empty.
                holder.AccountName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_check_orange, 0);
                holder.BorderView.SetBackgroundColor(Android.Graphics.Color.Rgb(200, 200, 200));
                holder.AccountName.Left = 15;
                holder.AccountName.Right = 15;
            }  
            else  if (Session.SAID != null && kvPairs.Key.ToString().Contains(Session.SAID))
            {
                holder.AccountName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_check_orange, 0);
                holder.BorderView.SetBackgroundColor(Android.Graphics.Color.Rgb(200, 200, 200));
                holder.AccountName.Left = 15;
                holder.AccountName.Right = 15;
            }

            else
            {
                // Rows that match neither session field get the forward arrow. The border colour
                // and edge values are the same in all three branches, so only the end icon
                // differs.
                holder.AccountName.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.ic_arrow_forward_imageview, 0);
                holder.BorderView.SetBackgroundColor(Android.Graphics.Color.Rgb(200, 200, 200));
                holder.AccountName.Left = 15;
                holder.AccountName.Right = 15;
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
    public class AccountListViewHolderSettings : RecyclerView.ViewHolder
    {
        public TextView AccountName { get; set; }
        public View BorderView { get; set; }

        public AccountListViewHolderSettings(View itemView, Action<ClickEventArgs> clickListener) : base(itemView)
        {
            AccountName = itemView.FindViewById<TextView>(Resource.Id.accountName);
            BorderView = itemView.FindViewById<View>(Resource.Id.borderView);

            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
