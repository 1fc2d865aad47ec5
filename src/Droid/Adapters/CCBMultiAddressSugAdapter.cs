/*
 * Shows the address the user entered as a header row, followed by candidate premises that each
 * have a checkbox. Row 0 is the header and row n shows premiseList[n - 1]. Checking a box calls
 * UpdateSelection, which leaves exactly one premise flagged and redraws, then reports the chosen
 * premise to the address listener. Tapping the header's edit text calls the edit listener, and
 * GetSelectedAddress reads the flagged premise back later.
 */
using System.Collections.Generic;
using Garmenix.Com.Droid.Listeners;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Android.Views;
using Android.Content;
using System;
using Garmenix.Com.Models.ReportOutage;
using Garmenix.Com.Models;

namespace Garmenix.Com.Droid.Adapters
{
    class CCBMultiAddressSugAdapter : RecyclerView.Adapter
    {
        private readonly Context mContext;
        public const int TYPE_HEADER = 0;
        public const int TYPE_ITEM = 1;
        private readonly IAddressSelectListener addressListener;
        private readonly IEditAddressListener defaultAddrListener;
        private readonly string enteredAddress;
        private List<PremiseList> premiseList = new List<PremiseList>();
        public CCBMultiAddressSugAdapter(Context PrmContext, List<PremiseList> PrmPremiseList, string PrmEnteredAddress, IAddressSelectListener PrmAddressListener, IEditAddressListener PrmDefaultAddrListener)
        {
            mContext = PrmContext;
            premiseList = PrmPremiseList;
            addressListener = PrmAddressListener;
            enteredAddress = PrmEnteredAddress;
            defaultAddrListener = PrmDefaultAddrListener;
        }

        public override int ItemCount
        {
            // The extra row is the header; for example, three premises give four rows, with rows 1
            // to 3 mapped to indexes 0 to 2.
            get => premiseList.Count + 1;
        }

        public override int GetItemViewType(int position)
        {
            if (position == 0)
                return TYPE_HEADER;

            return TYPE_ITEM;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Rows are told apart by the holder's runtime type, which OnCreateViewHolder chose
            // from GetItemViewType.
            if (holder.GetType() == typeof(CCBSugViewHolder))
            {
                CCBSugViewHolder vh = holder as CCBSugViewHolder;
                vh.tvSugAddress.Text = premiseList[position - 1].PremiseInfo;

                if (premiseList[position - 1].isSelected)
                {
                    vh.cbSelectedAddress.Checked = true;
                }
                else
                {
                    vh.cbSelectedAddress.Checked = false;
                }
                // Recycled holders keep their old delegate, so it is removed before a new one is
                // attached. Without this, each rebind would add another handler and one tap would
                // fire for several earlier positions.
                if (vh.selectClickHandler != null)
                {
                    vh.cbSelectedAddress.Click -= vh.selectClickHandler;
                }
                // The delegate captures the position at bind time. UpdateSelection calls
                // NotifyDataSetChanged, which rebinds the visible rows and replaces these
                // delegates.
                vh.selectClickHandler = delegate {
                    UpdateSelection(position);
        
                    if (addressListener != null)
                    {
                        addressListener.onAddressSelect(premiseList[position - 1]);
                    }
                };
                vh.cbSelectedAddress.Click += vh.selectClickHandler;
            }
            else if (holder.GetType() == typeof(HeaderViewHolder))
            {
                HeaderViewHolder vh = holder as HeaderViewHolder;
                vh.tvAddress.Text = enteredAddress;
                // The header uses the same remove-then-add step, so it keeps a single edit
                // handler.
                if (vh.editClickHandler != null)
                {
                    vh.tvEditAddress.Click -= vh.editClickHandler;
                }
                vh.editClickHandler = delegate (object sender, EventArgs args)
                {
                    defaultAddrListener.onEditAddressSelect();
                };
                vh.tvEditAddress.Click += vh.editClickHandler;
            }
        }

        /// <summary>
        /// Takes an adapter position, not a list index: position 2 selects premiseList[1]. Position
        /// 0, the header, would index -1 and throw.
        /// </summary>
        public void UpdateSelection(int position)
        {
            foreach (PremiseList premise in premiseList)
            {
                premise.isSelected = false;
            }
            premiseList[position - 1].isSelected = true;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns the first premise flagged as selected, or null when none is.
        /// </summary>
        public PremiseList GetSelectedAddress()
        {
            foreach (PremiseList premise in premiseList)
            {
                if (premise.isSelected)
                {
                    return premise;
                }
            }
            return null;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater vi = LayoutInflater.From(parent.Context);
            if (viewType == TYPE_HEADER)
            {
                View itemRow = vi.Inflate(Resource.Layout.AddressSuggestFooter, parent, false);
                return new HeaderViewHolder(itemRow, mContext);

            }
            else if (viewType == TYPE_ITEM)
            {
                View itemRow = vi.Inflate(Resource.Layout.MultiAddressMatch, parent, false);
                return new CCBSugViewHolder(itemRow, mContext);
            }

            // Reached only for view types other than the two constants, which GetItemViewType
            // never returns.
            return null;
        }
    }

    public class HeaderViewHolder : RecyclerView.ViewHolder
    {
        public TextView tvAddress;
        public TextView tvEditAddress;
        public EventHandler editClickHandler;

        public HeaderViewHolder(View itemView, Context ctx) : base(itemView)
        {
            tvAddress = itemView.FindViewById<TextView>(Resource.Id.tvAddress);
            tvEditAddress = itemView.FindViewById<TextView>(Resource.Id.tvEditAddress);
        }
    }

    public class CCBSugViewHolder : RecyclerView.ViewHolder
    {
        public TextView tvSugAddress;
        public CheckBox cbSelectedAddress;
        public EventHandler selectClickHandler;

        public CCBSugViewHolder(View itemView, Context ctx) : base(itemView)
        {
            tvSugAddress = itemView.FindViewById<TextView>(Resource.Id.tvSugAddress);
            cbSelectedAddress = itemView.FindViewById<CheckBox>(Resource.Id.cbSelectedAddress);
        }
    }
 }
