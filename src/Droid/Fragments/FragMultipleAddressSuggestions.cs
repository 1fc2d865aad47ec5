/*
 * Shows the premises returned by address verification as a two-column selectable list and lets the
 * user pick one to continue. The search result arrives as JSON in the fragment arguments. The
 * list, layout and submit handler are set up only when that key is present. The adapter calls back
 * through onAddressSelect to enable the submit button and through onEditAddressSelect to return to
 * the address form. Submitting passes the chosen premise to the contact screen.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Droid.Listeners;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Fragments
{
    public class FragMultipleAddressSuggestions : BaseFragment, IAddressSelectListener, IEditAddressListener
    {
        public FragMultipleAddressSuggestions() { }
        private RecyclerView rvMultiSuggestions;
        private RecyclerView.LayoutManager layoutManager;
        private CCBMultiAddressSugAdapter adapter;
        private List<Models.ReportOutage.PremiseList> premiseAddrList;
        private Button btnSubmit;
        public string EnteredPhoneNumFromPrevScreen = "";
        TextView tvReEnterAddress;

        public static FragMultipleAddressSuggestions NewInstance()
        {
            FragMultipleAddressSuggestions fragment = new FragMultipleAddressSuggestions();
            Bundle args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_multiple_address_suggestions, container, false);
            return view;
        }
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Replaced by the parsed premise list below when the arguments carry a search result.
            premiseAddrList = new List<Models.ReportOutage.PremiseList>();
            btnSubmit = view.FindViewById<Button>(Resource.Id.btn_submit_new_address);
            btnSubmit.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_USEADDR");
            // Stays disabled until the adapter reports a selection through onAddressSelect.
            btnSubmit.Enabled = false;
            tvReEnterAddress = view.FindViewById<TextView>(Resource.Id.tv_re_enter);

            if (this.Arguments.ContainsKey("ArgsSuggestionsArray"))
            {
                var address = JsonConvert.DeserializeObject<Models.ReportOutage.SearchResult>(this.Arguments.GetString("ArgsSuggestionsArray"));
                String enteredAddress = this.Arguments.ContainsKey("EnteredAddress") ? this.Arguments.GetString("EnteredAddress", "") : "";
                premiseAddrList = address.PremiseList;
                // An empty list or more than ten premises shows the re-enter link. For example, 12
                // matches show it and 3 matches hide it.
                if (premiseAddrList.Count == 0 || premiseAddrList.Count > 10)
                {
                    tvReEnterAddress.Visibility = ViewStates.Visible;
                    tvReEnterAddress.Click += ReEnterAddress_Click;
                }
                else
                {
                    tvReEnterAddress.Visibility = ViewStates.Gone;
                }

                btnSubmit.Click += ChooseAddress;
                rvMultiSuggestions = view.FindViewById<RecyclerView>(Resource.Id.rv_muti_addr_sugg);
                view.FindViewById<TextView>(Resource.Id.txt_title).Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_CNFADDR");

                view.FindViewById<ImageView>(Resource.Id.action_cancel).Visibility = ViewStates.Visible;
                view.FindViewById<ImageView>(Resource.Id.action_cancel).Click += CloseCurrentFrag_Click;

                layoutManager = new GridLayoutManager(this.Activity, 2);

                var gridManager = new GridLayoutManager(this.Activity, 2);
                // Rows of view type 0 fill both columns, while rows of type 1 take one column, so
                // two type-1 rows sit side by side. The lambda reads adapter, which is assigned a
                // few lines later. This works because span sizes are only requested during layout,
                // after the adapter is set.
                gridManager.SetSpanSizeLookup(new GridLayoutManagerSpanSizeLookup((position) =>
                {
                    switch (adapter.GetItemViewType(position))
                    {
                        case 0:
                            return 2;
                        case 1:
                            return 1;
                        default:
                            return -1;
                    }
                }));
                rvMultiSuggestions.SetLayoutManager(gridManager);
                adapter = new CCBMultiAddressSugAdapter(this.Activity, premiseAddrList, enteredAddress, this, this);
                rvMultiSuggestions.SetAdapter(adapter);
            }
        }

        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            this.FragmentManager.PopBackStack();
        }

        void ReEnterAddress_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            // Asks the host activity to clear the address form, matching the host by its Java
            // class simple name, then pops back to that form.
            if (this.Activity.Class.SimpleName.Equals(typeof(Activities.Home.HomePageDummyActivity).Name))
            {
                ((Activities.Home.HomePageDummyActivity)this.Activity).ClearEnterAddressFragmentData();
            }
            else if (this.Activity.Class.SimpleName.Equals(typeof(SplashActivity).Name))
            {
                ((SplashActivity)this.Activity).ClearEnterAddressFragmentData();
            }
            // Flag 1 is POP_BACK_STACK_INCLUSIVE. It removes the entry named after
            // FragEnterNewAddress, the name that screen passes when adding this one, plus
            // everything above it. That leaves the address form on top.
            this.FragmentManager.PopBackStack(typeof(FragEnterNewAddress).Name, 1);
        }

        private void ChooseAddress(object sender, EventArgs e)
        {
            // Sends the selected premise text and ID, plus this class's name as the source, to the
            // contact screen. With no selection, a toast is shown instead.
            if (adapter.GetSelectedAddress() != null)
            {
                FragContactAfterAddressVerification FragContactAfterAddressVerification = FragContactAfterAddressVerification.NewInstance();
                Bundle args = new Bundle();
                args.PutString("SelectedPremiseAddress", adapter.GetSelectedAddress().PremiseInfo);
                args.PutString("SelectedPremiseId", adapter.GetSelectedAddress().PremiseID);
                args.PutString("IsFromFrag", typeof(FragMultipleAddressSuggestions).Name);
                FragContactAfterAddressVerification.Arguments = args;
                AddFrag(FragContactAfterAddressVerification, typeof(FragMultipleAddressSuggestions).Name);
            }
            else
                Toast.MakeText(this.Activity, this.Activity.Resources.GetString(Resource.String.choose_address), ToastLength.Short).Show();
        }

        public void onAddressSelect(Models.ReportOutage.PremiseList selectedAddress)
        {
            // Reads the selection from the adapter rather than from the parameter, so the button
            // follows what the adapter currently holds.
            if (adapter.GetSelectedAddress() != null)
            {
                btnSubmit.Enabled = true;
            }
            else
            {
                btnSubmit.Enabled = false;
            }

        }

        public void onEditAddressSelect()
        {
            this.FragmentManager.PopBackStack(typeof(FragEnterNewAddress).Name, 1);
        }
    }
}
