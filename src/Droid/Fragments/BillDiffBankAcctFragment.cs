/*
 * Collects a routing number, account number and account type for paying from another bank account,
 * validates them through a view model, and hands the accepted values back through a callback.
 * OnCreate subscribes to four observable collections on the view model, and each validation result
 * arrives as a change to one of them. The routing number is checked first, either when its field
 * loses focus or when Next is pressed; a success started from Next re-enters the Next handler.
 * That handler then requests bank-info validation. A "Yes" match calls the callback and pops the
 * fragment, so SetFragmentCallback must run before that point.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels.BillPayment;
using Google.Android.Material.TextField;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using RoutingNumberRequest = Garmenix.Com.Models.RoutingNumberRequest;
using RoutingNumberResponse = Garmenix.Com.Models.RoutingNumberResponse;
using Garmenix.Com.Models.Enums; using Garmenix.Com.Droid; using AndroidX.Fragment.App;

namespace Garmenix.Com.Droid.Fragments
{
	public class BillDiffBankAcctFragment : BaseFragment
	{

		/// <summary>
		/// -1 means no type has been picked yet; 0 and 1 are list positions in the type dialog,
		/// which the code maps to the payment type strings "27" and "37".
		/// </summary>
		private int bankAccountType = -1;
		/// <summary>
		/// Static, so each instance's OnCreate replaces the shared view model, and every result
		/// handler reads its collections from whatever instance is current.
		/// </summary>
		private static BillDiffBankAcctViewModel billDiffBankAcctViewModel { get; set; }
		private IDiffBankAccountCallback fragmentCallback;
		/// <summary>
		/// Set only by a successful routing response and cleared by any edit to the routing field,
		/// so Next never sends bank info for an unchecked routing number.
		/// </summary>
		private bool isRoutingNumValidated = false;
		/// <summary>
		/// Records whether the pending routing check came from Next, so the success handler knows
		/// to resume the Next flow.
		/// </summary>
		bool isRoutingNumValidationCalledFromNext = false;
		TextView tvError;
		TextView routingErrorMsg;
		TextView accountNumErrorMsg;
		CheckBox checkboxSavebank;
		private Button btnNext;
		private ClearableInputEditTextWithLock etRoutingNo;
		private ClearableInputEditTextWithLock etBankAcctNo;


		public static BillDiffBankAcctFragment NewInstance()
		{
			// An empty Bundle is attached so Arguments is never null for this fragment.
			var frag5 = new BillDiffBankAcctFragment { Arguments = new Bundle() };
			return frag5;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			billDiffBankAcctViewModel = new BillDiffBankAcctViewModel();
			// Results are delivered by adding to these collections, so each handler runs on any
			// change, including a clear.
			billDiffBankAcctViewModel.RoutingNumberResponses.CollectionChanged += RoutingNumValidationSuccessful;
			billDiffBankAcctViewModel.errorResponse.CollectionChanged += RoutingNumValidationFailure;
			billDiffBankAcctViewModel.ValidateBankInfoResponses.CollectionChanged += BankInfoValidationSuccessful;
			billDiffBankAcctViewModel.ValidateBankInfoErrorResponses.CollectionChanged += BankInfoValidationFailure;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.Bill_Different_Bank_Acct_Screen, container, false);
			view.FindViewById<ImageView>(Resource.Id.ivCancel).SetImageResource(Resource.Drawable.x_icon_blue);
			view.FindViewById<ImageView>(Resource.Id.ivCancel).Visibility = ViewStates.Visible;
			view.FindViewById<ImageView>(Resource.Id.ivCancel).Click += CloseCurrentFrag_Click;

			tvError = view.FindViewById<TextView>(Resource.Id.tvError);
			routingErrorMsg = view.FindViewById<TextView>(Resource.Id.tvRoutingNoErrMessage);
			accountNumErrorMsg = view.FindViewById<TextView>(Resource.Id.tvAccountNoerrMessage);
			etBankAcctNo = view.FindViewById<ClearableInputEditTextWithLock>(Resource.Id.etBankAcctNo);
			etRoutingNo = view.FindViewById<ClearableInputEditTextWithLock>(Resource.Id.etRoutingNo);
			btnNext = view.FindViewById<Button>(Resource.Id.btnNext);
			checkboxSavebank = view.FindViewById<CheckBox>(Resource.Id.checkBoxSavebank);

			var cancelTv = view.FindViewById<TextView>(Resource.Id.tvBtnCancel);
			var spinner = view.FindViewById<Spinner>(Resource.Id.spinnerBankAccType);
			var tvbankType = view.FindViewById<TextView>(Resource.Id.tvbankType);


			// Every visible label is looked up from DataDictionary by content code name.
			btnNext.Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.REG_LBL_NXT), null, null, null);
			cancelTv.Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_CNCL), null, null, null);
			view.FindViewById<TextView>(Resource.Id.tvHeader).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_DIFFBNKACT), null, null, null);
			view.FindViewById<TextView>(Resource.Id.tvDiffBankAcTypeHeader).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_BANKACCTYPE), null, null, null);
			view.FindViewById<TextInputLayout>(Resource.Id.tilAccountNo).Hint = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_BANKACCNO), null, null, null);
			view.FindViewById<TextInputLayout>(Resource.Id.tilRoutingNo).Hint = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_ROUTABANO), null, null, null);
			view.FindViewById<TextView>(Resource.Id.tvSavebank).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_SAVE_BANK_ACCINFO), null, null, null);
			view.FindViewById<TextView>(Resource.Id.tvbankType).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_SELECTTYPE), null, null, null);

			
			// Routing validation runs on focus loss, while text edits reset the validation state
			// and error display.
			etRoutingNo.FocusChange += OnRoutingNumFocusChanged;
			etRoutingNo.TextChanged += OnRoutingNumTextChanged;
			etBankAcctNo.TextChanged += OnBankAcctTextChanged;
			btnNext.Click += OnNextBtnClicked;

			cancelTv.Click += (sender, e) =>
			{
				FragmentManager.PopBackStack();
			};
			tvbankType.Click += (sender, e) =>
			{
				// Declared before the handlers so the item-click and cancel lambdas can capture
				// it; it is assigned at Create, before any click can happen.
				AlertDialog alert = null;
				AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
				View dialogView = LayoutInflater.From(Activity).Inflate(Resource.Layout.Bank_Type_Selection, null);
				dialogView.FindViewById<TextView>(Resource.Id.tvHeader).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_SELBNKTYPE), null, null, null);
				dialogView.FindViewById<TextView>(Resource.Id.tvCancel).Text = DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_CNCL), null, null, null);
				builder.SetView(dialogView);
				string[] bankAccountTypesArr = new string[]{DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_CHECKACT)),
				DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.PAY_LBL_SAVACT))};
				var arrayAdapter = new ArrayAdapter<string>(Activity, Resource.Layout.Reason_for_service_interruption_listitem_layout, bankAccountTypesArr);
				var listView = dialogView.FindViewById<ListView>(Resource.Id.bankTypelistview);
				listView.Adapter = arrayAdapter;
				listView.ItemClick += (sender, e) =>
				{
					// The list position doubles as the type code index, so the array order must
					// stay checking first, savings second.
					bankAccountType = e.Position;
					tvbankType.Text = bankAccountTypesArr[bankAccountType];
					alert.Dismiss();
				};
				alert = builder.Create();

				var cancel = dialogView.FindViewById<TextView>(Resource.Id.tvCancel);

				cancel.Click += (o, r) =>
				{
					alert.Dismiss();

				};

				if (alert != null)
				{
					alert.Show();
				}
			};
		   
			return view;
		}

		private void OnNextBtnClicked(object sender, EventArgs e)
		{
			// The loading indicator goes up first; the early error exits that use ShowInlineError
			// dismiss it again.
			ShowLoading(Activity);
			var BankAccNo = etBankAcctNo.Text;
			var strBankAccountType = "";
			// Maps the picked position to the payment type string; when nothing was picked it
			// stays empty and is rejected below.
			if (bankAccountType == 0)
				strBankAccountType = "27";
			else if (bankAccountType == 1)
				strBankAccountType = "37";
			// An unvalidated routing number starts validation with the Next flag and stops here;
			// the success handler calls this method again once the number is accepted.
			if (!isRoutingNumValidated)
			{
				ValidateRoutingNumber(true);
				return;
			}
			// Length must be 6 to 17 inclusive, so "12345" fails and a 17-digit number passes.
			if (String.IsNullOrEmpty(BankAccNo) || BankAccNo.Length < 6 || BankAccNo.Length > 17)
			{
				ShowInlineError(accountNumErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INVALID_ACC_NO), null, null, null));
				SetETError(etBankAcctNo);
				return;
			}
			if (String.IsNullOrEmpty(strBankAccountType))
			{
				ShowError(tvError, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_SEL_BANKACCTYPE), null, null, null));
				return;
			}
			// Session identity fields are combined with the entered numbers and the mapped payment
			// type into one nested request.
			ValidateBankInfoRequest billDetailsInfoRequest = new ValidateBankInfoRequest()
			{
				ValidateBankAccountInfoRequest = new ValidateBankAccountInfoRequest()
				{
					ValidateBankAccountInfoReq = new ValidateBankAccountInfoReq()
					{
						AccountId = Session.AccountId,
						PersonId = Session.PersonId,
						Email = Session.emailId,
						UserName = Session.UserName,
						CssUser = "MOBAPP",
						PaymentType = strBankAccountType,
						BankRoutingNumber = etRoutingNo.Text,
						BankAccountNumber = BankAccNo
					}
				}
			};
			billDiffBankAcctViewModel.ValidateBankInfoCommand.Execute(billDetailsInfoRequest);
		}

		private void OnRoutingNumFocusChanged(object sender, View.FocusChangeEventArgs e)
		{
			// FocusChange fires on both gain and loss; only losing focus with an unvalidated
			// number starts a check, and it passes false so success does not auto-submit.
			if (!etRoutingNo.HasFocus && !isRoutingNumValidated)
			{
				ShowLoading(Activity);
				ValidateRoutingNumber(false);
			}
		}

		private void OnRoutingNumTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// Re-enables Next, which a failed bank-info match disables, and forces a fresh routing
			// check.
			btnNext.Enabled = true;
			isRoutingNumValidated = false;
			routingErrorMsg.Visibility = ViewStates.Gone;
			HideErrorView();
		}

		private void OnBankAcctTextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			btnNext.Enabled = true;
			accountNumErrorMsg.Visibility = ViewStates.Gone;
			HideErrorView();
		}

		void CloseCurrentFrag_Click(object sender, EventArgs e)
		{
			FragmentManager.PopBackStack();
		}

		/// <summary>
		/// Walks the responses until one has a non-empty Results list. That marks the number
		/// validated, and when Next started the check it re-runs OnNextBtnClicked and returns
		/// without dismissing the loading dialog, since bank validation follows. A null entry, null
		/// response or empty Results shows the routing error. The loading dialog is dismissed after
		/// the loop unless the Next flow took over, and an empty collection does nothing.
		/// </summary>
		private void RoutingNumValidationSuccessful(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			ObservableCollection<RoutingNumberResponse> responses = billDiffBankAcctViewModel.RoutingNumberResponses;
			if (responses != null && responses.Count > 0)
			{
				foreach (var curRes in responses)
				{
					if (curRes != null)
					{
						if (curRes.ValidateRoutingNumberResponse != null)
						{
							// A non-empty Results list is what counts as a valid routing number
							// here.
							if (curRes.ValidateRoutingNumberResponse.ValidateRoutingNumberRes.Results.Count() > 0)
							{
								isRoutingNumValidated = true;
								HideErrorView();
								if (isRoutingNumValidationCalledFromNext)
								{
									OnNextBtnClicked(null, null);
									return;
								}
								break;
							}
							else
							{
								ShowInlineError(routingErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_ROUTINGNO), null, null, null));
								SetETError(etRoutingNo);
							}
						}
						else
						{
							ShowInlineError(routingErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_ROUTINGNO), null, null, null));
						   SetETError(etRoutingNo);
						}
					}
					else
					{
						ShowInlineError(routingErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_ROUTINGNO), null, null, null));
						SetETError(etRoutingNo);
					}
				}
				DismissDialog();
			}
		}

		/// <summary>
		/// Only the first error string is shown; the loop with break just reads the first element.
		/// </summary>
		private void RoutingNumValidationFailure(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			ObservableCollection<string> errorResponses = billDiffBankAcctViewModel.errorResponse;
			if (errorResponses.Count >= 1)
			{
				foreach (var errorRes in errorResponses)
				{
					ShowError(tvError, errorRes);
					break;
				}
			}
		}

		/// <summary>
		/// A response counts as a match only when IsMatchFound is exactly "Yes". The type code is
		/// recomputed because the one built in OnNextBtnClicked was local. The callback receives
		/// the raw field text and the save checkbox state before the fragment pops itself.
		/// </summary>
		private void BankInfoValidationSuccessful(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			ObservableCollection<ValidateBankInfoResponse> responses = billDiffBankAcctViewModel.ValidateBankInfoResponses;
			if (responses != null && responses.Count > 0)
			{
				foreach (var curRes in responses)
				{
					if (curRes != null)
					{
						if (curRes.ValidateBankAccountInfoResponse != null)
						{
							if (curRes.ValidateBankAccountInfoResponse.ValidateBankAccountInfoRes.IsMatchFound == "Yes")
							{
								var strBankAccountType = "";
								if (bankAccountType == 0)
									strBankAccountType = "27";
								else if (bankAccountType == 1)
									strBankAccountType = "37";
								fragmentCallback.OnBankAccountSent(etBankAcctNo.Text, etRoutingNo.Text, checkboxSavebank.Checked, strBankAccountType);
								FragmentManager.PopBackStack();
								HideErrorView();
								break;
							}
							else
							{
								// Next stays disabled after a mismatch until either field is
								// edited again.
								btnNext.Enabled = false;
								ShowError(tvError, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_BANKINFO), null, null, null));
								SetETError(etRoutingNo);
								SetETError(etBankAcctNo);

							}
						}
						else
						{
							btnNext.Enabled = false;
							ShowError(tvError, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_BANKINFO), null, null, null));
							SetETError(etRoutingNo);
							SetETError(etBankAcctNo);
						}
					}
					else
					{
						btnNext.Enabled = false;
						ShowError(tvError, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_BANKINFO), null, null, null));
						SetETError(etRoutingNo);
						SetETError(etBankAcctNo);
					}
				}
				DismissDialog();
			}
		}

		/// <summary>
		/// As with routing errors, only the first message in the collection is displayed.
		/// </summary>
		private void BankInfoValidationFailure(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			ObservableCollection<string> errorResponses = billDiffBankAcctViewModel.ValidateBankInfoErrorResponses;
			if (errorResponses.Count >= 1)
			{
				foreach (var errorRes in errorResponses)
				{
					ShowError(tvError, errorRes);
					break;
				}
			}
		}

		/// <summary>
		/// Stores the caller flag before checking input, so a later success follows the most recent
		/// caller. Empty input and wrong length get different messages and never reach the view
		/// model; for example an 8-character entry is rejected here. Only exactly 9 characters
		/// produce a request.
		/// </summary>
		private void ValidateRoutingNumber(bool isCalledFromNext)
		{
			isRoutingNumValidationCalledFromNext = isCalledFromNext;
			var routingNum = etRoutingNo.Text;
			if (String.IsNullOrEmpty(routingNum))
			{
				ShowInlineError(routingErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_EMPTY_ROUTINGNO), null, null, null));
				SetETError(etRoutingNo);
				return;
			}
			if (routingNum.Length != 9)
			{
				ShowInlineError(routingErrorMsg, DataDictionary.GetShortSiteCoreDescription(nameof(ContentCodes.BILL_ERR_INV_ROUTINGNO), null, null, null));
				SetETError(etRoutingNo);
				return;
			}
			RoutingNumberRequest routingNumberRequest = new RoutingNumberRequest()
			{
				RoutingNumber = routingNum
			};
			billDiffBankAcctViewModel.ValidateRoutingNumberCommand.Execute(routingNumberRequest);
		}

		private void ShowInlineError(TextView textField, string errMessage)
		{
			// Dismissing first keeps the loading dialog from staying up when validation stops at a
			// local check.
			DismissDialog();
			textField.Text = errMessage;
			textField.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Must be called before a successful bank-info match, because BankInfoValidationSuccessful
		/// calls fragmentCallback directly.
		/// </summary>
		public void SetFragmentCallback(IDiffBankAccountCallback callback)
		{
			fragmentCallback = callback;
		}
	}
}
