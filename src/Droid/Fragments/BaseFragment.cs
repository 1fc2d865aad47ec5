/*
 * Shared base for the app's fragments. It swaps fragments in the activity's content_frame and
 * shows or dismisses a full-screen progress dialog. It also shows one dismissible message bar at a
 * time (error, success or banner) inside a container the caller passes in. The bar is tracked in
 * ErrorView, and its state drives the status bar color: an error turns it red, success and banners
 * turn it grayish black, and HideErrorView restores primaryDark. Each fragment transaction here
 * hides the current bar first, and the class also offers helpers for connectivity, permissions,
 * server error text and forcing a return to login.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.Content;
using Garmenix.Com.Droid.Fragments.IdamLogin;
using Garmenix.Com.Droid.Util;
using Google.Android.Material.TextField;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Garmenix.Com.Droid.Fragments
{
	public class BaseFragment : Fragment
	{
		ProgressDialog progress;
		/// <summary>
		/// The single full-screen, non-cancelable progress dialog created by ShowProgress or
		/// ShowLoading and closed by DismissDialog.
		/// </summary>
		Dialog progressBarIndicator;
		/// <summary>
		/// The message bar last shown by ShowErrorView, ShowSuccessView or ShowBannerView; it is
		/// set to null once HideErrorView hides it, so each later show inflates a fresh bar.
		/// </summary>
		View ErrorView;

		/// <summary>
		/// sets the default status bar color
		/// </summary>
		/// <param name="savedInstanceState"></param>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Every fragment starts with the primaryDark status bar, the same color HideErrorView
			// returns to.
			SetStatusBarColorPrimaryDark();
		}

		public void AddFrag(Fragment frag, string backStackToken)
		{
			// Hides any message bar before navigating, so it is not left over the next fragment.
			HideErrorView();
			// A null or empty token still adds a back stack entry, only an unnamed one, so Back
			// undoes this add; a named token lets PopBackStack(name) return to this point.
			FragmentManager.BeginTransaction().Add(Resource.Id.content_frame, frag).AddToBackStack(TextUtils.IsEmpty(backStackToken) ? null : backStackToken).Commit();
		}

		public void ReplaceFrag(Fragment frag, string backStackToken)
		{
			HideErrorView();
			FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).AddToBackStack(TextUtils.IsEmpty(backStackToken) ? null : backStackToken).Commit();
		}

		public void AddFrag(Fragment frag)
		{
			HideErrorView();
			// No back stack entry is added, so Back does not undo this transaction.
			FragmentManager.BeginTransaction().Add(Resource.Id.content_frame, frag).Commit();
		}

		public void ReplaceFrag(Fragment frag)
		{
			HideErrorView();
			FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
		}

		/// <summary>
		/// Shows the full screen progress indicator.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="message">Message (not displayed).</param>
		public void ShowProgress(Context context, string message)
		{
			progressBarIndicator = null;
			// Always builds a new dialog and overwrites the stored reference, so DismissDialog can
			// reach only the dialog created last.
			progressBarIndicator = new Dialog(context, Resource.Style.FullWidthHeightDialog);
			progressBarIndicator.SetContentView(Resource.Layout.progressIndicator);
			progressBarIndicator.SetCancelable(false);
			progressBarIndicator.Show();
		}

		public void ShowLoading(Context context)
		{
			try
			{
				// The dialog is created once and then reused, and the IsShowing check keeps
				// repeated calls from showing it twice.
				if (progressBarIndicator == null)
				{
					progressBarIndicator = null;
					progressBarIndicator = new Dialog(context, Resource.Style.FullWidthHeightDialog);
					progressBarIndicator.SetContentView(Resource.Layout.progressIndicator);
					progressBarIndicator.SetCancelable(false);
				}
				if (!(progressBarIndicator.IsShowing))
				{
					progressBarIndicator.Show();
				}
			}
			catch(Exception e)
			{
				// Any failure to create or show the dialog is only logged and not rethrown.
				Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Dismisses the dialog.
		/// </summary>
		public void DismissDialog()
		{
			// Each dialog is dismissed only if it exists and is showing, so a call with nothing
			// open does nothing.
			if (progress != null && progress.IsShowing)
			{
				progress.Dismiss();				
			}
			if (progressBarIndicator != null && progressBarIndicator.IsShowing)
			{
				progressBarIndicator.Dismiss();
			}
		}

		public bool IsOnline(Activity mContext)
		{
			ConnectivityManager connectivityManager = (ConnectivityManager)mContext.GetSystemService(Android.Content.Context.ConnectivityService);
			var activeConnection = connectivityManager.ActiveNetworkInfo;

			// ActiveNetworkInfo is null when no network is active, which counts as offline.
			if ((activeConnection != null) && activeConnection.IsConnected)
			{
				return true;
			}
			return false;
		}

		public void ShowError(string message)
		{
			// Activity is null once the fragment is detached, and the toast is then skipped.
			if (Activity != null)
			{
				Toast.MakeText(Activity, message, ToastLength.Short).Show();
			}
		}

		public void ShowError(int strResId)
		{
			if (Activity != null)
			{
				Toast.MakeText(Activity, Resources.GetString(strResId), ToastLength.Short).Show();
			}
		}

		public void ShowError(TextView tvError, int strResId)
		{
			if (tvError != null)
			{
				// The bar goes into the parent of tvError; tvError itself only serves to locate
				// that container.
				ShowErrorView(strResId, (ViewGroup)tvError.Parent);
			}
		}

		/// <summary>
		/// Shows the error.
		/// </summary>
		/// <param name="tvError">Tv error.</param>
		/// <param name="errorMessage">Error message.</param>
		public void ShowError(TextView tvError, string errorMessage)
		{
			DismissDialog();
			if (tvError != null)
			{
				ShowErrorView(errorMessage, (ViewGroup)tvError.Parent);
			}
		}

		/// <summary>
		/// Shows the error view
		/// </summary>
		/// <param name="ErrorMessageId">Error message string resource id.</param>
		public void ShowErrorView(int ErrorMessageId, ViewGroup viewGrp)
		{
			ShowErrorView(Resources.GetString(ErrorMessageId), viewGrp);
		}

		/// <summary>
		/// Shows the error.
		/// </summary>
		/// <param name="ErrorMessage">Error message.</param>
		public void ShowErrorView(string ErrorMessage, ViewGroup viewGrp)
		{
			try
			{

				// Closes any progress dialog and hides the previous bar, so ErrorView tracks only
				// one bar at a time.
				DismissDialog();
				HideErrorView();
				if (Activity != null)
				{
					// The bar is inflated without a parent and attached to viewGrp below. If
					// viewGrp is null, the bar is still created and the status bar still turns
					// red, but nothing is added to the layout.
					ErrorView = LayoutInflater.From(Activity).Inflate(Resource.Layout.error_bar_custom, null);
					var tv_cta = ErrorView.FindViewById<TextView>(Resource.Id.tvErrorMessage);
					// A null or empty message falls back to the literal text Error.
					tv_cta.Text = (!string.IsNullOrEmpty(ErrorMessage)) ? ErrorMessage : "Error";
					var cancelErrorView = ErrorView.FindViewById<ImageView>(Resource.Id.img_error);
					// The close icon hides this bar and restores the primaryDark status bar.
					cancelErrorView.Click += (sender, e) => { this.HideErrorView(); };
					SetStatusBarColorErrorRed();

					if (viewGrp != null)
					{
						viewGrp.AddView(ErrorView);
					}
				}
			}
			catch (Exception e)
			{
				// Inflation and lookup failures are only logged.
				Console.WriteLine((object)e);
			}
		}

		public void ShowSuccessView(string successMessage, ViewGroup viewGrp)
		{

			DismissDialog();
			HideErrorView();
			if (Activity != null)
			{
				ErrorView = LayoutInflater.From(Activity).Inflate(Resource.Layout.error_bar_custom, null);

				// Reuses the error bar layout and repaints its background black for a success
				// message.
				ErrorView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutErrorView).SetBackgroundColor(Android.Graphics.Color.Black);
				var tv_cta = ErrorView.FindViewById<TextView>(Resource.Id.tvErrorMessage);
				tv_cta.Text = (!string.IsNullOrEmpty(successMessage)) ? successMessage : "Error";
				var cancelErrorView = ErrorView.FindViewById<ImageView>(Resource.Id.img_error);
				cancelErrorView.Click += (sender, e) => { this.HideErrorView(); };
				SetStatusBarColorErrorBlack();
				// This method has no try block or null check, so viewGrp must not be null.
				viewGrp.AddView(ErrorView);
			}
		}

		/// <summary>
		/// Unlike the error and success bars, this leaves any progress dialog open.
		/// </summary>
		public void ShowBannerView(string textMessage, Color bannerBg, ViewGroup viewGrp,EventHandler crossHandler=null)
		{
			HideErrorView();
			if (Activity != null)
			{
				ErrorView = LayoutInflater.From(Activity).Inflate(Resource.Layout.announcement_view, null);
				var tv_cta = ErrorView.FindViewById<TextView>(Resource.Id.tv_announcement_text);
				tv_cta.Text = (!string.IsNullOrEmpty(textMessage)) ? textMessage : "NA";

				ErrorView.FindViewById<RelativeLayout>(Resource.Id.relativeLayoutAnnouncementView).SetBackgroundColor(bannerBg);
				var cancelErrorView = ErrorView.FindViewById<ImageView>(Resource.Id.img_close_announcement);
				// With a crossHandler, the close icon runs only that handler, so the banner stays
				// until the handler hides it, for example by calling HideErrorView.
				if (crossHandler == null)
				{
					cancelErrorView.Click += (sender, e) => { this.HideErrorView(); };
				}
				else
				{
					cancelErrorView.Click += crossHandler;
				}

				SetStatusBarColorErrorBlack();
				viewGrp.AddView(ErrorView);
			}
		}

		public bool HasPermission(Context mContext, string[] reqPermissions) {
			bool isgranted = true;
			// Returns false at the first permission that is not granted; an empty array yields
			// true.
			foreach (var permission in reqPermissions) {
				if (ContextCompat.CheckSelfPermission(mContext, permission) != Permission.Granted)
				{
					return false;
				}
			}
			return isgranted;
		}

		public void HideErrorView()
		{
			// Only a visible bar is hidden. The view stays attached to its parent with Gone
			// visibility, and clearing the reference makes the next show inflate a new bar.
			if (ErrorView != null && ErrorView.Visibility == ViewStates.Visible)
			{
				SetStatusBarColorPrimaryDark();
				ErrorView.Visibility = ViewStates.Gone;
				ErrorView = null;
			}
		}

		public string GetErrorMessageFromResponse(string response)
		{
			try
			{
				// The error key wins over message: {"error":"A","message":"B"} returns A.
				JObject obj = JObject.Parse(response);
				if (obj.ContainsKey("error"))
				{
					return (string)obj.GetValue("error");
				}
				else if (obj.ContainsKey("message"))
				{
					return (string)obj.GetValue("message");
				}
				else
				{
					return response;
				}
			}
			catch (Exception)
			{
				// Text that does not parse as a JSON object is returned unchanged, so plain-text
				// responses pass through.
				return response;
			}
		}

		public void ForceUserToLogin(Android.Content.Context mContext)
		{
			Analytics.TrackEvent("Home", new System.Collections.Generic.Dictionary<string, string>{
				{ "ForceUserToLogin" , "Click" }
			});
			// Pops every fragment back to and including the entry named ROOT_BEFORE_LOGIN. The
			// login fragment is then added under that same name, so a later forced login pops back
			// to this point again.
			FragmentManager.PopBackStack("ROOT_BEFORE_LOGIN", (int)Android.App.PopBackStackFlags.Inclusive);
			ReplaceFrag(IdamLoginFragment.NewInstance(), "ROOT_BEFORE_LOGIN");
			try
			{
				global::Android.OS.Bundle bundle = new global::Android.OS.Bundle();
				bundle.PutBoolean("OutageNotLoggedIn", true);
				AccountLoginFragment summary = AccountLoginFragment.NewInstance();
				summary.Arguments = bundle;
				// Replaces the login fragment just shown with AccountLoginFragment flagged
				// OutageNotLoggedIn; the empty token still adds an unnamed back stack entry above
				// ROOT_BEFORE_LOGIN.
				ReplaceFrag(summary, "");
			}
			catch (Exception)
			{

			}
		}

		public void SetStatusBarColorPrimaryDark()
		{
			if (Activity != null)
			{
				WindowManager.SetStatusBarColor(Activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.primaryDark)));
			}
		}

		public void SetStatusBarColorErrorRed()
		{
			if (Activity != null)
			{
				WindowManager.SetStatusBarColor(Activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.announcementRed)));
			}
		}

		public void SetStatusBarColorErrorBlack()
		{
			if (Activity != null)
			{
				WindowManager.SetStatusBarColor(Activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.grayishBlack)));
			}
		}

		public void SetPrimaryStatusBarColor()
		{
			if (Activity != null)
			{
				WindowManager.SetStatusBarColor(Activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.primarystatusbar)));
			}
		}

		//Set Edit text error
		public void SetETError(TextInputEditText et) {
			et.SetBackgroundResource(Resource.Drawable.et_border_error);
		}

		//Set Edit text error Text Color
		public void SetETErrorTextColor(TextInputEditText et)
		{
			et.SetTextColor(Android.Graphics.Color.ParseColor("#ED001D"));
		}

		public string AdjustDecimal(string number) {
			var num = Garmenix.Com.Helpers.Utils.AdjustDecimal(number);
			return num;
		}

		public void HideSoftKeypad()
		{
			// Activity is used without a null check, so this must run while the fragment is
			// attached; if no view has focus, nothing is hidden.
			InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
			View view = ((Android.App.Activity)Activity).CurrentFocus;
			if (view != null)
			{
				imm.HideSoftInputFromWindow(view.WindowToken, 0);
			}
		}
	}
}
