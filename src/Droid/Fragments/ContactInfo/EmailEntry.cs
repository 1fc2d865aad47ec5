/*
 * Lets the user enter a new email address and starts its verification. A Send Code tap checks the
 * field locally, then asks UserRegistrationViewModel to validate the address; only a successful
 * validation triggers a send-verification-code request. Results arrive asynchronously through
 * three view-model collections, and their CollectionChanged events drive the handlers below. Once
 * the code has been sent, the back stack is trimmed and EmailCodeVerification is pushed with the
 * address, the outage flag and the summary callback. Cancel trims the stack the same way.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using AndroidX.Fragment.App;

namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    public class EmailEntry : BaseFragment
    {
        UserRegistrationViewModel UserRegistrationViewModel { get; set; }
        /// <summary>
        /// Read from the IsComingFromOutage argument in OnViewCreated and false when the argument
        /// is absent, as with the empty bundle from NewInstance. It decides whether a lone
        /// back-stack entry is popped, and it is forwarded to the next screen.
        /// </summary>
        bool isComingFromOutage;
        TextView tvInlineErrText;
        TextView tvError;
        EditText etEmail;
        LinearLayout inlineError;
        LinearLayout cancelLink;
        Button sendCodeBtn;
        /// <summary>
        /// Set only through SetFragmentCallback and possibly null; Cancel then skips the re-enable
        /// call, and the same value is handed on to EmailCodeVerification.
        /// </summary>
        ContactInfoSummary callback;

        public static EmailEntry NewInstance()

        {
            var fragment = new EmailEntry { Arguments = new Bundle() };
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            UserRegistrationViewModel = new UserRegistrationViewModel();
            UserRegistrationViewModel.ValidateEmailAddressResponse.CollectionChanged += ValidateEmailCollectionChanged;
            UserRegistrationViewModel.errorResponse.CollectionChanged += ValidateEmailErrorCollectionChanged;
            UserRegistrationViewModel.sendVerificationCodeResponse.CollectionChanged += SendCodeCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_email_entry, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            etEmail = view.FindViewById<EditText>(Resource.Id.etEmail);
            inlineError = view.FindViewById<LinearLayout>(Resource.Id.inlineError);
            tvInlineErrText = view.FindViewById<TextView>(Resource.Id.tvInlineErrText);
            sendCodeBtn = view.FindViewById<Button>(Resource.Id.sendCodeBtn);
            cancelLink = view.FindViewById<LinearLayout>(Resource.Id.cancelLink);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            view.FindViewById<TextView>(Resource.Id.tvEmlEntryTitle).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvEmlTxtFieldLbl).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_TXTFIELDLBL");
            view.FindViewById<TextView>(Resource.Id.tvEmlTxtFieldDesc).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_TXTFIELDDESC");
            view.FindViewById<TextView>(Resource.Id.tvEmlCancelLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_CANCELLBL");
            sendCodeBtn.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_BTNLBL");
            // Shows the current address from Session, or the literal placeholder when the session
            // holds null or an empty string.
            view.FindViewById<TextView>(Resource.Id.tvEmlInfoTxt).Text = string.IsNullOrEmpty(Session.emailId) ? "Missing Email!" : Session.emailId;
            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", false);

            // Any edit resets the border to gray and hides the inline error, so earlier validation
            // marks disappear as soon as the user types.
            etEmail.TextChanged += EmailField_TextChanged;
            sendCodeBtn.Click += SendCodeBtn_Click;
            cancelLink.Click += CancelLink_Click;
        }

        void ValidateEmailId(string emailId)
        {
            // The loading dialog opened here stays up across both the validation request and the
            // send-code request. The handlers below are where DismissDialog is called.
            ShowLoading(Context);
            ValidateEmailAddressRequest Obj = new ValidateEmailAddressRequest();
            Obj.EmailAddress = emailId;
            UserRegistrationViewModel.ValidateEmailAddressCommand.Execute(Obj);
        }

        /// <summary>
        /// Runs whenever the validation response collection changes and walks every response in it.
        /// A success chains straight into the send-code request, while a failure shows the server's
        /// ReturnMessage in tvError. Null entries, and entries without an inner response, are
        /// skipped.
        /// </summary>
        private void ValidateEmailCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var ret = UserRegistrationViewModel.ValidateEmailAddressResponse;
            if (ret != null && ret.Count > 0)
            {
                foreach (ValidateEmailAddressResponse content in ret)
                {
                    if (content != null && content.validateEmailAddressResponse != null)
                    {
                        if (content.validateEmailAddressResponse.isSuccess == true)
                        {
                            // The address is read from the field again when the response arrives,
                            // rather than passed through from the click.
                            SendVerificationCodeToEmailId(etEmail.Text.ToString());
                        }
                        else
                        {
                            ShowError(tvError, content.validateEmailAddressResponse.ReturnMessage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the first error string is considered. Example: if errorResponse holds ["100080"],
        /// the inline error under the field shows the CTINF_EML_INUSEMAIL text and the dialog is
        /// dismissed; any other non-empty string goes to tvError. Either way the field border turns
        /// red, even when the string is empty.
        /// </summary>
        private void ValidateEmailErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var rep = UserRegistrationViewModel.errorResponse;
            if (rep != null && rep.Count >= 1)
            {
                var errmsg = rep[0];
                if (!string.IsNullOrEmpty(errmsg))
                {
                    if (errmsg == "100080")
                    {
                        tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_INUSEMAIL");
                        inlineError.Visibility = ViewStates.Visible;
                        DismissDialog();
                    }
                    else
                    {
                        ShowError(tvError, errmsg);
                    }
                }
                etEmail.SetBackgroundResource(Resource.Drawable.border_rounded_red);
            }
        }

        /// <summary>
        /// Builds the send-code request from the validated address, fixed settings from
        /// Constants.UpdateEmailConstants, the MOBAPP user tag and the session's person ID. The
        /// result arrives in SendCodeCollectionChanged.
        /// </summary>
        void SendVerificationCodeToEmailId(string emailId)
        {
            SendVerificationCodetRequest codeRequest = new SendVerificationCodetRequest()
            {
                sendVerificationCodeRequest = new SendVerificationCodeRequest()
                {
                    EmailAddress = emailId,
                    EmailVerificationRequired = Constants.UpdateEmailConstants.isEmailVerificationRequired,
                    OperationType = Constants.UpdateEmailConstants.OperationType,
                    CSSUser = "MOBAPP",
                    PersonID = Session.personID
                }
            };
            UserRegistrationViewModel.SendVerificationCodeCommand.Execute(codeRequest);
        }

        /// <summary>
        /// On a successful send the flow moves on to code entry. On failure, ReturnMessage is shown
        /// in tvError and this fragment stays.
        /// </summary>
        private void SendCodeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            var temp = UserRegistrationViewModel.sendVerificationCodeResponse;
            if (temp != null && temp.Count > 0)
            {
                foreach (SendVerificationCodeResponseVo content in temp)
                {
                    if (content != null && content.sendVerificationCodeResponse != null)
                    {
                        if (content.sendVerificationCodeResponse.isSuccess == true)
                        {
                            // Trims the back stack down to one entry before pushing the next
                            // screen. Example: with 3 entries the loop runs for j = 1 and 2,
                            // popping twice. With 1 entry it pops only when the flow came from an
                            // outage, leaving none; with 0 entries nothing is popped.
                            int backStackCount = FragmentManager.BackStackEntryCount;
                            if (isComingFromOutage && backStackCount == 1)
                            {
                                FragmentManager.PopBackStack();
                            }
                            else if (backStackCount > 1)
                            {
                                for (int j = 1; j < backStackCount; j++)
                                {
                                    FragmentManager.PopBackStack();
                                }
                            }

                            // The verification screen receives the entered address under NewEmail,
                            // the outage flag and this fragment's callback. It replaces the
                            // content of frmLayoutCI as a new back-stack entry.
                            var bundle = new Bundle();
                            bundle.PutString("NewEmail", etEmail.Text.ToString());
                            bundle.PutBoolean("IsComingFromOutage", isComingFromOutage);
                            var frag = EmailCodeVerification.NewInstance();
                            frag.SetFragmentCallback(callback);
                            frag.Arguments = bundle;
                            FragmentManager.BeginTransaction().Replace(Resource.Id.frmLayoutCI, frag).AddToBackStack(null).Commit();

                            DismissDialog();
                        }
                        else
                        {
                            ShowError(tvError, content.sendVerificationCodeResponse.ReturnMessage);
                        }
                    }

                }
            }
        }

        private void EmailField_TextChanged(object sender, TextChangedEventArgs e)
        {
            etEmail.SetBackgroundResource(Resource.Drawable.border_rounded_gray);
            inlineError.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Analytics fires on every tap, before any checks. An empty field gets its own message,
        /// and only a non-empty value is checked by both Validator methods. Either failure marks
        /// the field red and shows the inline error without any network call.
        /// </summary>
        private void SendCodeBtn_Click(object sender, EventArgs e)
        {
            // Track for Send Code click
            Analytics.TrackEvent("Settings", new Dictionary<string, string> { { "Send Code", "Click" } });


            string emailAdrs = etEmail.Text.ToString();
            if (string.IsNullOrEmpty(emailAdrs))
            {
                etEmail.SetBackgroundResource(Resource.Drawable.border_rounded_red);
                tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_EMPTYEMAIL");
                inlineError.Visibility = ViewStates.Visible;
                return;
            }
            else if (!Validator.IsValidString(emailAdrs) || !Validator.isValidEmail(emailAdrs))
            {
                etEmail.SetBackgroundResource(Resource.Drawable.border_rounded_red);
                tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EML_INVALIDEMAIL");
                inlineError.Visibility = ViewStates.Visible;
                return;
            }
            // The request is started only with internet access. Otherwise the no-internet text
            // goes to tvError and no loading dialog is shown.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                ValidateEmailId(emailAdrs);
                HideErrorView();
            }
            else
            {
                ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                return;
            }
        }

        /// <summary>
        /// Re-enables the email option on the summary when a callback is set, then trims the back
        /// stack by the same rule used after a successful send.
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
        /// Stores the summary reference used by Cancel and passed on to the verification screen. It
        /// lives only in this field, not in Arguments.
        /// </summary>
        public void SetFragmentCallback(ContactInfoSummary contactInfoSummary)
        {
            callback = contactInfoSummary;
        }
    }
}
