using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Fragments.Settings
{
    /// <summary>
    /// A static text page opened from Settings. The "Condition" argument picks the page; 3 is the
    /// end user licence agreement, the only one Settings opens, with the title and text of the
    /// CMS label SETT_LBL_EULA.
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
                view.FindViewById<TextView>(Resource.Id.TxtTitle).Text = DataDictionary.GetShortSiteCoreDescription("SETT_LBL_EULA");
                var content = view.FindViewById<TextView>(Resource.Id.txtContentNew);
                content.TextFormatted = Html.FromHtml(DataDictionary.GetLongSiteCoreDescription("SETT_LBL_EULA"));
                content.MovementMethod = LinkMovementMethod.Instance;
            }
        }
    }
}
