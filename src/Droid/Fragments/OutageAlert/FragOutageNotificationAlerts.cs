/*
 * Lets the user turn outage alerts (notification type "12") or payment-due alerts (any other type)
 * on and off for email and for up to three SMS numbers. OnViewCreated builds the view model from
 * the fragment argument, subscribes to its response and error collections, then starts a fetch;
 * later steps run from those collection-changed handlers. Checkbox toggles call Update, which
 * removes the checkbox handlers before sending, so that the UI rebuilt from the next response can
 * set Checked without sending again; the rebuild branch of NotificationsCollectionChanged adds
 * them back. The flags showFlag and fetchFlag, with currentIndex, decide whether a response
 * continues an SMS chain, triggers a refetch, or is drawn into the UI.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Logging;
using Garmenix.Com.Models.OutageAlerts;
using Garmenix.Com.Models.OutageAlerts.UpdateModel;
using Garmenix.Com.ViewModels.OutageAlerts;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using static Android.Views.View;
using static Android.Widget.CompoundButton;
namespace Garmenix.Com.Droid.Fragments.OutageAlert
{
    /// <summary>
    /// Implements IUpdateNotification and passes itself to TextsCheckboxAdapter; server requests go
    /// through AlertViewModel commands, and results are read back from its observable collections.
    /// </summary>
    public class FragOutageNotificationAlerts: BaseFragment, IUpdateNotification
    {
        private CheckBox cbTextNotif;
        private CheckBox cbEmailNotif;
        private TextView tvEmailId;
        private TextView tvMobileNumber;
        private TextView tvVisitGARMENIXSite;
        private TextView tvScreenTitle;
        private TextView tvDescription;
        /// <summary>
        /// Read once from the "ArgNotificationType" argument; "12" selects the outage texts and
        /// request shape, and every other value, including the empty default, selects payment-due.
        /// </summary>
        private string NOTIFICATION_TYPE;
        private TextView tvError;
        private RelativeLayout layoutEmail;
        private RelativeLayout layoutSMS;
        /// <summary>
        /// Remembers which checkbox started the pending update so ErrorOccurredCollectionChanged
        /// can flip it back when the server reports an error; cleared after a rebuild or an error.
        /// </summary>
        private CheckBox CurrentClickedCheckbox = null;
        private RecyclerView rvPeakUsageTexts;
        private TextsCheckboxAdapter PeakUsageListadapter;
        /// <summary>
        /// False while an SMS toggle is walking through several contact ids one request at a time;
        /// set back to true when the last id's response arrives.
        /// </summary>
        private bool showFlag;
        /// <summary>
        /// Set by Update for a "C1AC" subscribe and cleared by FetchNotificationsAndUpdateUI; while
        /// true, the response that ends an update triggers a fresh fetch instead of a UI rebuild.
        /// </summary>
        private bool fetchFlag;
        /// <summary>
        /// State of the SMS chain: currentContactId is a snapshot of the ids to update,
        /// currentIndex the one in flight, and currentSubscription and currentNotificationType are
        /// reused for each follow-up request.
        /// </summary>
        private string currentSubscription;
        private string currentNotificationType;
        private List<string> currentContactId;
        private int currentIndex;
        /// <summary>
        /// Day count for payment-due alerts, read from the first preference's first element and
        /// sent back as the element value on every non-"12" update.
        /// </summary>
        private string currentDays;
        /// <summary>
        /// The Bundle starts empty; unless the caller adds "ArgNotificationType", NOTIFICATION_TYPE
        /// becomes "" and the screen shows the payment-due variant.
        /// </summary>
        public static FragOutageNotificationAlerts NewInstance()
        {
            FragOutageNotificationAlerts frag1 = new FragOutageNotificationAlerts
            {
                Arguments =  new Bundle()
            };
            return frag1;
        }
        public OutageAlertsViewModel AlertViewModel { get; set; }
        public Garmenix.Com.Models.OutageAlerts.FetchModel.OutageAlertsFetch FetchRequest { get; set; }
        public int NotificationDetailsChanged { get; private set; }
        /// <summary>
        /// These start as empty lists so the adapter built in OnViewCreated has non-null data
        /// before the first response; TextEmails has no initializer and is first assigned in the
        /// rebuild branch of NotificationsCollectionChanged.
        /// </summary>
        public List<DeliveryTypeDetail>? PeakUsageTextNumbers { get; set; } = new();
        public List<DeliveryTypeDetail>? TextEmails { get; set; }
        public List<NotificationPrefList>? PeakUsageSubscribedTextNumbers { get; set; } = new();

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.frag_Outage_PeakUsage_Alert, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The default makes a missing argument read as "", which falls into the payment-due
            // branch below.
            NOTIFICATION_TYPE = Arguments.GetString("ArgNotificationType", "");


            // The view model is created per view, so ServiceResponse must subscribe to its fresh
            // collections before any command runs.
            AlertViewModel = new OutageAlertsViewModel(NOTIFICATION_TYPE);
            FetchRequest = new Garmenix.Com.Models.OutageAlerts.FetchModel.OutageAlertsFetch();

            var imgClose = view.FindViewById<ImageView>(Resource.Id.ivClose);
            imgClose.Visibility = ViewStates.Visible;
            imgClose.Click += CloseCurrentFrag_Click;

            layoutEmail = view.FindViewById<RelativeLayout>(Resource.Id.layout_Email);
            layoutSMS = view.FindViewById<RelativeLayout>(Resource.Id.layout_SMS);
            cbTextNotif = view.FindViewById<CheckBox>(Resource.Id.cb_SMS);
            cbEmailNotif = view.FindViewById<CheckBox>(Resource.Id.cb_Email);
            var imgBanner = view.FindViewById<ImageView>(Resource.Id.ivBanner);
            imgBanner.SetImageResource(Resource.Drawable.b_profile_notifications);
            // Both checkboxes stay disabled until HandleNotificationResponse finds a matching
            // delivery type in the fetched data.
            cbTextNotif.Enabled = false;
            cbEmailNotif.Enabled = false;

            tvMobileNumber = view.FindViewById<TextView>(Resource.Id.tv_MobileNumber);
            tvEmailId = view.FindViewById<TextView>(Resource.Id.tv_EmailId);
            tvVisitGARMENIXSite = view.FindViewById<TextView>(Resource.Id.tv_VisitGARMENIXSite);
            tvError = view.FindViewById<TextView>(Resource.Id.tv_error);

            tvScreenTitle = view.FindViewById<TextView>(Resource.Id.tv_ScreenTitle);
            tvDescription = view.FindViewById<TextView>(Resource.Id.tv_ScreenDescription);

            rvPeakUsageTexts = view.FindViewById<RecyclerView>(Resource.Id.rv_checkboxnumbers);

            var layoutManager = new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false);
            rvPeakUsageTexts.SetLayoutManager(layoutManager);

            // The adapter receives the current list instances; UpdateList later hands it the
            // replaced lists built by UpdateData.
            PeakUsageListadapter = new TextsCheckboxAdapter(Activity, this, PeakUsageTextNumbers, PeakUsageSubscribedTextNumbers, NOTIFICATION_TYPE);
            if (NOTIFICATION_TYPE == "12" )
            {
                view.FindViewById<TextView>(Resource.Id.tv_Header).Text = DataDictionary.GetShortSiteCoreDescription("ALR_LBL_OUTGALRTS");
                tvScreenTitle.Text = DataDictionary.GetShortSiteCoreDescription("ALR_LBL_SUBALRTS");
                tvDescription.Text = $"•  {DataDictionary.GetShortSiteCoreDescription("ALR_LBL_POWOUTGAREA")}\n" +
                          $"•  {DataDictionary.GetShortSiteCoreDescription("ALR_LBL_ETRP")}\n" +
                          $"•  {DataDictionary.GetShortSiteCoreDescription("ALR_LBL_UPDTETR")}\n" +
                          $"•  {DataDictionary.GetShortSiteCoreDescription("ALR_LBL_PWRRESTAREA")}";
                tvDescription.Visibility = ViewStates.Visible;

            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.tv_Header).Text = DataDictionary.GetShortSiteCoreDescription("ALR_LBL_PMNT_DUE");
                // The title starts at 3 days and is rewritten by HandleNotificationResponse once
                // the saved preference is known.
                tvScreenTitle.Text = string.Format(Resources.GetString(Resource.String.notification_tv_numberOfDays_payment), "3");
                tvDescription.Visibility = ViewStates.Gone;
            }


            MakeGARMENIXSpannable();

            // Subscribing in ServiceResponse before the fetch lets the first response reach
            // NotificationsCollectionChanged; with showFlag true and fetchFlag false it takes the
            // rebuild branch, which also attaches the checkbox handlers for the first time.
            showFlag = true;
            fetchFlag = false;
            ServiceResponse();
            FetchNotificationsAndUpdateUI();

        }

        /// <summary>
        /// Paired with UnRegisterCheckboxEvents: each rebuild adds the handlers once and each
        /// Update removes them once, so in the normal cycle a handler is not attached twice.
        /// </summary>
        private void GenerateCheckboxEvents()
        {
            cbEmailNotif.CheckedChange += UpdateEmailCheckedState_Click;
            cbTextNotif.CheckedChange += UpdateTextMobileCheckedState_Click;
        }
        private void UnRegisterCheckboxEvents()
        {
            cbEmailNotif.CheckedChange -= UpdateEmailCheckedState_Click;
            cbTextNotif.CheckedChange -= UpdateTextMobileCheckedState_Click;
        }
        /// <summary>
        /// The dialog variable is captured by both button lambdas before Create assigns it, which
        /// lets either button dismiss the shown dialog; Yes then opens
        /// AppSettings.GARMENIX_WEBSITE_LINK with a view intent.
        /// </summary>
        private void VisitGARMENIXSite_Click(object sender, EventArgs e)
        {
            var dialog = (Android.App.Dialog)null;
            var alert = new AlertDialog.Builder(Activity);
            alert.SetTitle(DataDictionary.GetShortSiteCoreDescription("NOT_LVNG_GARMENIX"));
            alert.SetMessage(DataDictionary.GetShortSiteCoreDescription("NOT_LBL_REDRCTAPS"));
            alert.SetPositiveButton(Resources.GetString(Resource.String.general_yes), (senderAlert, args) =>
            {
                if ((object)dialog != null && dialog.IsShowing)
                {
                    dialog.Dismiss();
                }

                var uri = Android.Net.Uri.Parse(AppSettings.GARMENIX_WEBSITE_LINK);
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);


                return;
            });
            alert.SetNegativeButton(Resources.GetString(Resource.String.general_no_text), (senderAlert, args) =>
            {
                if ((object)dialog != null && dialog.IsShowing)
                {
                    dialog.Dismiss();
                }
                return;

            });
            dialog = alert.Create();
            dialog.Show();

        }


        /// <summary>
        /// Sends one request per SMS contact, starting at index 0, and leaves the rest to
        /// NotificationsCollectionChanged. Checking subscribes ("C1AC") every listed number;
        /// unchecking unsubscribes ("C1IN") every number that has a saved SMS preference. Both
        /// analytics events are tracked on every toggle regardless of NOTIFICATION_TYPE.
        /// </summary>
        private void UpdateTextMobileCheckedState_Click(object sender, EventArgs e)
        {
            showFlag = false;
            currentIndex = 0;

            CurrentClickedCheckbox = cbTextNotif;
            try
            {
                if (cbTextNotif.Checked)
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Outage Alerts - Text", "On" } });
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Payment Due - Text", "On" } });
                    currentSubscription = "C1AC";
                    currentNotificationType = NOTIFICATION_TYPE;
                    // Example: with listed numbers A, B and C the ids become [A, B, C]; this call
                    // sends A, and the next two responses send B and C.
                    currentContactId = PeakUsageTextNumbers.Select(item => item.ContactId).ToList();
                    // If the id list is empty, indexing throws and the catch only logs it, so no
                    // request is sent.
                    Update("C1AC", "SMS", NOTIFICATION_TYPE, currentContactId[currentIndex]);
                }
                else
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Outage Alerts - Text", "Off" } });
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Payment Due - Text", "Off" } });
                    currentSubscription = "C1IN";
                    currentNotificationType = NOTIFICATION_TYPE;
                    currentContactId = PeakUsageSubscribedTextNumbers.Select(item => item.ContactID).ToList();
                    Update("C1IN", "SMS", NOTIFICATION_TYPE, currentContactId[currentIndex]);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message);
            }
        }
        /// <summary>
        /// Email has a single contact, so one request is sent and Update looks the contact up by
        /// delivery type; nothing is sent until a fetch has filled NotificationResponse, since
        /// Update reads its first entry.
        /// </summary>
        private void UpdateEmailCheckedState_Click(object sender, EventArgs e)
        {
            CurrentClickedCheckbox = cbEmailNotif;
            try
            {
                if (this.AlertViewModel.NotificationResponse.Count > 0)
                {
                    if (cbEmailNotif.Checked)
                    {
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Outage Alerts - Email", "On" } });
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Payment Due - Email", "On" } });
                        // The delivery type must match the list Update searches when contactId is
                        // null. "GARMENIX.COM EMAIL" is found in DeliveryTypeDetails for "C1AC".
                        // "EMAI" is found in NotificationPrefList for "C1IN".
                        Update("C1AC", "GARMENIX.COM EMAIL", NOTIFICATION_TYPE);
                    }
                    else
                    {
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Outage Alerts - Email", "Off" } });
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Payment Due - Email", "Off" } });
                        Update("C1IN", "EMAI", NOTIFICATION_TYPE);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message);
            }
        }

        /// <summary>
        /// Resets the status bar colour and pops this fragment off the back stack, the same steps
        /// as BackToPage.
        /// </summary>
        private void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack();
        }

        /// <summary>
        /// Exceptions while subscribing are only written to the console.
        /// </summary>
        private void ServiceResponse()
        {
            try
            {
                this.AlertViewModel.NotificationResponse.CollectionChanged += NotificationsCollectionChanged;
                this.AlertViewModel.ErrorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Runs when the view model adds an error: it redraws the list, flips the checkbox that
        /// started the update back to its earlier state, and shows the first error. The flip does
        /// not send another request because Update removed the checkbox handlers before sending.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            try
            {
                if (AlertViewModel != null && AlertViewModel.ErrorResponse.Count != 0)
                {
                    this.UpdateList();

                    if (CurrentClickedCheckbox != null)
                        CurrentClickedCheckbox.Checked = !CurrentClickedCheckbox.Checked;

                    CurrentClickedCheckbox = null;

                    CheckError();
                }

            }
            catch (Exception exception)
            {
                this.DismissDialog();
                System.Console.Write(exception);
            }
        }

        /// <summary>
        /// Decides what a response means from two flags. showFlag false: an SMS chain is running,
        /// so either mark it finished at the last index or redraw and send the next id. showFlag
        /// true with fetchFlag false: rebuild lists and checkboxes from the response and reattach
        /// handlers. showFlag true with fetchFlag true: the previous update was a subscribe, so
        /// fetch again. Example with ids [A, B, C]: A's response moves currentIndex to 1 and sends
        /// B, B's sends C, and C's sets showFlag so the same call falls through to a later branch.
        /// </summary>
        private void NotificationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.AlertViewModel.NotificationResponse.Count > 0)
            {

                if(showFlag == false)
                {
                    if (currentIndex == currentContactId.Count - 1)
                    {
                        showFlag = true;
                    }
                    else
                    {
                        currentIndex++;
                        // Intermediate responses redraw the list with fresh collections but keep
                        // the loading dialog open; currentContactId was snapshotted before the
                        // chain, so rebuilding these lists does not change which ids remain.
                        PeakUsageTextNumbers = new List<DeliveryTypeDetail>();
                        PeakUsageSubscribedTextNumbers = new List<NotificationPrefList>();
                        HandleNotificationResponse();
                        UpdateData();
                        UpdateList();
                        Update(currentSubscription, "SMS", currentNotificationType, currentContactId[currentIndex]);
                    }
                }
                if (showFlag == true && fetchFlag == false)
                {
                    // All three lists are replaced before refilling, because UpdateData only
                    // appends.
                    PeakUsageTextNumbers = new List<DeliveryTypeDetail>();
                    TextEmails = new List<DeliveryTypeDetail>();
                    PeakUsageSubscribedTextNumbers = new List<NotificationPrefList>();
                    DismissDialog();
                    HandleNotificationResponse();
                    // HandleNotificationResponse enables the boxes and sets texts and days; the
                    // checks it set are cleared here, so the final Checked state comes only from
                    // UpdateData. GenerateCheckboxEvents attaches the update handlers only at the
                    // end, so these Checked changes do not call Update.
                    DisableCheckboxes();
                    UpdateData();
                    UpdateList();
                    UpdateHideLayouts();
                    CurrentClickedCheckbox = null;
                    GenerateCheckboxEvents();
                }
                // FetchNotificationsAndUpdateUI clears fetchFlag, so the response to this fetch is
                // drawn by the branch above.
                if (showFlag == true && fetchFlag == true)
                {
                    DismissDialog();
                    FetchNotificationsAndUpdateUI();
                }
            }
        }

        /// <summary>
        /// Reads only the first response entry: enables each checkbox whose delivery type is
        /// present, shows its contact, ticks boxes from preferences when IsNotifyActive is the
        /// string "true", and on payment-due screens reads the day count.
        /// </summary>
        private void HandleNotificationResponse()
        {
            if (this.AlertViewModel.NotificationResponse.Count != 0)
            {
                {
                    foreach (var details in AlertViewModel.NotificationResponse[0].ElligNtfcDelvryType.DeliveryTypeDetails)
                    {
                        if (details.DeliveryType == "GARMENIX.COM EMAIL")
                        {
                            this.tvEmailId.Text = details.ContactDetail;
                            cbEmailNotif.Enabled = true;

                        }
                        if (details.DeliveryType == "SMS")
                        {
                            this.tvMobileNumber.Text = details.ContactDetail;
                            cbTextNotif.Enabled = true;
                        }
                    }
                    if (this.AlertViewModel.NotificationResponse[0].IsNotifyActive == "true")
                    {
                        foreach (var NotificationPref in AlertViewModel.NotificationResponse[0].NotificationPrefList)
                        {
                            if (NotificationPref.DeliveryType == "EMAI")
                            {
                                cbEmailNotif.Checked = true;

                            }
                            if (NotificationPref.DeliveryType == "SMS")
                            {
                                cbTextNotif.Checked = true;
                            }
                        }
                    }
                    if (NOTIFICATION_TYPE != "12")
                    {
                        if (this.AlertViewModel.NotificationResponse[0].NotificationPrefList.Count == 0)
                        {
                            // Example: with no saved preferences currentDays is "3"; otherwise the
                            // first preference's first element value is used, so that preference
                            // must carry at least one element.
                            currentDays = "3";
                        }
                        else currentDays = this.AlertViewModel.NotificationResponse[0].NotificationPrefList[0].NotificationElements[0].Value;

                        tvScreenTitle.Text = string.Format(Resources.GetString(Resource.String.notification_tv_numberOfDays_payment), currentDays);
                    }
                }
            }
            else
            {
                // Shows the can't-connect message when the response list is empty.
                ShowError(tvError, Resource.String.general_cant_connect_server_text);
            }
        }
        /// <summary>
        /// Clears Checked on both boxes; Enabled is left as it is.
        /// </summary>
        private void DisableCheckboxes()
        {
            cbEmailNotif.Checked = false;
            cbTextNotif.Checked = false;
        }

        /// <summary>
        /// Rebuilds the lists from every response entry whose NotificationType equals
        /// NOTIFICATION_TYPE; TextEmails and both SMS lists must already be non-null lists.
        /// </summary>
        private void UpdateData()
        {
            foreach (var notificationType in AlertViewModel.NotificationResponse)
            {
                foreach (var details in notificationType.ElligNtfcDelvryType.DeliveryTypeDetails)
                {
                    if (notificationType.NotificationType == NOTIFICATION_TYPE)
                    {
                        if (details.DeliveryType == "GARMENIX.COM EMAIL")
                        {
                            TextEmails.Add(details);
                            tvEmailId.Text = details.ContactDetail;

                        }
                        if (details.DeliveryType == "SMS")
                        {
                            // At most three SMS contacts are listed, but the label ends on the
                            // last SMS contact seen, even past the third. Example: contacts A, B,
                            // C, D give the list [A, B, C] and the label D.
                            if (PeakUsageTextNumbers.Count < 3)
                            {
                                PeakUsageTextNumbers.Add(details);
                            }
                            tvMobileNumber.Text = details.ContactDetail;
                        }
                    }
                }
            }

            // The second pass ticks email when an EMAI preference points at a listed email
            // contact, and adds an SMS preference to the subscribed list only when its contact is
            // among the listed numbers. Example: preferences for B and D with list [A, B, C] add
            // only B and tick the SMS box.
            foreach (var notificationType in AlertViewModel.NotificationResponse)
            {
                foreach (var NotificationPref in notificationType.NotificationPrefList)
                {
                    if (notificationType.NotificationType == NOTIFICATION_TYPE)
                    {
                        if (NotificationPref.DeliveryType == "EMAI")
                        {


                            if (TextEmails.Any(contact => contact.ContactId == NotificationPref.ContactID))
                            {
                                tvEmailId.Text = NotificationPref.ContactDetail;
                                cbEmailNotif.Checked = true;
                            }
                        }
                        else if (NotificationPref.DeliveryType == "SMS" && PeakUsageTextNumbers.Any(contact => contact.ContactId == NotificationPref.ContactID))
                        {
                            PeakUsageSubscribedTextNumbers.Add(NotificationPref);
                            cbTextNotif.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hands both lists to the adapter and sets it on the RecyclerView again so rows are
        /// rebuilt from the new data.
        /// </summary>
        private void UpdateList()
        {
            PeakUsageListadapter.UpdateData(PeakUsageTextNumbers, PeakUsageSubscribedTextNumbers);
            PeakUsageListadapter.type = false;
            rvPeakUsageTexts.SetAdapter(PeakUsageListadapter);
        }

        /// <summary>
        /// An error from the view model takes precedence over message; with no errors and an empty
        /// message nothing happens. Either error disables the list items and makes the next
        /// checkbox change close the screen.
        /// </summary>
        public void CheckError(string message = "")
        {

            if (this.AlertViewModel.ErrorResponse.Count != 0)
            {
                DismissDialog();
                ShowError(tvError, AlertViewModel.ErrorResponse[0]);
                EnableButtons(false);
            }
            else if (message.Length > 0)
            {
                DismissDialog();
                ShowError(tvError, message);
                EnableButtons(false);
            }

        }
        /// <summary>
        /// With false, each call adds two more anonymous handlers that pop the fragment on any
        /// checkbox change; UnRegisterCheckboxEvents does not remove them. With true only the
        /// adapter items are enabled.
        /// </summary>
        public void EnableButtons(bool flag)
        {
            PeakUsageListadapter.SetItemsEnabled(flag);
            if (flag == false)
            {
                cbEmailNotif.CheckedChange += (a, b) => { BackToPage(); };
                cbTextNotif.CheckedChange += (a, b) => { BackToPage(); };
            }
        }

        /// <summary>
        /// Colours characters 50 to 56 (end index 57 is exclusive) of the string resource, so that
        /// text must be at least 57 characters long or SetSpan throws; clicking the text opens the
        /// leave-site dialog.
        /// </summary>
        private void MakeGARMENIXSpannable()
        {
            var ss = new SpannableString(Resources.GetString(Resource.String.notifications_Visit_GARMENIX));
            ss.SetSpan(new ForegroundColorSpan(new Color(ContextCompat.GetColor(Activity, Resource.Color.GreenColor))), 50, 57, 0);

            tvVisitGARMENIXSite.TextFormatted = ss;
            tvVisitGARMENIXSite.Click += VisitGARMENIXSite_Click;
        }

        /// <summary>
        /// Fills the fetch request from the session ids and runs the fetch command; the answer
        /// arrives through NotificationsCollectionChanged. fetchFlag is cleared after the request
        /// is issued so its response is drawn rather than triggering another fetch.
        /// </summary>
        private void FetchNotificationsAndUpdateUI()
        {
            try
            {
                ShowLoading(Activity);
                FetchRequest.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.FetchNotifications.AccountId = Session.AccountId;
                FetchRequest.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.FetchNotifications.PersonId = Session.PersonId;
                FetchRequest.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.FetchNotifications.SaId = Session.SAID;
                AlertViewModel.FetchNotficationCommand.Execute(FetchRequest);
                fetchFlag = false;
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message);
            }
        }

        /// <summary>
        /// A row is hidden only when it has no contact text and its box is unchecked, so a
        /// subscribed preference stays visible.
        /// </summary>
        private void UpdateHideLayouts()
        {
            if (string.IsNullOrEmpty(tvEmailId.Text) && !cbEmailNotif.Checked)
            {
                layoutEmail.Visibility = ViewStates.Gone;
            }
            else
            {
                layoutEmail.Visibility = ViewStates.Visible;
            }
            if (string.IsNullOrEmpty(tvMobileNumber.Text) && !cbTextNotif.Checked)
            {
                layoutSMS.Visibility = ViewStates.Gone;
            }
            else
            {
                layoutSMS.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Builds one preference change for a single contact and runs the update command; it always
        /// returns true, and failures while building are shown in tvError. "C1AC" sends an empty
        /// PersonId and sets fetchFlag; other flags send the session PersonId and the saved
        /// preference id. When contactId is empty the contact is looked up by deliveryType, so the
        /// type must match the list being searched.
        /// </summary>
        public bool Update(string subscriptionFlag, string deliveryType, string notificationType, string contactId = null)
        {
            try
            {
                // Equivalent to showFlag || currentIndex <= 0: the loading dialog is shown for a
                // single update and for the first request of an SMS chain, not for its follow-up
                // requests.
                if ((showFlag == true) || (showFlag == false && currentIndex <= 0))
                {
                    ShowLoading(Activity);
                }
                Garmenix.Com.Models.OutageAlerts.UpdateModel.OutageAlertsUpdate updateOutageAlerts = new Models.OutageAlerts.UpdateModel.OutageAlertsUpdate();
                updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.AccountId = Session.AccountId;
                updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.CssUser = "MOBAPP";
                updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType.Add(new Models.OutageAlerts.UpdateModel.NotificationTypes());

                if (subscriptionFlag == "C1AC")
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.PersonId = "";
                    if (string.IsNullOrEmpty(contactId))
                    {
                        // If no detail matches, no ContactId is assigned and the request is still
                        // sent.
                        var notification = this.AlertViewModel.NotificationResponse[0].ElligNtfcDelvryType.DeliveryTypeDetails.FirstOrDefault(notification => notification.DeliveryType == deliveryType);
                        if (notification != null)
                        {
                            updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].ContactId = notification.ContactId;
                        }
                    }
                    else
                    {
                        updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].ContactId = contactId;
                    }
                    fetchFlag = true;
                }
                else
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.PersonId = Session.PersonId;
                    if (string.IsNullOrEmpty(contactId))
                    {
                        var pref = this.AlertViewModel.NotificationResponse[0].NotificationPrefList.FirstOrDefault(notification => notification.DeliveryType == deliveryType);
                        if (pref != null)
                        {
                            updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationPrefId = pref.NotificationPrefID;
                            updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].ContactId = pref.ContactID;
                        }
                    }
                    else
                    {
                        // An explicit contactId is sent as given, and the preference id is added
                        // only when a saved preference exists for that contact.
                        var preff = this.AlertViewModel.NotificationResponse[0].NotificationPrefList.FirstOrDefault(notification => notification.ContactID == contactId);
                        updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].ContactId = contactId;
                        if (preff != null)
                        {
                            updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationPrefId = preff.NotificationPrefID;
                        }

                    }
                }

                // Both the eligibility name "GARMENIX.COM EMAIL" and the preference name "EMAI"
                // are sent as "EMAI"; anything else is sent as "SMS".
                if (deliveryType == "GARMENIX.COM EMAIL" || deliveryType == "EMAI")
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].DeliveryType = "EMAI";
                }
                else
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].DeliveryType = "SMS";
                }

                updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationType = NOTIFICATION_TYPE;
                updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].SubscriptionFlag = subscriptionFlag;

                // Outage requests carry one empty element plus the user name; payment-due requests
                // copy Seq and Label from the first required element and resend the day count last
                // read in HandleNotificationResponse.
                if (NOTIFICATION_TYPE == "12")
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationElements.Add(new NotificationElement());
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.UserName = Session.UserName;
                }
                else
                {
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationElements.Add(new NotificationElement());
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationElements[0].Seq = AlertViewModel.NotificationResponse[0].RequiredNotfcElements.NotificationElements[0].Seq;
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationElements[0].Label = AlertViewModel.NotificationResponse[0].RequiredNotfcElements.NotificationElements[0].Label;
                    updateOutageAlerts.ManageNotificationsPreferenceRequest.ManageNotificationsPreferenceReq.UpdateBillNotifications.NotificationType[0].NotificationElements[0].Value = currentDays;
                }
                // Handlers come off before the command runs so the UI rebuild triggered by the
                // response can set Checked without sending another update.
                UnRegisterCheckboxEvents();
                AlertViewModel.UpdateNotificationCommand.Execute(updateOutageAlerts);

            }
            catch (Exception ex)
            {
                DismissDialog();
                ShowError(tvError, ex.Message);
            }
            return true;
        }

        /// <summary>
        /// Same steps as CloseCurrentFrag_Click; EnableButtons(false) attaches it to checkbox
        /// changes after an error.
        /// </summary>
        public void BackToPage()
        {
            SetStatusBarColorPrimaryDark();
            FragmentManager.PopBackStack();
        }
    }
}
