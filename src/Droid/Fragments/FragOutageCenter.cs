/*
 * Runs an outage screen that first makes sure account dashboard data is loaded, then checks outage
 * status for the session's service point, and fills a status card, report cards and a contact-info
 * card. Handlers for both view models' CollectionChanged events read shared Session flags and
 * caches instead of their event arguments, so CheckAndLoadData and CheckOutageStatus call them
 * directly with null arguments when data is already cached. View-model subscriptions are made in
 * OnCreate; views are found in OnViewCreated before any command is executed. Clicks open other
 * outage fragments, and CustomURLSpan draws the extended-outage link bold with no underline.
 */
using System;
using Android.OS;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Garmenix.Com.Helpers;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Fragments.ContactInfo;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Fragments.OutageAlert;
using Android.Graphics.Drawables;
using Android.Content;
using Microsoft.AppCenter.Analytics;
using System.Collections.ObjectModel;
using Garmenix.Com.Models;
using Garmenix.Com.Models.ReportOutage;
using Android.Graphics;
using Android.Text;
using Garmenix.Com.ViewModels.Dashboard;
using Garmenix.Com.ViewModels.Usage;
using Garmenix.Com.ViewModels.ReportOutage;
using Garmenix.Com.ViewModels;
using Garmenix.Com.Droid.Helpers;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Fragment for the outage screen; it expects the host activity to supply AddFrag and
    /// ReplaceFrag navigation through BaseFragment and a container with id container_id.
    /// </summary>
    public class FragOutageCenter : BaseFragment
    {
        TextView tvError;
        RelativeLayout updateContactInfoCard;
        /// <summary>
        /// Each report card is paired with a loader layout, and the code switches the loader to
        /// Gone and the card to Visible together once it has what the card needs.
        /// </summary>
        LinearLayout llOutageStatus, llExtendedOutage,llReportOutage,llReportStreetLightOutage, outageStatusLoader, reportOutageLoader, reportSlOutageLoader,updateContactInfoLoaderCard;
        TextView tvOutageAddress, tvOutageEtr, tvOutageCause, tvExtendedOutageTitle, tvExtendedOutageDesc;
        TextView tvOutagePower, tvOutagePowerTime, tvOutageEtrTime, tvCrewStatus;

        /// <summary>
        /// Creates the fragment with an empty argument bundle already attached.
        /// </summary>
        public static FragOutageCenter NewInstance()
        {
            return new FragOutageCenter() { Arguments = new Bundle() };
        }
        
        ReportOutageViewModel viewModel { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance of this fragment and replaced with a fresh
        /// view model each time OnCreate runs.
        /// </summary>
        static AccountDashboardViewModel AccountDashboardViewModel { get; set; }

        /// <summary>
        /// Subscriptions happen here, before any view exists; the handlers only run after
        /// CheckAndLoadData issues a command or calls them directly, which happens at the end of
        /// OnViewCreated.
        /// </summary>
        public override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            viewModel = new ReportOutageViewModel();
            viewModel.OutageStatusResponse.CollectionChanged += OutageStatusCollectionChanged;
            viewModel.ErrorResponse.CollectionChanged += OutageStatusErrorCollectionChanged;

            AccountDashboardViewModel = new AccountDashboardViewModel();
            AccountDashboardViewModel.SuccessResponse.CollectionChanged += AccountDetailsCollectionChanged;
            AccountDashboardViewModel.ErrorResponse.CollectionChanged += AccountDetailsErrorCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_outage_center, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            tvError = view.FindViewById<TextView>(Resource.Id.tvOutageCtrError);
            llOutageStatus = view.FindViewById<LinearLayout>(Resource.Id.llOutageStatus);
            llReportOutage = view.FindViewById<LinearLayout>(Resource.Id.llReportOutage);
            llReportStreetLightOutage = view.FindViewById<LinearLayout>(Resource.Id.llReportStreetLightOutage);
            outageStatusLoader = view.FindViewById<LinearLayout>(Resource.Id.outageStatusLoader);
            reportOutageLoader = view.FindViewById<LinearLayout>(Resource.Id.reportOutageLoader);
            reportSlOutageLoader = view.FindViewById<LinearLayout>(Resource.Id.reportSlOutageLoader);

            tvOutageAddress = view.FindViewById<TextView>(Resource.Id.tvOutageCtrAddress);
            tvOutageEtr = view.FindViewById<TextView>(Resource.Id.tvOutageCtrEtr);
            tvOutageCause = view.FindViewById<TextView>(Resource.Id.tvOutageCtrCause);

            llExtendedOutage = view.FindViewById<LinearLayout>(Resource.Id.llExtendedOutage);
            tvExtendedOutageTitle = view.FindViewById<TextView>(Resource.Id.tvExtendedOutageTitle);
            tvExtendedOutageDesc = view.FindViewById<TextView>(Resource.Id.tvExtendedOutageDesc);

            tvOutagePower = view.FindViewById<TextView>(Resource.Id.tvOutageCtrPower);
            tvOutagePowerTime = view.FindViewById<TextView>(Resource.Id.tvOutageCtrPowerTime);
            tvOutageEtrTime = view.FindViewById<TextView>(Resource.Id.tvOutageCtrEtrTime);
            tvCrewStatus = view.FindViewById<TextView>(Resource.Id.tvOutageCrew);
            updateContactInfoLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.updateContactInfoLoaderCard);
            updateContactInfoCard = view.FindViewById<RelativeLayout>(Resource.Id.updateContactInfo);
            // The shared header layout is restyled here: white title, transparent background and
            // hidden back icon.
            view.FindViewById<TextView>(Resource.Id.tvactionOutageTitle).SetTextColor(Color.White);
            view.FindViewById<RelativeLayout>(Resource.Id.headerActionBarLayout).SetBackgroundResource(Color.Transparent);
            view.FindViewById<ImageView>(Resource.Id.ivbackIcon).Visibility = ViewStates.Gone;
            llReportOutage.Click += ReportServOutage_Click;
            llReportStreetLightOutage.Click += ReportStreetLightOutage_Click;
            updateContactInfoCard.Click += OutageAlerts_Click;
            view.FindViewById<LinearLayout>(Resource.Id.llOutageMap).Click += OutageMap_Click;
            view.FindViewById<LinearLayout>(Resource.Id.llOutageTips).Click += OutageTips_Click;
            // Sets the header title from the DataDictionary text with key AOC_LBL_OUTGS.
            SetDataDictionaryData(view);
            try
            {
                // Compares the Java simple class name of the host with the .NET type name and
                // stores this instance on whichever of the two known activities hosts it; any
                // exception is swallowed so loading still proceeds.
                if (Activity.Class.SimpleName.Equals(typeof(Garmenix.Com.Droid.Activities.Home.HomePageDummyActivity).Name))
                {
                    ((Garmenix.Com.Droid.Activities.Home.HomePageDummyActivity)Activity).FragOutageCenterInstance = this;
                }
                else if (Activity.Class.SimpleName.Equals(typeof(SplashActivity).Name))
                {
                    ((SplashActivity)Activity).FragOutageCenterInstance = this;
                }
            }
            catch (Exception)
            { }
            // Runs last so every view field used by the handlers has already been found.
            CheckAndLoadData();
        }

        private void SetDataDictionaryData(View view)
        {
            view.FindViewById<TextView>(Resource.Id.tvactionOutageTitle).Text = DataDictionary.GetShortSiteCoreDescription("AOC_LBL_OUTGS");
        }

        /// <summary>
        /// Three cases: dashboard data already cached, so redraw from the cache; a live session
        /// without data, so request it and wait for SuccessResponse to change; or no session, so
        /// hide the status card and show only the report and contact cards.
        /// </summary>
        private void CheckAndLoadData()
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                // Null sender and args are fine because the handler reads only Session state.
                AccountDetailsCollectionChanged(null, null);
            }
            else if (Session.IsSessionActive)
            {
                AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);
            }
            else
            {
                outageStatusLoader.Visibility = ViewStates.Gone;
                llOutageStatus.Visibility = ViewStates.Gone;
                reportOutageLoader.Visibility = ViewStates.Gone;
                llReportOutage.Visibility = ViewStates.Visible;
                reportSlOutageLoader.Visibility = ViewStates.Gone;
                llReportStreetLightOutage.Visibility = ViewStates.Visible;
                updateContactInfoLoaderCard.Visibility = ViewStates.Gone;
                updateContactInfoCard.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Acts only when Session.IsAccountDetailsDashboardApiLoaded is set, so a collection change
        /// that arrives without that flag leaves the loaders in place.
        /// </summary>
        private void AccountDetailsCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                reportOutageLoader.Visibility = ViewStates.Gone;
                llReportOutage.Visibility = ViewStates.Visible;
                reportSlOutageLoader.Visibility = ViewStates.Gone;
                llReportStreetLightOutage.Visibility = ViewStates.Visible;
                updateContactInfoLoaderCard.Visibility = ViewStates.Gone;
                updateContactInfoCard.Visibility = ViewStates.Visible;
                // The cards above are updated before this check. Only the usage tab needs the host
                // activity.
                if (Activity == null)
                {
                    return;
                }
                CommonViewControls.EnableDisableUsageTab(Activity);
                // Outage status is checked only after account details load, because
                // CheckOutageStatus needs Session.SPID and Session.Address.
                CheckOutageStatus();
            }
        }

        private void AccountDetailsErrorCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Ignores changes that leave the error collection empty, such as a clear.
            if (AccountDashboardViewModel.ErrorResponse.Count > 0)
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
            }
        }
        /// <summary>
        /// Uses cached incidents when Session.IsGetActiveIncidentsApiLoaded is set, otherwise
        /// requests them; results arrive through OutageStatusResponse changes.
        /// </summary>
        private void CheckOutageStatus()
        {
            if (Session.IsGetActiveIncidentsApiLoaded)
            {
                OutageStatusCollectionChanged(null, null);
            }
            else
            {
                // Both the service point id and the address are required; without either, the
                // status card and its loader are both hidden.
                if (!String.IsNullOrWhiteSpace(Session.SPID) && !String.IsNullOrWhiteSpace(Session.Address))
                {
                    viewModel.CheckOutageStatusCommand.Execute(null);
                }
                else
                {
                    outageStatusLoader.Visibility = ViewStates.Gone;
                    llOutageStatus.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Reads Session.ActiveIncidentsResponseCache rather than the view model's collection, and
        /// only its first element. An empty cache or a null ActiveIncidentCallReply returns early
        /// and leaves the loader as it was.
        /// </summary>
        private void OutageStatusCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<OutageStatusResponse> response = Session.ActiveIncidentsResponseCache;
            if (response.Count > 0)
            {
                if (response[0].ActiveIncidentCallReply == null)
                {
                    return;
                }
                // The flag is a string compared in lower case, so "True" and "TRUE" also match.
                // This branch fills the extended-outage card but does not set it Visible.
                if (response[0].ActiveIncidentCallReply.ExtendedOutageFlag.ToLower() == "true")
                {
                    tvExtendedOutageTitle.Text = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_TITLE");
                    string descPart1 = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC1");
                    string outageCenterText = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC2");
                    string descPart2 = DataDictionary.GetShortSiteCoreDescription("OUT_EXT_DESC3");                    
                    SpannableString text = new SpannableString(descPart1 + " " + outageCenterText + " " + descPart2);
                    // The link span covers only the middle text. With descPart1 of length 10 and
                    // outageCenterText of length 13, the span runs from 11 up to 24 exclusive,
                    // skipping the single spaces on either side.
                    text.SetSpan(new CustomURLSpan(AppSettings.OutageCenterUrl), descPart1.Length + 1, descPart1.Length + outageCenterText.Length + 1, 0);
                    tvExtendedOutageDesc.TextFormatted = text;
                    // LinkMovementMethod is needed for taps on the URL span to reach it; without
                    // it the link is drawn but does nothing.
                    tvExtendedOutageDesc.MovementMethod = global::Android.Text.Method.LinkMovementMethod.Instance;
                    tvExtendedOutageDesc.SetLinkTextColor(new Android.Graphics.Color(ContextCompat.GetColor(tvExtendedOutageDesc.Context, Resource.Color.colorLink)));
                }
                else
                {
                    llExtendedOutage.Visibility = ViewStates.Gone;
                }
                string lblAddress1 = DataDictionary.GetShortSiteCoreDescription("RPT_STATUS_ADDRESS1");
                string lblAddress2 = DataDictionary.GetShortSiteCoreDescription("RPT_STATUS_ADDRESS2");
                SpannableString addressText = new SpannableString(lblAddress1 + " " + Session.Address + " " + lblAddress2);
                // Same offset arithmetic as the link span: only Session.Address, between the two
                // labels, is bolded.
                addressText.SetSpan(new StyleSpan(TypefaceStyle.Bold), lblAddress1.Length + 1, lblAddress1.Length + Session.Address.Length + 1, 0);
                tvOutageAddress.TextFormatted = addressText;
                // The time row shows only when the string is non-blank and ConvertUTCTime returns
                // non-null; otherwise both label and time are hidden.
                if (!string.IsNullOrWhiteSpace(response[0].ActiveIncidentCallReply.PowerWentOffTime) &&
                                     (Utils.ConvertUTCTime(response[0].ActiveIncidentCallReply.PowerWentOffTime) != null))
                {
                    tvOutagePower.Text = DataDictionary.GetShortSiteCoreDescription("OUT_TIMEOFF_LBL");
                    tvOutagePowerTime.Text = Utils.ConvertUTCTime(response[0].ActiveIncidentCallReply.PowerWentOffTime);
                }
                else
                {
                    tvOutagePower.Visibility = ViewStates.Gone;
                    tvOutagePowerTime.Visibility = ViewStates.Gone;
                }
                if (!string.IsNullOrWhiteSpace(response[0].ActiveIncidentCallReply.EstimatedRestorationTime) &&
                    (Utils.ConvertUTCTime(response[0].ActiveIncidentCallReply.EstimatedRestorationTime) != null))
                {
                    tvOutageEtr.Text = DataDictionary.GetShortSiteCoreDescription("RPT_STATUS_ETR");
                    tvOutageEtrTime.Text = Utils.ConvertUTCTime(response[0].ActiveIncidentCallReply.EstimatedRestorationTime);
                }
                else
                {
                    // Without a usable restoration time, the ETR label shows the thank-you text
                    // and only the time view is hidden.
                    tvOutageEtr.Text = DataDictionary.GetShortSiteCoreDescription("RPT_LBL_THNKYOUREP");
                    tvOutageEtrTime.Visibility = ViewStates.Gone;
                }
                // Two variables differ only by case: lblcause holds the cause label text and
                // lblCause holds the cause value chosen below.
                string lblCause, lblcause = DataDictionary.GetShortSiteCoreDescription("RPT_STATUS_CAUSE");
                // A planned incident type wins over any cause code; then a non-blank cause code is
                // mapped to a message, else the unknown-cause constant is used.
                if (response[0].ActiveIncidentCallReply.IncidentType.ToLower().StartsWith("planned"))
                {
                    lblCause = DataDictionary.GetShortSiteCoreDescription("OUT_SCH_UPGRD");
                }
                else if (!string.IsNullOrWhiteSpace(response[0].ActiveIncidentCallReply.CauseCode))
                {
                    lblCause = Utils.GetOutageCauseMessage(response[0].ActiveIncidentCallReply.CauseCode);
                }
                else
                {
                    lblCause = Constants.ReportOutage.UnknownCauseMsg;
                }
                SpannableString causeText = new SpannableString(lblcause + " " + lblCause);
                // Bolds only the cause value after the label and its space.
                causeText.SetSpan(new StyleSpan(TypefaceStyle.Bold), lblcause.Length + 1, lblcause.Length + lblCause.Length + 1, 0);
                tvOutageCause.TextFormatted = causeText;
                string lblCrewStatus = DataDictionary.GetShortSiteCoreDescription("OUT_CREW_LBL");
                string crewStatus = (response[0].ActiveIncidentCallReply.CrewStatus);
                // The crew status is matched in lower case against the allowed list but shown with
                // its original casing; an unlisted status hides the crew line.
                if (Array.IndexOf(Constants.ReportOutage.AllowedOutageCrewStatus, crewStatus.ToLower()) > -1)
                {
                    SpannableString crewStatusText = new SpannableString(lblCrewStatus + " " + crewStatus);
                    crewStatusText.SetSpan(new StyleSpan(TypefaceStyle.Bold), lblCrewStatus.Length + 1,
                                                                lblCrewStatus.Length + crewStatus.Length + 1, 0);
                    tvCrewStatus.TextFormatted = crewStatusText;
                }
                else
                {
                    tvCrewStatus.Visibility = ViewStates.Gone;
                }
                // The loader is swapped for the card only after every row has been filled.
                outageStatusLoader.Visibility = ViewStates.Gone;
                llOutageStatus.Visibility = ViewStates.Visible;
            }
        }

        private void OutageStatusErrorCollectionChanged(object sender, global::System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any outage-status error hides both the loader and the status card, so no partial
            // card shows.
            if (viewModel.ErrorResponse.Count > 0)
            {
                outageStatusLoader.Visibility = ViewStates.Gone;
                llOutageStatus.Visibility = ViewStates.Gone;
            }
        }

        private void ReportServOutage_Click(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                { "Service Outage", "Click" }});
            // A signed-in user with a known address goes to the report form; anyone else is sent
            // to enter an address first.
            if (Session.IsSessionActive && !string.IsNullOrEmpty(Session.Address))
            {
                AddFrag(FragReportOutage.NewInstance(), typeof(FragOutageCenter).Name);
            }
            else
            {
                AddFrag(FragNewOutageAddress.NewInstance(), typeof(FragOutageCenter).Name);
            }
        }

        private void ReportStreetLightOutage_Click(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                { "Streetlight Outage", "Click" }});
            // The shared street-light report data is reset to null before the street-light
            // fragment opens.
            App.streetLightOutageData = null;
            AddFrag(FragStreetLightOutage.NewInstance(), typeof(FragOutageCenter).Name);
        }

        private void OutageMap_Click(object sender, EventArgs e)
        {
            // The map opens only when online; the analytics event is tracked only in that case,
            // while offline taps show the no-internet error instead.
            if (IsOnline(Activity))
            {
                Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                    { "Outage Map", "Click" }});
                FragOutageMap fragOutageMap = FragOutageMap.NewInstance();
                fragOutageMap.ShowPage = 0;
                AddFrag(fragOutageMap, typeof(FragOutageMap).Name);
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
            }
        }

        private void OutageTips_Click(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                { "Outage Tips", "Click" }});
            FragOutageTips fragOutageMap = FragOutageTips.NewInstance();           
            AddFrag(fragOutageMap, typeof(FragOutageTips).Name);
        }

        /// <summary>
        /// Signed-in users are moved to the contact info summary; others are sent to log in.
        /// </summary>
        private void OutageAlerts_Click(object sender, EventArgs e)
        {
            Analytics.TrackEvent("Outage", new System.Collections.Generic.Dictionary<string, string> {
                { "Update contact info", "Click" }});
            if (Session.IsSessionActive)
            {
                // For the reason of clicking the Update Contact Info link on Report outage page
                var backStackEntryCount = FragmentManager.BackStackEntryCount;
                if (backStackEntryCount > 0)
                {
                    // The count is read once before the loop, so exactly that many pops are
                    // requested even though PopBackStack is asynchronous and the count does not
                    // change during the loop.
                    for (int i = 1; i <= backStackEntryCount; ++i)
                    {
                        FragmentManager.PopBackStack();
                    }
                }
                ContactInfoSummary fragContactInfoSummary = ContactInfoSummary.NewInstance();
                Bundle data = new Bundle();
                // Flags the contact summary that it was opened from the outage screen.
                data.PutBoolean("IsComingFromOutage",true);
                fragContactInfoSummary.Arguments = data;
                FragmentManager.BeginTransaction().Replace(Resource.Id.container_id, fragContactInfoSummary).Commit();
                ((HomePageDummyActivity)Activity).SetSelectedMenu(4);
            }
            else
            {
                ForceUserToLogin(Activity);
            }
        }

        /// <summary>
        /// Public entry point that swaps this screen for the new-address report fragment under this
        /// fragment's name.
        /// </summary>
        public void RepostAnotherOutageIssue()
        {
            ReplaceFrag(FragNewOutageAddress.NewInstance(), typeof(FragOutageCenter).Name);
        }

        /// <summary>
        /// Shows the status loader again and reruns the whole load sequence; if the incidents flag
        /// is still set, the status is redrawn from the cached response instead of being fetched
        /// again.
        /// </summary>
        public void RecheckStatusAfterRptOtg()
        {
            outageStatusLoader.Visibility = ViewStates.Visible;
            llOutageStatus.Visibility = ViewStates.Gone;
            CheckAndLoadData();
        }
    }

    /// <summary>
    /// URL span used for the outage-center link in the extended-outage description.
    /// </summary>
    public class CustomURLSpan : URLSpan
    {
        public CustomURLSpan(string url) : base(url)
        {
        }
        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            // Applied after the base link styling, so the link keeps its link color but drops the
            // underline and is drawn bold.
            ds.UnderlineText = false;
            ds.SetTypeface(Typeface.DefaultBold);
        }
    }
}
