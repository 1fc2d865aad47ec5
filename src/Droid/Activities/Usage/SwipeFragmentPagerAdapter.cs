/*
 * Supplies a two-page swipe pager in which each page is a SwipeFragment created with its page
 * index. Each page inflates the same popup layout and shows the text slider on page 0 or the
 * weather slider on page 1. It then fills two text views from DataDictionary descriptions.
 * FilterTypes is a small model whose Id and Name are mapped to JSON names.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using AndroidX.Fragment.App;
using Object = Java.Lang.Object;
using String = Java.Lang.String;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garmenix.Com.Droid.Activities.Usage
{
    class SwipeFragmentPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Must match the number of cases handled in SwipeFragment.OnCreateView.
        /// </summary>
        const int PAGE_COUNT = 2;

        public SwipeFragmentPagerAdapter(FragmentManager fm) : base(fm)
        {
        }

        public override int Count => PAGE_COUNT;

        /// <summary>
        /// Overridden without calling base, so the adapter does not detach a page when the pager
        /// asks it to destroy one.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Object @object)
        {
        }

        public override Fragment GetItem(int position)
        {
            SwipeFragment fragment = new SwipeFragment();

            // The index travels in the Arguments bundle, which Android restores when it recreates
            // the fragment.
            return SwipeFragment.NewInstance(position);

        }
    }

    class SwipeFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Static, so one list is shared by all SwipeFragment instances.
        /// </summary>
        public static List<IParcelable> parcelList = new List<IParcelable>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.popup_custom_layout, container, false);
            LinearLayout textSliderView = view.FindViewById<LinearLayout>(Resource.Id.textSliderView);
            LinearLayout weatherSliderView = view.FindViewById<LinearLayout>(Resource.Id.weatherSliderView);

            // Any position other than 0 or 1 leaves both sliders with the visibility set in the
            // layout.
            int position = Arguments.GetInt("position");
            switch (position)
            {
                case 0:
                    textSliderView.Visibility = ViewStates.Visible;
                    weatherSliderView.Visibility = ViewStates.Gone;
                    break;
                case 1:
                    textSliderView.Visibility = ViewStates.Gone;
                    weatherSliderView.Visibility = ViewStates.Visible;
                    break;
            }
            DataDictionary(view);
            return view;
        }
        void DataDictionary(View view)
        {
            // Both texts are filled on every page, whichever slider is visible.
            view.FindViewById<TextView>(Resource.Id.tvHeader1).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_POINT_1");
            view.FindViewById<TextView>(Resource.Id.textView1).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("USG_LBL_POINT_2");
        }

        public static SwipeFragment NewInstance(int position)
        {
            SwipeFragment swipeFragment = new SwipeFragment();
            Bundle bundle = new Bundle();
            bundle.PutInt("position", position);
            swipeFragment.Arguments = bundle;
            return swipeFragment;
        }

    }

    class FilterTypes
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft maps it under its own property name.
        /// </summary>
        public bool IsSelected { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

    }



}
