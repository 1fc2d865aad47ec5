/*
 * Shows a back-navigable list of outage tips, each a heading that expands to show an HTML body.
 * The fragment inflates its layout, sets the heading text, wires the back arrow to pop the
 * fragment back stack, and attaches an adapter. The adapter reads two parallel string lists from
 * Constants.ReportOutage and binds each position to a SchedulesViewHolder. Rows start collapsed,
 * and tapping a row's header toggles its body open or shut.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragOutageTips : BaseFragment
    {
        OutageTipsListAdapter outageTipsAdapter;
        RecyclerView rvOutageTips;
        static FragmentTransaction FragmentTransaction;
        ProgressBar progressBar;

        public static FragOutageTips NewInstance()
        {
            var frag = new FragOutageTips { Arguments = new Android.OS.Bundle() };
            return frag;
        }

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.frag_outages_suggested, container, false);

            // The heading comes from a string resource, and the normally hidden back arrow is
            // shown and wired to close this screen.
            view.FindViewById<TextView>(Resource.Id.tvHeading).Text = Activity.Resources.GetString(Resource.String.tips_while_you_wait);
            view.FindViewById<ImageView>(Resource.Id.Back).Visibility = ViewStates.Visible;
            view.FindViewById<ImageView>(Resource.Id.Back).Click += CloseCurrentFrag_Click;
            rvOutageTips = view.FindViewById<RecyclerView>(Resource.Id.rvOutagesSuggestedList);
            progressBar = view.FindViewById<ProgressBar>(Resource.Id.ProgressBar);

            // HasFixedSize tells the RecyclerView that adapter changes never alter its own size,
            // so it can skip full relayouts.
            rvOutageTips.HasFixedSize = true;
            outageTipsAdapter = new OutageTipsListAdapter(Activity);
            rvOutageTips.SetAdapter(outageTipsAdapter);
            outageTipsAdapter.NotifyDataSetChanged();

            FragmentTransaction = FragmentManager.BeginTransaction();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            // Pops the top back-stack entry, returning to the screen that added this fragment with
            // AddToBackStack.
            FragmentManager.PopBackStack();
        }

        private class OutageTipsListAdapter : BaseRecycleViewAdapter, View.IOnClickListener
        {
            /// <summary>
            /// Headings and details are parallel lists: index i of one pairs with index i of the
            /// other. ItemCount comes from the headings, so the details list must be at least as
            /// long, or binding throws at the missing index.
            /// </summary>
            List<string> OutageTipsHeadings;
            List<string> OutageTipsDetails;
            Context Context;
            SchedulesViewHolder lastOpened;
            public OutageTipsListAdapter(Android.Content.Context Context)
            {
                OutageTipsHeadings = Constants.ReportOutage.OutageTipsHeadings;
                OutageTipsDetails = Constants.ReportOutage.OutageTipsDetails;
                this.Context = Context;
            }
            /// <summary>
            /// Only swaps the list references and does not notify the RecyclerView, so the caller
            /// must call NotifyDataSetChanged for the rows to update.
            /// </summary>
            public void RefreshSet(List<string> OutageTipsHeadings, List<string> OutageTipsDetails)
            {
                this.OutageTipsHeadings = OutageTipsHeadings;
                this.OutageTipsDetails = OutageTipsDetails;
            }
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Every row uses the item_edit_times layout, whose views SchedulesViewHolder looks
                // up once here, not on each bind.
                var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_edit_times, parent, false);
                var vh = new SchedulesViewHolder(itemView);
                return vh;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var myHolder = holder as SchedulesViewHolder;
                myHolder.tvTitle.Text = OutageTipsHeadings[position];
                myHolder.webView.Settings.JavaScriptEnabled = true;
                // The detail string is loaded as HTML with text/html, so markup in the tips
                // renders inside the row's WebView.
                myHolder.webView.LoadData(OutageTipsDetails[position], "text/html", null);
                myHolder.webView.SetBackgroundColor(Color.ParseColor("#F3F3F3"));
                // The arrow, border and description are reset to the collapsed state on every
                // bind, because a recycled holder may still show the expanded state of a row that
                // scrolled away.
                myHolder.llEdit.Tag = position;
                myHolder.ivArrow.SetImageResource(Resource.Drawable.ic_down_arrow_1x);
                myHolder.viewBorder.Visibility = ViewStates.Visible;
                myHolder.llDescription.Visibility = ViewStates.Gone;
                // HasOnClickListeners becomes true after the first subscription, so a recycled
                // holder never gets a second handler. The lambda captures this holder and only
                // touches its own views, so it stays correct after the holder is rebound to
                // another position.
                if (!myHolder.llEdit.HasOnClickListeners)
                {
                    myHolder.llEdit.Click += (sender, e) =>
                    {
                        // Toggles from the current visibility. Opening swaps in the up arrow and
                        // hides the border, and closing restores the down arrow and border.
                        if (myHolder.llDescription.Visibility == ViewStates.Gone)
                        {
                            myHolder.ivArrow.SetImageResource(Resource.Drawable.ic_up_arrow_1x);
                            myHolder.viewBorder.Visibility = ViewStates.Gone;
                            myHolder.llDescription.Visibility = ViewStates.Visible;
                            lastOpened = myHolder;
                        }
                        else
                        {
                            myHolder.ivArrow.SetImageResource(Resource.Drawable.ic_down_arrow_1x);
                            myHolder.viewBorder.Visibility = ViewStates.Visible;
                            myHolder.llDescription.Visibility = ViewStates.Gone;
                        }
                    };
                }
            }

            public void OnClick(View v)
            {
                if (v.Id == Resource.Id.llEdit)
                {
                    int position = (int)v.Tag;
                }
            }

            public override int ItemCount
            {
                get { return OutageTipsHeadings.Count; }
            }
        }

        public class SchedulesViewHolder : RecyclerView.ViewHolder
        {
            public TextView tvTitle { get; set; }
            public TextView tvDescription { get; set; }
            public LinearLayout llEdit { get; set; }
            public LinearLayout llDescription { get; set; }
            public Android.Webkit.WebView webView { get; set; }
            public ImageView ivArrow { get; set; }
            public View viewBorder { get; set; }

            public SchedulesViewHolder(View view) : base(view)
            {
                tvTitle = view.FindViewById<TextView>(Resource.Id.tvEditTitle);
                tvDescription = view.FindViewById<TextView>(Resource.Id.tvEditDescription);
                llEdit = view.FindViewById<LinearLayout>(Resource.Id.llEdit);
                llDescription = view.FindViewById<LinearLayout>(Resource.Id.llDescription);
                webView = view.FindViewById<Android.Webkit.WebView>(Resource.Id.webview);
                ivArrow = view.FindViewById<ImageView>(Resource.Id.ivArrow);
                viewBorder = view.FindViewById<View>(Resource.Id.viewBorder);
            }
        }
    }
}
