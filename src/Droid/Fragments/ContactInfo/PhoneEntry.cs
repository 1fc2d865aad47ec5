/*
 * Edits a customer's phone numbers on one screen: a preferred number with a type spinner, and a
 * grid of other numbers held by PhoneListAdapter. All data comes from
 * Session.ManagePhnNumResponseCache[0]. ShowDetails splits that list into the record whose
 * PrimaryFlag is "true" and the rest. On save, the inputs are validated and compared against the
 * cache to build ADD and UPDATE entries, which go out through the view model's
 * AddUpdatePhoneNumberCmd. Deletes are sent one record at a time through DeletePhnNumber. Results
 * come back as CollectionChanged events on the view model's response collections; those handlers
 * update the cache, the rows and the back stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Adapters;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.ViewModels.ContactInfo;
using Newtonsoft.Json;
using Fragment = AndroidX.Fragment.App.Fragment;
using ListView = Android.Widget.ListView;

namespace Garmenix.Com.Droid.Fragments.ContactInfo
{
    public class PhoneEntry : BaseFragment
    {
        /// <summary>
        /// Read from the "IsComingFromOutage" argument in OnViewCreated. When set and the back
        /// stack holds exactly one entry, closing the screen pops that entry instead of leaving it.
        /// </summary>
        private bool isComingFromOutage;
        /// <summary>
        /// Set once a delete succeeds, so that a later save with nothing left to send still reports
        /// success to the callback.
        /// </summary>
        private bool isNumDeleted;

        private TextView tvOtherPhnNum;
        private TextView tvCancel;
        private TextView tvError;
        private TextView tvInlineErrText;
        private LinearLayout llAddPhn;
        private LinearLayout inlinePrfPhoneError;
        private LinearLayout inlineMaxPhoneError;
        private Button btnSave;
        /// <summary>
        /// Set through SetFragmentCallback and null-checked at every use, so the screen also works
        /// without it.
        /// </summary>
        private ContactInfoSummary callback;

        /// <summary>
        /// Created in OnViewCreated and given this fragment, so the rows can reach its public
        /// members.
        /// </summary>
        private PhoneListAdapter phoneListAdapter;

        public GridView expandablePhnList;
        public EditText etPrefPhnNum;
        public Spinner spnPrefPhnNum;
        /// <summary>
        /// TempId of the cached record shown as preferred, or null when the cache has none; null
        /// makes CreateRequestForPrfPhone send an ADD rather than an UPDATE.
        /// </summary>
        public int? PrfdPhnId;

        public static PhoneEntry NewInstance()
        {
            // An empty Arguments bundle keeps the Arguments.GetBoolean call in OnViewCreated from
            // working on null; callers may add IsComingFromOutage to it.
            var fragment = new PhoneEntry { Arguments = new Bundle() };
            return fragment;
        }

        private ContactInfoViewModel ContactInfoVm { get; set; }

        #region Lifecycle Methods

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The handlers are attached here, before any view exists, yet they use the adapter and
            // the views. The commands that raise them are only run from clicks and from
            // DeletePhnNumber, which come after OnViewCreated.
            ContactInfoVm = new ContactInfoViewModel();
            ContactInfoVm.DeleteSuccessResponse.CollectionChanged += DeleteCollectionChanged;
            ContactInfoVm.DeleteErrorResponse.CollectionChanged += DeleteErrorCollectionChanged;
            ContactInfoVm.AddUpdateSuccessResponse.CollectionChanged += AddUpdateCollectionChanged;
            ContactInfoVm.AddUpdateErrorResponse.CollectionChanged += AddUpdateErrorCollectionChanged;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.phone_entry, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            etPrefPhnNum = view.FindViewById<EditText>(Resource.Id.etPrimaryPhoneNumber);
            spnPrefPhnNum = view.FindViewById<Spinner>(Resource.Id.spnPrimaryPhnType);
            expandablePhnList = view.FindViewById<GridView>(Resource.Id.elvPhone);
            llAddPhn = view.FindViewById<LinearLayout>(Resource.Id.ll_addPhn);
            tvOtherPhnNum = view.FindViewById<TextView>(Resource.Id.tvAddPhnNum);
            btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
            tvCancel = view.FindViewById<TextView>(Resource.Id.tvCancel);
            tvInlineErrText = view.FindViewById<TextView>(Resource.Id.tvInlineErrText);
            inlinePrfPhoneError = view.FindViewById<LinearLayout>(Resource.Id.inlinePrfPhoneError);
            inlineMaxPhoneError = view.FindViewById<LinearLayout>(Resource.Id.inlineMaxPhoneError);
            tvError = view.FindViewById<TextView>(Resource.Id.tvError);

            // Every label comes from the DataDictionary by key, so the text can change without
            // touching the layout.
            view.FindViewById<TextView>(Resource.Id.tvPhoneTitle).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_TITLE");
            view.FindViewById<TextView>(Resource.Id.tv_addPhnNum).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ADDPHN");
            view.FindViewById<TextView>(Resource.Id.tvPreferredPhoneLBL).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PRF_PHN_LBL");
            view.FindViewById<TextView>(Resource.Id.tvDisclaimer).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_DISCLMR");
            view.FindViewById<TextView>(Resource.Id.tv_MaxPhnErr).Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ERR_MAXPHN");
            tvOtherPhnNum.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_OTHPHN");
            btnSave.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_SAVE");
            tvCancel.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_ADDR_CANCEL_LBL");
            etPrefPhnNum.Hint = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ENTRPHN");

            isComingFromOutage = Arguments.GetBoolean("IsComingFromOutage", false);

            // The spinner must hold its list before ShowDetails runs, because SetSpinnerDefault
            // selects by index into that same list.
            SetSpinnerAdapter(spnPrefPhnNum);

            // The adapter must exist before ShowDetails, which fills it through UpdateData.
            phoneListAdapter = new PhoneListAdapter(Activity, this);
            expandablePhnList.Adapter = phoneListAdapter;

            // These handlers are attached before ShowDetails. Setting etPrefPhnNum.Text there
            // raises EtPrefPhnNum_TextChanged, which reformats the cached number.
            spnPrefPhnNum.ItemSelected += SpnPrefPhnNum_ItemSelected;
            etPrefPhnNum.TextChanged += EtPrefPhnNum_TextChanged;
            etPrefPhnNum.FocusChange += EtPrefPhnNum_FocusChange;

            llAddPhn.Click += AddPhnNumber_Click;
            tvCancel.Click += TvCancel_Click;
            btnSave.Click += BtnSave_Click;

            ShowDetails();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Uses GetPhoneTypeList(true), so position 0 is the "select phone type" prompt. The
        /// validators treat position 0 as no selection.
        /// </summary>
        private void SetSpinnerAdapter(Spinner spinner)
        {
            var phoneTypeList = GetPhoneTypeList(true);
            var adapter = new PhoneSpinnerAdapter(Activity, Resource.Layout.spinner_row, phoneTypeList);
            spinner.Adapter = adapter;
        }

        /// <summary>
        /// With an empty cache nothing is filled in: the preferred field stays blank and the grid
        /// stays empty. The match on PrimaryFlag is an exact string compare with "true", so any
        /// other value counts as a non-preferred number. For example, a list of three with one
        /// flagged "true" gives one preferred number and two grid rows.
        /// </summary>
        private void ShowDetails()
        {
            if (Session.ManagePhnNumResponseCache.Count > 0)
            {
                var preferredPhn = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.PrimaryFlag == "true").FirstOrDefault();

                SetPreferredPhnDetails(preferredPhn);
                SetOtherPhnLblVisibility();

                var otherPhnList = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.PrimaryFlag != "true").ToList();

                var phoneListItems = new List<PhoneListItem>();
                foreach (PhoneItem item in otherPhnList)
                {
                    // Each row keeps the cached TempId as its id, which links it back to the cache
                    // on save and delete. The type code becomes a label because the row spinners
                    // hold labels.
                    phoneListItems.Add(new PhoneListItem(item.TempId, Utils.GetPhoneTypeLabel(item.PhoneType), item.PhoneNumber));
                }
                this.phoneListAdapter.UpdateData(phoneListItems);
            }
        }

        /// <summary>
        /// An empty type selects the prompt. A label not in the list gives IndexOf -1, which also
        /// falls back to position 0.
        /// </summary>
        private void SetSpinnerDefault(Spinner spinner, List<string> phnTypes, string currentPhoneType)
        {
            if (currentPhoneType == "")
            {
                spinner.SetSelection(0);
                return;
            }
            var position = phnTypes.IndexOf(currentPhoneType);
            spinner.SetSelection(position < 0 ? 0 : position);
        }

        /// <summary>
        /// Reads the PhoneType.json asset again on every call. If the asset is missing or the JSON
        /// is bad, the exception is swallowed and only the prompt entry is returned. Callers index
        /// spinner positions into a fresh call with the same flag, so every call must give the same
        /// order. For example, if the asset lists A, B and International, passing true gives
        /// [prompt, A, B].
        /// </summary>
        private List<string> GetPhoneTypeList(bool excludeInternational)
        {
            ObservableCollection<PhoneType> phoneTypes;
            var rslt = new List<string> { DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_SLCTPHNTYP") };
            try
            {
                using (StreamReader sr = new StreamReader(Activity.Assets.Open("PhoneType.json")))
                {
                    phoneTypes = JsonConvert.DeserializeObject<ObservableCollection<PhoneType>>(sr.ReadToEnd());
                }

                foreach (PhoneType item in phoneTypes)
                {
                    // The match is on the upper-cased name, so "international" in any case is
                    // dropped when excludeInternational is true.
                    if (!excludeInternational || item.name.ToUpper() != "INTERNATIONAL")
                    {
                        rslt.Add(item.name);
                    }
                }
            }
            catch (Exception) { }

            return rslt;
        }

        private void SetOtherPhnLblVisibility()
        {
            // Uses the same non-"true" filter as ShowDetails. It indexes the cache at 0, so it
            // must only run when the cache has an entry, as ShowDetails checks.
            var otherPhnList = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.PrimaryFlag != "true").ToList();
            if (otherPhnList.Count > 0)
            {
                tvOtherPhnNum.Visibility = ViewStates.Visible;
            }
            else
            {
                tvOtherPhnNum.Visibility = ViewStates.Gone;
            }
        }

        private bool ValidatePreferredPhnType()
        {
            // Position 0 is the prompt entry added by GetPhoneTypeList.
            if(spnPrefPhnNum.SelectedItemPosition == 0)
            {
                tvInlineErrText.Text = "Please select a phone type.";
                inlinePrfPhoneError.Visibility = ViewStates.Visible;
                return false;
            }
            return true;
        }

        private bool ValidatePreferredPhnNum()
        {
            // On failure the field gets the error background. The spinner and text handlers put
            // back the normal background as soon as the user edits.
            if (!Utils.IsPhnNumValid(etPrefPhnNum.Text, false))
            {
                etPrefPhnNum.SetBackgroundResource(Resource.Drawable.form_input_bg_error_droid);
                tvInlineErrText.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ERR_INVPHN");
                inlinePrfPhoneError.Visibility = ViewStates.Visible;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks the rows in grid order and stops at the first failure, so at most one row shows
        /// an error. For each index it looks up the child view and skips indexes that have none.
        /// The type is checked before the number, and number checks are left to the adapter.
        /// </summary>
        private bool ValidateOtherNumbers()
        {
            var pos = 0;
            while (pos < this.phoneListAdapter.Count)
            {
                View vw = this.expandablePhnList.GetChildAt(pos);
                if (vw != null)
                {
                    LinearLayout inlinePhoneError = vw.FindViewById<LinearLayout>(Resource.Id.llPhoneErrorMessage);
                    TextView tvInlineErrText = vw.FindViewById<TextView>(Resource.Id.lblPhoneErrorMessage);
                    Spinner phoneType = vw.FindViewById<Spinner>(Resource.Id.spn_phn_type);
                    EditText phoneNum = vw.FindViewById<EditText>(Resource.Id.et_mobile);

                    if(phoneType.SelectedItemPosition == 0)
                    {
                        if(inlinePhoneError != null && tvInlineErrText != null)
                        {
                            tvInlineErrText.Text = "Please select a phone type.";
                            inlinePhoneError.Visibility = ViewStates.Visible;                            
                        }
                        return false;
                    }
                    if (!phoneListAdapter.ValidateOtherPhnNum(phoneNum))
                    {
                        return false;
                    }
                }
                pos++;
            }

            return true;
        }

        /// <summary>
        /// Returns null when there is nothing to send. The cases are: no preferred record, which
        /// gives an ADD; the existing preferred record, which gives an UPDATE only if its type or
        /// number changed; or a different cached record, which gives an UPDATE with PrimaryFlag
        /// "true" to make that record preferred.
        /// </summary>
        private PhoneInfo CreateRequestForPrfPhone()
        {
            var phoneInfo = new PhoneInfo();
            if (PrfdPhnId == null)
            {
                phoneInfo = new PhoneInfo
                {
                    Action = "ADD",
                    OldExtn = "",
                    OldPhoneType = "",
                    OldPhoneNumber = "",
                    NewExtn = "",
                    NewPhoneType = GetSelectedPhoneTypeCode(),
                    NewPhoneNumber = etPrefPhnNum.Text,
                    PrimaryFlag = "true"
                };
            }
            else
            {

                // Indexing at 0 expects at least one cache entry; the null checks cover only the
                // parts nested below it.
                if (Session.ManagePhnNumResponseCache[0] == null || Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse == null || Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes == null || Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList == null)
                {
                    return null;
                }
                var phoneList = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList;
                var phnToBeupdated = phoneList.Where(o => o.TempId == PrfdPhnId).FirstOrDefault();
                var currentPrfdPhn = phoneList.Where(o => o.PrimaryFlag == "true").FirstOrDefault();

                // When no cached record is flagged primary, the ?. yields null, which never equals
                // a non-null PrfdPhnId, so control takes the else branch.
                if (PrfdPhnId == currentPrfdPhn?.TempId)
                {
                    if (currentPrfdPhn == null)
                    {
                        return null;
                    }
                    // The cached type is upper-cased before it is compared with the selected code,
                    // so a difference in case alone does not count as a change.
                    if (currentPrfdPhn.PhoneType.ToUpper() != GetSelectedPhoneTypeCode() || currentPrfdPhn.PhoneNumber != etPrefPhnNum.Text)
                    {
                        phoneInfo = new PhoneInfo
                        {
                            Action = "UPDATE",
                            OldExtn = currentPrfdPhn.Extention,
                            OldPhoneType = currentPrfdPhn.PhoneType.ToUpper(),
                            OldPhoneNumber = currentPrfdPhn.PhoneNumber,
                            NewExtn = currentPrfdPhn.Extention,
                            NewPhoneType = GetSelectedPhoneTypeCode(),
                            NewPhoneNumber = etPrefPhnNum.Text,
                            PrimaryFlag = "true"
                        };
                    }
                }
                else
                {
                    if (phnToBeupdated == null)
                    {
                        return null;
                    }
                    phoneInfo = new PhoneInfo
                    {
                        Action = "UPDATE",
                        OldExtn = phnToBeupdated.Extention,
                        OldPhoneType = phnToBeupdated.PhoneType.ToUpper(),
                        OldPhoneNumber = phnToBeupdated.PhoneNumber,
                        NewExtn = phnToBeupdated.Extention,
                        NewPhoneType = GetSelectedPhoneTypeCode(),
                        NewPhoneNumber = etPrefPhnNum.Text,
                        PrimaryFlag = "true"
                    };
                }
            }

            // An unchanged preferred number leaves the default PhoneInfo with no Action, and that
            // becomes null here.
            if (string.IsNullOrEmpty(phoneInfo.Action))
            {
                return null;
            }
            return phoneInfo;
        }

        /// <summary>
        /// Appends to the list it is given and returns that same list. It walks the adapter's items
        /// rather than the grid's views, so every row is included whether or not it has a view.
        /// Rows with no id become ADDs. Rows whose id is found in the cache become UPDATEs only
        /// when the cached record was primary, which demotes it to "false", or when its type or
        /// formatted number differs. Ids not found in the cache are skipped.
        /// </summary>
        private List<PhoneInfo> AddRequestForOtherPhones(List<PhoneInfo> phoneInfos)
        {
            // If the cache is missing or empty, nothing is appended, not even the ADDs for new
            // rows.
            if (Session.ManagePhnNumResponseCache != null
                          && Session.ManagePhnNumResponseCache.Count > 0
                          && Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse != null
                          && Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes != null)
            {
                var cacheList = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList;
                var pos = 0;
                while (pos < this.phoneListAdapter.Count)
                {
                    var record = this.phoneListAdapter.GetListItem(pos);
                    if (record != null)
                    {
                        string phoneType = Utils.GetPhoneTypeCode(record.phoneType);
                        // The number is formatted for its type code before it is compared, so the
                        // cached number must be stored in that same format to count as unchanged.
                        string phoneNum = Utils.FormatPhnNumForInt(record.phoneNumber, Utils.GetPhoneTypeCode(record.phoneType));
                        if (record.id == null)
                        {
                            phoneInfos.Add(new PhoneInfo
                            {
                                Action = "ADD",
                                OldExtn = "",
                                OldPhoneType = "",
                                OldPhoneNumber = "",
                                NewExtn = "",
                                NewPhoneType = phoneType,
                                NewPhoneNumber = phoneNum,
                                PrimaryFlag = "false"
                            });
                        }
                        else
                        {
                            if (cacheList != null)
                            {
                                var phnToBeupdated = cacheList.Where(o => o.TempId == record.id).FirstOrDefault();

                                if (phnToBeupdated != null && (phnToBeupdated.PrimaryFlag == "true" || phnToBeupdated.PhoneType.ToUpper() != phoneType || phnToBeupdated.PhoneNumber != phoneNum))
                                {
                                    phoneInfos.Add(new PhoneInfo
                                    {
                                        Action = "UPDATE",
                                        OldExtn = phnToBeupdated.Extention,
                                        OldPhoneType = phnToBeupdated.PhoneType,
                                        OldPhoneNumber = phnToBeupdated.PhoneNumber,
                                        NewExtn = phnToBeupdated.Extention,
                                        NewPhoneType = phoneType,
                                        NewPhoneNumber = phoneNum,
                                        PrimaryFlag = "false"
                                    });
                                }

                            }

                        }
                    }
                    pos++;
                }
            }
            return phoneInfos;
        }

        /// <summary>
        /// Maps the spinner position to a label from a fresh list and then to a code. If the
        /// position is past the end of that list, it returns "".
        /// </summary>
        private string GetSelectedPhoneTypeCode()
        {
            var phoneTypeList = GetPhoneTypeList(true);
            if (phoneTypeList.Count > spnPrefPhnNum.SelectedItemPosition)
            {
                return Utils.GetPhoneTypeCode(phoneTypeList[spnPrefPhnNum.SelectedItemPosition]);
            }
            return "";
        }

        #endregion

        #region Events / Delegates

        /// <summary>
        /// Fires on any change to the collection, so the Count guard skips events that leave it
        /// empty. Only the first response is read. A non-empty ReturnCategory means failure, and
        /// the pair 90000/15009 gets its own dictionary message.
        /// </summary>
        private void DeleteCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContactInfoVm.DeleteSuccessResponse.Count > 0)
            {
                var status = ContactInfoVm.DeleteSuccessResponse[0];
                if (status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCategory != "")
                {
                    if ((status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCategory == "90000") && (status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCode == "15009"))
                    {
                        this.phoneListAdapter.ShowDeletionError(DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ERR_ALTLNK"));
                    }
                    else
                    {
                        this.phoneListAdapter.ShowDeletionError("Failed to remove number");
                    }
                }
                else
                {
                    this.isNumDeleted = true;
                    // The row's TempId is read through DeletionIndex before DeletePhoneRecord
                    // removes that row; in the other order the index could point at a different
                    // row or none.
                    var tempId = this.phoneListAdapter.GetListItem(this.phoneListAdapter.DeletionIndex).id;
                    // Only the first cached record with that TempId is removed.
                    var recordToBeDeleted = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.TempId == tempId).FirstOrDefault();
                    if (recordToBeDeleted != null)
                    {
                        Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Remove(recordToBeDeleted);
                    }

                    this.phoneListAdapter.DeletePhoneRecord();
                }
                // The loading dialog is dismissed on both success and failure.
                DismissDialog();
            }

        }

        private void DeleteErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContactInfoVm.DeleteErrorResponse.Count > 0)
            {
                ShowError(this.tvError, "Could not delete phone number");
            }
        }

        /// <summary>
        /// The return codes are read from Session.ManagePhnNumResponseCache[0], not from the
        /// success collection the guard checks. A non-empty ReturnCategory is a failure and leaves
        /// the screen open with an error.
        /// </summary>
        private void AddUpdateCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContactInfoVm.AddUpdateSuccessResponse.Count > 0)
            {
                var status = Session.ManagePhnNumResponseCache[0];
                if (status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCategory != "")
                {
                    if ((status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCategory == "90000") && (status.ManagePhoneNumberResponse.ManagePhoneNumberRes.ReturnCode == "15009"))
                    {
                        ShowError(this.tvError, "Failed to update one or more of your numbers");
                    }
                    else
                    {
                        ShowError(this.tvError, "Failed to update number(s)");
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        this.callback.ShowPhoneUpdateSuccess();
                        this.callback.EnablePhoneOptionClick();
                    }
                    // Pops all but the bottom back-stack entry. With 3 entries it pops 2 times.
                    // Coming from an outage with exactly 1 entry, it pops that 1. Otherwise, with
                    // 1 entry, it pops nothing.
                    int entryCount = FragmentManager.BackStackEntryCount;
                    if (isComingFromOutage && entryCount == 1)
                    {
                        FragmentManager.PopBackStack();
                    }
                    else if (entryCount > 1)
                    {
                        for (int i = 1; i < entryCount; ++i)
                        {
                            FragmentManager.PopBackStack();
                        }
                    }
                }
                DismissDialog();
            }
        }

        private void AddUpdateErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ContactInfoVm.AddUpdateErrorResponse.Count > 0)
            {
                ShowError(this.tvError, "Could not add or update phone number(s)");
            }
        }

        private void SpnPrefPhnNum_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Any type selection clears the preferred-number error, because the earlier error may
            // have been about the type.
            etPrefPhnNum.SetBackgroundResource(Resource.Drawable.form_input_bg_droid);
            inlinePrfPhoneError.Visibility = ViewStates.Gone;
        }

        private void EtPrefPhnNum_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            etPrefPhnNum.SetBackgroundResource(Resource.Drawable.form_input_bg_droid);
            inlinePrfPhoneError.Visibility = ViewStates.Gone;
            // The list is rebuilt so that the spinner position can be read as a label; at position
            // 0 the prompt is not "INTERNATIONAL", so the text is formatted.
            var phoneTypeList = GetPhoneTypeList(true);
            var selectedPosition = spnPrefPhnNum.SelectedItemPosition;
            if (phoneTypeList[selectedPosition].ToUpper() != "INTERNATIONAL")
            {
                // The handler detaches itself while it sets Text, because setting Text raises
                // TextChanged again and would loop. The cursor is then moved to the end of the new
                // text.
                this.etPrefPhnNum.TextChanged -= this.EtPrefPhnNum_TextChanged;
                etPrefPhnNum.Text = Utils.ChangePhoneNumberFormat(etPrefPhnNum.Text, false);
                etPrefPhnNum.SetSelection(etPrefPhnNum.Text.Length);
                this.etPrefPhnNum.TextChanged += this.EtPrefPhnNum_TextChanged;
            }
        }

        private void EtPrefPhnNum_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                // Validates only when focus is lost, so the user sees no error while still typing.
                ValidatePreferredPhnNum();
            }
        }

        private void AddPhnNumber_Click(object sender, EventArgs e)
        {
            // Allows at most 9 other numbers: a 10th add shows the max error instead.
            // HideMaxNumberError lets the rows clear it again.
            if (this.phoneListAdapter.Count >= 9)
            {
                inlineMaxPhoneError.Visibility = ViewStates.Visible;
                return;
            }
            this.phoneListAdapter.AddEmptyRecord();
        }

        /// <summary>
        /// Closes the screen with the same back-stack rule as a successful save, but without
        /// ShowPhoneUpdateSuccess. BtnSave_Click also calls it, with null arguments, which it never
        /// reads.
        /// </summary>
        private void TvCancel_Click(object sender, EventArgs e)
        {
            if(callback != null)
            {
                this.callback.EnablePhoneOptionClick();
            }
            int entryCount = FragmentManager.BackStackEntryCount;
            if (isComingFromOutage && entryCount == 1)
            {
                FragmentManager.PopBackStack();
            }
            else if (entryCount > 1)
            {
                for (int i = 1; i < entryCount; ++i)
                {
                    FragmentManager.PopBackStack();
                }
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // The loading dialog is shown first, so each early return must dismiss it. The checks
            // run in order: type, then number, then the other rows. Each check stops the save at
            // the first failure.
            ShowLoading(Activity);

            if (!ValidatePreferredPhnType())
            {
                DismissDialog();
                return;
            }

            if (!ValidatePreferredPhnNum())
            {
                DismissDialog();
                return;
            }

            if (!ValidateOtherNumbers())
            {
                DismissDialog();
                return;
            }

            var phoneInfoList = new List<PhoneInfo>();
            var prfdPhoneInfo = CreateRequestForPrfPhone();
            if (prfdPhoneInfo != null)
            {
                phoneInfoList.Add(prfdPhoneInfo);
            }

            phoneInfoList = AddRequestForOtherPhones(phoneInfoList);

            // Nothing changed: success is reported only if a delete went through while this
            // fragment was open, and then the screen closes like Cancel.
            if (phoneInfoList.Count == 0)
            {
                if (isNumDeleted)
                {
                    if(callback != null)
                    {
                        this.callback.ShowPhoneUpdateSuccess();
                    }
                }
                DismissDialog();
                TvCancel_Click(null, null);
                return;
            }

            // Email and user name are sent empty and CssUser is fixed to "MOBAPP". The dialog
            // stays up until a response handler dismisses it.
            var req = new ManagePhnNumRequest
            {
                ManagePhoneNumberRequest = new ManagePhoneNumberRequest
                {
                    ManagePhoneNumberReq = new ManagePhoneNumberReq
                    {
                        ManagePhoneNumber = new ManagePhoneNumber
                        {
                            AccountId = Session.AccountId,
                            PersonId = Session.PersonId,
                            EmailAddress = "",
                            UserName = "",
                            CssUser = "MOBAPP",
                            PhoneInfoList = phoneInfoList
                        }
                    }
                }
            };

            this.ContactInfoVm.AddUpdatePhoneNumberCmd.Execute(req);
        }

        #endregion

        #region Public Methods

        public void SetFragmentCallback(ContactInfoSummary contactInfoSummary)
        {
            this.callback = contactInfoSummary;
        }

        /// <summary>
        /// A null record clears PrfdPhnId and the field and selects the prompt. The cached type
        /// code becomes a label because the spinner holds labels.
        /// </summary>
        public void SetPreferredPhnDetails(PhoneItem prfdPhnDetails)
        {
            PrfdPhnId = prfdPhnDetails?.TempId;
            etPrefPhnNum.Text = prfdPhnDetails == null ? "" : prfdPhnDetails.PhoneNumber;
            var phoneTypeList = GetPhoneTypeList(true);
            SetSpinnerDefault(spnPrefPhnNum, phoneTypeList, prfdPhnDetails == null ? "" : Utils.GetPhoneTypeLabel(prfdPhnDetails.PhoneType));
        }

        public void SetOtherPhnVisibility(bool isVisible)
        {
            tvOtherPhnNum.Visibility = (isVisible) ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Looks up the record by TempId and sends nothing if it is not cached. A found record is
        /// sent as a single DELETE carrying its old values and its own PrimaryFlag. The reply is
        /// handled in DeleteCollectionChanged, which finds the row by the adapter's DeletionIndex,
        /// not by this recordId.
        /// </summary>
        public void DeletePhnNumber(int recordId)
        {
            var recordToBeDeleted = Session.ManagePhnNumResponseCache[0].ManagePhoneNumberResponse.ManagePhoneNumberRes.PhoneList.Where(o => o.TempId == recordId).FirstOrDefault();
            if (recordToBeDeleted == null)
            {
                return;
            }

            var req = new ManagePhnNumRequest
            {
                ManagePhoneNumberRequest = new ManagePhoneNumberRequest
                {
                    ManagePhoneNumberReq = new ManagePhoneNumberReq
                    {
                        ManagePhoneNumber = new ManagePhoneNumber
                        {
                            AccountId = Session.AccountId,
                            PersonId = Session.PersonId,
                            EmailAddress = "",
                            UserName = "",
                            CssUser = "MOBAPP",
                            PhoneInfoList = new List<PhoneInfo> {
                                new PhoneInfo
                                {
                                    Action = "DELETE",
                                    OldExtn = recordToBeDeleted.Extention,
                                    OldPhoneType = recordToBeDeleted.PhoneType,
                                    OldPhoneNumber = recordToBeDeleted.PhoneNumber,
                                    NewExtn = "",
                                    NewPhoneType = "",
                                    NewPhoneNumber = "",
                                    PrimaryFlag = recordToBeDeleted.PrimaryFlag
                                }
                            }
                        }
                    }
                }
            };

            this.ContactInfoVm.DeletePhoneNumberCmd.Execute(req);
        }

        public void HideMaxNumberError()
        {
            // Hides the error that AddPhnNumber_Click shows when the limit of 9 rows is reached.
            this.inlineMaxPhoneError.Visibility = ViewStates.Gone;
        }

        #endregion
    }
}
