/*
 * Shows the bill-payment screen: the amount and date due, plus cards for each way to pay, each of
 * which opens another fragment, a confirmation dialog or a browser. Three data sources feed the
 * screen: the account dashboard, the complete account details and the payment schedule.
 * CheckAndLoadPaymentDetails either replays each one from Session flags or asks its view model to
 * load it, and the view models report back through CollectionChanged handlers. Each handler checks
 * the Session flags of the others, so whichever source finishes last reveals the cards that depend
 * on more than one. ReloadApis puts every card back into its loading state and runs the same path
 * again, either straight away or, after a payment via PaymentusViewModel, once
 * CheckAndUpdateAutoPayDetails is called.
 */
using System;
using System.Linq;
using Garmenix.Com.Droid.Fragments.AutoPay;
using Garmenix.Com.Droid.Helpers;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.ViewModels;
using Garmenix.Com.ViewModels.Dashboard;
using Garmenix.Com.ViewModels.PaymentUS;
using Microsoft.AppCenter.Analytics;
using Android.Content;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Fragment = AndroidX.Fragment.App.Fragment;
using Task = System.Threading.Tasks.Task;
using Uri = System.Uri;
using View = Android.Views.View;
using Math = System.Math;
using AutoPaySetupFragment = Garmenix.Com.Droid.Fragments.AutoPay.AutoPaySetupFragment;

namespace Garmenix.Com.Droid.Fragments
{
	public class BillPaymentFragment : BaseFragment, IAutoPayHelper, ViewTreeObserver.IOnGlobalLayoutListener, ICallbackHelper
	{
		/// <summary>
		/// Set when UpdateAutoPayDetails is called with true; CheckAndUpdateAutoPayDetails clears
		/// it and reloads, so one such call leads to at most one reload.
		/// </summary>
		private bool isResumedFromPaymentus;

		TextView tvDueAmt, tvDueDate, tvScheduleAmt,
			tvCashOnly, tvError;

		View assistanceSep;
		ImageView parallaxBg;
		/// <summary>
		/// Most content layouts have a loader twin shown in their place while data is pending;
		/// ReloadApis and the load handlers switch each pair together, so exactly one of the two is
		/// visible.
		/// </summary>
		LinearLayout contentLayout, llOnlinePayment, llSchedulePayment,
			llDueDate, llAssistanceCard, firstCard,firstCardLoader, llPayBankAcct,
			payBankAcctLoader,llPayCreditDebit, payCreditDebitLoader,llPayArrng, payArrngLoader,llEnrollAutoPay,	enrollAutoPayLoader,llUpdateAutoPayLoader,	llUpdateAutoPay,llPayInPersonBarCode,llPayInPersonBarCodeLoader;

		/// <summary>
		/// Arguments are set to an empty Bundle so that callers such as the enroll click handler
		/// can replace or extend them.
		/// </summary>
		public static BillPaymentFragment NewInstance() => new BillPaymentFragment { Arguments = new Bundle() };

		private IdamLoginViewModel IdamViewModel { get; set; }
		/// <summary>
		/// These two view models are static, so every instance of this fragment shares them, and
		/// each OnCreate replaces them with fresh ones that carry that instance's handlers.
		/// </summary>
		private static PaymentusViewModel PaymentusViewModel { get; set; }
		private static AccountDashboardViewModel AccountDashboardViewModel { get; set; }

		public override void OnCreate(Bundle savedInstanceState)
        {
			// Handlers are attached here, before OnCreateView issues any request, so that no
			// completed load can raise CollectionChanged with nobody listening.
			base.OnCreate(savedInstanceState);

			IdamViewModel = new IdamLoginViewModel();
			IdamViewModel.IDAMLoginAccountChangeResponse.CollectionChanged += AccountDetailsCollectionChanged;
			IdamViewModel.AccountDetailsError.CollectionChanged += AccountDetailsErrorCollectionChanged;

			IdamViewModel.IDAMLoginPaymentScheduleResponse.CollectionChanged += OnReadPaymentScheduleApiDataLoaded;
			IdamViewModel.IDAMLoginPaymentScheduleErrorResponse.CollectionChanged += OnPaymentScheduleErrorCollectionChanged;

			
			PaymentusViewModel = new PaymentusViewModel();
			PaymentusViewModel.GetPaymentusUrlResponses.CollectionChanged += ModelViewPaymentusUrlCollectionChanged;
			PaymentusViewModel.errorResponse.CollectionChanged += ModelViewPaymentusUrlErrorCollectionChanged;

			AccountDashboardViewModel = new AccountDashboardViewModel();
			AccountDashboardViewModel.SuccessResponse.CollectionChanged += OnDashboardApiDataLoaded;
			AccountDashboardViewModel.ErrorResponse.CollectionChanged += OnAccountDashboardErrorCollectionChanged;
            }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Each view lookup below stores a field that the load handlers later toggle, so none
			// of them may be null once CheckAndLoadPaymentDetails runs at the end of this method.
			View view = inflater.Inflate(Resource.Layout.FragmentBillPayment, container, false);

