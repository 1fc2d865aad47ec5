/*
 * Runs the first registration step on Android, in which the user types an email address and asks
 * for a verification code. The submit button checks connectivity, length and format, then shows a
 * progress dialog and asks the view model to validate the address. The view model answers through
 * observable collections; a successful validation saves the address to default shared preferences
 * and sends a second request for a code, and a successful send pushes
 * RegistrationGoToDefaultEmailApp. Failures from either request, or entries in the shared error
 * collection, go through SetErrorView, which dismisses the progress dialog and shows a red banner.
 * The response handlers are attached in OnViewCreated after the view model is created, and must be
 * in place before the first request.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using System;

using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Preferences;

using Activity = Android.App.Activity;

using Garmenix.Com.Droid.Util;

using System.Collections.Specialized;
using Garmenix.Com.Models.UserRegistration;
using Google.Android.Material.TextField;
using Garmenix.Com.Helpers;
using Microsoft.Maui.Networking;

namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Span that passes taps to the assignable Click delegate and draws its text without an
    /// underline.
    /// </summary>
    public class MyClickableSpan : ClickableSpan
    {
        /// <summary>
        /// Null until a caller assigns it, and OnClick does nothing while it is null.
        /// </summary>
        public Action<View> Click;

        public override void OnClick(View widget)
        {
            Click?.Invoke(widget);
        }

        /// <summary>
        /// Does not call the base implementation, so the text is not recoloured as a link; the only
        /// change is that underlining is turned off.
        /// </summary>
        public override void UpdateDrawState(TextPaint ds)
        {
            ds.UnderlineText = false;
        }
    }

	public class RegistrationEmailVerificationFragment : BaseFragment, IOnBackPressed
    {
		private RelativeLayout rootView;
		private Activity activity;
		private ImageView errorCross;
		private RelativeLayout errorViewLayout;
		private TextView textViewErrorMessage;
		TextInputEditText emailId;
		Button sendCode;
		/// <summary>
		/// Created fresh by each ShowProgressBar call, and dismissed by SetErrorView or by a
		/// successful code send.
		/// </summary>
		Dialog progressBarIndicator;
		ProgressBar controlProgressIndicator;
		/// <summary>
		/// One wrapper reused for every send, with its inner request replaced on each call.
		/// </summary>
		SendVerificationCodetRequest sendVerificationCodetoEmailRequest = new SendVerificationCodetRequest();
		ValidateEmailAddressRequest validateEmailAddressRequest = new ValidateEmailAddressRequest();
		/// <summary>
		/// Counts SetErrorView calls. After the first call, each call hides the banner first so
		/// that it is shown again with the new message.
		/// </summary>
		int count;

		public static RegistrationEmailVerificationFragment NewInstance()
        {
            // An empty Bundle means Arguments is never null for fragments made here.
            return new RegistrationEmailVerificationFragment { Arguments = new Bundle() };
        }

        public Garmenix.Com.ViewModels.UserRegistrationViewModel UserRegistrationViewModel { get; set; }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Inflating through a theme wrapper makes the layout use AppTheme whatever the host
			// activity's theme is.
			ContextThemeWrapper contextThemeWrapper = new ContextThemeWrapper(Activity, Resource.Style.AppTheme);
			return inflater.CloneInContext(contextThemeWrapper).Inflate(Resource.Layout.registration_email_screen, container, false);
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

			// A new view model is made on each view creation. The subscriptions at the end of this
			// method attach to this instance, so they must come after this line.
			UserRegistrationViewModel = new Garmenix.Com.ViewModels.UserRegistrationViewModel();

			rootView = view.FindViewById<RelativeLayout>(Resource.Id.r_root_view);
			errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.errorViewLayout);
			textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.textViewErrorMessage);
			errorCross = view.FindViewById<ImageView>(Resource.Id.errorCross);
			activity = Activity;
			Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.regPToolbarColor)));

			TextView textView1 = (TextView)view.FindViewById<TextView>(Resource.Id.textView1);
			textView1.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VERIFYID") + ". " + DataDictionary.GetShortSiteCoreDescription("REG_LBL_ENTREMAILPROCEED") + ".";
			TextInputLayout emailIdHintLayout = (TextInputLayout)view.FindViewById(Resource.Id.tl_emailId);
			emailIdHintLayout.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_EMAILID");
			emailId = (TextInputEditText)view.FindViewById(Resource.Id.emailId);
			emailId.TextChanged += OnTextChanged;

			sendCode = (Button)view.FindViewById(Resource.Id.sendCode);
			sendCode.Text = DataDictionary.GetShortSiteCoreDescription("FPS_LBL_SUBMIT");
			// Stays disabled until OnTextChanged sees some text.
			sendCode.Enabled = false;

			sendCode.Click += (a, b) => 
            {
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					if (emailId.Text.ToString().Length > 7)
					{
						if (Validator.IsValidString(emailId.Text.ToString()) && Validator.isValidEmail(emailId.Text.ToString()))
						{
							// Starts the two-request chain; the progress dialog opened here stays
							// up until the send succeeds or an error is shown.
							ServiceToGetVerificationEmailId(emailId.Text.ToString());
						}
						else
						{
							SetErrorView(Resources.GetString(Resource.String.emailIdInvalid));
							SetETError(emailId);
						}
					}
					else
					{
						SetErrorView(Resources.GetString(Resource.String.invalidInput));
						SetETError(emailId);
					}
				}
				else
				{
					// The field is not marked for a connectivity error, because the input itself
					// is not at fault.
					SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
				}
				
			};

			EmailVerificationServiceResponse();
			SendCodeToEmailServiceResponse();
			// Registers this fragment with the host activity. If the host is not a SplashActivity
			// the cast throws, the message is logged, and the screen still works.
			try
			{
				((SplashActivity)Activity).FragEmailVerification = this;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}


		}
        private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
			HideSoftKeypad();
			// Pops back to and including the entry named after this class, which also removes any
			// fragments added above it.
			FragmentManager.PopBackStackImmediate(typeof(RegistrationEmailVerificationFragment).Name, (int)PopBackStackFlags.Inclusive);
		}

		/// <summary>
		/// Checks only for empty text, so text made only of spaces still enables the button.
		/// </summary>
		private void OnTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
		{
			if (string.IsNullOrEmpty(emailId.Text))
			{
				sendCode.Enabled = false;
			}
			else
			{
				sendCode.Enabled = true;
			}
		}

		public void ClearFieldsData()
		{
			emailId.Text = "";
		}

		/// <summary>
		/// The parameter hides the emailId field inside this method.
		/// </summary>
		void ServiceToGetVerificationEmailId(string emailId)
		{
			ShowProgressBar();
			validateEmailAddressRequest.EmailAddress = emailId;
			UserRegistrationViewModel.ValidateEmailAddressCommand.Execute(validateEmailAddressRequest);
		}

		private void EmailVerificationServiceResponse()
		{
			try
			{
				UserRegistrationViewModel.ValidateEmailAddressResponse.
				CollectionChanged += EmailAddressCollectionChanged;
				UserRegistrationViewModel.errorResponse.
												  CollectionChanged += ErrorOccurredCollectionChanged;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}

		}

		/// <summary>
		/// Handles every entry currently in the validation response collection on each change, not
		/// only the newly added one.
		/// </summary>
		void EmailAddressCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
			var emailVerificationMessage = UserRegistrationViewModel?.ValidateEmailAddressResponse;
			if (emailVerificationMessage != null)
			{
				if (emailVerificationMessage != null)
				{
					if (emailVerificationMessage.Count > 0)
					{
						foreach (var result in emailVerificationMessage)
						{
							if (result.validateEmailAddressResponse != null)
							{
								bool isValidEmail = false;
								// If reading isSuccess throws, isValidEmail stays false and the
								// response is handled as an invalid address.
								try
                                {
									isValidEmail = result.validateEmailAddressResponse.isSuccess;
								}
								catch(Exception e)
                                {
									//Unexpected return message, treated as invalid Email
                                }

								if (isValidEmail)
								{
									// Stores the typed address under "UserEmailID", the key
									// RegistrationGoToDefaultEmailApp reads to display the address
									// and resend the code. Apply writes asynchronously.
									var emailPrefEditor = PreferenceManager.GetDefaultSharedPreferences(Activity).Edit();
									emailPrefEditor.PutString("UserEmailID", emailId.Text.ToString());
									emailPrefEditor.Apply();

									// The progress dialog is left open while the second request
									// runs.
									ServiceToGetVerificationCodeToEmailIdRequest(emailId.Text.ToString());
								}
								else
								{
									SetErrorView(result.validateEmailAddressResponse.ReturnMessage);
									SetETError(emailId);
								}
							}
                        }
                    }
			    }
			}
		}

		

		/// <summary>
		/// Acts only on the first entry and then breaks. The 500/503 code is shown as it is, and
		/// other codes are mapped through the label lookup. A code with no label, or an empty
		/// entry, shows no message, but the field is still marked.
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
						if (!string.IsNullOrEmpty(data))
						{
							if (data.Equals(Constants.ErrorCodes.errorFor500And503))
								SetErrorView(data);
							else if (!string.IsNullOrEmpty(DataDictionary.GetLabelValue(data)))
								SetErrorView(DataDictionary.GetShortSiteCoreDescription(DataDictionary.GetLabelValue(data)));
						}
						SetETError(emailId);
						break;
					}

				}
			}
		}

		void ServiceToGetVerificationCodeToEmailIdRequest(string emailId)
		{
			// Fills the send request from registration constants and the temporary person id held
			// in Session.
			SendVerificationCodeRequest sendVerificationCodeRequest = new SendVerificationCodeRequest()
			{
				EmailAddress = emailId,
				EmailVerificationRequired = Constants.RegistrationConstants.iSEmailVerificationRequired,
				OperationType = Constants.RegistrationConstants.OperationType,
				CSSUser = "MOBAPP",
				PersonID = Session.TempPersonIdForRegistration
			};

			sendVerificationCodetoEmailRequest.sendVerificationCodeRequest = sendVerificationCodeRequest;
			UserRegistrationViewModel.SendVerificationCodeCommand.Execute(sendVerificationCodetoEmailRequest);
		}

		private void SendCodeToEmailServiceResponse()
		{
			try
			{
				UserRegistrationViewModel.sendVerificationCodeResponse.
				CollectionChanged += SendCodeToEmailCollectionChanged;
				UserRegistrationViewModel.errorResponse.
												  CollectionChanged += ErrorOccurredCollectionChanged;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}

		}

		/// <summary>
		/// On success, dismisses the dialog, pushes the next fragment, hides any banner and
		/// restores the toolbar status bar colour. On failure, shows the server's return message.
		/// </summary>
		void SendCodeToEmailCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
			var emailResult = UserRegistrationViewModel?.sendVerificationCodeResponse;
			if (emailResult != null)
			{
				if (emailResult != null)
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
								RegistrationGoToDefaultEmailApp registrationGoToDefaultEmailAppFragment = RegistrationGoToDefaultEmailApp.NewInstance();
								AddFrag(registrationGoToDefaultEmailAppFragment, typeof(RegistrationGoToDefaultEmailApp).Name);

								errorViewLayout.Visibility = ViewStates.Gone;
								Garmenix.Com.Droid.Util.WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.regPToolbarColor)));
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
		/// Trace: on the first call count becomes 1 and a hidden banner is shown. On the second
		/// call count becomes 2, so the banner is hidden and then shown again with the new text.
		/// The status bar is red while the banner is up, and an empty message falls back to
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

		private void ShowProgressBar()
		{
			// Replaces any previous dialog reference. SetCancelable(false) keeps the user from
			// dismissing the dialog with back.
			progressBarIndicator = null;
			progressBarIndicator = new Dialog(Activity, Resource.Style.Theme_Dialog_Translucent);
			progressBarIndicator.SetContentView(Resource.Layout.dialog_spinner);
			progressBarIndicator.SetCancelable(false);
			controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			progressBarIndicator.Show();
		}

		/// <summary>
		/// Restores the primary-dark status bar and hides the keyboard, then pops the same way the
		/// toolbar arrow does.
		/// </summary>
		public void OnBackPressed()
		{
			SetStatusBarColorPrimaryDark();
			HideSoftKeypad();
			FragmentManager.PopBackStackImmediate(typeof(RegistrationEmailVerificationFragment).Name, (int)PopBackStackFlags.Inclusive);
		}
	}
}
