/*
 * Hosts the usage screen as a fragment holding a tabbed pager. It shows daily, monthly and yearly
 * usage fragments, or only the yearly one when Utils.isAMIMeter returns false. Each child fragment
 * gets this fragment as its callback and is also stored on the hosting HomePageDummyActivity,
 * which OnConfigurationChanged uses to pass landscape changes on. Banner alerts are loaded from
 * Session.UsageAlerts by CheckAlerts or added through AddBannerMsg. DisplayBanner then shows them
 * one at a time, matched against the current tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garmenix.Com.Droid.Helpers;
using Android.OS;
using Android.Views;
using Google.Android.Material.Tabs;
using AndroidX.ViewPager.Widget;
using static AndroidX.ViewPager.Widget.ViewPager;
using Android.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Fragments;
using Fragment = AndroidX.Fragment.App.Fragment;
using Microsoft.AppCenter.Analytics;
using AndroidX.AppCompat.Widget;
using Android.Content.PM;
using Android.Content.Res;
using Garmenix.Com.Droid.Activities.Home;

namespace Garmenix.Com.Droid.Activities.Usage
{
    public class DetailedUsage : BaseFragment, Helpers.IUsageErrorMessage
    {
        /// <summary>
        /// Only the PageSelected handler updates this; DisplayBanner compares each alert's scope
        /// with it.
        /// </summary>
        private int currentTabNum = 0;
        private TabLayout tabLayout;
        private TextView tvError1;
        /// <summary>
        /// Creation time, used by OnDestroy to tell a quick teardown from a normal one.
        /// </summary>
        private DateTime timeDelay;
        Adapter pagerAdapter;
        bool isAmiMeter = false;
        /// <summary>
        /// Set by LaunchDailyViewForSelectedDate and returned unchanged by
        /// GetDaySelectedInMonthlyView.
        /// </summary>
        String daySelectedInMonthlyView = "";
        /// <summary>
        /// While true, DisplayBanner shows nothing; the banner's dismiss callback sets it back to
        /// false.
        /// </summary>
        private bool isAlertDisplayed = false;
        /// <summary>
        /// Each tuple holds (message type, message text, tab scope); scope 99 means the alert
        /// applies to every tab.
        /// </summary>
        List<Tuple<String, String, int>> alertList = new List<Tuple<String, String, int>>();
        NonSwipeableViewPager viewPager;
        AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Kept so SetFragments can detach the previous lambda before attaching a new one;
        /// otherwise each rebuild would add another handler and run the analytics and tooltip
        /// closing more than once.
        /// </summary>
        EventHandler<PageSelectedEventArgs> pageSelectedHandler;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets the user rotate freely while this screen is alive.
            Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.User;
            timeDelay = DateTime.Now;
        }

        public override void OnDestroy()
        {
            // For example, if it is destroyed 500 ms after OnCreate, orientation is left as it is;
            // after 1500 ms it is forced back to portrait.
            if ((DateTime.Now - timeDelay).TotalMilliseconds > 1000)
            {
                 Activity.RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Portrait;
            }
            base.OnDestroy();
        }

        public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Reads the activity's current configuration rather than newConfig.
            var isLandscape = this.Activity.Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape;
            // Landscape hides both the toolbar and the bottom navigation, leaving the charts the
            // full screen.
            toolbar.Visibility = isLandscape? ViewStates.Gone : ViewStates.Visible;
            ((HomePageDummyActivity)Activity).SetBottomNavigationVisible(!isLandscape);

            // Each activity field is set only when that fragment is built here, and the non-AMI
            // path sets only the yearly one, so the daily and monthly checks can be null.
            if (((HomePageDummyActivity)Activity).FragMonthlyUsage != null)
            {
                ((HomePageDummyActivity)Activity).FragMonthlyUsage.OrientationChangedToLandscape(isLandscape);
            }

            if (((HomePageDummyActivity)Activity).dailyDetailedUsage != null)
            {
                ((HomePageDummyActivity)Activity).dailyDetailedUsage.OrientationChangedToLandscape(isLandscape);
            }

            if (((HomePageDummyActivity)Activity).fragYearlyUsage != null)
            {
                ((HomePageDummyActivity)Activity).fragYearlyUsage.OrientationChangedToLandscape(isLandscape);
            }
        }

        public override global::Android.Views.View OnCreateView(global::Android.Views.LayoutInflater inflater, global::Android.Views.ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.tab_layout, container, false);
            viewPager = view.FindViewById<NonSwipeableViewPager>(Resource.Id.viewpager);
            toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar);
            // Resets the alert list and the displayed flag each time the view is recreated.
            CheckAlerts();
            tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabs);
            // This must run after tabLayout is found, because the non-AMI branch hides it.
            SetupViewPager(viewPager);
            tabLayout.SetupWithViewPager(viewPager, true);
            // ErrorMsg and DisplayBanner both depend on this view, so neither should be called
            // before OnCreateView.
            tvError1 = view.FindViewById<TextView>(Resource.Id.errorMsg);
            return view;
        }

        public int GetCurrentTabNumber()
        {
            return currentTabNum;
        }

        /// <summary>
        /// The whole pager is rebuilt by SetFragments, which also jumps back to the daily tab at
        /// index 0.
        /// </summary>
        public void LaunchDailyViewForSelectedDate(String selectedDate)
        {
            daySelectedInMonthlyView = selectedDate;
            SetFragments();
        }

        public String GetDaySelectedInMonthlyView()
        {
            return daySelectedInMonthlyView;
        }

        public void ErrorMsg(string message)
        {
            ShowError(tvError1, message);
        }

        public void AddBannerMsg(string message, string messageType, int scope)
        {
            if (alertList == null)
                alertList = new List<Tuple<String, String, int>>();

            // Parameters go into the tuple as (type, message, scope). Contains uses Tuple value
            // equality, so an identical alert is stored only once.
            Tuple<String, String, int> alertTuple = new Tuple<String, String, int>(messageType, message, scope);
            if (!alertList.Contains(alertTuple))
            {
                alertList.Add(alertTuple);
            }
        }

        /// <summary>
        /// Walks the list recursively from index, skipping alerts whose scope is neither 99 nor the
        /// current tab. For example, with scopes [2, 99] on tab 0, index 0 is skipped, and index 1
        /// is shown and removed. The walk stops once index reaches Count.
        /// </summary>
        public void DisplayBanner(int index = 0)
        {
            if (!isAlertDisplayed && alertList != null && alertList.Count > 0 && alertList.Count > index)
            {
                var data = alertList[index];

                //99 shows the message on every tab.
                if (data.Item3 != 99)
                {
                    if (data.Item3 != currentTabNum)
                    {
                        DisplayBanner(index + 1);
                        return;
                    }
                }
                isAlertDisplayed = true;
                // Dismissing the banner clears the flag, hides it, and restarts from index 0, so
                // the next matching alert appears.
                ShowBannerView(data.Item2, global::Android.Graphics.Color.Black, (ViewGroup)tvError1.Parent, (obj, ev) =>
                {
                    isAlertDisplayed = false;
                    HideErrorView();
                    DisplayBanner();
                });
                // The shown alert is removed right away, so each alert is displayed at most once.
                alertList.RemoveAt(index);
            }
        }

        public void DismissErrorMsg()
        {
            HideErrorView();
        }

        private void CheckAlerts()
        {
            if (alertList == null)
            {
                alertList = new List<Tuple<String, String, int>>();
            }
            isAlertDisplayed = false;
            // After clearing, only session alerts typed "DAL1" are kept, each with scope 99 so it
            // shows on every tab.
            alertList.Clear();
            if (Session.UsageAlerts != null && Session.UsageAlerts.Count > 0)
            {
                foreach (var data in Session.UsageAlerts)
                {
                    if (data.Item1 == "DAL1")
                        alertList.Add(new Tuple<string, string, int>(data.Item1, data.Item2, 99));
                }
            }
        }

        private void SetupViewPager(ViewPager viewPager)
        {
            // A limit of 3 keeps all three tab fragments alive while the user switches tabs.
            viewPager.OffscreenPageLimit = 3;
            isAmiMeter = Garmenix.Com.Helpers.Utils.isAMIMeter();
            pagerAdapter = new Adapter(ChildFragmentManager);
            // Non-AMI meters get a single yearly page with the tab strip hidden, and no
            // PageSelected handler, so currentTabNum stays 0.
            if (!isAmiMeter)
            {
                // Build and Add Tab if Meter is not AMI
                tabLayout.Visibility = ViewStates.Gone;
                YearlyDetailedUsage fragYearly = new YearlyDetailedUsage();
                fragYearly.SetFragmentCallback(this);
                pagerAdapter.AddFragment(fragYearly, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_YEARLY"));
                ((HomePageDummyActivity)Activity).fragYearlyUsage = fragYearly;

                viewPager.Adapter = pagerAdapter;
                viewPager.Adapter.NotifyDataSetChanged();
            }
            else
            {
                SetFragments();
            }
        }

        private void SetFragments()
        {
            // A fresh adapter is built on each call, replacing the previous set of fragments.
            pagerAdapter = new Adapter(ChildFragmentManager);

            // Fragments are added in the order daily, monthly, yearly; the page positions 0, 1 and
            // 2 used by the handler below rely on this order.
            DailyDetailedUsage frag = new DailyDetailedUsage();
            frag.SetFragmentCallback(this);
            pagerAdapter.AddFragment(frag, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_DAILY"));
            ((HomePageDummyActivity)Activity).dailyDetailedUsage = frag;

            FragMonthlyDetailed fragMonthly = new FragMonthlyDetailed();
            fragMonthly.SetFragmentCallback(this);
            pagerAdapter.AddFragment(fragMonthly, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_MONTHLY"));
            ((HomePageDummyActivity)Activity).FragMonthlyUsage = fragMonthly;

            YearlyDetailedUsage fragYearly = new YearlyDetailedUsage();
            fragYearly.SetFragmentCallback(this);
            pagerAdapter.AddFragment(fragYearly, Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_YEARLY"));
            ((HomePageDummyActivity)Activity).fragYearlyUsage = fragYearly;

            viewPager.Adapter = pagerAdapter;
            viewPager.disableScroll(true);
            viewPager.Adapter.NotifyDataSetChanged();
            viewPager.SetCurrentItem(0, true);
            
            // Logged on every rebuild because the pager always opens on the daily tab.
            Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Daily", "Click" } });            
            if (pageSelectedHandler != null)
                viewPager.PageSelected -= pageSelectedHandler;
            // On each page change this records the position, logs the tab, and closes the tooltips
            // of the two tabs not being shown.
            pageSelectedHandler = (object sender, PageSelectedEventArgs e) =>
            {
                currentTabNum = e.Position;
                if (currentTabNum == 0)
                {
                    Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Daily", "Click" } });
                    fragMonthly.CloseMonthlyToolTip();
                    fragYearly.CloseYearlyToolTip();
                }
                else if (currentTabNum == 1)
                {
                    Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Monthly", "Click" } });
                    frag.CloseDailyToolTip();
                    fragYearly.CloseYearlyToolTip();
                }
                else
                {
                    Analytics.TrackEvent("Usage", new Dictionary<string, string> { { "Yearly", "Click" } });
                    frag.CloseDailyToolTip();
                    fragMonthly.CloseMonthlyToolTip();
                }
            };
            viewPager.PageSelected += pageSelectedHandler;
        }

        /// <summary>
        /// Keeps fragments and titles in two parallel lists; a page position indexes both, so
        /// AddFragment must always add to them together.
        /// </summary>
        class Adapter : FragmentPagerAdapter
        {
            List<Fragment> fragments = new List<Fragment>();
            List<string> fragmentTitles = new List<string>();
            public Adapter(FragmentManager fm) : base(fm) { }

            public void AddFragment(Fragment fragment, string title)
            {
                fragments.Add(fragment);
                fragmentTitles.Add(title);
            }

            public override Fragment GetItem(int position)
            {
                return fragments[position];
            }

            public override int Count
            {
                get { return fragments.Count; }
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                return new Java.Lang.String(fragmentTitles[position]);
            }
        }
    }
}