			var autopayText = view.FindViewById<LinearLayout>(Resource.Id.llUpdateText);

			firstCardLoader = view.FindViewById<LinearLayout>(Resource.Id.payFirstCardLoader);
			firstCard = view.FindViewById<LinearLayout>(Resource.Id.payFirstCard);

			payBankAcctLoader = view.FindViewById<LinearLayout>(Resource.Id.payBankAcctLoader);
			llPayBankAcct = view.FindViewById<LinearLayout>(Resource.Id.llPayBankAcct);

			payCreditDebitLoader = view.FindViewById<LinearLayout>(Resource.Id.payCreditDebitLoader);
			llPayCreditDebit = view.FindViewById<LinearLayout>(Resource.Id.llPayCreditDebit);

			payArrngLoader = view.FindViewById<LinearLayout>(Resource.Id.payArrngLoader);
			llPayArrng = view.FindViewById<LinearLayout>(Resource.Id.llPayArrng);

			assistanceSep = view.FindViewById<View>(Resource.Id.assistanceSep);
			llAssistanceCard = view.FindViewById<LinearLayout>(Resource.Id.llAssistanceCard);

			llOnlinePayment = view.FindViewById<LinearLayout>(Resource.Id.llOnlinePayment);
            llSchedulePayment = view.FindViewById<LinearLayout>(Resource.Id.llSchedulePayment);
			tvScheduleAmt = view.FindViewById<TextView>(Resource.Id.tvScheduleAmt);

			tvCashOnly = view.FindViewById<TextView>(Resource.Id.tvCashOnly);

			tvError = view.FindViewById<TextView>(Resource.Id.tvError);

			tvDueAmt = view.FindViewById<TextView>(Resource.Id.tvDueAmt);
			tvDueDate = view.FindViewById<TextView>(Resource.Id.tvDueDate);
			llDueDate = view.FindViewById<LinearLayout>(Resource.Id.llDueDate);

			parallaxBg = view.FindViewById<ImageView>(Resource.Id.parallaxBg);

			contentLayout = view.FindViewById<LinearLayout>(Resource.Id.billPaymentContents);

			enrollAutoPayLoader = view.FindViewById<LinearLayout>(Resource.Id.enrollAutoPayLoader);
			llEnrollAutoPay = view.FindViewById<LinearLayout>(Resource.Id.llEnrollAutoPay);

			llUpdateAutoPayLoader = view.FindViewById<LinearLayout>(Resource.Id.updateAutoPayLoader);
			llUpdateAutoPay = view.FindViewById<LinearLayout>(Resource.Id.llUpdateAutoPay);

			llPayInPersonBarCode = view.FindViewById<LinearLayout>(Resource.Id.llPayInPersonBarCode);
			llPayInPersonBarCodeLoader = view.FindViewById<LinearLayout>(Resource.Id.llPayInPersonBarCodeLoader);

			SetDictionaryTexts(view);

			// The listener sizes the parallax background once the content has been measured;
			// OnGlobalLayout removes it after its first call.
			contentLayout.ViewTreeObserver?.AddOnGlobalLayoutListener(this);

			llPayArrng.Click += (a, b) =>
			{
				Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Payment Arrangement", "Click" } });
				AddFrag(BillPaymentArrangementFragment.NewInstance(), nameof(BillPaymentFragment));
			};

			llAssistanceCard.Click += (a, b) =>
			{
				Utils.LaunchUrlInBrowser(new Uri(AppSettings.AssistanceProgramUrl), HandleBrowserException);
			};

			llPayBankAcct.Click += (a, b) =>
			{
				// Offline taps show the no-internet error instead of opening the bank-account
				// payment screen.
				if (IsOnline(Activity))
				{
					Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Pay with Bank Account", "Click" } });
					try
					{
						AddFrag(BillPaymentAddFragment.NewInstance(), nameof(BillPaymentFragment));
					}
					catch (Exception)
					{
					}
				}
				else
				{
					ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
				}
			};

