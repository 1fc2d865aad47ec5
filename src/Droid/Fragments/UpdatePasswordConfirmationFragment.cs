/*
 * Shows the success screen after a password update, filling its labels from DataDictionary and the
 * address held in Session, and leads to the login security screen from its back image.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Helpers;


namespace Garmenix.Com.Droid.Fragments
{
    public class UpdatePasswordConfirmationFragment : BaseFragment
    {
        public static UpdatePasswordConfirmationFragment NewInstance() =>
            new UpdatePasswordConfirmationFragment { Arguments = new Bundle() };
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.LayoutChangePasswordConfirmation, container, false);
        }
        /// <summary>
        /// All texts are set once here; the fragment keeps no state after setup.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            TextView textViewLabel = view.FindViewById<TextView>(Resource.Id.textViewLabel);
            TextView textViewUpdate = view.FindViewById<TextView>(Resource.Id.textViewUpdate);
            TextView textViewUpdateToNewPassword = view.FindViewById<TextView>(Resource.Id.textViewUpdateToNewPassword);
            TextView emailTextView = view.FindViewById<TextView>(Resource.Id.emailTextView);
            textViewLabel.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_SUCCESS");
            // The same key is read once as a long description and once as a short one, for two
            // different labels.
            textViewUpdate.Text = DataDictionary.GetLongSiteCoreDescription("FPS_LBL_CONFIRMATION");
            // Session.emailId is displayed as it is; nothing here checks it.
            emailTextView.Text = Session.emailId;
            textViewUpdateToNewPassword.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_CONFIRMATION");
            TextView textViewHeader = view.FindViewById<TextView>(Resource.Id.textViewHeaderMessage);
            textViewHeader.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_UPDTCNF");

            ImageView imageBacktoPreviousFrag = view.FindViewById<ImageView>(Resource.Id.imageBacktoPreviousFrag);
            imageBacktoPreviousFrag.Click += NavigateBackCurrentFrag_Click;
        }
        /// <summary>
        /// Moves to a new LoginSecurityFragment through ReplaceFrag rather than popping this
        /// fragment off the back stack.
        /// </summary>
        private void NavigateBackCurrentFrag_Click(object sender, System.EventArgs e)
        {          
            ReplaceFrag(LoginSecurityFragment.NewInstance());
        }

    }
}
