/*
 * Shows the verified new address and, on Confirm, asks UpdateEmailAddressViewModel to replace the
 * session's current address with it. The address comes from the NewEmail argument read in
 * OnCreate, and the outage flag is read from Arguments in OnViewCreated. The server's reply
 * arrives through the SuccessResponse or ErrorResponse collections, whose CollectionChanged
 * handlers close the flow. On success the session and summary are updated and the back stack is
 * trimmed; otherwise an error is shown in tvError.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.ViewModels.ContactInfo;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using System.Collections.Generic;
using AndroidX.Fragment.App;

namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    public class EmailUpdateConfirm : BaseFragment
    {
        TextView confirmBtn;
        TextView tvError;
        LinearLayout cancelLink;
        /// <summary>
        /// Set only through SetFragmentCallback. When it is null, a successful update neither
        /// changes Session.emailId nor notifies the summary.
        /// </summary>
        ContactInfoSummary callback;

        string newEmail;
        bool isComingFromOutage;
        UpdateEmailAddressViewModel updateEmailAddressViewModel { get; set; }

        public static EmailUpdateConfirm NewInstance()
        {
            var fragment = new EmailUpdateConfirm { Arguments = new Bundle() };
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Read in OnCreate, before the view exists, because both OnViewCreated and the update
            // request use it; it is null when the caller left NewEmail out.
            newEmail = Arguments.GetString("NewEmail");
            updateEmailAddressViewModel = new UpdateEmailAddressViewModel();
            updateEmailAddressViewModel.SuccessResponse.CollectionChanged += UpdateEmailCollectionChanged;
            updateEmailAddressViewModel.ErrorResponse.CollectionChanged += UpdateEmailErrorCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_email_update_confirm, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            confirmBtn = view.FindViewById<TextView>(Resource.Id.confirmBtn);
            cancelLink = view.FindViewById<LinearLayout>(Resource.Id.cancelLink);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            view.FindViewById<TextView>(Resource.Id.tvEmlCnfTitle).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EMLCNF_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvVerification).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EMLCNF_VRFDLBL");
            view.FindViewById<TextView>(Resource.Id.tvEmlCancelLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_CANCELLBL");
            view.FindViewById<TextView>(Resource.Id.tvEmailAddress).Text = newEmail;
            confirmBtn.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EMLCNF_CNFBTN");
            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", false);

            confirmBtn.Click += ConfirmBtn_Click;
            cancelLink.Click += CancelLink_Click;
        }

        /// <summary>
        /// OldEmailAddress is taken from Session.emailId as it stands at the time of the tap,
        /// before the success handler overwrites it. The loading dialog shown here is dismissed in
        /// the success path.
        /// </summary>
        void UpdateEmailId()
        {
            ShowLoading(Context);
            UpdateEmailRequest updateEmailRequest = new UpdateEmailRequest()
            {
                UpdateEmailAddressRequest = new UpdateEmailAddressRequest()
                {
                    AccountId = Session.AccountId,
                    Userid = Session.userId,
                    OldEmailAddress = Session.emailId,
                    NewEmailAddress = newEmail,
                    CssUser = "MOBAPP",
                    RevisedBy = ""
                }
            };
            updateEmailAddressViewModel.UpdateEmailAddressCommand.Execute(updateEmailRequest);
        }

        /// <summary>
        /// Only the first success response is checked. IsSuccess is a string compared after
        /// lowercasing, so "True" and "TRUE" both count. A failure shows ReturnMessage in tvError.
        /// </summary>
        void UpdateEmailCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var content = updateEmailAddressViewModel.SuccessResponse;
            if (content != null && content.Count > 0)
            {
                UpdateEmailResponse updateEmailResponse = content[0];
                if (updateEmailResponse.UpdateEmailAddressResponse != null)
                {
                    if (updateEmailResponse.UpdateEmailAddressResponse.IsSuccess.ToLower() == "true")
                    {
                        if (callback != null)
                        {
                            Session.emailId = newEmail;
                            callback.ShowEmailUpdateSuccess();
                            callback.EnableEmailOptionClick();
                        }
                        // Same trimming as Cancel. Example: with 2 entries the loop pops once and
                        // one entry remains; a single entry is popped only when the flow started
                        // from an outage.
                        int count = FragmentManager.BackStackEntryCount;
                        if (isComingFromOutage && count == 1)
                        {
                            FragmentManager.PopBackStack();
                        }
                        else if (count > 1)
                        {
                            for (int i = 1; i < count; i++)
                            {
                                FragmentManager.PopBackStack();
                            }
                        }
                        DismissDialog();
                        return;
                    }
                    ShowError(tvError, updateEmailResponse.UpdateEmailAddressResponse.ReturnMessage.ToString());
                }
            }
        }

        /// <summary>
        /// Shows only the first error string from the view model, in tvError.
        /// </summary>
        void UpdateEmailErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var rep = updateEmailAddressViewModel.ErrorResponse;
            if (rep != null && rep.Count > 0)
            {
                string error = rep[0];
                ShowError(tvError, error);
            }
        }

        #region Events
        /// <summary>
        /// Analytics records every tap. The update request is sent only with internet access;
        /// otherwise the no-internet text is shown and nothing is sent.
        /// </summary>
        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            // Track for Confirm Email Update click
            Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Confirm Email Update", "Click" } });

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                UpdateEmailId();
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return;
            }
        }

        /// <summary>
        /// Leaves without updating: re-enables the email option on the summary when a callback is
        /// set, then trims the back stack by the rule used on success.
        /// </summary>
        private void CancelLink_Click(object sender, EventArgs e)
        {
            if (callback != null)
            {
                callback.EnableEmailOptionClick();
            }

            int count = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && count == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (count > 1)
            {
                for (int i = 1; i < count; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }
        }

        /// <summary>
        /// Stores the summary reference that the success and cancel paths call; it is held only in
        /// this field.
        /// </summary>
        public void SetFragmentCallback(ContactInfoSummary contactInfoSummary)
        {
            callback = contactInfoSummary;
        }

        #endregion
    }
}