			llSchedulePayment.Click += (a, b) =>
			{
				AddFrag(BillScheduleFragment.NewInstance(), nameof(BillPaymentFragment));
			};

			// Tapping the card opens a confirmation dialog. Allow shows a loading indicator and
			// requests a payment URL, which comes back through
			// ModelViewPaymentusUrlCollectionChanged.
			llPayCreditDebit.Click += (a, b) =>
            {
                if (IsOnline(Activity))
				{
					Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Pay with PaymentUS", "Click" } });

					// With more than 30 accounts in the session, an extra banner appears; the
					// confirmation dialog below still opens in both cases.
					if (Session.accountLists.Count > 30)
					{
						string errMsg = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_MAX_ACNT_PAYUS");
						ShowBannerView(errMsg, Color.Black, (ViewGroup)tvError.Parent, null);
					}
					
					var builderLogin = new AlertDialog.Builder(Activity);
					builderLogin.SetTitle(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_TITLE"));
					builderLogin.SetMessage(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_PAYUS"));
					builderLogin.SetPositiveButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ALLOW"), delegate (object senderAlert, DialogClickEventArgs args)
                    {
                        ShowLoading(Activity);
                        PaymentusViewModel
                        .GetPaymentusUrlCommand
                        .Execute("P");
					});

					builderLogin.SetNegativeButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL"), delegate (object senderAlert, DialogClickEventArgs args)
					{
						// Do nothing on negative clicked.
					});
					Dialog aboutAlertLogin = builderLogin.Create();
					aboutAlertLogin.Show();
				}
				else
                {
                    ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                }
                
			};

           // Despite the name, this card asks for confirmation and then opens an external
           // payment-locator page in the browser.
           autopayText.Click += (a, b) =>
            {
                if (IsOnline(Activity))
				{
					Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Ways To Pay", "Click" } });

					var builderLogin = new AlertDialog.Builder(Activity);
					builderLogin.SetTitle(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_RED_TITLE"));
					builderLogin.SetMessage(DataDictionary.GetLongSiteCoreDescription("PAY_LBL_RED_CHECKFREEPAY"));
					builderLogin.SetPositiveButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ALLOW"), delegate (object senderAlert, DialogClickEventArgs args)
                    {
                        Utils.LaunchUrlInBrowser(new Uri("https://www.checkfreepay.com/en/payment-locator.html"), HandleBrowserException);
                    });

					builderLogin.SetNegativeButton(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CNCL"), delegate (object senderAlert, DialogClickEventArgs args)
					{
						// Do nothing on negative clicked.
					});
					Dialog aboutAlertLogin = builderLogin.Create();
					aboutAlertLogin.Show();
				}
			    else
                {
                    ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                }
                
			};

           // No connectivity check is made here; the setup fragment receives isUpdateAutoPay set
           // to false and this fragment as its IAutoPayHelper callback.
           llEnrollAutoPay.Click += (a, b) =>
           {
			   Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Enroll AutoPay", "Click" } });
			   
               AutoPaySetupFragment fragment = AutoPaySetupFragment.NewInstance();
               fragment.SetCallback(this);
               Bundle bundle = new Bundle();
               bundle.PutBoolean("isUpdateAutoPay", false);
               fragment.Arguments = bundle;
               AddFrag(fragment, nameof(BillPaymentFragment));
           };

           llUpdateAutoPay.Click += (a, b) =>
           {
               if (IsOnline(Activity))
               {
				   Analytics.TrackEvent("Payment", new Dictionary<string, string> { { "Update AutoPay", "Click" } });
				   
                   // PopBackStack is called once for each entry counted at this moment, and only
                   // then is the update screen added.
                   int count = base.FragmentManager.BackStackEntryCount;
                   if (count > 0)
                       for (int i = 0; i < count; i++)
                           base.FragmentManager.PopBackStack();

                   AddFrag(UpdateAutoPaySetupFragment.NewInstance(), nameof(BillPaymentFragment));
               }
               else
               {
                   ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
               }
           };

