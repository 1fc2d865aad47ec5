/*
 * Hosts five tabs in content_frame under a bottom bar whose views map to indexes 0 to 4: home,
 * pay, usage, outages and settings. Opening a tab first empties the fragment back stack, then
 * replaces the frame and marks the tab as selected. The public fragment properties are not set
 * here, and the forwarding methods do nothing while they are null. The back key walks a chain of
 * checks from the current fragment's own handling down to closing the app.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Garmenix.Com.Droid.Activities.Usage;
using Garmenix.Com.Droid.Fragments;
using Garmenix.Com.Droid.Fragments.Settings;
using Garmenix.Com.Droid.Listeners;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garmenix.Com.Droid.Activities.Home
{
    /// <summary>
    /// Signed-in host: the dashboard, pay, usage, outage and settings tabs share content_frame
    /// above the bottom bar.
    /// </summary>
    [Activity(Label = "Garmenix")]
    public class HomePageDummyActivity : BaseActivity
    {
        public FragOutageCenter FragOutageCenterInstance { get; set; }
        public FragEnterNewAddress FragEnterNewAddr { get; set; }
        public FragMonthlyDetailed FragMonthlyUsage { get; set; }
        public DailyDetailedUsage dailyDetailedUsage { get; set; }
        public YearlyDetailedUsage fragYearlyUsage { get; set; }

        View bottomNavigation;
        View[] tabs;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_home);
            bottomNavigation = FindViewById(Resource.Id.bottom_navigation);
            tabs = new[] { FindViewById(Resource.Id.nav_home), FindViewById(Resource.Id.nav_pay), FindViewById(Resource.Id.nav_usage), FindViewById(Resource.Id.nav_outages), FindViewById(Resource.Id.nav_settings) };
            for (int i = 0; i < tabs.Length; i++)
            {
                // Each handler needs its own copy, because a lambda capturing i would see its
                // final value, 5, on every click.
                int tab = i;
                tabs[i].Click += (s, e) => OpenTab(tab);
            }
            OpenTab(0);
        }

        void OpenTab(int tab)
        {
            // Popping with a null name and Inclusive clears the whole back stack, so screens
            // pushed inside the previous tab don't reappear over the new one.
            SupportFragmentManager.PopBackStackImmediate(null, (int)PopBackStackFlags.Inclusive);
            // Any index outside 1 to 4, 0 included, falls through to the home fragment.
            Fragment frag = tab switch
            {
                1 => BillPaymentFragment.NewInstance(),
                2 => EnergyUsageDummyFragment.NewInstance(),
                3 => FragOutageCenter.NewInstance(),
                4 => SettingsFragment.NewInstance(),
                _ => DummyHomeFragment.NewInstance(),
            };
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
            SetSelectedMenu(tab);
        }

        public void SetSelectedMenu(int position)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].Selected = i == position;
            }
        }

        public void SetBottomNavigationVisible(bool visible)
        {
            bottomNavigation.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Before a logout: marks Home as the selected tab.
        /// </summary>
        public void ShowLoginNavigationBar()
        {
            SetSelectedMenu(0);
        }

        public Fragment GetCurrentFragment() => SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);

        /// <summary>
        /// Takes a view id such as Resource.Id.nav_pay, not a tab index.
        /// </summary>
        public void DisableTab(int id) => FindViewById(id).Enabled = false;

        public void EnableTab(int id) => FindViewById(id).Enabled = true;

        public void ClearEnterAddressFragmentData() => FragEnterNewAddr?.ClearFieldsData();

        public void ReportAnotherOutage() => FragOutageCenterInstance?.RepostAnotherOutageIssue();

        public void RecheckStatusAfterRptOtg() => FragOutageCenterInstance?.RecheckStatusAfterRptOtg();

        /// <summary>
        /// Tries these in order: the fragment's own handler, an outage handler that may consume the
        /// key, the back stack, a fragment open in container_id inside the outage center, a return
        /// to Home from other tabs, and finally finishing this activity and those below it from
        /// Home.
        /// </summary>
        public override void OnBackPressed()
        {
            var current = GetCurrentFragment();
            // An IOnBackPressed fragment takes the key outright; the later checks don't run even
            // if it did nothing.
            if (current is IOnBackPressed screen)
            {
                screen.OnBackPressed();
            }
            else if (current is IOutageBackPressListener outageScreen && outageScreen.OnBackPressed())
            {
            }
            else if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStack();
            }
            else if (current is FragOutageCenter && current.View.FindViewById<ViewGroup>(Resource.Id.container_id).ChildCount > 0)
            {
                // Removes whichever fragment sits in container_id and reselects the outage tab,
                // index 3.
                SupportFragmentManager.BeginTransaction().Remove(SupportFragmentManager.FindFragmentById(Resource.Id.container_id)).Commit();
                SetSelectedMenu(3);
            }
            else if (!(current is DummyHomeFragment))
            {
                OpenTab(0);
            }
            else
            {
                FinishAffinity();
            }
        }
    }
}
