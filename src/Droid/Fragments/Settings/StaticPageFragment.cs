using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;

namespace Garmenix.Com.Droid.Fragments.Settings
{
    /// <summary>
    /// A static text page opened from Settings. The "Condition" argument picks the page; 3 is the
    /// end user licence agreement, the only one Settings opens.
    /// </summary>
    public class StaticPageFragment : BaseFragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.StaticPageContent, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            if (Arguments.GetInt("Condition") == 3)
            {
                view.FindViewById<TextView>(Resource.Id.TxtTitle).Text = "End User License Agreement";
                var content = view.FindViewById<TextView>(Resource.Id.txtContentNew);
                content.TextFormatted = Html.FromHtml("The Garmenix mobile app is licensed, not sold, to you for use on devices you own or control, "
                    + "to view and manage your utility accounts. You may not copy, modify or reverse engineer the app. "
                    + "Your use of the app is also governed by the Terms of Use and the Privacy Policy.");
                content.MovementMethod = LinkMovementMethod.Instance;
            }
        }
    }
}
