/*
 * Shows the confirmation screen after a payment arrangement, with labels from the data dictionary
 * and values from the fragment arguments and the session. OnCreateView binds the views, picks the
 * storage permission set for the OS level, reads the arguments, fills the text and adjusts the
 * layout for residential customers. The print icon saves a picture of the confirmation layout as a
 * PNG. If permission is missing it requests it and leaves isPrintClicked set, so OnResume finishes
 * the save once the permission is granted. Closing either opens the bill payment fragment or pops
 * the back stack, depending on the source screen.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using static Android.Provider.Settings;

namespace Garmenix.Com.Droid.Fragments
{
public class BillPaymentArrangementConfirmation : BaseFragment
{
private LinearLayout llPaymentConfirmation;
private RelativeLayout rlBillConfirmationMainview;
private TextView tvPaymentAmount;
private TextView tvAccountNumber;
private TextView paymentAmountLbl;
private TextView splitArrangedLbl;
private TextView tvInstallmentDescription;
private TextView arrangementAmountLbl;
private TextView arrangementAmount;
private TextView installmentCountLbl;
private TextView installmentCount;
private TextView installmentAmountLbl;
private TextView installmentAmount;

/// <summary>
/// Set by the print tap and cleared only after DownloadReceipt runs without an exception, so
/// OnResume saves only for a tap that is still pending.
/// </summary>
private bool isPrintClicked;
private string referenceId;
private string outstandingAmount;
private string selectedInstallments;
private string selectedInstallmentAmount;
private string sourceScreen;
/// <summary>
/// Static, so every instance shares it; OnCreateView assigns it before the print handler or
/// OnResume can read it.
/// </summary>
private static string[] requiredPermissions;

private static string[] storage_permissions = new string[] { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.READ_EXTERNAL_STORAGE" };
/// <summary>
/// Used from Android 13 (Tiramisu) onward, where these media permissions replace the older
/// read/write storage pair.
/// </summary>
private static string[] storage_permissions_api33 = new string[] { "android.permission.READ_MEDIA_IMAGES", "android.permission.READ_MEDIA_VIDEO" };

public static BillPaymentArrangementConfirmation NewInstance()
{
// The bundle starts empty; the caller must add ReferenceId, PaymentAmount, selectedInstCount,
// selectedInstAmount and sourceScreen before showing the fragment. Any missing key yields a null
// string.
return new BillPaymentArrangementConfirmation { Arguments = new Bundle() };
}

public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
{
View view = inflater.Inflate(Resource.Layout.BillPaymentArrangementConfirmation, container, false);

llPaymentConfirmation = view.FindViewById<LinearLayout>(Resource.Id.llPaymentConfirmation);
rlBillConfirmationMainview = view.FindViewById<RelativeLayout>(Resource.Id.rlBillConfirmationMainview);
tvPaymentAmount = view.FindViewById<TextView>(Resource.Id.tvPaymentAmount);
tvAccountNumber = view.FindViewById<TextView>(Resource.Id.tvAccountNumber);
paymentAmountLbl = view.FindViewById<TextView>(Resource.Id.lblPaymentAmount);
splitArrangedLbl = view.FindViewById<TextView>(Resource.Id.lblSplitArranged);
tvInstallmentDescription = view.FindViewById<TextView>(Resource.Id.tvInstallmentDescription);
arrangementAmountLbl = view.FindViewById<TextView>(Resource.Id.lblArrangementAmount);
arrangementAmount = view.FindViewById<TextView>(Resource.Id.tvArrangementAmount);
installmentCountLbl = view.FindViewById<TextView>(Resource.Id.lblInstallmentCount);
installmentCount = view.FindViewById<TextView>(Resource.Id.tvInstallmentCount);
installmentAmountLbl = view.FindViewById<TextView>(Resource.Id.lblInstallmentAmount);
installmentAmount = view.FindViewById<TextView>(Resource.Id.tvInstallmentAmount);
var btnPrintReceipt = view.FindViewById<ImageView>(Resource.Id.ivPrint);
var btnClose = view.FindViewById<ImageView>(Resource.Id.ivCancelPrint);
btnClose.Visibility = ViewStates.Visible;
btnClose.Click += CloseCurrentFrag_Click;
btnPrintReceipt.Visibility = ViewStates.Visible;
if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Tiramisu)
{
requiredPermissions = storage_permissions_api33;
}
else
{
requiredPermissions = storage_permissions;
}

referenceId = Arguments.GetString("ReferenceId");
outstandingAmount = Arguments.GetString("PaymentAmount");
selectedInstallments = Arguments.GetString("selectedInstCount");
selectedInstallmentAmount = Arguments.GetString("selectedInstAmount");
sourceScreen = Arguments.GetString("sourceScreen");

// Runs after the arguments are read, because the installment description is formatted with
// selectedInstallments.
SetTextFromDictionary(view);
SetTextValues();

// Only class "R" switches to the installment breakdown; every other class keeps the layout's
// default visibility.
if (Session.CustomerClass == "R")
{
ManageUiForResidentialCustomers(view);
}

btnPrintReceipt.Click += (sender, e) => {
isPrintClicked = true;
if (HasPermission(Activity, requiredPermissions))
{
DownloadReceipt();
}
else
{
Activity.RequestPermissions(requiredPermissions, 1);
RequestPermissions(requiredPermissions, 1001);
}
};

// Clears these session flags so the screens that check them reload their data after the
// arrangement changes.
Session.IsAccountDetailsDashboardApiLoaded = false;
Session.IsCcbAlertsApiLoaded = false;
Session.IsReadPayArrangementApiLoaded = false;

return view;
}

public override void OnResume()
{
base.OnResume();

// Both conditions are needed, so returning to the screen without a pending print tap saves
// nothing.
if (HasPermission(Activity, requiredPermissions) && isPrintClicked == true)
{
DownloadReceipt();
}
}

private void SetTextFromDictionary(View view)
{
string strTemp = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PA_CONFIRMATION_LABEL");
// The dictionary text acts as a format string, so a {0} placeholder in it receives the selected
// installment count.
tvInstallmentDescription.Text = string.Format(strTemp, selectedInstallments);
view.FindViewById<TextView>(Resource.Id.tvSubtitle).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_CONFIRMATION");
view.FindViewById<TextView>(Resource.Id.tvSummaryIntro).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_ARRANGEMENT_SUCCESS");
paymentAmountLbl.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYMNT_AMNT");
view.FindViewById<TextView>(Resource.Id.lblAccountNumber).Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ACCOUNTNUM");
splitArrangedLbl.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_SPLIT_ARRANGED");
arrangementAmountLbl.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PA_ARRANGEMENT_AMT_LBL");
installmentCountLbl.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PAY_NO_INSTALLMENTS");
installmentAmountLbl.Text = Garmenix.Com.Helpers.DataDictionary.GetShortSiteCoreDescription("PA_INSTALLMENT_AMT_LBL");
}

private void SetTextValues()
{
tvAccountNumber.Text = Session.accountID;
tvPaymentAmount.Text = outstandingAmount;
// The same amount feeds the single-payment row and the arrangement row; the customer class decides
// which row is visible.
arrangementAmount.Text = outstandingAmount;
installmentCount.Text = selectedInstallments;
installmentAmount.Text = selectedInstallmentAmount;
}

private void ManageUiForResidentialCustomers(View view)
{
paymentAmountLbl.Visibility = ViewStates.Gone;
tvPaymentAmount.Visibility = ViewStates.Gone;
splitArrangedLbl.Visibility = ViewStates.Gone;

// The breakdown rows are forced visible here, so the layout may hide them by default.
tvInstallmentDescription.Visibility = ViewStates.Visible;
arrangementAmountLbl.Visibility = ViewStates.Visible;
arrangementAmount.Visibility = ViewStates.Visible;
installmentCountLbl.Visibility = ViewStates.Visible;
installmentCount.Visibility = ViewStates.Visible;
installmentAmountLbl.Visibility = ViewStates.Visible;
installmentAmount.Visibility = ViewStates.Visible;

view.FindViewById<View>(Resource.Id.viewForSplitArranged).Visibility = ViewStates.Gone;
}

private void DownloadReceipt()
{
try
{
Analytics.TrackEvent("Payment", new Dictionary<string, string>
{
{ "Payment Arrangement Receipt",
"Click" }
});

// Captures only llPaymentConfirmation, so the image holds just the confirmation block and not the
// close or print icons.
var bitmap = SaveImage.GetBitmapFromView(llPaymentConfirmation);

if (bitmap == null)
{
ShowSuccessView("Confirmation not saved: bitmap failure", rlBillConfirmationMainview);
}
// The file name is referenceId, then the seconds since DateTime.MinValue formatted with the
// current culture, then the suffix. For example, "R1" and 1000.5 seconds give
// "R11000.5_bill_arrangement.png".
if (SaveImage.SaveBitmap(Activity, bitmap, referenceId + DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds.ToString() + "_bill_arrangement.png") == true)
{
ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFSAVED"), rlBillConfirmationMainview);
}
else
{
ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNOTSAVED"), rlBillConfirmationMainview);
}

isPrintClicked = false;
}
catch (Exception e)
{
ShowSuccessView(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CONFNOTSAVED") + ".", rlBillConfirmationMainview);
Console.WriteLine(e.Message);
}
}

private void CloseCurrentFrag_Click(object sender, EventArgs e)
{
// When opened from the dashboard, this replaces the screen with the bill payment fragment instead
// of returning to the previous entry.
if (sourceScreen == "Dashboard")
{
ReplaceFrag(BillPaymentFragment.NewInstance(), typeof(BillPaymentArrangementFragment).Name);
}
else
{
FragmentManager.PopBackStack();
}
}
}
}
