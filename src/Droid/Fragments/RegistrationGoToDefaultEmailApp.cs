/*
 * Runs the second registration step, which shows the address saved under "UserEmailID" by the
 * previous step and offers three actions: open the device's email app, go to
 * RegistrationVerifyCodeFragment to enter the code, or resend the code. Resend builds the same
 * send request as the first step, shows a progress dialog and waits for the view model's response
 * collection. A successful resend shows a confirmation alert; a failure, or an entry in the error
 * collection, shows the red banner through SetErrorView. Leaving the screen asks SplashActivity to
 * clear the previous step's data and pops one back-stack entry.
 */
using System;
using Google.Android.Material.TextField;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Networking;
using Android.Preferences;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.UserRegistration;

namespace Garmenix.Com.Droid.Fragments
{
    public class RegistrationGoToDefaultEmailApp : BaseFragment, IOnBackPressed
	{
		private CoordinatorLayout rootView;
		private Activity activity;
		private RelativeLayout errorViewLayout;
		private TextView textViewErrorMessage;
		private ImageView errorCross;

		private Dialog progressBarIndicator;
        private ProgressBar controlProgressIndicator;
        /// <summary>
        /// Counts SetErrorView calls; from the second call onward the banner is hidden first and
        /// then shown again with the new message.
        /// </summary>
        int count;
        /// <summary>
        /// One wrapper reused for every resend, with its inner request replaced on each call.
        /// </summary>
        SendVerificationCodetRequest sendVerificationCodetoEmailRequest = new SendVerificationCodetRequest();
        private global::Android.App.AlertDialog alert1;

		public static RegistrationGoToDefaultEmailApp NewInstance()
		{
			return new RegistrationGoToDefaultEmailApp { Arguments = new Bundle() };
		}