           // Unlike the other cards, this one replaces the flContent container, with an unnamed
           // back-stack entry, and registers this fragment as the caller whose InvokeCallerBack it
           // may use.
           llPayInPersonBarCode.Click += (a, b) =>
           {
               PayInPersonBarcodeFragment fragment = PayInPersonBarcodeFragment.NewInstance();
               fragment.SetCaller(this);
               var fragmentTransaction = FragmentManager.BeginTransaction();
               fragmentTransaction.Replace(Resource.Id.flContent, fragment);
               fragmentTransaction.AddToBackStack(null);
               fragmentTransaction.Commit();
           };

           CheckAndLoadPaymentDetails();

            return view;
		}

		private void SetDictionaryTexts(View view)
		{
			// Several pairs of views receive the same key, as with the barcode card and its loader
			// view, so the label reads alike whether the loader or the card is showing.
			view.FindViewById<TextView>(Resource.Id.tvRightArrow).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAY");
			view.FindViewById<TextView>(Resource.Id.tvDueAmtLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_PAYTOTBILLAMNT");
			view.FindViewById<TextView>(Resource.Id.tvDueActualDateLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_BILLDUEDT");
			view.FindViewById<TextView>(Resource.Id.tvCashOnly).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CASHONLY");

			view.FindViewById<TextView>(Resource.Id.payingLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_WITHBNKACC");
			view.FindViewById<TextView>(Resource.Id.payingBankAcctLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_WITHBNKACC");

			view.FindViewById<TextView>(Resource.Id.payingCreditDebitLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CREDITDEBIT");
			view.FindViewById<TextView>(Resource.Id.payingCreditDebitLblAlt).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_CREDITDEBIT");

			view.FindViewById<TextView>(Resource.Id.tvOnlinePayment).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ONLNPMNT");

			view.FindViewById<TextView>(Resource.Id.tvArrangePayment).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_INPRSNMETHD");
			view.FindViewById<TextView>(Resource.Id.tvArrangementLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_UPTOTWODAYPMNT");

			view.FindViewById<TextView>(Resource.Id.payingArrngLbl).Text = DataDictionary.GetShortSiteCoreDescription("PAY_NEEDMORETIME");

			view.FindViewById<TextView>(Resource.Id.payingSetupAlt).Text = DataDictionary.GetShortSiteCoreDescription("PAY_SETUPVIEW");
			view.FindViewById<TextView>(Resource.Id.payingSetupView).Text = DataDictionary.GetShortSiteCoreDescription("PAY_SETUPVIEW");

			view.FindViewById<TextView>(Resource.Id.tvAssistanceTitle).Text = DataDictionary.GetShortSiteCoreDescription("PAY_LBL_ASSIST_TITLE");

			view.FindViewById<TextView>(Resource.Id.tvAutoPayEnrollDesc).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_ENROLL_LBL");
			view.FindViewById<TextView>(Resource.Id.tvEnrollAutoPay).Text = DataDictionary.GetShortSiteCoreDescription("AUTO_ENROLL_LBL");

			view.FindViewById<TextView>(Resource.Id.tvAutoPayUpdateDesc).Text = DataDictionary.GetShortSiteCoreDescription("PAY_UPDT_AUTOPAY_LBL");
			view.FindViewById<TextView>(Resource.Id.tvUpdateAutoPay).Text = DataDictionary.GetShortSiteCoreDescription("PAY_UPDT_AUTOPAY_LBL");

			view.FindViewById<TextView>(Resource.Id.payInPersonBarCodeView).Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_TITLE");
			view.FindViewById<TextView>(Resource.Id.payInPersonBarCodeLoaderView).Text = DataDictionary.GetShortSiteCoreDescription("PAY_BRC_TITLE");
		}

		/// <summary>
		/// Only the first message is shown, because the loop breaks after one pass; an empty
		/// collection shows nothing.
		/// </summary>
		private void HandleApiErrorResponse(ObservableCollection<string> errorData)
		{
			foreach (var error in errorData)
			{
				ShowError(tvError, error);
				break;
			}
		}

		/// <summary>
		/// Restores the loading state of every card and hides the schedule card, then goes back
		/// through CheckAndLoadPaymentDetails. If the Session flags are still set, the handlers
		/// redraw at once from cached data; otherwise new requests go out.
		/// </summary>
		private void ReloadApis()
		{
			firstCardLoader.Visibility = ViewStates.Visible;
			firstCard.Visibility = ViewStates.Gone;

			payBankAcctLoader.Visibility = ViewStates.Visible;
			llPayBankAcct.Visibility = ViewStates.Gone;

			payCreditDebitLoader.Visibility = ViewStates.Visible;
			llPayCreditDebit.Visibility = ViewStates.Gone;

			payArrngLoader.Visibility = ViewStates.Visible;
			llPayArrng.Visibility = ViewStates.Gone;

			enrollAutoPayLoader.Visibility = ViewStates.Visible;
			llEnrollAutoPay.Visibility = ViewStates.Gone;

			llUpdateAutoPayLoader.Visibility = ViewStates.Visible;
			llUpdateAutoPay.Visibility = ViewStates.Gone;

			llSchedulePayment.Visibility = ViewStates.Gone;

			llPayInPersonBarCodeLoader.Visibility = ViewStates.Visible;
			llPayInPersonBarCode.Visibility = ViewStates.Gone;

			CheckAndLoadPaymentDetails();
		}

		/// <summary>
		/// Passed to Utils.LaunchUrlInBrowser as its failure callback, so a failed launch appears
		/// in tvError like any API error.
		/// </summary>
		private void HandleBrowserException(object sender, EventArgs e)
		{
			HandleApiErrorResponse(new ObservableCollection<string> { "Could not launch browser" });
		}

        /// <summary>
        /// Each handler ignores its sender and args, so calling it directly with nulls replays
        /// cached data just as a completed load would.
        /// </summary>
        private void CheckAndLoadPaymentDetails()
        {
			if (Session.IsAccountDetailsDashboardApiLoaded)
				OnDashboardApiDataLoaded(null, null);
			else
				AccountDashboardViewModel.GetAccountDashboardDataCommand.Execute(null);

			if (Session.IsCompleteAccountDetailsApiLoaded)
				AccountDetailsCollectionChanged(null, null);
			else
				IdamViewModel.GetSASPDetailsDashboard();
            
			if (Session.IsReadPaymentScheduleApiLoaded)
				OnReadPaymentScheduleApiDataLoaded(null, null);
			else
				IdamViewModel.GetPaymentScheduleDetails();
		}
		/// <summary>
		/// The bank-account and arrangement cards need both the complete details and the dashboard.
		/// This handler therefore runs from its own load and from OnDashboardApiDataLoaded, and
		/// does nothing until both flags are set.
		/// </summary>
		void AccountDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{

			if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
            {
                payBankAcctLoader.Visibility = ViewStates.Gone;
                llPayBankAcct.Visibility = ViewStates.Visible;

                payArrngLoader.Visibility = ViewStates.Gone;
                llPayArrng.Visibility = ViewStates.Visible;

                // When the schedule has already arrived, this is the last of the three sources, so
                // the schedule card is filled here; otherwise OnReadPaymentScheduleApiDataLoaded
                // fills it later.
                if (Session.IsReadPaymentScheduleApiLoaded)
                    UpdateSchedulePaymentDetails();
            }
		}

		void ShowDetails()
		{
			try
			{
				// A leading minus sign is moved in front of the dollar sign: if AdjustDecimal
				// returns "-12.50", the label shows "-$12.50", and "12.50" becomes "$12.50".
				string dueAmt = AdjustDecimal(Session.currentBalance);
				tvDueAmt.Text = dueAmt.StartsWith("-", StringComparison.Ordinal) ? ("-$" + dueAmt.Substring(1)) : "$" + dueAmt;

				// A positive balance shows the due date, with the MM-dd-yyyy session value
				// rewritten as MM/dd/yyyy, and the payment background; otherwise the date row is
				// hidden and the credit background is used.
				if (Utils.IsPositiveAmount(Session.currentBalance))
				{
					tvDueDate.Text = DateFormatUtils.FormatDate(Session.dueDate, "MM-dd-yyyy", "MM/dd/yyyy");
					llDueDate.Visibility = ViewStates.Visible;

					parallaxBg.SetBackgroundResource(Resource.Drawable.homePaymentBGTop);
				}
				else
				{
					llDueDate.Visibility = ViewStates.Gone;
					parallaxBg.SetBackgroundResource(Resource.Drawable.card_credit_bg);
				}

				// Matches "Y" without regard to case; on a match the cash-only note replaces the
				// online-payment section.
				if (string.Equals(Session.cashOnly, "Y", StringComparison.OrdinalIgnoreCase))
				{
					tvCashOnly.Visibility = ViewStates.Visible;
					llOnlinePayment.Visibility = ViewStates.Gone;
				}
			}
			catch (Exception e)
			{
				// Any exception is only logged, so the steps after the failing one are skipped and
				// the labels keep whatever they already held.
				System.Console.WriteLine(e);
			}
		}

		void AccountDetailsErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			var err = IdamViewModel.AccountDetailsError;
            if (err != null && err.Count >= 1)
            {
                // The message is a fixed string, whatever errors the collection contains.
                ShowError(tvError, "Failed to load some account details. Please try again.");
            }
		}
		
		private void ModelViewPaymentusUrlCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Closes the loading indicator opened by the dialog's Allow button and opens the first
			// URL returned.
			if (PaymentusViewModel.GetPaymentusUrlResponses.Count > 0)
			{
				DismissDialog();
				Utils.LaunchUrlInBrowser(new Uri(PaymentusViewModel.GetPaymentusUrlResponses.FirstOrDefault().PaymentusUrl), HandleBrowserException);
			}
		}
		
		private void ModelViewPaymentusUrlErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			var err = PaymentusViewModel.errorResponse;
            if (err != null && err.Count >= 1)
            {
                HandleApiErrorResponse(err);
            }	
		}

		

		private void OnReadPaymentScheduleApiDataLoaded(object sender, NotifyCollectionChangedEventArgs args)
		{
			// The schedule is processed only once the Session flag confirms it has loaded;
			// notifications raised before that change nothing.
			if (Session.IsReadPaymentScheduleApiLoaded)
			{
				if (Session.PaymentScheduleResponseCache != null && Session.PaymentScheduleResponseCache.Count > 0)
				{
					Utils.GetScheduledPaymentCount(Session.PaymentScheduleResponseCache[0].ManagePaymentScheduleResponse
											   .ManagePaymentScheduleRes.PaymentDetails);
				}

				var fiservEnabled = DataDictionary.GetShortSiteCoreDescription("IS_FISERV_ENABLED");

                // The barcode card is shown only when the dictionary flag equals "true" in any
                // letter case; in both branches its loader is hidden.
                if(fiservEnabled.ToLower() == "true")
				{
					llPayInPersonBarCodeLoader.Visibility = ViewStates.Gone;
					llPayInPersonBarCode.Visibility = ViewStates.Visible;
				} else
				{
					llPayInPersonBarCodeLoader.Visibility = ViewStates.Gone;
					llPayInPersonBarCode.Visibility = ViewStates.Gone;
				}

				// This is the other half of the check made in AccountDetailsCollectionChanged: the
				// schedule card is filled only when both account flags are also set.
				if (Session.IsCompleteAccountDetailsApiLoaded && Session.IsAccountDetailsDashboardApiLoaded)
					UpdateSchedulePaymentDetails();
			}
		}

		/// <summary>
		/// Reads only the first cached schedule response. A non-blank return code marks an API
		/// error, and every PaymentDetail counts as one scheduled payment.
		/// </summary>
		private void UpdateSchedulePaymentDetails()
		{
			if (Session.PaymentScheduleResponseCache != null && Session.PaymentScheduleResponseCache.Count > 0)
			{
				try
				{
					string returnCode;
					bool isApiError = false;
					PaymentScheduleResponse paymentScheduleResponse = Session.PaymentScheduleResponseCache[0];

					// Get Return Code
					returnCode = paymentScheduleResponse.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.ReturnCode;
					if (!string.IsNullOrWhiteSpace(returnCode))
					    isApiError = true;
					int countOfPaymentsScheduled = 0;
					foreach (PaymentDetail paymentDetail in paymentScheduleResponse.ManagePaymentScheduleResponse.ManagePaymentScheduleRes.PaymentDetails)
					{
						try
						{
							// A parse failure is caught and ignored, so it does not change the
							// count.
							Decimal.Parse(paymentDetail.PaymentAmount, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol);
						}
						catch (Exception)
						{
						}

						countOfPaymentsScheduled++;
					}
					// With three payment details, the card becomes visible and the count 3 is
					// passed as the only argument of the dictionary format string; with none, the
					// card keeps its earlier visibility.
					if (countOfPaymentsScheduled > 0)
					{
						llSchedulePayment.Visibility = ViewStates.Visible;
						tvScheduleAmt.Text = string.Format(DataDictionary.GetShortSiteCoreDescription("PAY_LBL_NUM_SCHDL_PAYMNT"), countOfPaymentsScheduled);
					}

					// The error banner appears after the count is shown, so a response can both
					// list payments and report an error.
					if (isApiError)
					{
						string errMsg = Utils.GetScheduledPaymentsErrMsg(returnCode);
						ShowBannerView(errMsg, Color.Black, (ViewGroup)tvError.Parent, null);
					}

                    

				}
				catch (Exception exception)
				{
					System.Console.WriteLine(exception);
				}
			}
		}

		void OnPaymentScheduleErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			var err = IdamViewModel.IDAMLoginPaymentScheduleErrorResponse;
            if (err != null && err.Count >= 1)
            {
                HandleApiErrorResponse(err);
            }
		}

		/// <summary>
		/// Fills the balance card, the credit/debit card and the autopay cards. It then calls
		/// AccountDetailsCollectionChanged, because the complete details may have arrived first and
		/// been waiting for the dashboard.
		/// </summary>
		private void OnDashboardApiDataLoaded(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Session.IsAccountDetailsDashboardApiLoaded)
            {
                // A fragment no longer attached to an activity skips all view updates.
                if (Activity == null)
                    return;
                    
                CommonViewControls.EnableDisableUsageTab(Activity);
				ShowDetails();

				firstCardLoader.Visibility = ViewStates.Gone;
				firstCard.Visibility = ViewStates.Visible;

				payCreditDebitLoader.Visibility = ViewStates.Gone;
				llPayCreditDebit.Visibility = ViewStates.Visible;

				enrollAutoPayLoader.Visibility = ViewStates.Gone;
				llUpdateAutoPayLoader.Visibility = ViewStates.Gone;

				// Both autopay loaders are hidden whatever the flags say; each card is then shown
				// only when its own Session flag is true, so either, both or neither may appear.
				llEnrollAutoPay.Visibility = Session.IsAutoPayEligibleAndEnabled ? ViewStates.Visible : ViewStates.Gone;
				llUpdateAutoPay.Visibility = Session.IsAutoPaySetupAndEnabled ? ViewStates.Visible : ViewStates.Gone;

				// The assistance card and its separator are shown only for customer class "R".
				if (Session.CustomerClass == "R")
				{
					assistanceSep.Visibility = ViewStates.Visible;
					llAssistanceCard.Visibility = ViewStates.Visible;
				}

				if (Session.IsCompleteAccountDetailsApiLoaded)
					AccountDetailsCollectionChanged(null, null);
            }
        }

		private void OnAccountDashboardErrorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Guards against the static view model not having been created yet when this handler
			// runs.
			if (AccountDashboardViewModel == null)
				return;

			var err = AccountDashboardViewModel.ErrorResponse;
			if (err != null && err.Count >= 1)
			{
				ShowError(tvError, DataDictionary.GetShortSiteCoreDescription("LBL_DASHBOARD_API_ERR"));
			}
		}

