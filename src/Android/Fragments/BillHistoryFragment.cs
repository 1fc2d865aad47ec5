/*
 * Shows a vertical list of past bill payments. When a row is clicked while the device is online,
 * it opens that bill's PDF in a new fragment that replaces the main content area. The list comes
 * in through the constructor and is handed unchanged to the adapter in OnCreateView, so adapter
 * positions index straight into itemList. The constructor and each lifecycle override send a
 * "Started" and an "Ended" analytics event under "Dashboard", tagged with the instance's object
 * id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Android.OS;
using Android.Views;
using Garmenix.Com.Droid.Adapters;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Models.ViewBill;
using Microsoft.AppCenter.Analytics;

namespace Garmenix.Com.Droid.Fragments;

public class BillHistoryFragment : BaseFragment
{
    /// <summary>
    /// Id from an ObjectIDGenerator, appended to every analytics message of this instance so its
    /// events can be grouped together.
    /// </summary>
    long objectId;

    public RecyclerView listview;
    /// <summary>
    /// This is the same list instance the adapter displays, and the click handler reads rows from
    /// it using the adapter's position.
    /// </summary>
    public List<BillPaymentHistoryList> itemList;
    public BillHistoryListAdapter billHistoryListAdapter;

    public BillHistoryFragment(List<BillPaymentHistoryList> listItems)
    {
        var generator = new ObjectIDGenerator();
        bool firstTime;
        objectId = generator.GetId(this, out firstTime);
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"Constructor Started - {objectId}" } });
        itemList = listItems;
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"Constructor Ended - {objectId}" } });

    }

    /// <summary>
    /// Used when the system recreates the fragment; the list starts empty.
    /// </summary>
    public BillHistoryFragment() : this(new List<BillPaymentHistoryList>())
    {
    }

    public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnCreateView Started - {objectId}" } });
        SetPrimaryStatusBarColor();
        // The third argument, false, leaves the view unattached because the fragment manager
        // attaches the returned view itself.
        var view = inflater.Inflate(Resource.Layout.bill_history_list, container, false);
        // A vertical, non-reversed layout, so rows appear top to bottom in list order.
        var mLayoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
        listview = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
        billHistoryListAdapter = new BillHistoryListAdapter(itemList);

        listview.SetAdapter(billHistoryListAdapter);
        listview.SetLayoutManager(mLayoutManager);
        // The handler is attached to the adapter created just above, so each new view gets its own
        // adapter and its own handler.
        billHistoryListAdapter.CustomClickEvent += (sender, e) =>
        {
            // When offline, the click is ignored and no message is shown.
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent(
                    $"Dashboard", new Dictionary<string, string> { { "Download Historical Bill", "Click" } });
                Bundle bundle = new Bundle();
                // The PDF URL goes under "pdf-data" and the bill id under "billid", and these two
                // keys make up the whole argument bundle of the PDF fragment.
                bundle.PutString("pdf-data", itemList[e.Position].BillPdfUrl);
                bundle.PutString("billid", itemList[e.Position].BillId);
                ViewBillingPdfFragment fragment = new ViewBillingPdfFragment();
                fragment.Arguments = bundle;
                AndroidX.Fragment.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                transaction.Replace(Resource.Id.contentView, fragment);
                // Adding the transaction to the back stack lets Back return to this list instead
                // of leaving the screen.
                transaction.AddToBackStack(null);
                transaction.Commit();
            }
        };
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnCreateView Ended - {objectId}" } });

        return view;
    }

    /// <summary>
    /// This only logs around the base call, because the view was already fully set up in
    /// OnCreateView.
    /// </summary>
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnViewCreated Started - {objectId}" } });
        base.OnViewCreated(view, savedInstanceState);
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnViewCreated Ended - {objectId}" } });
    }

    /// <summary>
    /// This and the overrides below only wrap the base call in start and end events, so the log
    /// records the order in which lifecycle steps begin and finish.
    /// </summary>
    public override void OnPause()
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnPause Started - {objectId}" } });
        base.OnPause();
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnPause Ended - {objectId}" } });
    }

    public override void OnResume()
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnResume Started - {objectId}" } });
        base.OnResume();
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnResume Ended - {objectId}" } });
    }

    public override void OnStop()
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnStop Started - {objectId}" } });
        base.OnStop();
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnStop Ended - {objectId}" } });
    }

    public override void OnDetach()
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnDetach Started - {objectId}" } });
        base.OnDetach();
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnDetach Ended - {objectId}" } });
    }

    public override void OnDestroy()
    {
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnDestroy Started - {objectId}" } });
        base.OnDestroy();
        Analytics.TrackEvent(
            $"Dashboard", new Dictionary<string, string> { { "Bill History", $"OnDestroy Ended - {objectId}" } });
    }
}
