/*
 * Drives a screen for changing an existing AutoPay setup: updating or switching the bank account
 * or card, pausing, or cancelling. OnCreate subscribes handlers to the result and error
 * collections of a fresh AutoPayViewModel and PaymentusViewModel, and OnDestroy detaches them.
 * OnViewCreated binds the views, fills labels and wires clicks, then CheckAndLoadAutoPayDetails
 * either renders from Session.ReadAutoPayResponseCache or fires the read command. Commands run by
 * click handlers report back through those collection events, which update Session flags and
 * switch panels. Most branches depend on whether the cached AutoPaySource contains "PAYMENTUS",
 * which sends card setups to an external Paymentus page and keeps bank setups in-app.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.AutoPay;
using Garmenix.Com.ViewModels.AutoPay;
using Garmenix.Com.ViewModels.PaymentUS;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Activities.Home;
using AutoPayUpdateRequest = Garmenix.Com.Models.AutoPay.UpdateAutoPayRequest;
using AutoPayResInfo = Garmenix.Com.Models.AutoPay.AutoPayResInfo;
using AutoPayResponseInfo = Garmenix.Com.Models.AutoPay.UpdateAutoPayResponse;
using System.Collections.Generic;
using Garmenix.Com.Models;

namespace Garmenix.Com.Droid.Fragments.AutoPay
{
	public class UpdateAutoPaySetupFragment : BaseFragment
	{
		LinearLayout llUpdateAutoPayLoaderCard;
		LinearLayout llUpdateAutoPayCard;
		LinearLayout llUpdateBankOrCard;
		LinearLayout llSwitchToCardOrBank;
		LinearLayout llPauseAutoPay;
		LinearLayout llCancelAutoPay;
		TextView tvUpdateBankOrCardTxt;
		TextView tvSwitchToCardOrBankTxt;
		TextView tvSwitchToCardOrBankSubTxt;
		TextView tvError;
		ImageView imgUpdateBankOrCard;
		ImageView imgSwitchToCardOrBan;
		ImageView imgUpdateBankOrCard2;
		ImageView imgSwitchToCardOrBan2;
		LinearLayout llUpdateCardPayment;
		Button btnCancel;
		Button btnAllow;
		LinearLayout llEditUpdateBankAcct;
		Button btnEdit;
		TextView tvBankAccNo;
		TextView tvAccTypeValue;
		TextView tvScheduledPaymentDate;
		TextView tvScheduledPaymentDateValue;
		LinearLayout llPauseAutoPayDetail;
		LinearLayout llPauseAutoPayError;
		LinearLayout llPauseAutoPayConfirmation;
		TextView tvPauseAutoPayBalance;
		TextView tvPauseAutoPayPayBill;
		TextView tvPauseAutoPayInfoTxt;
		Button btnPauseAutoPay;
		LinearLayout llCancelAutoPayDetail;
		LinearLayout llConfirmCancelAutoPay;
		TextView tvCancelAutoPayText;
		TextView tvCancelOutstanding;
		TextView tvCancelAutoPayDue;
		TextView tvCancelPayBillLink;
		TextView tvCancelNeedToPay;
		LinearLayout llCancelAutoPayError;
		ImageView imgCancelToggleOn;
		ImageView imgCancelToggleOff;
		/// <summary>
		/// Copied from the cached AutoPayInfo in SetupUI; the click handlers upper-case it and test
		/// for "PAYMENTUS" to choose between the external card flow and the in-app bank flow.
		/// </summary>
		string source;
		/// <summary>
		/// Payment type of the current setup, passed on to the edit screen and compared with "37"
		/// to choose the account type label.
		/// </summary>
		string existingAutoPayPaymentType;
		/// <summary>
		/// Session.dueDate reformatted from MM-dd-yyyy to MM/dd/yyyy for the pause confirmation
		/// text.
		/// </summary>
		string paymentDueDate;
		/// <summary>
		/// Chooses the argument passed to GetPaymentusUrlCommand in BtnAllow_Click: "D" when true,
		/// "E" when false; update and cancel set it to true and switch-to-card sets it to false.
		/// </summary>
		bool isUpdatePaymentusMode;

		public static UpdateAutoPaySetupFragment NewInstance()
		{
			// An empty Bundle means Arguments is never null for code that reads it later.
			var frag = new UpdateAutoPaySetupFragment { Arguments = new Bundle() };
			return frag;
		}

		/// <summary>
		/// These two are static, so a second instance's OnCreate replaces them; handlers that read
		/// them see the newest instance's view models.
		/// </summary>
		private static AutoPayViewModel AutoPayVm { get; set; }
		private static PaymentusViewModel paymentusViewModel { get; set; }
		/// <summary>
		/// Hold the exact instances this fragment subscribed to, so OnDestroy detaches from those
		/// even if the static properties have since been replaced.
		/// </summary>
		private AutoPayViewModel subscribedAutoPayVm;
		private PaymentusViewModel subscribedPaymentusVm;

		/// <summary>
		/// Subscribes once per fragment instance, before any view exists. The cancel request is
		/// sent through EnrollAutoPayCommand, so its result arrives on EnrollAutoPayResponse and
		/// EnrollAutoPayErrorResponse.
		/// </summary>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			AutoPayVm = new AutoPayViewModel();
			AutoPayVm.ReadAutoPayResponse.CollectionChanged += ReadAutoPaySuccessResponseChanged;
			AutoPayVm.ReadAutoPayErrorResponse.CollectionChanged += ReadAutoPayErrorResponseChanged;
			AutoPayVm.PauseAutoPayResponse.CollectionChanged += PauseAutoPaySuccessResponseChanged;
			AutoPayVm.PauseAutoPayErrorResponse.CollectionChanged += PauseAutoPayErrorResponseChanged;
			AutoPayVm.EnrollAutoPayResponse.CollectionChanged += CancelAutoPaySuccessResponseChanged;
			AutoPayVm.EnrollAutoPayErrorResponse.CollectionChanged += CancelAutoPayErrorResponseChanged;

			paymentusViewModel = new PaymentusViewModel();
			paymentusViewModel.GetPaymentusUrlResponses.CollectionChanged += GetPaymentusAutoPayUrlCollectionChanged;
			paymentusViewModel.errorResponse.CollectionChanged += GetPaymentusAutoPayUrlErrorCollectionChanged;
			subscribedAutoPayVm = AutoPayVm;
			subscribedPaymentusVm = paymentusViewModel;
		}

		public override void OnDestroy()
		{
			// Each block clears its field after detaching, so a repeated call does nothing.
			if (subscribedAutoPayVm != null)
			{
				subscribedAutoPayVm.ReadAutoPayResponse.CollectionChanged -= ReadAutoPaySuccessResponseChanged;
				subscribedAutoPayVm.ReadAutoPayErrorResponse.CollectionChanged -= ReadAutoPayErrorResponseChanged;
				subscribedAutoPayVm.PauseAutoPayResponse.CollectionChanged -= PauseAutoPaySuccessResponseChanged;
				subscribedAutoPayVm.PauseAutoPayErrorResponse.CollectionChanged -= PauseAutoPayErrorResponseChanged;
				subscribedAutoPayVm.EnrollAutoPayResponse.CollectionChanged -= CancelAutoPaySuccessResponseChanged;
				subscribedAutoPayVm.EnrollAutoPayErrorResponse.CollectionChanged -= CancelAutoPayErrorResponseChanged;
				subscribedAutoPayVm = null;
			}
			if (subscribedPaymentusVm != null)
			{
				subscribedPaymentusVm.GetPaymentusUrlResponses.CollectionChanged -= GetPaymentusAutoPayUrlCollectionChanged;
				subscribedPaymentusVm.errorResponse.CollectionChanged -= GetPaymentusAutoPayUrlErrorCollectionChanged;
				subscribedPaymentusVm = null;
			}
			base.OnDestroy();
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.fragment_account_autopay_update_setup, container, false);
		}

		/// <summary>
		/// Views must be bound before CheckAndLoadAutoPayDetails runs, because a cached response is
		/// rendered synchronously and writes straight to these fields.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			llUpdateAutoPayLoaderCard = (LinearLayout)view.FindViewById(Resource.Id.ll_update_autopay_loading_card);
			llUpdateAutoPayCard = (LinearLayout)view.FindViewById(Resource.Id.ll_update_autopay_card);
			llUpdateBankOrCard = (LinearLayout)view.FindViewById(Resource.Id.ll_update_bank_or_card);
			llSwitchToCardOrBank = (LinearLayout)view.FindViewById(Resource.Id.ll_switch_to_card_or_bank);
			llPauseAutoPay = (LinearLayout)view.FindViewById(Resource.Id.ll_pause_autopay);
			llCancelAutoPay = (LinearLayout)view.FindViewById(Resource.Id.ll_cancel_autopay);
			tvUpdateBankOrCardTxt = (TextView)view.FindViewById(Resource.Id.tv_update_bank_or_card_text);
			tvSwitchToCardOrBankTxt = (TextView)view.FindViewById(Resource.Id.tv_switch_to_card_or_bank_text);
			tvSwitchToCardOrBankSubTxt = (TextView)view.FindViewById(Resource.Id.tv_switch_to_card_or_bank_sub_text);
			tvError = (TextView)view.FindViewById(Resource.Id.tv_error);
			imgUpdateBankOrCard = (ImageView)view.FindViewById(Resource.Id.img_update_bank_or_card);
			imgSwitchToCardOrBan = (ImageView)view.FindViewById(Resource.Id.img_switch_to_card_or_bank);
			imgUpdateBankOrCard2 = (ImageView)view.FindViewById(Resource.Id.img_update_bank_or_card_2);
			imgSwitchToCardOrBan2 = (ImageView)view.FindViewById(Resource.Id.img_switch_to_card_or_bank_2);
			llUpdateCardPayment = (LinearLayout)view.FindViewById(Resource.Id.ll_update_routed_card_acct);
			btnCancel = (Button)view.FindViewById(Resource.Id.btn_cancel);
			btnAllow = (Button)view.FindViewById(Resource.Id.btn_allow);
			llEditUpdateBankAcct = (LinearLayout)view.FindViewById(Resource.Id.ll_edit_update_bank_acct);
			btnEdit = (Button)view.FindViewById(Resource.Id.btn_edit);
			tvBankAccNo = (TextView)view.FindViewById(Resource.Id.tv_bank_acc_no_txt_value);
			tvAccTypeValue = (TextView)view.FindViewById(Resource.Id.tv_acc_type_val_txt);
			tvScheduledPaymentDate = (TextView)view.FindViewById(Resource.Id.tv_scheduled_payment_date);
			tvScheduledPaymentDateValue = (TextView)view.FindViewById(Resource.Id.tv_scheduled_payment_date_value);
			llPauseAutoPayDetail = (LinearLayout)view.FindViewById(Resource.Id.ll_pause_autopay_detail);
			llPauseAutoPayConfirmation = (LinearLayout)view.FindViewById(Resource.Id.ll_pause_autopay_confirmation);
			llPauseAutoPayError = (LinearLayout)view.FindViewById(Resource.Id.ll_pause_autopay_error);
			tvPauseAutoPayBalance = (TextView)view.FindViewById(Resource.Id.tv_pause_autopay_balance);
			tvPauseAutoPayPayBill = (TextView)view.FindViewById(Resource.Id.tv_pause_autopay_pay_bill_value);
			tvPauseAutoPayInfoTxt = (TextView)view.FindViewById(Resource.Id.tv_pause_autopay_legal_txt);
			btnPauseAutoPay = (Button)view.FindViewById(Resource.Id.btn_pause_autopay);
			llCancelAutoPayDetail = (LinearLayout)view.FindViewById(Resource.Id.ll_cancel_autopay_detail);
			llConfirmCancelAutoPay = (LinearLayout)view.FindViewById(Resource.Id.ll_confirm_cancel_autopay);
			tvCancelAutoPayText = (TextView)view.FindViewById(Resource.Id.tv_cancel_autopay_text);
			tvCancelOutstanding = (TextView)view.FindViewById(Resource.Id.tv_cancel_outstanding);
			tvCancelAutoPayDue = (TextView)view.FindViewById(Resource.Id.tv_cancel_autopay_due);
			tvCancelPayBillLink = (TextView)view.FindViewById(Resource.Id.tv_cancel_pay_bill_link);
			tvCancelNeedToPay = (TextView)view.FindViewById(Resource.Id.tv_cancel_need_to_pay);
			llCancelAutoPayError = (LinearLayout)view.FindViewById(Resource.Id.ll_cancel_autopay_error);
			imgCancelToggleOn = (ImageView)view.FindViewById(Resource.Id.img_toggle_on);
			imgCancelToggleOff = (ImageView)view.FindViewById(Resource.Id.img_toggle_off);
			view.FindViewById<TextView>(Resource.Id.tv_update_autopay_text_title).Typeface = Android.Graphics.Typeface.DefaultBold;
			// The pause row's toggle image is always hidden here; only the cancel row uses toggle
			// images.
			view.FindViewById<ImageView>(Resource.Id.img_toggle_pause).Visibility = ViewStates.Gone;

			// Labels are set before clicks are wired, and SetSitecoreLabels uses several fields
			// bound above, so it must come after the FindViewById calls.
			SetSitecoreLabels(view);

			llUpdateBankOrCard.Click += UpdateBankOrCard_Click;
			llSwitchToCardOrBank.Click += SwitchToCardOrBank_Click;
			llPauseAutoPay.Click += PauseAutoPay_Click;
			llCancelAutoPay.Click += CancelAutoPay_Click;
			btnCancel.Click += BtnCancel_Click;
			btnAllow.Click += BtnAllow_Click;
			btnEdit.Click += OnEdit_Click;
			btnPauseAutoPay.Click += BtnPauseAutoPay_Click;
			tvPauseAutoPayPayBill.Click += PauseAutoPayPayBill_Click;
			imgCancelToggleOff.Click += ToggleCancelAutoPay_Click;
			tvCancelPayBillLink.Click += CancelAutoPayPayBill_Click;

			// Runs last so the loader card stays up until SetupUI hides it.
			CheckAndLoadAutoPayDetails();
		}

		/// <summary>
		/// Casts the host to HomePageDummyActivity, so the fragment must be hosted by that
		/// activity.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			((HomePageDummyActivity)Activity).SetSelectedMenu(1);
		}

		#region API_CALL_METHODS
		/// <summary>
		/// If Session says the read API already loaded, it calls the success handler directly with
		/// null arguments; that handler ignores its arguments. Otherwise the view model runs the
		/// read and the handler fires later.
		/// </summary>
		private void CheckAndLoadAutoPayDetails()
		{
			if (Session.IsReadAutoPayApiLoaded)
			{
				ReadAutoPaySuccessResponseChanged(null, null);
			}
			else
			{
				AutoPayVm.ReadAutoPayCommand.Execute(null);
			}
		}

		/// <summary>
		/// Renders from the Session cache, not from the view model's collection or the event args,
		/// so nothing is drawn unless IsReadAutoPayApiLoaded is true and the cache holds at least
		/// one entry when this runs. Only the first entry is used.
		/// </summary>
		private void ReadAutoPaySuccessResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			if (Session.IsReadAutoPayApiLoaded)
			{
				var apiResponse = Session.ReadAutoPayResponseCache;

				if (apiResponse != null && apiResponse.Count > 0)
				{
					try
					{
						var response = apiResponse[0];

						SetupUI(response);
					}
					catch (Exception ex)
					{
						// A failure inside SetupUI is only logged, which leaves the loader card
						// visible.
						Console.WriteLine(ex);
					}
				}
			}
		}

		private void ReadAutoPayErrorResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			var errorResponse = AutoPayVm.ReadAutoPayErrorResponse;

			if (errorResponse.Count >= 1)
			{
				// The return inside the loop means only the first error in the collection is
				// shown.
				foreach (var response in errorResponse)
				{
					ShowError(tvError, response);
					return;
				}
			}
		}

		private void GetPaymentusAutoPayUrlCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Runs when a Paymentus URL arrives. Clearing the three Session flags makes the
			// dashboard, payment schedule and AutoPay data load again instead of coming from cache
			// after the user comes back from the external page.
			if (paymentusViewModel.GetPaymentusUrlResponses.Count > 0)
			{
				Session.IsAccountDetailsDashboardApiLoaded = false;
				Session.IsReadPaymentScheduleApiLoaded = false;
				Session.IsReadAutoPayApiLoaded = false;
				// FirstOrDefault is safe here because Count was checked above.
				var uri = Android.Net.Uri.Parse(paymentusViewModel.GetPaymentusUrlResponses.FirstOrDefault().PaymentusUrl);

				// ActionView hands the URL to whatever app handles it, usually a browser, so the
				// AutoPay change happens outside this app.
				var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);

				StartActivity(intent);
				DismissDialog();
			}
		}

		private void GetPaymentusAutoPayUrlErrorCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			var errorResponse = paymentusViewModel.errorResponse;

			if (errorResponse != null && errorResponse.Count >= 1)
			{
				// As with the read errors, only the first error is shown.
				foreach (var response in errorResponse)
				{
					ShowError(tvError, response);
					return;
				}
			}
		}

		/// <summary>
		/// A non-null ReferenceId deep in the response marks success; anything else shows a generic
		/// failure. DismissDialog runs in both branches.
		/// </summary>
		private void PauseAutoPaySuccessResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var pauseAutoPayResponse = AutoPayVm.PauseAutoPayResponse;
			if (pauseAutoPayResponse != null && pauseAutoPayResponse.Count > 0)
			{
				var response = pauseAutoPayResponse[0];
				if (response != null && response.StopScheduledAutoPaymentResponse.StopScheduleAutpPaymentRes.Output.ReferenceId != null)
				{
					Session.IsReadPaymentScheduleApiLoaded = false;
					var date = DateTime.Now;
					// Saves today's date as yyyy-MM-dd under a per-account key;
					// CheckAndDisplayPauseMessage reads it later to decide whether the pause still
					// applies. For account "123" the key is "123-AutoPayPausedDate".
					Microsoft.Maui.Storage.Preferences.Set(Session.AccountId + "-AutoPayPausedDate", date.ToString("yyyy-MM-dd"));

					// Resets the scheduled-payment state that BtnPauseAutoPay_Click checks, so a
					// second pause attempt fails its precondition.
					Session.AutoPayScheduledPaymentCount = 0;
					Session.LastAutoPayScheduledPaymentDate = "";
					// Detaches the pause row so the panel cannot be reopened after a successful
					// pause.
					llPauseAutoPay.Click -= PauseAutoPay_Click;
					llPauseAutoPayConfirmation.Visibility = ViewStates.Visible;
					llPauseAutoPayError.Visibility = ViewStates.Gone;
					btnPauseAutoPay.Visibility = ViewStates.Gone;
					tvPauseAutoPayPayBill.Visibility = ViewStates.Visible;
					tvPauseAutoPayBalance.Visibility = ViewStates.Visible;
					paymentDueDate = DateFormatUtils.FormatDate(Session.dueDate, "MM-dd-yyyy", "MM/dd/yyyy");
					// The due-balance template gets the adjusted current balance and the
					// reformatted due date.
					tvPauseAutoPayBalance.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_DUEBAL"), AdjustDecimal(Session.CurrentBalance), paymentDueDate);
				}
				else
				{
					ShowError(tvError, "Pause AutoPay failed");
				}

				DismissDialog();
			}
		}

		private void PauseAutoPayErrorResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var pauseAutoPayErrorResponse = AutoPayVm.PauseAutoPayErrorResponse;
			if (pauseAutoPayErrorResponse != null && pauseAutoPayErrorResponse.Count > 0)
			{
				var response = pauseAutoPayErrorResponse[0];
				ShowError(tvError, response);
			}
		}

		/// <summary>
		/// Handles the cancel result. A non-null AutoPayInfo in the response counts as success.
		/// Success marks the account as having no AutoPay, makes the schedule and AutoPay data load
		/// again, and locks the screen by detaching every action row and the toggle.
		/// </summary>
		private void CancelAutoPaySuccessResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			var autoPayResponse = AutoPayVm.EnrollAutoPayResponse;
			if (autoPayResponse != null && autoPayResponse.Count > 0)
			{
				var response = autoPayResponse[0];

				if (response != null && response.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo != null)
				{
					Session.hasAutoPay = "N";
					Session.IsReadPaymentScheduleApiLoaded = false;
					Session.IsReadAutoPayApiLoaded = false;
					llUpdateBankOrCard.Click -= UpdateBankOrCard_Click;
					llSwitchToCardOrBank.Click -= SwitchToCardOrBank_Click;
					llPauseAutoPay.Click -= PauseAutoPay_Click;
					llCancelAutoPay.Click -= CancelAutoPay_Click;
					imgCancelToggleOff.Click -= ToggleCancelAutoPay_Click;
					// Both toggle images switch to disabled drawables as a visual cue that the
					// setup is cancelled.
					imgCancelToggleOn.SetImageResource(Resource.Drawable.toggle_on_disabled);
					imgCancelToggleOff.SetImageResource(Resource.Drawable.toggle_off_disabled);
					llConfirmCancelAutoPay.Visibility = ViewStates.Visible;
					tvCancelAutoPayText.Visibility = ViewStates.Gone;
					tvCancelOutstanding.Visibility = ViewStates.Gone;
					if (Session.CurrentBalance != string.Empty && !Session.CurrentBalance.StartsWith("-") &&
						(Convert.ToDouble(Session.CurrentBalance) > 0))
					{

						// Session.DueDate is parsed with the invariant culture as MM-dd-yyyy and
						// shown as MM/dd/yyyy; a value in any other shape throws here.
						var dueDate = DateTime.ParseExact(Session.DueDate, "MM-dd-yyyy", System.Globalization.CultureInfo.InvariantCulture);
						var latestDueDate = dueDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
						tvCancelAutoPayDue.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_DUEBILL"), AdjustDecimal(Session.CurrentBalance), latestDueDate);
						tvCancelNeedToPay.Visibility = ViewStates.Visible;
						tvCancelAutoPayDue.Visibility = ViewStates.Visible;
						tvCancelPayBillLink.Visibility = ViewStates.Visible;
					}
				}
				else
				{
					ShowError(tvError, "Invalid response - Cancellation request may have failed");
				}
				DismissDialog();
			}
		}

		private void CancelAutoPayErrorResponseChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
		{
			// Any cancel error shows the general dashboard API error label, not the server's
			// message.
			if (AutoPayVm.EnrollAutoPayErrorResponse.Count > 0)
			{
				ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
			}
		}


		#endregion API_CALL_METHODS

		#region EVENT_HANDLERS
		/// <summary>
		/// Hides the other detail panels and rechecks the pause notice first. A Paymentus source
		/// goes to the external-redirect panel in update mode; a bank source shows the stored
		/// account inside the app.
		/// </summary>
		private void UpdateBankOrCard_Click(object sender, EventArgs e)
		{
			llPauseAutoPayDetail.Visibility = ViewStates.Gone;
			llCancelAutoPayDetail.Visibility = ViewStates.Gone;
			CheckAndDisplayPauseMessage();
			if (source.ToUpper().Contains("PAYMENTUS"))
			{
				isUpdatePaymentusMode = true;
				llUpdateAutoPayCard.Visibility = ViewStates.Gone;
				llUpdateCardPayment.Visibility = ViewStates.Visible;
			}
			else
			{
				var autoPayResponse = Session.ReadAutoPayResponseCache;

				if (autoPayResponse != null && autoPayResponse.Count > 0)
				{
					AutoPayResInfo autoPayInfo = autoPayResponse[0].ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo;

					// The scheduled date appears only when at least one AutoPay payment is
					// scheduled and its date is known; after a pause both are cleared, so it stays
					// hidden.
					if (Session.AutoPayScheduledPaymentCount >= 1 && !string.IsNullOrEmpty(Session.LastAutoPayScheduledPaymentDate))
					{
						string lastScheduledDate = DateFormatUtils.FormatDate(Session.LastAutoPayScheduledPaymentDate, "yyyy-MM-dd", "MM/dd/yyyy");
						// FormatDate turns yyyy-MM-dd into MM/dd/yyyy; if it returns an empty
						// string, "NA" is shown.
						tvScheduledPaymentDateValue.Text = lastScheduledDate == "" ? "NA" : lastScheduledDate;
						tvScheduledPaymentDate.Visibility = ViewStates.Visible;
						tvScheduledPaymentDateValue.Visibility = ViewStates.Visible;
					}
					else
					{
						tvScheduledPaymentDate.Visibility = ViewStates.Gone;
						tvScheduledPaymentDateValue.Visibility = ViewStates.Gone;
					}

					// Masks all but the last four digits: "123456789" becomes "*****6789".
					tvBankAccNo.Text = "*****" + autoPayInfo.BankAccountNum.Substring((autoPayInfo.BankAccountNum.Length - 4), 4);
					// Payment type "37" picks the AUTO_SVNG_TAB_TITLE label; every other value,
					// including empty, picks AUTO_CHKNG_TAB_TITLE.
					tvAccTypeValue.Text = !string.IsNullOrEmpty(existingAutoPayPaymentType) && existingAutoPayPaymentType == "37" ? DataDictionary.GetShortSiteCoreDescription("AUTO_SVNG_TAB_TITLE") :
						DataDictionary.GetShortSiteCoreDescription("AUTO_CHKNG_TAB_TITLE");
				}

                // Shown even when the cache is empty, in which case the number and type fields
                // keep their previous text.
                llEditUpdateBankAcct.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// For a Paymentus card setup it opens AutoPaySetupFragment with isSwitchToBank set, to
		/// enroll a bank in the app. For a bank setup it shows the Paymentus redirect with update
		/// mode off, so BtnAllow_Click sends "E".
		/// </summary>
		private void SwitchToCardOrBank_Click(object sender, EventArgs e)
		{
            llEditUpdateBankAcct.Visibility = ViewStates.Gone;
            llPauseAutoPayDetail.Visibility = ViewStates.Gone;
            llCancelAutoPayDetail.Visibility = ViewStates.Gone;
            CheckAndDisplayPauseMessage();
            if (source.ToUpper().Contains("PAYMENTUS"))
			{
                var autoPaySetupFragment = AutoPaySetupFragment.NewInstance();
                Bundle args = new Bundle();
                args.PutBoolean("isSwitchToBank", true);
                autoPaySetupFragment.Arguments = args;
                AddFrag(autoPaySetupFragment, typeof(BillPaymentFragment).Name);
			}
			else
			{
				isUpdatePaymentusMode = false;
				llUpdateAutoPayCard.Visibility = ViewStates.Gone;
				llUpdateCardPayment.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Only opens the pause panel; the pause request itself is sent from BtnPauseAutoPay_Click.
		/// </summary>
		private void PauseAutoPay_Click(object sender, EventArgs e)
		{
			llEditUpdateBankAcct.Visibility = ViewStates.Gone;
			llCancelAutoPayDetail.Visibility = ViewStates.Gone;
			llPauseAutoPayDetail.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Paymentus setups are cancelled on the external page, through the same redirect panel as
		/// update. Bank setups show the in-app cancel panel.
		/// </summary>
		private void CancelAutoPay_Click(object sender, EventArgs e)
		{
			llEditUpdateBankAcct.Visibility = ViewStates.Gone;
			llPauseAutoPayDetail.Visibility = ViewStates.Gone;
			if (source.ToUpper().Contains("PAYMENTUS"))
			{
				isUpdatePaymentusMode = true;
				llUpdateAutoPayCard.Visibility = ViewStates.Gone;
				llUpdateCardPayment.Visibility = ViewStates.Visible;
			}
			else
			{
				llCancelAutoPayDetail.Visibility = ViewStates.Visible;
				// If AutoPay started today (AutoPayStartDate equals today's date as yyyy-MM-dd),
				// it shows the cancel error, hides the explanation text and detaches the toggle so
				// no cancel request can be sent.
				if (Session.AutoPayStartDate == DateTime.Now.ToString("yyyy-MM-dd"))
				{
					llCancelAutoPayError.Visibility = ViewStates.Visible;
					tvCancelAutoPayText.Visibility = ViewStates.Gone;
					tvCancelOutstanding.Visibility = ViewStates.Gone;
					imgCancelToggleOff.Click -= ToggleCancelAutoPay_Click;
				}
			}
		}

		private void BtnAllow_Click(object sender, EventArgs e)
		{
			// Checks connectivity before calling the command; the loader stays up until the URL
			// handler calls DismissDialog.
			if (IsOnline(Activity))
			{
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Manage AutoPay with PaymentUS", "Click" } });
				ShowLoading(Activity);
				paymentusViewModel.GetPaymentusUrlCommand.Execute(isUpdatePaymentusMode ? "D" : "E");
			}
			else
			{
				ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
			}
		}

		/// <summary>
		/// Returns from the redirect panel to the loader and renders the main card again, from
		/// cache or by calling the read API again.
		/// </summary>
		private void BtnCancel_Click(object sender, EventArgs e)
		{
			llUpdateCardPayment.Visibility = ViewStates.Gone;
			llUpdateAutoPayCard.Visibility = ViewStates.Gone;
			llUpdateAutoPayLoaderCard.Visibility = ViewStates.Visible;
			CheckAndLoadAutoPayDetails();
		}

		/// <summary>
		/// Opens the full setup screen in update mode and passes the current payment type so it can
		/// preselect it.
		/// </summary>
		private void OnEdit_Click(object sender, EventArgs e)
		{
			var autoPaySetupFragment = AutoPaySetupFragment.NewInstance();
			Bundle args = new Bundle();
			args.PutBoolean("isUpdateAutoPay", true);
			args.PutString("existingPaymentType", existingAutoPayPaymentType);
			autoPaySetupFragment.Arguments = args;
			AddFrag(autoPaySetupFragment, typeof(BillPaymentFragment).Name);
		}

		private void BtnPauseAutoPay_Click(object sender, EventArgs e)
		{
			// The pause is sent only when at least one payment is scheduled, the balance is a
			// positive number with no leading minus, and a scheduled date exists. For example
			// count 1, balance "80.00" and a stored date pass; count 0 or balance "0" show the
			// pause error panel.
			if (Session.AutoPayScheduledPaymentCount >= 1 && Session.CurrentBalance != string.Empty && !Session.CurrentBalance.StartsWith("-") &&
				(Convert.ToDouble(Session.CurrentBalance) > 0) && !string.IsNullOrEmpty(Session.LastAutoPayScheduledPaymentDate))
			{
				// A payment scheduled for today (yyyy-MM-dd) is treated as too late to pause and
				// shows the error panel.
				if (Session.LastAutoPayScheduledPaymentDate != DateTime.Now.ToString("yyyy-MM-dd"))
				{
					ShowLoading(Activity);
					// BillId is sent empty; the account, person, email and user name come from
					// Session, and CSSUser is fixed to "MOBAPP".
					PauseAutoPayRequest pauseAutoPayRequest = new PauseAutoPayRequest()
					{
						StopScheduledAutoPaymentRequest = new StopScheduledAutoPaymentRequest()
						{
							StopScheduleAutpPaymentReq = new StopScheduleAutpPaymentReq()
							{
								AccountId = Session.AccountId,
								PersonId = Session.PersonId,
								EmailAddress = Session.emailId,
								UserName = Session.UserName,
								CSSUser = "MOBAPP",
								BillId = ""
							}
						}
					};
					AutoPayVm.PauseAutoPayCommand.Execute(pauseAutoPayRequest);
				}
				else
				{
					llPauseAutoPayError.Visibility = ViewStates.Visible;
				}
			}
			else
			{
				llPauseAutoPayError.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Hides the pause panel and switches to the bill payment screen, marking menu item 1 as
		/// selected.
		/// </summary>
		private void PauseAutoPayPayBill_Click(object sender, EventArgs e)
		{
			llPauseAutoPayDetail.Visibility = ViewStates.Gone;
			ReplaceFrag(BillPaymentFragment.NewInstance());
			((HomePageDummyActivity)Activity).SetSelectedMenu(1);
		}

		/// <summary>
		/// Builds a cancel request from the cached AutoPayInfo by copying its id, type, source and
		/// bank details, setting ShouldCancelAutoPay to "true", the withdraw limit to "0" and
		/// blanking the card fields. If the cache is not loaded or empty it falls through to the
		/// error message.
		/// </summary>
		private void ToggleCancelAutoPay_Click(object sender, EventArgs e)
		{
			if (Session.IsReadAutoPayApiLoaded)
			{
				var apiResponse = Session.ReadAutoPayResponseCache;

				if (apiResponse != null && apiResponse.Count > 0)
				{
					var response = apiResponse[0];

					if (response != null)
					{
						ShowLoading(Activity);
						AutoPayResInfo aresInfo = response.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo;
						AutoPayUpdateRequest upReq = new AutoPayUpdateRequest()
						{
							ManageAutoPaySetupRequest = new ManageAutoPaySetupRequest()
							{
								ManageAutoPaySetupReq = new ManageAutoPaySetupReq()
								{
									UpdateAutoPayDtls = new UpdateAutoPayDtls()
									{
										AccountId = Session.AccountId,
										PersonId = Session.PersonId,
										EmailAddress = Session.emailId,
										UserName = Session.UserName,
										CssUser = "MOBAPP",
										AutoPayInfo = new AutoPayInfo()
										{
											ShouldCancelAutoPay = "true",
											AutoPayId = aresInfo.AutoPayId,
											PaymentType = aresInfo.PaymentType,
											AutoPaySource = aresInfo.AutoPaySource,
											BankRoutingNumber = aresInfo.BankRoutingNumber,
											BankAccountNum = aresInfo.BankAccountNum,
											Name = aresInfo.Name,
											MaxWithdrawAmount = "0",
											CardType = "",
											EncrExternalAccountID = "",
											ExpMonth = "",
											ExpYear = ""
										}
									}
								}
							}
						};
						AutoPayVm.EnrollAutoPayCommand.Execute(upReq);
						// The return skips the fallback error below once the request has been
						// sent.
						return;
					}
				}
			}

			ShowError("Some error occurred while cancelling autopay");
		}

		/// <summary>
		/// Same as the pause panel's pay-bill link, without hiding a panel first.
		/// </summary>
		private void CancelAutoPayPayBill_Click(object sender, EventArgs e)
		{
			ReplaceFrag(BillPaymentFragment.NewInstance());
			((HomePageDummyActivity)Activity).SetSelectedMenu(1);
		}
		#endregion EVENT_HANDLERS

		/// <summary>
		/// Records the source and payment type that the click handlers depend on, so no action row
		/// should be used before this runs.
		/// </summary>
		private void SetupUI(AutoPayResponseInfo apiResponse)
		{
			AutoPayResInfo autoPayInfo = apiResponse.ManageAutoPaySetupResponse.ManageAutoPaySetupRes.MainData.AutoPayInfo;
			source = autoPayInfo.AutoPaySource;
			existingAutoPayPaymentType = autoPayInfo.PaymentType;

			// An empty source is treated as no usable setup, and the user is sent to the bill
			// payment screen.
			if (string.IsNullOrEmpty(source))
			{
				ReplaceFrag(BillPaymentFragment.NewInstance());
				((HomePageDummyActivity)Activity).SetSelectedMenu(1);
				return;
			}

			// Bank setups get the "update bank / switch to card" labels. Paymentus setups get the
			// card wording, lose the sub-text and use the second pair of icons.
			if (!source.ToUpper().Contains("PAYMENTUS"))
			{
				tvUpdateBankOrCardTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_UPDTBANK");
				tvSwitchToCardOrBankTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_SWCHCARD");
				tvSwitchToCardOrBankSubTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_SWCHCARD_DESC");
			}
			else
			{
				tvUpdateBankOrCardTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_UPDTCARD");
				tvSwitchToCardOrBankTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_SWCHBANK");
				tvSwitchToCardOrBankSubTxt.Visibility = ViewStates.Gone;
				imgUpdateBankOrCard.Visibility = ViewStates.Gone;
				imgSwitchToCardOrBan.Visibility = ViewStates.Gone;
				imgUpdateBankOrCard2.Visibility = ViewStates.Visible;
				imgSwitchToCardOrBan2.Visibility = ViewStates.Visible;
			}
			// Runs before the card is shown so the pause notice and pause-row click state are
			// correct on first display.
			CheckAndDisplayPauseMessage();


			llUpdateAutoPayLoaderCard.Visibility = ViewStates.Gone;
			llUpdateAutoPayCard.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Reads the per-account paused date saved by the pause handler. If the latest bill date is
		/// later than that date, the pause is over: the notice is hidden and the key removed.
		/// Otherwise the notice is shown and the pause row detached so the user cannot pause again.
		/// </summary>
		private void CheckAndDisplayPauseMessage()
		{
			string savedWaiveFeeDate = Microsoft.Maui.Storage.Preferences.Get(Session.AccountId + "-AutoPayPausedDate", string.Empty);

			if (!string.IsNullOrEmpty(savedWaiveFeeDate))
			{
				bool isConvertSuccess = true;
				DateTime waiveFeeActionDateConv, latestBillDateConv;
				try
				{
					//Convert to DateTime
					waiveFeeActionDateConv = DateTime.ParseExact(savedWaiveFeeDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
					// Session.LatestBillDetails.BillDate is expected as yyyy-MM-dd as well; a
					// parse failure on either date lands in the catch below.
					latestBillDateConv = DateTime.ParseExact(Session.LatestBillDetails.BillDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					// On failure both dates get the default value and isConvertSuccess is false,
					// so the else branch below treats AutoPay as still paused.
					waiveFeeActionDateConv = latestBillDateConv = new DateTime();
					isConvertSuccess = false;
				}

				// DateTime.Compare returns a positive value only when the bill date is strictly
				// later; a bill on the pause date itself keeps the notice up.
				if (isConvertSuccess && DateTime.Compare(latestBillDateConv, waiveFeeActionDateConv) > 0)
				{
					tvPauseAutoPayInfoTxt.Visibility = ViewStates.Gone;
					Microsoft.Maui.Storage.Preferences.Remove(Session.AccountId + "-AutoPayPausedDate");
				}
				else
				{
					tvPauseAutoPayInfoTxt.Visibility = ViewStates.Visible;
					llPauseAutoPay.Click -= PauseAutoPay_Click;
				}
			}
			else
			{
				tvPauseAutoPayInfoTxt.Visibility = ViewStates.Gone;
				// Removing a key that does not exist leaves preferences unchanged, so this just
				// keeps storage tidy when nothing is saved.
				Microsoft.Maui.Storage.Preferences.Remove(Session.AccountId + "-AutoPayPausedDate");
			}
		}

		/// <summary>
		/// Fills the static texts from the data dictionary by key. It uses the pre-bound fields
		/// tvScheduledPaymentDate, btnEdit, btnPauseAutoPay, tvPauseAutoPayPayBill,
		/// tvPauseAutoPayInfoTxt and the cancel texts, so it must run after those are bound.
		/// </summary>
		private void SetSitecoreLabels(View view)
		{
			view.FindViewById<TextView>(Resource.Id.tv_update_autopay_text_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_TITLE");
			view.FindViewById<TextView>(Resource.Id.tv_pause_autopay_text_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE");
			view.FindViewById<TextView>(Resource.Id.tv_cancel_autopay_text_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL");
			view.FindViewById<TextView>(Resource.Id.tv_switch_bnk_or_crd_pay_title).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_TITLE");
			view.FindViewById<TextView>(Resource.Id.tv_switch_bnk_or_crd_pay).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_PAYUS");
			view.FindViewById<TextView>(Resource.Id.btn_cancel).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL");
			view.FindViewById<TextView>(Resource.Id.btn_allow).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ALLOW");
			view.FindViewById<TextView>(Resource.Id.no_bank_desc).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_UPDTBANK_DESC");
			view.FindViewById<TextView>(Resource.Id.tv_bank_acc_num_txt_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_BANKNUM");
			view.FindViewById<TextView>(Resource.Id.tv_acc_type_txt_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_ACTTYPE");
			tvScheduledPaymentDate.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_SCHDATE");
			btnEdit.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_EDIT");
			view.FindViewById<TextView>(Resource.Id.tv_pause_confirm_title).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_CONFIRM");
			view.FindViewById<TextView>(Resource.Id.tv_pauseAutoPay_txt).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_DESC");
			view.FindViewById<TextView>(Resource.Id.tv_pause_error_msg).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_ERR");
			btnPauseAutoPay.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_BTN");
			tvPauseAutoPayPayBill.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_PAYBIL");
			// The pause notice reuses the confirmation key AUTO_UPDT_PAUSE_CONFIRM, the same text
			// as the confirmation title.
			tvPauseAutoPayInfoTxt.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_CONFIRM");
			view.FindViewById<TextView>(Resource.Id.tv_cancel_stop_autopay).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_CNFRM");
			view.FindViewById<TextView>(Resource.Id.tv_cancel_autopay_error).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_ERR");
			tvCancelAutoPayText.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_DESC");
			tvCancelOutstanding.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_OUTBAL");
			tvCancelNeedToPay.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_CANCEL_OTHPAY");
			// The cancel panel's pay-bill link reuses the pause panel's AUTO_UPDT_PAUSE_PAYBIL
			// text.
			tvCancelPayBillLink.Text = DataDictionary.GetShortSiteCoreDescription("AUTO_UPDT_PAUSE_PAYBIL");
		}
	}
}