        /// <summary>
        /// Returning early when called with true leaves the reload to CheckAndUpdateAutoPayDetails,
        /// so this call must come first for that reload to take place.
        /// </summary>
        public void UpdateAutoPayDetails(bool isCalledFromPaymentus)
        {
			// called from paymentus or autopay setup fragment
			if(isCalledFromPaymentus)
			{
				isResumedFromPaymentus = true;
				return;
			}

			// After success of paymentus/autopay flow
			ReloadApis();
        }

		/// <summary>
		/// Reloads only when UpdateAutoPayDetails(true) has set the flag since the last check, and
		/// clears the flag before reloading.
		/// </summary>
		public void CheckAndUpdateAutoPayDetails()
		{
			if(isResumedFromPaymentus)
			{
				isResumedFromPaymentus = false;
				ReloadApis();
			}
		}

		public void OnGlobalLayout()
		{
			// The listener is removed at once, so the sizing below runs only once; API levels
			// below 16 need the older removal method.
			if ((int)Build.VERSION.SdkInt < 16)
				contentLayout.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
			else
				contentLayout.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

			var contentHeight = contentLayout.MeasuredHeight;
			// The background is made 50 pixels taller than the measured content; a content height
			// of 1000 gives 1050.
			parallaxBg.LayoutParameters.Height = contentHeight + 50;
			parallaxBg.RequestLayout();
		}

		/// <summary>
		/// Restores the primary-dark status bar color; this is the method reached through the
		/// caller reference given to the barcode fragment.
		/// </summary>
		public void InvokeCallerBack()
		{
			SetStatusBarColorPrimaryDark();
		}
	}
}
