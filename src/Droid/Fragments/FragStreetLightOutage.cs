/*
 * Collects a streetlight's location and fault from the text fields and check box of
 * frag_street_light_outage. On Next, it copies the trimmed answers into the argument bundle of a
 * new FragStreetLightOutageContact and adds that fragment. OnCreateView looks up and keeps each
 * field and wires the close icon and the Next button. Next_Click reads those kept fields, so it
 * relies on OnCreateView having run first. Every value is sent as a string except StreetNumber,
 * which is parsed into an int.
 */
using System;
using Android.OS;
using Android.Views;
using Garmenix.Com.Helpers;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// First step of a streetlight report: where the light is and what is wrong with it. Next
    /// hands the answers to the contact step as its arguments.
    /// </summary>
    public class FragStreetLightOutage : BaseFragment
    {
        EditText etFirstStreet, etSecondStreet, etStreetNumber, etStreetName, etCity, etProblem, etLocation, etPoleNumber, etGateCode, etComment;
        CheckBox cbPublic;

        public static FragStreetLightOutage NewInstance()
        {
            // Arguments starts as an empty Bundle, so callers can put values into it without a
            // null check.
            return new FragStreetLightOutage { Arguments = new Bundle() };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.frag_street_light_outage, container, false);
            etFirstStreet = view.FindViewById<EditText>(Resource.Id.sl_first_street);
            etSecondStreet = view.FindViewById<EditText>(Resource.Id.sl_second_street);
            etStreetNumber = view.FindViewById<EditText>(Resource.Id.sl_street_number);
            etStreetName = view.FindViewById<EditText>(Resource.Id.sl_street_name);
            etCity = view.FindViewById<EditText>(Resource.Id.sl_city);
            cbPublic = view.FindViewById<CheckBox>(Resource.Id.sl_public);
            etProblem = view.FindViewById<EditText>(Resource.Id.sl_problem);
            etLocation = view.FindViewById<EditText>(Resource.Id.sl_location);
            etPoleNumber = view.FindViewById<EditText>(Resource.Id.sl_pole_number);
            etGateCode = view.FindViewById<EditText>(Resource.Id.sl_gate_code);
            etComment = view.FindViewById<EditText>(Resource.Id.sl_comment);
            // Close pops the back stack and leaves the form without building the contact step.
            view.FindViewById<ImageView>(Resource.Id.sl_close).Click += (s, e) => FragmentManager.PopBackStack();
            view.FindViewById<Button>(Resource.Id.sl_next).Click += Next_Click;
            return view;
        }

        void Next_Click(object sender, EventArgs e)
        {
            var contact = FragStreetLightOutageContact.NewInstance();
            contact.Arguments.PutString("FirstIntersectionStreet", etFirstStreet.Text.Trim());
            contact.Arguments.PutString("SecondIntersectionStreet", etSecondStreet.Text.Trim());
            // TryParse leaves streetNumber at 0 when the text is empty, not a whole number or out
            // of int range. For example, " 42 " trims to "42" and sends 42, while "12A" sends 0.
            int.TryParse(etStreetNumber.Text.Trim(), out int streetNumber);
            contact.Arguments.PutInt("StreetNumber", streetNumber);
            contact.Arguments.PutString("StreetName", etStreetName.Text.Trim());
            contact.Arguments.PutString("StreetLightCity", etCity.Text.Trim());
            // The contact step compares this with the dictionary's "yes" text.
            contact.Arguments.PutString("PublicStreetLight", cbPublic.Checked ? DataDictionary.GetShortSiteCoreDescription("SLGT_LBL_YES") : "No");
            contact.Arguments.PutString("StreetLightProblem", etProblem.Text.Trim());
            contact.Arguments.PutString("LightLocation", etLocation.Text.Trim());
            contact.Arguments.PutString("PoleNumber", etPoleNumber.Text.Trim());
            contact.Arguments.PutString("GateCode", etGateCode.Text.Trim());
            contact.Arguments.PutString("AdditionalComment", etComment.Text.Trim());
            // The tag given to AddFrag is the class name, "FragStreetLightOutage".
            AddFrag(contact, typeof(FragStreetLightOutage).Name);
        }
    }
}