		public Garmenix.Com.ViewModels.UserRegistrationViewModel UserRegistrationViewModel { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ContextThemeWrapper contextThemeWrapper = new ContextThemeWrapper(Activity, Resource.Style.AppTheme);
			return inflater.CloneInContext(contextThemeWrapper).Inflate(Resource.Layout.verify_email_screen, container, false);
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			var toolbar = view.FindViewById<RelativeLayout>(Resource.Id.rl_toolbar);
			var toolbarTitle = view.FindViewById<TextView>(Resource.Id.R_toolbar_title);
			toolbarTitle.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_EMAILVER");
			var backArrowImageView = view.FindViewById<ImageView>(Resource.Id.R_toolbar_icon);
			backArrowImageView.SetImageResource(Resource.Drawable.left_navigate_arrow);
			backArrowImageView.Click += CloseCurrentFragmentClick;

			// New view model per view creation; ServiceResponse at the end of this method
			// subscribes to this instance.
			UserRegistrationViewModel = new Garmenix.Com.ViewModels.UserRegistrationViewModel();
			rootView = view.FindViewById<CoordinatorLayout>(Resource.Id.registeredEmailCard);
			errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.errorViewLayout);
			textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.textViewErrorMessage);
			errorCross = view.FindViewById<ImageView>(Resource.Id.errorCross);
			activity = Activity;
			Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.regPToolbarColor)));
			TextView plaintext = view.FindViewById<TextView>(Resource.Id.plaintext);
			plaintext.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_01");
			TextView emailId = (TextView)view.FindViewById(Resource.Id.registeredemail);

			var emailShredPreference = PreferenceManager.GetDefaultSharedPreferences(Activity);
			// Falls back to "NA" when no address is stored. The address is displayed only if
			// Validator accepts it, and otherwise the label keeps its layout text.
			string userEmailId = emailShredPreference.GetString("UserEmailID", "NA");
			TextView payTxt = view.FindViewById<TextView>(Resource.Id.paytxt);
			payTxt.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_02");
			TextView bottomTxt = view.FindViewById<TextView>(Resource.Id.bottomtxt);
			bottomTxt.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SENTVERTO_03");
			Button goToMailBtn = (Button)view.FindViewById(Resource.Id.gotoMail);
			goToMailBtn.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_CHKEMAIL");
			TextView resendCode = (TextView)view.FindViewById(Resource.Id.resendCode);
			resendCode.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_RSNDCODE");
			TextView enterCode = (TextView)view.FindViewById(Resource.Id.entercode);
			enterCode.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VFYCODE");


			if (Validator.IsValidString(userEmailId))
			{
				// A period is appended so the address ends the surrounding sentence.
				emailId.Text = userEmailId + ".";
			}
			goToMailBtn.Click += (a, b) =>
			{
				try
				{
					// ActionMain with CategoryAppEmail opens the email app's main screen rather
					// than a compose screen. NewTask starts it in its own task.
					Intent intent = new Intent(Intent.ActionMain);
					intent.AddCategory(Intent.CategoryAppEmail);
					intent.SetFlags(ActivityFlags.NewTask);
					StartActivity(intent);
				}
				catch (Java.Lang.RuntimeException)
				{
					SetErrorView("Email app may be missing on the device");
				}
				catch (Exception)
				{
					SetErrorView("Could not launch email app");
				}

			};
			enterCode.Click += (a, b) =>
			{


				// Pushes the code-entry screen on top of this one, then clears any banner and its
				// status bar colour.
				RegistrationVerifyCodeFragment registrationVerifyCodeFragment = RegistrationVerifyCodeFragment.NewInstance();
				AddFrag(registrationVerifyCodeFragment, typeof(RegistrationVerifyCodeFragment).Name);




				errorViewLayout.Visibility = ViewStates.Gone;
				Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.regPToolbarColor)));
			};

			resendCode.Click += (a, b) =>
			{
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					// Resends to the address read when the view was created; the preference is not
					// read again.
					ServiceToGetVerificationCodeToEmailIdRequest(userEmailId);
				}
				else
				{
					SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
				}
				
			};


			ServiceResponse();
		}

		/// <summary>
		/// Asks the host to clear the first step's data, then pops only the top entry to return to
		/// the email step.
		/// </summary>
		private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
			((SplashActivity)Activity).ClearEmailVerificationFragmentData();
			FragmentManager.PopBackStack();
		}
		void ServiceToGetVerificationCodeToEmailIdRequest(string userEmailId)
		{
			SendVerificationCodeRequest sendVerificationCodeRequest = new SendVerificationCodeRequest()
			{
				EmailAddress = userEmailId,
				EmailVerificationRequired = Constants.RegistrationConstants.iSEmailVerificationRequired,
				OperationType = Constants.RegistrationConstants.OperationType,
				CSSUser = "MOBAPP",
				PersonID = Session.TempPersonIdForRegistration
			};
			// The dialog is shown after the request is built and before it is executed, so
			// SetErrorView or a successful response can dismiss it.
			ShowProgressBar();
			sendVerificationCodetoEmailRequest.sendVerificationCodeRequest = sendVerificationCodeRequest;
			UserRegistrationViewModel.SendVerificationCodeCommand.Execute(sendVerificationCodetoEmailRequest);
		}
		
		private void ServiceResponse()
		{
			try
			{
				UserRegistrationViewModel.sendVerificationCodeResponse.
				CollectionChanged += ResendCodeCollectionChanged;
				UserRegistrationViewModel.errorResponse.
												  CollectionChanged += ErrorOccurredCollectionChanged;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}

		}

		/// <summary>
		/// For each non-null entry, success dismisses the progress dialog and shows the
		/// confirmation alert, and failure shows the server's return message.
		/// </summary>
		void ResendCodeCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
			var emailResult = UserRegistrationViewModel?.sendVerificationCodeResponse;
			if (emailResult != null)
			{
				if (emailResult.Count >= 1)
				{
					foreach (var result in emailResult)
					{
						if (result != null)
						{
							if (result.sendVerificationCodeResponse.isSuccess)
							{
								if (progressBarIndicator != null)
								{
									progressBarIndicator.Dismiss();
								}
								ResendCodeShowpopupAlert();
							}
							else
							{
								SetErrorView(result.sendVerificationCodeResponse.ReturnMessage);
							}
						}
                    }
				}
			}
		}

		/// <summary>
		/// Shows the first error entry exactly as it is, without the label mapping the first step
		/// uses; an empty entry falls back to the default message in SetErrorView.
		/// </summary>
		void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			var emailVerificationError = UserRegistrationViewModel?.errorResponse;
			if (emailVerificationError != null)
			{
				if (emailVerificationError.Count >= 1)
				{
					foreach (var data in emailVerificationError)
					{
						SetErrorView(data);
						break;
					}

				}
			}
		}

		/// <summary>
		/// Builds an alert from a custom layout with a localized message and an OK label that
		/// dismisses it. Outside taps are turned off after showing it, while the dialog's default
		/// cancel behaviour is left unchanged.
		/// </summary>
		private void ResendCodeShowpopupAlert()
		{
			AlertDialog.Builder builder1 = new AlertDialog.Builder(Activity);
			View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.alert_layout, null);
			builder1.SetView(view);

			TextView message = view.FindViewById<TextView>(Resource.Id.message);
			message.Text = DataDictionary.GetShortSiteCoreDescription("REG_ERR_CODE_SENT");
			TextView ok = view.FindViewById<TextView>(Resource.Id.ok);
			ok.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_OK");

			AlertDialog alert1 = builder1.Create();

			ok.Click += (a, b) => {
				alert1.Dismiss();
			};

			alert1?.Show();
			alert1.SetCanceledOnTouchOutside(false);
		}

		private void ShowProgressBar()
		{
			progressBarIndicator = null;
			progressBarIndicator = new Dialog(Activity, Resource.Style.Theme_Dialog_Translucent);
			progressBarIndicator.SetContentView(Resource.Layout.dialog_spinner);
			progressBarIndicator.SetCancelable(false);
			controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			progressBarIndicator.Show();
		}

		/// <summary>
		/// Same banner logic as the first step. The first call shows the banner, later calls hide
		/// it and then show it again with the new text, and an empty message uses
		/// default_error_msg.
		/// </summary>
		private void SetErrorView(string errorMessage)
		{
			count++;
			if (progressBarIndicator != null)
			{
				progressBarIndicator.Dismiss();
			}
			if (count > 1)
			{
				errorViewLayout.Visibility = ViewStates.Gone;
			}
			if (errorViewLayout.Visibility == ViewStates.Gone)
			{
				errorViewLayout.Visibility = ViewStates.Visible;
				Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, Color.Red);
				textViewErrorMessage.Text = errorMessage;
				if (string.IsNullOrEmpty(errorMessage))
				{
					textViewErrorMessage.Text = Resources.GetString(
						Resource.String.default_error_msg);
				}
			}
			if (errorViewLayout.Visibility == ViewStates.Visible)
			{
				// Tapping the cross hides the banner and restores the toolbar status bar colour.
				errorCross.Click += (a, b) => {
					errorViewLayout.Visibility = ViewStates.Gone;
					Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.regPToolbarColor)));
				};
			}
		}

		/// <summary>
		/// Restores the primary-dark status bar, asks the host to clear the first step's data, then
		/// pops one entry.
		/// </summary>
		public void OnBackPressed()
		{
			SetStatusBarColorPrimaryDark();
			((SplashActivity)Activity).ClearEmailVerificationFragmentData();
			FragmentManager.PopBackStack();
		}
	}
}
