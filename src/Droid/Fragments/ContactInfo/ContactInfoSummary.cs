/*
 * Shows the signed-in user's email, preferred phone and mailing address in one fragment, and lets
 * the user open an inline editor for one row at a time. OnCreate builds the two view models and
 * subscribes to their success and error collections before any command runs. OnViewCreated binds
 * the views, then either renders from session caches or runs the view model commands, whose
 * collection changes call back into the display methods. A row click trims the back stack, then
 * swaps an entry fragment into that row's layout. That entry fragment later calls the public
 * callbacks to re-arm the row and show a confirmation.
 */
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Specialized;
using System.Linq;
using Fragment = AndroidX.Fragment.App.Fragment;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.ViewModels.ContactInfo;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using System.Collections.ObjectModel;

namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    public class ContactInfoSummary : BaseFragment
    {
        /// <summary>
        /// Last address string built by ShowMailingAddress and handed to AddressEntry under
        /// "mailingAddress"; stays empty until an address has been rendered.
        /// </summary>
        string mailingAddress = "";
        /// <summary>
        /// Read from Arguments in OnViewCreated. It decides what Close does and how row clicks trim
        /// the back stack, and it is forwarded to every entry fragment.
        /// </summary>
        bool isComingFromOutage = false;

        TextView tvError;
        TextView tvEmail;
        TextView tvPhone;
        TextView tvAddress;

        /// <summary>
        /// Shown only by the Show*UpdateSuccess callbacks and hidden again as soon as any row click
        /// opens an editor.
        /// </summary>
        TextView tvEmailConfirmation;
        TextView tvPhoneConfirmation;
        TextView tvAddressConfirmation;

        /// <summary>
        /// Placeholder cards that stay visible until the matching data is rendered; they are hidden
        /// at once for guest users.
        /// </summary>
        LinearLayout phoneLoaderCard;
        LinearLayout addressLoaderCard;
        RelativeLayout emailLayout;
        RelativeLayout phoneLayout;
        RelativeLayout addressLayout;

        /// <summary>
        /// The empty Bundle keeps Arguments non-null, so OnViewCreated's GetBoolean falls back to
        /// false unless a caller adds "IsComingFromOutage".
        /// </summary>
        public static ContactInfoSummary NewInstance()
        {
            var frag = new ContactInfoSummary { Arguments = new Bundle() };
            return frag;
        }

        ContactInfoViewModel contactInfoVm { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance of this fragment; each OnCreate replaces it
        /// with a new view model and subscribes this instance's handlers.
        /// </summary>
        static UpdateMailingAddressViewModel updateMailingAddressVM { get; set; }

        #region LifeCycle
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            contactInfoVm = new ContactInfoViewModel();
            // Subscribed here, before OnViewCreated executes any command, so results raised by
            // those commands reach the handlers below.
            contactInfoVm.SuccessResponse.CollectionChanged += ManagePhnNumCollectionChanged;
            contactInfoVm.ErrorResponse.CollectionChanged += ManagePhnNumErrorCollectionChanged;

            updateMailingAddressVM = new UpdateMailingAddressViewModel();
            updateMailingAddressVM.ReadUpdatedAddressSuccessResponse.CollectionChanged += ReadUpdatedAddressCollectionChanged;
            updateMailingAddressVM.ReadUpdatedAddressErrorResponse.CollectionChanged += ReadUpdatedAddressErrorCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.fragment_contact_info_summary, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            tvError = view.FindViewById<TextView>(Resource.Id.tvError);
            tvEmail = view.FindViewById<TextView>(Resource.Id.tvEmail);
            tvPhone = view.FindViewById<TextView>(Resource.Id.tvPhone);
            tvAddress = view.FindViewById<TextView>(Resource.Id.tvAddress);
            phoneLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.phoneLoaderCard);
            addressLoaderCard = view.FindViewById<LinearLayout>(Resource.Id.addressLoaderCard);
            emailLayout = view.FindViewById<RelativeLayout>(Resource.Id.emailLayout);
            phoneLayout = view.FindViewById<RelativeLayout>(Resource.Id.phoneLayout);
            addressLayout = view.FindViewById<RelativeLayout>(Resource.Id.addressLayout);

            tvEmailConfirmation = view.FindViewById<TextView>(Resource.Id.tvEmailConfirmation);
            tvPhoneConfirmation = view.FindViewById<TextView>(Resource.Id.tvPhoneConfirmation);
            tvAddressConfirmation = view.FindViewById<TextView>(Resource.Id.tvAddressConfirmation);

            // Label texts are looked up by key; the three edit links and the two phone and address
            // labels reuse the same keys.
            view.FindViewById<TextView>(Resource.Id.tvLabel).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_LBL_TITLE");
            view.FindViewById<TextView>(Resource.Id.tvEmailEditLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EDIT_LINK");
            view.FindViewById<TextView>(Resource.Id.tvPhoneLabel).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PRF_PHN_LBL");
            view.FindViewById<TextView>(Resource.Id.tvPhoneEditLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EDIT_LINK");
            view.FindViewById<TextView>(Resource.Id.tvPhoneLoaderLabel).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PRF_PHN_LBL");
            view.FindViewById<TextView>(Resource.Id.tvAddressLabel).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_MAL_ADD_LBL");
            view.FindViewById<TextView>(Resource.Id.tvAddressLoaderLabel).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_MAL_ADD_LBL");
            view.FindViewById<TextView>(Resource.Id.tvAddressEditLink).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_EDIT_LINK");

            tvEmailConfirmation.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_UPDT_CONFIRM");
            tvPhoneConfirmation.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_UPDT_CONFIRM");
            tvAddressConfirmation.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_UPDT_CONFIRM");

            // Falls back to false when the key is absent, as it is for a bare NewInstance.
            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", defaultValue: false);

            // Guest users see only the email row: the phone and address loaders are removed and
            // nothing is fetched for them.
            if (Session.UserType == "GuestUser")
            {
                phoneLoaderCard.Visibility = ViewStates.Gone;
                addressLoaderCard.Visibility = ViewStates.Gone;
            }

            emailLayout.Click += OnEmailClicked;
            phoneLayout.Click += OnPhoneClicked;
            addressLayout.Click += OnAddressClicked;
            view.FindViewById<ImageView>(Resource.Id.closeImgVw).Click += OnCloseClicked;

            ShowEmailDetails();
            if (Session.UserType != "GuestUser")
            {
                FetchAndDisplayOtherDetails();
            }
        }

        void ShowEmailDetails()
        {
            // Null or empty session email shows the literal fallback text instead.
            tvEmail.Text = string.IsNullOrEmpty(Session.emailId) ? "Missing Email!" : Session.emailId;
        }

        #endregion LifeCycle

        /// <summary>
        /// For each of phone and address, a set session flag means the data is cached and is
        /// rendered directly. Otherwise the command runs and the result arrives through the
        /// collection handlers. Calling the phone handler with null arguments reuses its flag check
        /// and loader-to-row switch, since it ignores both arguments.
        /// </summary>
        void FetchAndDisplayOtherDetails()
        {
            if (Session.IsPreferedPhnNumApiLoaded)
            {
                ManagePhnNumCollectionChanged(null, null);
            }
            else
            {
                contactInfoVm.GetPreferredPhoneNumberCommand.Execute(null);
            }

            if (Session.IsReadMailingAddrApiLoaded)
            {
                ShowMailingAddress();
            }
            else
            {
                updateMailingAddressVM.ReadMailingAddressCommand.Execute(null);
            }
        }

        void ShowPhoneDetails()
        {
            if (Session.ManagePhnNumResponseCache.Count > 0)
            {
                // Uses only the first cached response and the first phone whose PrimaryFlag is
                // exactly the string "true". The text is the type label from GetPhoneTypeLabel,
                // then a space, then the number.
                var preferedPhoneItem = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.PrimaryFlag == "true").FirstOrDefault();
                tvPhone.Text = preferedPhoneItem == null ? "Missing Number!" : $"{Garmenix.Com.Helpers.Utils.GetPhoneTypeLabel(preferedPhoneItem.PhoneType)} {preferedPhoneItem.PhoneNumber}";
            }
            else
            {
                tvPhone.Text = "Missing Number!";
            }

        }

        void ShowMailingAddress()
        {
            // A null or empty cache does nothing here, so the loader card stays visible and no
            // error is shown.
            if (Session.ReadMailingAddrResponseCache != null && Session.ReadMailingAddrResponseCache.Count > 0)
            {
                var response = Session.ReadMailingAddrResponseCache[0];
                if (response != null && response.manageMailingAddressResponse != null && response.manageMailingAddressResponse.manageMailingAddressRes != null)
                {
                    var manageMailingAddressRes = response.manageMailingAddressResponse.manageMailingAddressRes;

                    // Country "OTH" shows addressLine1 alone. Otherwise the text is line1, city,
                    // optional state and postal prefix. For example, line1 "A", city "B", empty
                    // state and postal "12345-6789" give "A, B, 12345". The state and its comma
                    // are dropped when empty, and a null postal leaves a trailing ", ".
                    if (manageMailingAddressRes.country == "OTH")
                    {
                        mailingAddress = $"{manageMailingAddressRes.addressLine1}";
                    }
                    else
                    {
                        var state = string.IsNullOrEmpty(manageMailingAddressRes.state) ? "" : $"{manageMailingAddressRes.state}, ";
                        mailingAddress = $"{manageMailingAddressRes.addressLine1}, {manageMailingAddressRes.city}, {state}{manageMailingAddressRes.postal?.Split('-')[0]}";
                    }
                    tvAddress.Text = mailingAddress;
                    addressLoaderCard.Visibility = ViewStates.Gone;
                    addressLayout.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Uses the response's returnMessage when that chain is present, else the fixed
                    // fallback text; the address loader stays visible.
                    ShowError(tvError, response?.manageMailingAddressResponse?.manageMailingAddressRes?.returnMessage?.ToString() ?? "Failed to load Mailing address");
                }
            }
        }

        #region ViewModel Event Handling
        /// <summary>
        /// Reacts to any change in SuccessResponse but renders only once the session flag is set;
        /// otherwise the change is ignored and the loader card remains.
        /// </summary>
        void ManagePhnNumCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsPreferedPhnNumApiLoaded)
            {
                ShowPhoneDetails();

                phoneLoaderCard.Visibility = ViewStates.Gone;
                phoneLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Any entry in ErrorResponse shows one generic message; the phone loader card is left as
        /// it is.
        /// </summary>
        void ManagePhnNumErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (contactInfoVm.ErrorResponse.Count > 0)
            {
                ShowError(tvError, $"Failed to load prefered phone number");
            }
        }

        void ReadUpdatedAddressCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsReadMailingAddrApiLoaded)
            {
                ShowMailingAddress();
            }
        }

        /// <summary>
        /// Shows the generic address error once the error collection holds at least one item; a
        /// null collection is ignored.
        /// </summary>
        void ReadUpdatedAddressErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<string> response = updateMailingAddressVM.ReadUpdatedAddressErrorResponse;
            if (response != null)
            {
                if (response.Count >= 1)
                {
                    ShowError(tvError, $"Failed to load Mailing address");
                }
            }
        }
        #endregion ViewModel Event Handling

        #region Events
        void OnCloseClicked(object sender, EventArgs e)
        {
            if (isComingFromOutage)
            {
                // Coming from the outage screen, Close replaces the host's main container with the
                // outage fragment and selects menu item 3 instead of popping the back stack.
                var manageIxbeVelFragment = FragOutageCenter.NewInstance();
                // The cast requires the host activity to be HomePageDummyActivity, or it throws
                // InvalidCastException.
                FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, manageIxbeVelFragment).Commit();
                ((HomePageDummyActivity)Activity).SetSelectedMenu(3);
            }
            else
            {
                // Pops once per entry counted at click time, so every entry present when Close was
                // tapped is removed.
                int backStackEntryCount = FragmentManager.BackStackEntryCount;
                if (backStackEntryCount > 0)
                {
                    for (int i = 1; i <= backStackEntryCount; i++)
                    {
                        FragmentManager.PopBackStack();
                    }
                }
            }
        }

        void OnEmailClicked(object sender, EventArgs e)
        {
            tvEmailConfirmation.Visibility = ViewStates.Invisible;
            tvPhoneConfirmation.Visibility = ViewStates.Invisible;
            tvAddressConfirmation.Visibility = ViewStates.Invisible;

            // Removing all three handlers and re-adding the other two leaves those rows with
            // exactly one subscription, because removing an absent handler does nothing. This row
            // stays unsubscribed so a second tap cannot open another editor until
            // EnableEmailOptionClick runs.
            emailLayout.Click -= OnEmailClicked;
            phoneLayout.Click -= OnPhoneClicked;
            addressLayout.Click -= OnAddressClicked;
            phoneLayout.Click += OnPhoneClicked;
            addressLayout.Click += OnAddressClicked;

            // From the outage screen with exactly one entry, that entry is popped. Otherwise, with
            // more than one entry, PopBackStack runs count-1 times: with 3 entries, 2 pops leave
            // one. With one entry and no outage flag, nothing is popped.
            var backStackEntryCount = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && backStackEntryCount == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (backStackEntryCount > 1)
            {
                for (int i = 1; i < backStackEntryCount; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }

            var emailFrag = EmailEntry.NewInstance();
            emailFrag.SetFragmentCallback(this);
            var bundle = new Bundle();
            bundle.PutBoolean("IsComingFromOutage", isComingFromOutage);
            emailFrag.Arguments = bundle;

            // The editor replaces the contents of the email row itself and goes on the back stack,
            // so popping it brings the row back.
            FragmentManager.BeginTransaction().Replace(Resource.Id.emailLayout, emailFrag).AddToBackStack(null).Commit();
        }

        void OnPhoneClicked(object sender, EventArgs e)
        {
            // Without a cached response or a primary phone, the tap does nothing: confirmations
            // and click subscriptions are left untouched.
            if (Session.ManagePhnNumResponseCache == null || Session.ManagePhnNumResponseCache.Count == 0)
            {
                return;
            }

            var preferedPhoneItem = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.PrimaryFlag == "true").FirstOrDefault();
            if (preferedPhoneItem == null)
            {
                return;
            }

            tvEmailConfirmation.Visibility = ViewStates.Invisible;
            tvPhoneConfirmation.Visibility = ViewStates.Invisible;
            tvAddressConfirmation.Visibility = ViewStates.Invisible;

            emailLayout.Click -= OnEmailClicked;
            phoneLayout.Click -= OnPhoneClicked;
            addressLayout.Click -= OnAddressClicked;
            emailLayout.Click += OnEmailClicked;
            addressLayout.Click += OnAddressClicked;

            // Same back stack trimming rule as the email row.
            var backStackEntryCount = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && backStackEntryCount == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (backStackEntryCount > 1)
            {
                for (int i = 1; i < backStackEntryCount; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }

            var phoneFrag = PhoneEntry.NewInstance();
            phoneFrag.SetFragmentCallback(this);
            var bundle = new Bundle();
            bundle.PutBoolean("IsComingFromOutage", isComingFromOutage);
            phoneFrag.Arguments = bundle;

            // Swaps the editor into the phone row's layout and records it on the back stack.
            FragmentManager.BeginTransaction().Replace(Resource.Id.phoneLayout, phoneFrag).AddToBackStack(null).Commit();
        }

        void OnAddressClicked(object sender, EventArgs e)
        {
            tvEmailConfirmation.Visibility = ViewStates.Invisible;
            tvPhoneConfirmation.Visibility = ViewStates.Invisible;
            tvAddressConfirmation.Visibility = ViewStates.Invisible;

            emailLayout.Click -= OnEmailClicked;
            phoneLayout.Click -= OnPhoneClicked;
            addressLayout.Click -= OnAddressClicked;
            emailLayout.Click += OnEmailClicked;
            phoneLayout.Click += OnPhoneClicked;

            // Same back stack trimming rule as the email row.
            var backStackEntryCount = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && backStackEntryCount == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (backStackEntryCount > 1)
            {
                for (int i = 1; i < backStackEntryCount; i++)
                {
                    FragmentManager.PopBackStack();
                }
            }

            // The editor receives the current formatted address, which is empty if
            // ShowMailingAddress never rendered one.
            var bundle = new Bundle();
            bundle.PutString("mailingAddress", mailingAddress);
            bundle.PutBoolean("IsComingFromOutage", isComingFromOutage);

            var addressFrag = AddressEntry.NewInstance();
            addressFrag.Arguments = bundle;
            addressFrag.SetFragmentCallback(this);
            FragmentManager.BeginTransaction().Replace(Resource.Id.addressLayout, addressFrag).AddToBackStack(null).Commit();
        }
        #endregion Events

        #region Fragment Callback functions (When the contact info value (eg. phone no) is succcessfully updated)
        /// <summary>
        /// Adds the handler without removing it first. The row clicks only once because
        /// OnEmailClicked removed it, so one call per opened editor keeps a single subscription.
        /// </summary>
        public void EnableEmailOptionClick()
        {
            emailLayout.Click += OnEmailClicked;
        }

        /// <summary>
        /// Re-reads the session email before revealing the confirmation, so the row shows the newly
        /// saved value.
        /// </summary>
        public void ShowEmailUpdateSuccess()
        {
            ShowEmailDetails();
            tvEmailConfirmation.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Adds without removing first; pairs with the removal in OnPhoneClicked to keep a single
        /// subscription.
        /// </summary>
        public void EnablePhoneOptionClick()
        {
            phoneLayout.Click += OnPhoneClicked;
        }

        /// <summary>
        /// Re-renders from ManagePhnNumResponseCache, so the new number shows only if that cache
        /// already holds it.
        /// </summary>
        public void ShowPhoneUpdateSuccess()
        {
            ShowPhoneDetails();
            tvPhoneConfirmation.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Adds without removing first; pairs with the removal in OnAddressClicked to keep a single
        /// subscription.
        /// </summary>
        public void EnableAddressOptionClick()
        {
            addressLayout.Click += OnAddressClicked;
        }

        /// <summary>
        /// Rebuilds mailingAddress from ReadMailingAddrResponseCache, so the next AddressEntry
        /// receives the refreshed text.
        /// </summary>
        public void ShowAddressUpdateSuccess()
        {
            ShowMailingAddress();
            tvAddressConfirmation.Visibility = ViewStates.Visible;
        }
        #endregion Fragment Callback functions (When the contact info value (eg. phone no) is succcessfully updated)
    }
}
