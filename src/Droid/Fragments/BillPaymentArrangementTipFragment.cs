/*
 * Shows a fixed help screen about payment arrangements, and defines a clickable text span styled
 * as a link. The fragment inflates its layout and fills the header and seven labels and
 * descriptions with text looked up by key from DataDictionary. It hides the settings icon and
 * makes the back arrow pop the fragment back stack. The span hands taps to an optional delegate
 * and draws its text without an underline, in a fixed blue on a white background.
 */
using Android.OS;
using Android.Webkit;
using Android.Widget;
using System;
using Android.Views;
using Garmenix.Com.Helpers;

using Microsoft.AppCenter.Analytics;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Text.Method;
using Android.Content.Res;
using Android.Telephony;


namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// A clickable text span whose tap behavior comes from the Click field, so callers need no
    /// subclass.
    /// </summary>
    public class PhoneNumberClickableSpan : ClickableSpan
    {
        /// <summary>
        /// Receives the tapped view; if it is left null, a tap does nothing.
        /// </summary>
        public Action<View> Click;
        public override void OnClick(View widget)
        {
            if (Click != null)
                Click(widget);
        }

        /// <summary>
        /// The base styling runs first so that the underline, color and background set after it
        /// replace its defaults.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
            base.UpdateDrawState(ds);
            ds.UnderlineText = false;
            ds.Color = Color.ParseColor("#0073B1");
            ds.BgColor = Android.Graphics.Color.White;
        }
    }

    /// <summary>
    /// Reads nothing from its arguments; its only state is the view references that OnCreateView
    /// fills.
    /// </summary>
    public class BillPaymentArrangementTipFragment : BaseFragment
    {

        public TextView payInstallmentAmtLabel;
        public TextView payInstallmentAmtDesc;
        public TextView payArrngAmtLabel;
        public TextView payArrngAmtDesc;
        public TextView payOffAmtDesc;
        public TextView payNoInstLabel;
        public TextView payNoInstDesc;
        /// <summary>
        /// Attaches an empty argument bundle, since the screen needs no input.
        /// </summary>
        public static BillPaymentArrangementTipFragment NewInstance()
        {
            var fragment = new BillPaymentArrangementTipFragment() { Arguments = new Bundle() };
            return fragment;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View rootView = inflater.Inflate(Resource.Layout.fragmentpaymentarrngtip, container, false);
            TextView header = rootView.FindViewById<TextView>(Resource.Id.headerName);
            header.Text = DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMT");

            // The shared header layout carries a settings icon this screen does not use, so it is
            // removed from the layout entirely.
            ImageView settings = rootView.FindViewById<ImageView>(Resource.Id.ivSettings);
            settings.Visibility = ViewStates.Gone;

            ImageView back = rootView.FindViewById<ImageView>(Resource.Id.ivBackButton);
            back.Click += CloseCurrentFrag_Click;
            back.Visibility = ViewStates.Visible;
            back.SetImageResource(Resource.Drawable.BackButtonArrow_BlueTouchBackground);

            // Each label below is found by id and given its text by key; if an id is missing from
            // the layout, FindViewById returns null and the Text assignment throws.
            payInstallmentAmtLabel = rootView.FindViewById<TextView>(Resource.Id.payInstallmentAmtLabel);
            payInstallmentAmtLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY__INSTALLMENT_AMT");

            payInstallmentAmtDesc = rootView.FindViewById<TextView>(Resource.Id.payInstallmentAmtDesc);
            payInstallmentAmtDesc.Text = DataDictionary.GetShortSiteCoreDescription("PAY_INSTALLMENT_AMT_DESC");

            payArrngAmtLabel = rootView.FindViewById<TextView>(Resource.Id.payArrngAmtLabel);
            payArrngAmtLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY__ARRNG_AMT");

            payArrngAmtDesc = rootView.FindViewById<TextView>(Resource.Id.payArrngAmtDesc);
            payArrngAmtDesc.Text = DataDictionary.GetShortSiteCoreDescription("PAY__ARRNG_AMT_DESC");

            payOffAmtDesc = rootView.FindViewById<TextView>(Resource.Id.payOffAmtDesc);
            payOffAmtDesc.Text = DataDictionary.GetShortSiteCoreDescription("PAY__OFF_AMT_DESC");

            payNoInstLabel = rootView.FindViewById<TextView>(Resource.Id.payNoInstLabel);
            payNoInstLabel.Text = DataDictionary.GetShortSiteCoreDescription("PAY_NO_INSTALLMENTS");

            payNoInstDesc = rootView.FindViewById<TextView>(Resource.Id.payNoInstDesc);
            payNoInstDesc.Text = DataDictionary.GetShortSiteCoreDescription("PAY__INSTAL_DESC");


            return rootView;
        }
        /// <summary>
        /// Returns to whichever screen put this one on the back stack.
        /// </summary>
        void CloseCurrentFrag_Click(object sender, EventArgs e)
        {
            FragmentManager.PopBackStack();
        }
    }
}
