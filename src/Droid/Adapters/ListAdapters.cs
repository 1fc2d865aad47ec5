/*
 * Backs a phone-editing list, a phone-type spinner, an address-suggestion list with a trailing
 * footer row, an HTML-text spinner and a checkbox list of SMS contacts. PhoneListAdapter keeps
 * PhoneListItem rows in memory and hands loading, server deletion and preferred-number swaps to
 * its PhoneEntry callback. Each phone row's widgets carry their row position and related views as
 * tags, so handlers find their data without holding the row. Phone-type choices come from the
 * PhoneType.json asset, behind a prompt entry that PhoneSpinnerAdapter shows but will not let the
 * user pick. The two recycler adapters forward row clicks to an ItemClick event through holders
 * that report their current adapter position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Fragments.ContactInfo;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Models.OutageAlerts;
using Newtonsoft.Json;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Garmenix.Com.Droid.Adapters
{
    /// <summary>
    /// Display record for one value with its label and colour; the link, day-view date and
    /// secondary label are optional and stay null unless passed.
    /// </summary>
    public class DataPoint
    {
        public string dataValue { get; set; }

        public string dataLabel { get; set; }

        public string dataLabelLink { get; set; }

        public string dayViewDate { get; set; }

        public string dataSecondaryLabel { get; set; }

        public string dataColor { get; set; }

        /// <summary>
        /// Optional arguments default to null, so callers with only a value, label and colour can
        /// omit the rest.
        /// </summary>
        public DataPoint(string dataValue, string dataLabel, string dataColor, string dataLabelLink = null, string dayViewDate = null, string dataSecondaryLabel = null)
        {
            this.dataValue = dataValue;
            this.dataLabel = dataLabel;
            this.dataLabelLink = dataLabelLink;
            this.dayViewDate = dayViewDate;
            this.dataSecondaryLabel = dataSecondaryLabel;
            this.dataColor = dataColor;
        }
    }

    /// <summary>
    /// Row i of the list is read back as child view i of callback.expandablePhnList by the error
    /// and spinner code, so the callback must be set and its list must show these rows from index
    /// 0.
    /// </summary>
    public class PhoneListAdapter : BaseAdapter
    {
        /// <summary>
        /// Row of the last failed validation; HideAllErrorsExceptLastField skips it so that message
        /// stays up while other rows are cleared.
        /// </summary>
        private int lastTextfieldErrorIndex;
        private Context context;
        private PhoneEntry callback;
        private List<PhoneListItem> phoneList;

        /// <summary>
        /// Set by RemoveLink_Click, then read by DeletePhoneRecord and ShowDeletionError, so one
        /// deletion at a time targets this row.
        /// </summary>
        public int DeletionIndex;

        public override int Count
        {
            get
            {
                return phoneList.Count;
            }
        }

        public PhoneListAdapter(Context c, PhoneEntry phoneEntry)
        {
            context = c;
            callback = phoneEntry;
            phoneList = new List<PhoneListItem>();
        }


        /// <summary>
        /// Rows are not exposed as Java objects; GetListItem returns the PhoneListItem for a
        /// position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Inflates a new row on every call and wires its handlers. Each view stores its own
        /// position under its own resource id, which the handlers read back to index phoneList.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.phone_expandable_list_item, null);

            Spinner spinner = view.FindViewById<Spinner>(Resource.Id.spn_phn_type);
            EditText etMobile = view.FindViewById<EditText>(Resource.Id.et_mobile);
            TextView removeLink = view.FindViewById<TextView>(Resource.Id.link_phn_remove);
            TextView makePreferredLink = view.FindViewById<TextView>(Resource.Id.link_phn_make_prfd);
            LinearLayout llPhoneErrorMessage = view.FindViewById<LinearLayout>(Resource.Id.llPhoneErrorMessage);
            TextView lblPhoneErrorMessage = view.FindViewById<TextView>(Resource.Id.lblPhoneErrorMessage);

            // Labels come from DataDictionary lookups by key, so the shown text depends on that
            // dictionary's content.
            removeLink.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_REMV");
            removeLink.Click += RemoveLink_Click;
            removeLink.SetTag(Resource.Id.link_phn_remove, position);
            makePreferredLink.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_MKMYPRF");
            makePreferredLink.Click += MakePreferredLink_Click;
            makePreferredLink.SetTag(Resource.Id.link_phn_make_prfd, position);

            // The spinner list is rebuilt per row; index 0 is the prompt and the rest follow the
            // JSON asset order, which SetSpinnerDefault and SpnPhoneType_ItemSelected both rely
            // on.
            var phnTypes = GetPhoneTypeList();
            SetSpinnerAdapter(spinner, phnTypes);
            SetSpinnerDefault(spinner, phnTypes, phoneList[position]);
            spinner.ItemSelected += SpnPhoneType_ItemSelected;
            // The spinner also carries this row's make-preferred link so the type handler can hide
            // it for international numbers.
            spinner.SetTag(Resource.Id.link_phn_make_prfd, makePreferredLink);
            spinner.SetTag(Resource.Id.spn_phn_type, position);

            etMobile.Hint = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ENTRPHN");
            etMobile.Text = phoneList[position].phoneNumber;
            etMobile.TextChanged += EtMobile_TextChanged;
            etMobile.FocusChange += EtMobile_FocusChange;
            etMobile.SetTag(Resource.Id.et_mobile, position);
            // The error layout and label ride on the EditText so ValidateOtherPhnNum can show a
            // message given only the field.
            etMobile.SetTag(Resource.Id.llPhoneErrorMessage, llPhoneErrorMessage);
            etMobile.SetTag(Resource.Id.lblPhoneErrorMessage, lblPhoneErrorMessage);
            return view;

        }

        public PhoneListItem GetListItem(int position)
        {
            return phoneList[position];
        }

        /// <summary>
        /// Replaces the whole in-memory list with the given items and redraws; the list passed in
        /// is copied item by item, not kept.
        /// </summary>
        public void UpdateData(List<PhoneListItem> data)
        {
            phoneList.Clear();
            phoneList.AddRange(data);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// New entries go to the top with a null id and empty type and number; the empty type makes
        /// SetSpinnerDefault select the prompt.
        /// </summary>
        public void AddEmptyRecord()
        {
            phoneList.Insert(0, new PhoneListItem(null, "", ""));
            NotifyDataSetChanged();
            // The callback receives Count > 0, which is true here since a row was just inserted.
            if (callback != null)
            {
                callback.SetOtherPhnVisibility(phoneList.Count > 0);
            }
        }

        /// <summary>
        /// Removes the row chosen by the last remove click and tells the callback to clear the
        /// max-number message and update the other-phones visibility.
        /// </summary>
        public void DeletePhoneRecord()
        {
            phoneList.RemoveAt(DeletionIndex);
            NotifyDataSetChanged();
            if (callback != null)
            {
                callback.HideMaxNumberError();
                callback.SetOtherPhnVisibility(phoneList.Count > 0);
            }
        }

        /// <summary>
        /// Shows errMsg in the row at DeletionIndex, found as that child of the callback's list
        /// view; nothing is shown if the row lacks either error view.
        /// </summary>
        public void ShowDeletionError(string errMsg)
        {
            View view = callback.expandablePhnList.GetChildAt(DeletionIndex);
            LinearLayout llPhoneErrorMessage = view.FindViewById<LinearLayout>(Resource.Id.llPhoneErrorMessage);
            TextView lblPhoneErrorMessage = view.FindViewById<TextView>(Resource.Id.lblPhoneErrorMessage);
            if (llPhoneErrorMessage != null && lblPhoneErrorMessage != null)
            {
                lblPhoneErrorMessage.Text = errMsg;
                llPhoneErrorMessage.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Checks the field's text with international rules when the row's type is INTERNATIONAL in
        /// any letter case, otherwise with the standard rules. Returns false without showing
        /// anything when the tagged position is past the end of the list.
        /// </summary>
        public bool ValidateOtherPhnNum(EditText phnNumField)
        {
            LinearLayout llPhoneErrorMessage = (LinearLayout)phnNumField.GetTag(Resource.Id.llPhoneErrorMessage);
            TextView lblPhoneErrorMessage = (TextView)phnNumField.GetTag(Resource.Id.lblPhoneErrorMessage);
            int position = (int)phnNumField.GetTag(Resource.Id.et_mobile);
            if (phoneList.Count <= position)
            {
                return false;
            }
            string phnType = phoneList[position].phoneType;

            // The type's spelling is compared case-insensitively by upper-casing, so
            // "International" and "INTERNATIONAL" both choose the international rules.
            bool isValid = Utils.IsPhnNumValid(phnNumField.Text, phnType.ToUpper() == "INTERNATIONAL");
            if (!isValid)
            {
                // Remembered so a following focus change does not hide this row's error.
                lastTextfieldErrorIndex = position;
                if (phnType.ToUpper() == "INTERNATIONAL")
                {
                    lblPhoneErrorMessage.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ERR_INVINTPHN");
                }
                else
                {
                    lblPhoneErrorMessage.Text = DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_ERR_INVPHN");
                }
                // A failed check swaps in the error border and reveals the message; the normal
                // border is restored by the text, spinner and hide-errors code.
                phnNumField.SetBackgroundResource(Resource.Drawable.txt_view_border_error);
                llPhoneErrorMessage.Visibility = ViewStates.Visible;
                return false;
            }
            return true;
        }

        //Event Handlers
        void RemoveLink_Click(object sender, EventArgs e)
        {
            // Shows a loading indicator first; for a saved number it stays up until the callback's
            // delete request finishes and it handles the result.
            var tv = sender as TextView;
            if (tv != null)
            {
                callback.ShowLoading(callback.Activity);
                HideAllErrors();
                // The row position was tagged on this link in GetView under the link's own id.
                DeletionIndex = (int)tv.GetTag(Resource.Id.link_phn_remove);
                if (phoneList.Count > DeletionIndex)
                {
                    // An entry with a null id, as AddEmptyRecord creates, is only in this list, so
                    // it is removed locally and the loading dialog is dismissed at once.
                    if (phoneList[DeletionIndex].id == null)
                    {
                        DeletePhoneRecord();
                        callback.DismissDialog();
                    }
                    else
                    {
                        // Saved entries are deleted through the callback by id; DeletionIndex
                        // stays set for the DeletePhoneRecord or ShowDeletionError call that
                        // follows.
                        callback.DeletePhnNumber((int)phoneList[DeletionIndex].id);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the clicked row with the current preferred number: the row becomes preferred and
        /// the old preferred number becomes the first row of this list.
        /// </summary>
        void MakePreferredLink_Click(object sender, EventArgs e)
        {
            var tv = sender as TextView;
            if (tv != null)
            {
                HideAllErrors();
                int index = (int)tv.GetTag(Resource.Id.link_phn_make_prfd);
                if (phoneList.Count > index && callback != null)
                {
                    List<string> phnTypes = GetPhoneTypeList();
                    // The old preferred id, number and type are read before SetPreferredPhnDetails
                    // overwrites them; reversing that order would lose the old values.
                    int? phoneId = callback.PrfdPhnId;
                    string preferredNumber = callback.etPrefPhnNum.Text;
                    var preferredSelectedItemPosition = callback.spnPrefPhnNum.SelectedItemPosition;
                    // The preferred spinner's selected position indexes the same prompt-first
                    // list, so its entries must be in the same order.
                    string prefPhnType = phnTypes[preferredSelectedItemPosition];
                    PhoneListItem ItemToBeMade = phoneList[index];
                    // Example: list [A(id 5), B(id 7)], preferred P(id 9). Clicking B removes it,
                    // makes B preferred, and yields [P, A].
                    phoneList.RemoveAt(index);
                    callback.SetPreferredPhnDetails(new PhoneItem() { TempId = ItemToBeMade.id, PhoneType = ItemToBeMade.phoneType, PhoneNumber = ItemToBeMade.phoneNumber });
                    phoneList.Insert(0, new PhoneListItem(phoneId, Utils.GetPhoneTypeLabel(prefPhnType), preferredNumber));
                    NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Records the chosen type on the row, resets that row's field border and shows or hides
        /// its make-preferred link.
        /// </summary>
        void SpnPhoneType_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            List<string> phnTypes = GetPhoneTypeList();
            int position = e.Position;
            // Position 0 is the prompt text; if it is selected, that text is stored as the row's
            // type.
            string phnType = phnTypes[position];
            var sp = sender as Spinner;
            if (sp != null)
            {
                HideAllErrors();
                int Index = (int)sp.GetTag(Resource.Id.spn_phn_type);
                // The row index comes from the spinner's tag, not from e.Position, which is the
                // type's index in the list.
                phoneList[Index].phoneType = phnType;
                // The row view is looked up in the callback's list by the same index as the data.
                View currentView = callback.expandablePhnList.GetChildAt(Index);
                EditText etMobile = currentView.FindViewById<EditText>(Resource.Id.et_mobile);
                etMobile.SetBackgroundResource(Resource.Drawable.txt_view_border);
                TextView makePrefLink = (TextView)(sp.GetTag(Resource.Id.link_phn_make_prfd));
                // International rows get no make-preferred link; any other type shows it again.
                if (phnType.ToUpper() == "INTERNATIONAL")
                {
                    makePrefLink.Visibility = ViewStates.Gone;
                }
                else
                {
                    makePrefLink.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Clears all error displays, reformats non-international numbers as they are typed and
        /// writes the text back into the row's data.
        /// </summary>
        void EtMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            var et = sender as EditText;
            if (et != null)
            {
                HideAllErrors();
                LinearLayout llPhoneErrorMessage = (LinearLayout)et.GetTag(Resource.Id.llPhoneErrorMessage);
                et.SetBackgroundResource(Resource.Drawable.txt_view_border);
                llPhoneErrorMessage.Visibility = ViewStates.Gone;
                int textbox_index = (int)et.GetTag(Resource.Id.et_mobile);
                // Non-international text is run through Utils.ChangePhoneNumberFormat on every
                // change.
                if (phoneList[textbox_index].phoneType.ToUpper() != "INTERNATIONAL")
                {
                    // Setting Text raises TextChanged again, so the handler is detached during the
                    // rewrite to avoid re-entering itself, then reattached.
                    et.TextChanged -= EtMobile_TextChanged;
                    et.Text = Utils.ChangePhoneNumberFormat(et.Text, false);
                    // The rewrite moves the cursor; it is put back at the end so typing continues
                    // after the last character.
                    et.SetSelection(et.Text.Length);
                    et.TextChanged += EtMobile_TextChanged;
                }

                // The stored number is the reformatted text, so phoneList always holds what the
                // field shows.
                phoneList[textbox_index].phoneNumber = et.Text;
            }
        }

        /// <summary>
        /// Any focus change clears every error except the last failed row's; losing focus then
        /// validates this field.
        /// </summary>
        void EtMobile_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            HideAllErrorsExceptLastField();
            if (e.HasFocus == false)
            {
                var et = sender as EditText;
                if (et != null)
                {
                    ValidateOtherPhnNum(et);
                }
            }
        }


        // Helpers
        List<string> GetPhoneTypeList()
        {
            // Index 0 is always the prompt entry, ahead of every type name read from the asset.
            List<string> phnTypes = new List<string>() { DataDictionary.GetShortSiteCoreDescription("CTINF_PHN_SLCTPHNTYP") };
            try
            {
                ObservableCollection<PhoneType> destinationObjectTypes;
                // Reads the phone types from the app's bundled PhoneType.json; the context must be
                // an Activity to reach its Assets.
                using (StreamReader r = new StreamReader((context as Activity).Assets.Open("PhoneType.json")))
                {
                    string json = r.ReadToEnd();
                    destinationObjectTypes = JsonConvert.DeserializeObject<ObservableCollection<PhoneType>>(json);
                }

                // Names are added in the file's order, which fixes the spinner positions used
                // elsewhere.
                foreach (PhoneType fieldType in destinationObjectTypes)
                {
                    phnTypes.Add(fieldType.name);
                }
            }
            catch (Exception)
            {
            }
            // Any read or parse failure is swallowed, leaving a list that holds only the prompt.
            return phnTypes;
        }

        void SetSpinnerAdapter(Spinner spinner, List<string> phnTypes)
        {
            PhoneSpinnerAdapter adapter = new PhoneSpinnerAdapter(context as Activity, Resource.Layout.phone_spinner_item, phnTypes);
            spinner.Adapter = adapter;
        }

        /// <summary>
        /// An empty type selects the prompt; otherwise the stored type must match a list entry
        /// exactly, since IndexOf compares case-sensitively.
        /// </summary>
        void SetSpinnerDefault(Spinner spinner, List<string> phnTypes, PhoneListItem currentItem)
        {
            if (currentItem.phoneType == "")
            {
                spinner.SetSelection(0);
                return;
            }
            int selectedPhnIndex = phnTypes.IndexOf(currentItem.phoneType);
            spinner.SetSelection(selectedPhnIndex);
        }

        /// <summary>
        /// Resets the border and hides the message on every row, reading child i of the callback's
        /// list for data row i.
        /// </summary>
        void HideAllErrors()
        {
            for (int i = 0; i < phoneList.Count; i++)
            {
                // Rows whose child view lacks the field or the error layout are skipped.
                View view = callback.expandablePhnList.GetChildAt(i);
                EditText etMobile = view.FindViewById<EditText>(Resource.Id.et_mobile);
                LinearLayout llPhoneErrorMessage = view.FindViewById<LinearLayout>(Resource.Id.llPhoneErrorMessage);
                if (etMobile != null && llPhoneErrorMessage != null)
                {
                    etMobile.SetBackgroundResource(Resource.Drawable.txt_view_border);
                    llPhoneErrorMessage.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Same reset as HideAllErrors, but leaves the row at lastTextfieldErrorIndex untouched.
        /// </summary>
        void HideAllErrorsExceptLastField()
        {
            for (int i = 0; i < phoneList.Count; i++)
            {
                if (i != lastTextfieldErrorIndex)
                {
                    View view = callback.expandablePhnList.GetChildAt(i);
                    EditText etMobile = view.FindViewById<EditText>(Resource.Id.et_mobile);
                    LinearLayout llPhoneErrorMessage = view.FindViewById<LinearLayout>(Resource.Id.llPhoneErrorMessage);
                    if (etMobile != null && llPhoneErrorMessage != null)
                    {
                        etMobile.SetBackgroundResource(Resource.Drawable.txt_view_border);
                        llPhoneErrorMessage.Visibility = ViewStates.Gone;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One editable phone row; a null id marks an entry that RemoveLink_Click removes locally
    /// instead of through the callback.
    /// </summary>
    public class PhoneListItem
    {
        public int? id { get; set; }
        public string phoneType { get; set; }
        public string phoneNumber { get; set; }

        public PhoneListItem(int? id, string phoneType, string phoneNumber)
        {
            this.id = id;
            this.phoneType = phoneType;
            this.phoneNumber = phoneNumber;
        }
    }

    /// <summary>
    /// Renders the phone-type spinner; position 0 holds the prompt and IsEnabled keeps it out of
    /// the choosable items.
    /// </summary>
    public class PhoneSpinnerAdapter : BaseAdapter
    {
        private Context context;
        private List<string> spinnerTexts;

        public PhoneSpinnerAdapter(Context c, int layoutRes, List<string> textList)
        {
            context = c;
            spinnerTexts = textList;
        }


        public override int Count
        {
            get
            {
                return spinnerTexts.Count;
            }
        }

        /// <summary>
        /// Returns the label string, converted to a Java object for the platform adapter.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return spinnerTexts[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// The closed spinner always shows the dropdown icon; the prompt at position 0 gets a fixed
        /// text colour, and all entries are bold.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.phone_spinner_item, null);
            var ivDropdown = view.FindViewById<ImageView>(Resource.Id.iv_phone_dropdown);
            ivDropdown.SetImageResource(Resource.Drawable.ic_dropdown_black);
            ivDropdown.Visibility = ViewStates.Visible;
            if (position == 0)
            {
                TextView tv = view.FindViewById<TextView>(Resource.Id.tv_text);
                tv.SetTextColor(Color.ParseColor("#717073"));
                tv.SetTypeface(null, TypefaceStyle.Bold);
                tv.Text = spinnerTexts[position];
            }
            else
            {
                TextView tv = view.FindViewById<TextView>(Resource.Id.tv_text);
                tv.SetTypeface(null, TypefaceStyle.Bold);
                tv.Text = spinnerTexts[position];
            }

            return view;
        }

        /// <summary>
        /// In the open list only the prompt shows the icon and the fixed colour; the other entries
        /// are bold.
        /// </summary>
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.phone_spinner_item, null);
            if (position == 0)
            {
                var ivDropdown = view.FindViewById<ImageView>(Resource.Id.iv_phone_dropdown);
                ivDropdown.Visibility = ViewStates.Visible;
                TextView tv = view.FindViewById<TextView>(Resource.Id.tv_text);
                tv.SetTextColor(Color.ParseColor("#717073"));
                tv.Text = spinnerTexts[position];
            }
            else
            {
                TextView tv = view.FindViewById<TextView>(Resource.Id.tv_text);
                tv.SetTypeface(null, TypefaceStyle.Bold);
                tv.Text = spinnerTexts[position];
            }

            return view;
        }

        /// <summary>
        /// Disables the prompt so it cannot be picked from the open list.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            return position != 0;
        }
    }

    /// <summary>
    /// Shows address suggestions followed by one footer row; the footer's position equals
    /// suggestions.Count.
    /// </summary>
    class PlaceSuggestAdapter : RecyclerView.Adapter
    {
        private List<Garmenix.Com.Models.NewServiceAddress.Value> suggestions;
        private Activity activity;
        /// <summary>
        /// View-type codes returned by GetItemViewType and matched in OnCreateViewHolder.
        /// </summary>
        int TYPE_ITEM = 1;
        int TYPE_FOOTER = 2;
        private Util.Validator validator;

        /// <summary>
        /// Raised for taps on any row, the footer included; subscribers tell the footer apart by
        /// Position == suggestions.Count.
        /// </summary>
        public event EventHandler<ClickEventArgs> ItemClick;

        public PlaceSuggestAdapter(Activity activity, List<Garmenix.Com.Models.NewServiceAddress.Value> suggestions)
        {
            this.suggestions = suggestions;
            this.activity = activity;
            this.validator = new Util.Validator();
        }

        /// <summary>
        /// Appends to the current suggestions rather than replacing them, then redraws all rows.
        /// </summary>
        public void UpdateData(List<Garmenix.Com.Models.NewServiceAddress.Value> sugs)
        {
            suggestions.AddRange(sugs);
            base.NotifyDataSetChanged();
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Footer rows use a different layout but the same holder, so that layout must also
            // contain a text1 view for PlaceName.
            View itemView;
            if (viewType == TYPE_ITEM)
            {
                itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.address_suggestion_item, parent, false);

            }
            else
            {
                itemView = LayoutInflater.From(parent.Context).
                    Inflate(Resource.Layout.place_listing_footer, parent, false);

            }

            // The holder reports clicks through OnClick, which forwards them to ItemClick.
            SuggestionViewHolder vh = new SuggestionViewHolder(itemView, OnClick);
            return vh;
        }

        public override int GetItemViewType(int position)
        {
            // Example: with 3 suggestions ItemCount is 4, positions 0–2 are items and position 3
            // is the footer.
            if (position == suggestions.Count)
            {
                return TYPE_FOOTER;
            }
            else
            {
                return TYPE_ITEM;
            }
        }


        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            SuggestionViewHolder holder = viewHolder as SuggestionViewHolder;
            // The footer's text comes from the didnt_find string resource.
            if (position == suggestions.Count)
            {
                holder.PlaceName.Text = activity.Resources.GetString(Resource.String.didnt_find);
            }
            else
            {
                // Replace the contents of the view with that element
                var suggestion = suggestions[position];
                // Item text is built from the suggestion by the adapter's Validator.
                holder.PlaceName.Text = validator.getFormatedAddress(suggestion);
            }
        }

        // Return the size of your dataset (invoked by the layout manager)
        public override int ItemCount => suggestions.Count + 1;

        /// <summary>
        /// Copies the event to a local before invoking so a subscriber removed meanwhile does not
        /// cause a null call.
        /// </summary>
        void OnClick(ClickEventArgs args)
        {
            var handler = ItemClick;
            handler?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Holds the text view of one suggestion or footer row and turns taps into ClickEventArgs.
    /// </summary>
    public class SuggestionViewHolder : RecyclerView.ViewHolder
    {
        public TextView PlaceName { get; private set; }

        public SuggestionViewHolder(View itemView, Action<ClickEventArgs> clickListener) : base(itemView)
        {
            PlaceName = itemView.FindViewById<TextView>(Resource.Id.text1);
            // AdapterPosition is read when the tap happens, so the reported position follows the
            // row after rebinding.
            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    /// <summary>
    /// Click data for the recycler adapters: the tapped row view and its adapter position.
    /// </summary>
    public class ClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }

    /// <summary>
    /// The base adapter is built with no items; Count and GetItem are overridden to serve
    /// spinnerTexts instead.
    /// </summary>
    public class SpinnerAdapter : ArrayAdapter
    {
        private Context context;
        private List<string> spinnerTexts;
        private GravityFlags textGravity;

        /// <summary>
        /// layoutRes goes only to the base constructor; GetView always inflates spinner_row.
        /// </summary>
        public SpinnerAdapter(Context c, int layoutRes, List<string> textList)
            : base(c, layoutRes)
        {
            context = c;
            spinnerTexts = textList;
        }

        public override int Count
        {
            get
            {
                return spinnerTexts.Count;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return spinnerTexts[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.spinner_row, null);

            TextView textView = view.FindViewById<TextView>(Resource.Id.textView1);

            // Each entry is parsed as compact HTML, so markup in the strings is rendered rather
            // than shown as text.
            textView.TextFormatted = Html.FromHtml(spinnerTexts[position], FromHtmlOptions.ModeCompact);

            return view;
        }
    }

    /// <summary>
    /// Lists SMS contacts with checkboxes; a box is checked when the contact's id is in the
    /// subscribed list, and toggling asks the listener to change that subscription.
    /// </summary>
    class TextsCheckboxAdapter : RecyclerView.Adapter
    {
        List<DeliveryTypeDetail> textNumbers;
        /// <summary>
        /// Membership in this list decides both the bound checkbox state and which action code a
        /// toggle sends.
        /// </summary>
        List<NotificationPrefList> subscribedTextNumbers;
        string serviceAddress;
        readonly Activity activity;
        public bool type = false;

        public event EventHandler<ClickEventArgs> ItemClick;
        public IUpdateNotification checkedChangeListener;

        /// <summary>
        /// When false, toggles do not update subscriptions and call BackToPage instead.
        /// </summary>
        private bool setItemsEnabled = true;
        private bool isEnabled = true;
        /// <summary>
        /// Passed to each new holder to show or hide its contact-id text.
        /// </summary>
        private bool value;
        /// <summary>
        /// Set while binding so the programmatic Checked assignment does not run the change
        /// handler.
        /// </summary>
        private bool suppressCheckedChange;

        public string notificationType;

        /// <summary>
        /// The service address starts empty.
        /// </summary>
        public TextsCheckboxAdapter(Activity activity, IUpdateNotification checkedChangeListener, List<DeliveryTypeDetail> textNumbers, List<NotificationPrefList> SubscribedTextNumbers, string notificationType)
        {
            this.textNumbers = textNumbers;
            this.subscribedTextNumbers = SubscribedTextNumbers;
            this.serviceAddress = string.Empty;
            this.checkedChangeListener = checkedChangeListener;
            this.activity = activity;
            this.notificationType = notificationType;
        }

        /// <summary>
        /// Replaces both lists but does not call NotifyDataSetChanged, so visible rows change only
        /// at the next rebind or notify.
        /// </summary>
        public void UpdateData(List<DeliveryTypeDetail> textNumbers, List<NotificationPrefList> SubscribedTextNumbers)
        {
            this.textNumbers = textNumbers;
            this.subscribedTextNumbers = SubscribedTextNumbers;
        }

        /// <summary>
        /// Refills the contact list in place, keeping the same list instance, and stores flag for
        /// holders created from now on.
        /// </summary>
        public void UpdateData(List<DeliveryTypeDetail> list, bool flag)
        {
            textNumbers.Clear();
            serviceAddress = string.Empty;
            textNumbers.AddRange(list);
            // value is read only when a holder is created, so existing holders keep their earlier
            // contact-id visibility.
            this.value = flag;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Redraws so the new mode applies to every bound row.
        /// </summary>
        public void SetItemsEnabled(bool enabled)
        {
            this.setItemsEnabled = enabled;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Redraws so every checkbox picks up the new Enabled state during binding.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.isEnabled = enabled;
            NotifyDataSetChanged();
        }


        /// <summary>
        /// Empties the list passed in, not this adapter's own data, then redraws.
        /// </summary>
        public void ClearData(List<KeyValuePair<string, string>> list, string address)
        {
            list.Clear();
            address = string.Empty;
            NotifyDataSetChanged();
        }

        // Create new views (invoked by the layout manager)
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
               Inflate(Resource.Layout.checkbox_cardview_layout, parent, false);

            // The click callback, the current value flag and the listener are handed to the holder
            // at creation.
            var v = new TextsCheckboxHolder(itemView, OnClick, value, checkedChangeListener);

            return v;
        }

        // Replace the contents of a view (invoked by the layout manager)
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // The contact detail and id are shown as text; ContactId is visible only when the
            // holder was created with value true.
            TextsCheckboxHolder holder = viewHolder as TextsCheckboxHolder;
            // Replace the contents of the view with that element
            var cell = textNumbers[position];
            holder.Number.Text = cell.ContactDetail.ToString();
            holder.ContactId.Text = cell.ContactId.ToString();

            // Without this guard, setting Checked below would fire the handler and send an update
            // for a merely redrawn row.
            suppressCheckedChange = true;
            // Contacts are matched by comparing ContactID in the subscribed list with ContactId of
            // the row.
            if (subscribedTextNumbers.Any(contact => contact.ContactID == cell.ContactId))
            {
                holder.ChkBox.Checked = true;
            }
            else
            {
                holder.ChkBox.Checked = false;
            }

            suppressCheckedChange = false;

            // A disabled adapter disables each box; the handler also ignores changes while
            // isEnabled is false.
            holder.ChkBox.Enabled = isEnabled;

            // Recycled holders are rebound many times; the flag ensures one handler per holder
            // instead of one per bind.
            if (!holder.CheckedChangeListenerAdded)
            {
                holder.CheckedChangeListenerAdded = true;
                // The handler looks up the row's data when the event fires, because the holder may
                // now show a different position than when it was attached.
                holder.ChkBox.CheckedChange += (s, e) =>
                {
                    if (suppressCheckedChange)
                    {
                        return;
                    }
                    if (isEnabled)
                    {
                        if (setItemsEnabled)
                        {
                            // holder.AdapterPosition gives the row currently bound to this holder.
                            var current = textNumbers[holder.AdapterPosition];
                            // A subscribed contact sends "C1IN" and an unsubscribed one "C1AC",
                            // both with "SMS" and this adapter's notificationType.
                            if (subscribedTextNumbers.Any(item => item.ContactID == current.ContactId))
                            {
                                if (!checkedChangeListener.Update("C1IN", "SMS", this.notificationType, current.ContactId))
                                {
                                    // If the listener rejects the update, the box is flipped back
                                    // so it matches the unchanged subscription.
                                    holder.ChkBox.Checked = !holder.ChkBox.Checked;
                                    return;
                                }
                            }
                            else
                            {
                                if (!checkedChangeListener.Update("C1AC", "SMS", this.notificationType, current.ContactId))
                                {
                                    holder.ChkBox.Checked = !holder.ChkBox.Checked;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Toggling while items are not enabled returns to the page through the
                            // listener instead of updating.
                            checkedChangeListener.BackToPage();
                        }
                    }
                };
            }
        }



        // Return the size of your dataset (invoked by the layout manager)
        public override int ItemCount
        {
            // One row per contact; unlike PlaceSuggestAdapter there is no footer.
            get { return textNumbers.Count; }
        }

        /// <summary>
        /// Forwards holder clicks to ItemClick subscribers, using a local copy of the event.
        /// </summary>
        void OnClick(ClickEventArgs args)
        {
            var handler = ItemClick;
            handler?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Holds the number, contact-id and checkbox views of one contact row.
    /// </summary>
    public class TextsCheckboxHolder : RecyclerView.ViewHolder
    {
        public TextView Number { get; set; }
        public TextView ContactId { get; set; }
        public CheckBox ChkBox { get; set; }

        /// <summary>
        /// Set by TextsCheckboxAdapter the first time it binds this holder so the checked handler
        /// is added only once.
        /// </summary>
        public bool CheckedChangeListenerAdded { get; set; } = false;

        /// <summary>
        /// value is read only here, so it fixes the contact-id visibility for the holder's
        /// lifetime.
        /// </summary>
        public TextsCheckboxHolder(View itemView, Action<ClickEventArgs> clickListener, bool value, IUpdateNotification checkedChangeListener) : base(itemView)
        {
            Number = itemView.FindViewById<TextView>(Resource.Id.text1);
            ChkBox = itemView.FindViewById<CheckBox>(Resource.Id.cbOption);
            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
            ContactId = itemView.FindViewById<TextView>(Resource.Id.txtContactId);
            itemView.Click += (sender, e) => clickListener(new ClickEventArgs { View = itemView, Position = AdapterPosition });
            // With value false the contact-id view keeps the visibility from its layout.
            if (value == true)
            {
                ContactId.Visibility = ViewStates.Visible;
            }
        }
    }
}
