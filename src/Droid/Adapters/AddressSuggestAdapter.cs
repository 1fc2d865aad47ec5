/*
 * Lists address suggestions in a RecyclerView, showing each suggestion's Text and passing taps on
 * to ItemClick subscribers through the holder's click callback. Two view types are defined:
 * ordinary items inflate the PlaceAddress layout, and the footer type inflates AddSuggestFooter.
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
    class AddressSuggestAdapter : RecyclerView.Adapter
    {
        private const int TYPE_ITEM = 1;
        private const int TYPE_FOOTER = 2;
        public event EventHandler<ClickEventArgs> ItemClick;
        List<Models.NewServiceAddress.Value> suggestions;

        public AddressSuggestAdapter(Activity activity, List<Models.NewServiceAddress.Value> suggestions)
        {

            this.suggestions = suggestions;
        }

        /// <summary>
        /// Appends rather than replaces, so each call adds the new suggestions after those already
        /// shown.
        /// </summary>
        public void UpdateData(List<Models.NewServiceAddress.Value> sugs)
        {
            suggestions.AddRange(sugs);
            NotifyDataSetChanged();
        }
    
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            View v;
           // Any view type other than TYPE_ITEM inflates the footer layout, but both layouts are
           // wrapped in the same holder type.
           if (viewType == TYPE_ITEM)
            {
                v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.PlaceAddress, parent, false);
            }
            else
            {
                v = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.AddSuggestFooter, parent, false);
            }

            viewHolder = new SuggestionViewHolder(v, OnClick);
            return viewHolder;
        }

        /// <summary>
        /// Positions below the list count are items; only a position equal to the count maps to the
        /// footer type.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == suggestions.Count )			
            {
                return TYPE_FOOTER;			
            } 
		
            return TYPE_ITEM;
        }

        /// <summary>
        /// The holder is cast with as and suggestions is indexed directly by position, so the
        /// position must be below the list count.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {

            (viewHolder as SuggestionViewHolder).PlaceName.Text = suggestions[position].Text;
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
}
