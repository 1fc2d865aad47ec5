/*
 * Collects an account number, first name and last name to authenticate a residential customer for
 * online-profile registration, then either opens the verify-account step or shows an error banner.
 * OnViewCreated fills labels from DataDictionary and wires the tooltip, the clear icon and the
 * field listeners. The Next button stays enabled only while all three fields are non-empty.
 * NextButtonNavigation validates the fields locally, shows a blocking progress dialog, runs the
 * view model's authentication command and then subscribes to the view model's response and error
 * collections. The collection-change handlers pick the outcome, and SetErrorView is the shared
 * path that dismisses the dialog and shows the red banner.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.ViewModels;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Garmenix.Com.Droid.Helpers.ToolTip;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Google.Android.Material.TextField;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Garmenix.Com.Droid.Fragments
{
    /// <summary>
    /// Implements IOnBackPressed so the host can route the back key to OnBackPressed, which
    /// restores the status bar and pops this fragment.
    /// </summary>
    public class RegistrationAuthenticateUserFragment : BaseFragment, IOnBackPressed
    {
        /// <summary>
        /// One request object for the fragment's lifetime; each valid Next click replaces its inner
        /// authenticateResidentialCustomerRequest before the command runs.
        /// </summary>
        private UserAuthenticationRequest
            userAuthenticationModel = new UserAuthenticationRequest();

        private RelativeLayout rootView;

        private Activity activity;

        private RelativeLayout errorViewLayout;

        private TextView textViewErrorMessage;

        private ImageView errorCross;

        private ToolTipLayout mToolTipLayout;

        private ImageView toolTip;
        private ImageView clear;

        private TextInputEditText accountNumber;
        private TextInputEditText firstName;
        private TextInputEditText lastName;

        private Button nextPage;

        /// <summary>
        /// Created fresh by each ShowProgressBar call and dismissed either by SetErrorView or by
        /// the success path in AccountDetailsCollectionChanged.
        /// </summary>
        private Dialog progressBarIndicator;
        private ProgressBar controlProgressIndicator;

        /// <summary>
        /// Counts SetErrorView calls; from the second call on, the banner is hidden first so its
        /// text and status-bar colour are rewritten.
        /// </summary>
        private int count;

        public static RegistrationAuthenticateUserFragment NewInstance()
        {
            return new RegistrationAuthenticateUserFragment
            {
                Arguments = new Bundle()
            };
        }

        public UserRegistrationViewModel UserRegistrationViewModel { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var contextThemeWrapper =
                new ContextThemeWrapper(Activity, AndroidX.AppCompat.Resource.Style.Base_Theme_AppCompat_Light);
            return inflater.CloneInContext(contextThemeWrapper)
                .Inflate(Resource.Layout.fragment_register_authenticate_user, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            rootView = view.FindViewById<RelativeLayout>(Resource.Id.layoutRegister);
            // A new view model per view creation, so response and error collections from an
            // earlier view are not reused here.
            UserRegistrationViewModel = new UserRegistrationViewModel();

            var noDataLayout = view.FindViewById<RelativeLayout>(Resource.Id.layoutNoData);

            var headerTitle = view.FindViewById<TextView>(Resource.Id.headertext);
            headerTitle.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_REG");

            var closeButton = view.FindViewById<ImageView>(Resource.Id.close);
            closeButton.Click += CloseCurrentFragmentClick;

            ((TextView)view.FindViewById(Resource.Id.subheader)).Text =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_REGONLINEPROF");

            ((TextInputLayout)view.FindViewById(Resource.Id.textInputLayoutAccountNumber)).Hint =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_ACCNO");
            accountNumber = (TextInputEditText)view.FindViewById(Resource.Id.accountId);

            ((TextInputLayout)view.FindViewById(Resource.Id.firstNameInputLayout)).Hint =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_FRSTNM");
            firstName = (TextInputEditText)view.FindViewById(Resource.Id.firstName);

            ((TextInputLayout)view.FindViewById(Resource.Id.lastNameInputLayout)).Hint =
                DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTNM");
            lastName = (TextInputEditText)view.FindViewById(Resource.Id.lastName);

            nextPage = (Button)view.FindViewById(Resource.Id.nextButton);
            nextPage.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NXT");

            toolTip = view.FindViewById<ImageView>(Resource.Id.toolCircle);
            clear = view.FindViewById<ImageView>(Resource.Id.clear);
            errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.errorLayout);
            textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.errorMessage);
            errorCross = view.FindViewById<ImageView>(Resource.Id.errorCross);
            activity = Activity;
            // The status bar starts blue and turns red only while the error banner is shown.
            WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.garmenix_primary_blue)));

            // All three fields share OnTextChanged, which recomputes whether Next is enabled from
            // their current text.
            accountNumber.TextChanged += OnTextChanged;
            firstName.TextChanged += OnTextChanged;
            lastName.TextChanged += OnTextChanged;

            var toolTipMessage = DataDictionary.GetShortSiteCoreDescription("REG_ERR_TOOLTIP");
            var contentToolTip = new SpannableString(toolTipMessage);
            contentToolTip.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, toolTipMessage.Length, 0);

            mToolTipLayout = (ToolTipLayout)view.FindViewById(Resource.Id.activity_main_tooltip);

            // Toggles the tooltip, using the layout's toolTipShowing flag as the single source of
            // whether one is visible.
            toolTip.Click += (object sender, EventArgs e) =>
            {
                if (!mToolTipLayout.toolTipShowing)
                {
                    mToolTipLayout.toolTipShowing = true;

                    var scale = Resources.DisplayMetrics.Density;
                    // Padding mixes a density-scaled 12 with a raw 10 px; at density 2.0 that is
                    // 24 + 10 = 34 px on every side.
                    int dpsp12 = (int)(12 * scale);
                    int dpsp10 = 10;

                    int padding = dpsp12 + dpsp10;
                    var screenWidth = Resources.DisplayMetrics.WidthPixels;

                    // Integer division gives two thirds of the screen; for example, 1080 - 1080 /
                    // 3 = 1080 - 360 = 720 px wide.
                    var width = screenWidth - screenWidth / 3;

                    View view = LayoutInflater.From(this.Context).Inflate(
                        Resource.Layout.garmenix_com_tooltip_layout_support_light, rootView, false);
                    TextView tvTooltipContent =
                        view.FindViewById<TextView>(Resource.Id.garmenix_com_tooltip_content_support);
                    tvTooltipContent.Text = toolTipMessage;

                    tvTooltipContent.MovementMethod = new ScrollingMovementMethod();
                    view.SetPadding(padding, padding, padding, padding);
                    view.Background = Activity.GetDrawable(Resource.Drawable.garmenix_com_tooltip_backgound);
                    view.LayoutParameters = new ActionBar.LayoutParams((int)width, ViewGroup.LayoutParams.WrapContent);

                    Droid.Helpers.ToolTip.ToolTip garmenix_com_tooltips = new ToolTip.Builder(Activity)
                        .Anchor(toolTip)
                        .Color(Color.White)
                        .Gravity(GravityFlags.Left)
                        .PointerSize(25)
                        .ContentView(view)
                        .DismissOnTouch(true)
                        .Build();
                    // Added with false as the second argument; the else branch dismisses it again
                    // with false.
                    mToolTipLayout.AddTooltip(garmenix_com_tooltips, false);
                }
                else
                {
                    mToolTipLayout.toolTipShowing = false;
                    mToolTipLayout.Dismiss(false);
                }
            };

            nextPage.Click += NextButtonNavigation;
            // Disabled until OnTextChanged sees text in all three fields.
            nextPage.Enabled = false;

            // Empties the account field and hides the icon; this also raises TextChanged, which
            // recomputes the Next button and the field background.
            clear.Click += (a, b) =>
            {
                accountNumber.Text = "";
                clear.Visibility = ViewStates.Invisible;
            };

            // A second TextChanged handler on the account field, beside OnTextChanged: it shows
            // the clear icon only when there is text. The field keeps the selected border while it
            // is focused or non-empty and returns to the plain border when it is unfocused and
            // empty.
            accountNumber.TextChanged += (sender, e) =>
            {
                if (accountNumber.Text.Length > 0)
                {
                    clear.Visibility = ViewStates.Visible;
                    clear.Enabled = true;
                }
                else
                {
                    clear.Visibility = ViewStates.Invisible;
                    clear.Enabled = false;
                }

                if (accountNumber.HasFocus)
                {
                    accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp_selected);
                }
                else
                {
                    if (accountNumber.Text.Length > 0)
                    {
                        accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp_selected);
                    }
                    else
                    {
                        accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp);
                    }
                }
            };

            // On focus change, the clear icon shows only when the field gains focus with text. The
            // border follows the same focused-or-non-empty rule as the TextChanged handler.
            accountNumber.FocusChange += (sender, e) =>
            {
                if (e.HasFocus && accountNumber.Text.Length > 0)
                {
                    clear.Visibility = ViewStates.Visible;
                    clear.Enabled = true;
                }
                else
                {
                    clear.Visibility = ViewStates.Invisible;
                    clear.Enabled = false;
                }

                if (e.HasFocus)
                {
                    accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp_selected);
                }
                else
                {
                    if (accountNumber.Text.Length > 0)
                    {
                        accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp_selected);
                    }
                    else
                    {
                        accountNumber.SetBackgroundResource(Resource.Drawable.garmenix_com_et_border_white_6dp);
                    }
                }
            };
        }

        private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
            HideSoftKeypad();
            // Pops this fragment off the back stack, unlike OnBackPressed, which also resets the
            // status-bar colour.
            FragmentManager.PopBackStack();
        }

        private void NextButtonNavigation(object sender, System.EventArgs e)
        {
            // Only a full internet connection proceeds; any other NetworkAccess value shows the
            // no-internet message and sends no request.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Checks run in order and stop at the first failure: the account number must be
                // exactly 10 characters (9 or 11 fail), then the last name at least 2. Finally all
                // three fields must pass Validator.IsValidString, otherwise the generic
                // empty-field message appears.
                if (accountNumber.Text.Length != (10)) {
                    SetErrorView(DataDictionary.GetShortSiteCoreDescription("REG_ERR_INVALID_ACC_NO"));
                    SetETError(accountNumber);
                } else if (lastName.Text.Length < 2) {
                    SetErrorView(DataDictionary.GetShortSiteCoreDescription("REG_ERR_LASTNAME"));
                    SetETError(lastName);
                } else if (
                    Validator.IsValidString(accountNumber.Text.ToString()) && Validator.IsValidString(firstName.Text.ToString()) && Validator.IsValidString(lastName.Text.ToString()))
                {
                    userAuthenticationModel.authenticateResidentialCustomerRequest =
                        new AuthenticateResidentialCustomerRequest
                        {
                            AccountId = accountNumber.Text.ToString(),
                            FirstName = firstName.Text.ToString(),
                            LastName = lastName.Text.ToString()
                        };
                    // The progress dialog is not cancelable, so it stays up until a response or
                    // error handler calls SetErrorView or dismisses it on success.
                    ShowProgressBar();
                    UserRegistrationViewModel.UserAuthenticationCommand.Execute(userAuthenticationModel);
                    // Subscribes to the result collections after the command is executed; the
                    // handlers react to later changes of those collections.
                    ServiceResponse();
                } else
                {
                    SetErrorView(Resources.GetString(Resource.String.Register_empty_field_Error));
                }
            }
            else
            {
                SetErrorView(DataDictionary.GetShortDescription("ERR_NOINTERNET"));
            }
        }

        private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Next is enabled only when none of the three fields is null or empty; their length
            // and format are checked only when Next is clicked.
            if (string.IsNullOrEmpty(accountNumber.Text) || string.IsNullOrEmpty(firstName.Text) ||
                string.IsNullOrEmpty(lastName.Text))
                nextPage.Enabled = false;
            else
                nextPage.Enabled = true;
        }

        private void ServiceResponse()
        {
            try
            {
                // Removing before adding keeps exactly one subscription, however many times Next
                // is clicked, so each change is handled once.
                UserRegistrationViewModel.userAuthenticationResponse.CollectionChanged -=
                    AccountDetailsCollectionChanged;
                UserRegistrationViewModel.userAuthenticationResponse.CollectionChanged +=
                    AccountDetailsCollectionChanged;
            }
            catch (Exception e)
            {
                // A failure to subscribe is only written to the console, and the error
                // subscription below is still attempted.
                System.Console.WriteLine(e);
            }

            try
            {
                UserRegistrationViewModel.errorResponse.CollectionChanged -=
                    ErrorOccurredCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged +=
                    ErrorOccurredCollectionChanged;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Decides the result of a successful call. For each returned item it stores the person id
        /// in Session. If the item has a valid personName, it checks joint holders and web profiles
        /// to either open RegistrationVerifyAccountFragment or show a specific error. Otherwise it
        /// shows a return-code label or the raw return message.
        /// </summary>
        private void AccountDetailsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                // Collects one marker per joint holder that already has a web user id; it is
                // declared outside the item loop, so the markers build up across items.
                var arrayList = new System.Collections.Generic.List<string>();
                var serviceDetailsList = UserRegistrationViewModel.userAuthenticationResponse;

                if (serviceDetailsList != null)
                {
                    if (serviceDetailsList.Count >= 1)
                    {
                        foreach (var item in serviceDetailsList)
                        {

                            // Set for every item, even those that end in an error, so Session
                            // keeps the last item's person id.
                            Session.TempPersonIdForRegistration = item.personId;

                            if (Validator.IsValidString(item.personName))
                            {
                                if (progressBarIndicator != null)
                                {
                                    progressBarIndicator.Dismiss();
                                }

                                var jsonString = JsonConvert.SerializeObject(serviceDetailsList);
                                // Drops the first and last characters of the serialized list; a
                                // one-element list "[{...}]" becomes "{...}", which is then read
                                // as a single ResCustAuthenticationService.
                                var formattedJsonString = jsonString.Remove(jsonString.Length - 1).Substring(1);
                                ResCustAuthenticationService ud =
                                    JsonConvert.DeserializeObject<ResCustAuthenticationService>(
                                        formattedJsonString);

                                // With no joint holders, the only test is whether this person
                                // already has a web user id; if not, registration continues with
                                // the serialized list passed as "data".
                                if (ud.jointAccountHolders.personDetailsList.Count == 0)
                                {
                                    if (string.IsNullOrEmpty(item.webUserId))
                                    {
                                        var verifyAccountFragment = RegistrationVerifyAccountFragment.NewInstance();
                                        Bundle arguments = new Bundle();
                                        // The next step receives the whole response list as JSON
                                        // under the "data" key.
                                        arguments.PutString("data", JsonConvert.SerializeObject(serviceDetailsList));
                                        verifyAccountFragment.Arguments = arguments;
                                        AddFrag(verifyAccountFragment,
                                            typeof(RegistrationVerifyAccountFragment).Name);
                                        // Hides any earlier error banner and restores the blue
                                        // status bar as the flow moves on.
                                        errorViewLayout.Visibility = ViewStates.Gone;
                                        WindowManager.SetStatusBarColor(activity,new Color(ContextCompat.GetColor(Activity, Resource.Color.garmenix_primary_blue)));

                                    }
                                    else
                                    {
                                        SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                            DataDictionary.GetLabelValue("WebProfileExists")));
                                        SetETError(accountNumber);
                                    }
                                }
                                else
                                {
                                    foreach (PersonDetailsList itemPerson in ud.jointAccountHolders.personDetailsList)
                                    {
                                        // Counts joint holders whose webUserID is not the empty
                                        // string; a null webUserID would throw at ToString here.
                                        if (!itemPerson.webUserID.ToString().Equals(""))
                                        {
                                            arrayList.Add("ProfileExist");
                                        }
                                    }

                                    // Uses the count of joint holders with profiles. For example,
                                    // with 3 holders, 1 profile and no ud.webUserId, registration
                                    // continues. With 3 holders, 3 profiles and ud.webUserId set,
                                    // the user is told they are already registered. With 2
                                    // profiles out of 3, the call-to-register message is shown.
                                    if (arrayList.Count < 2 &&
                                        String.IsNullOrEmpty(ud.webUserId))
                                    {
                                        var verifyAccountFragment = RegistrationVerifyAccountFragment.NewInstance();
                                        Bundle arguments = new Bundle();
                                        arguments.PutString("data", JsonConvert.SerializeObject(serviceDetailsList));
                                        verifyAccountFragment.Arguments = arguments;
                                        AddFrag(verifyAccountFragment,
                                            typeof(RegistrationVerifyAccountFragment).Name);
                                        errorViewLayout.Visibility = ViewStates.Gone;
                                        WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.garmenix_primary_blue)));
                                    }
                                    else if (arrayList.Count < 2 &&
                                             !string.IsNullOrEmpty(ud.webUserId))
                                    {
                                        SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                            DataDictionary.GetLabelValue("WebProfileExists")));
                                        SetETError(accountNumber);
                                    }
                                    else if (arrayList.Count == ud.jointAccountHolders.personDetailsList.Count &&
                                             !string.IsNullOrEmpty(ud.webUserId))
                                    {
                                        SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                            "REG_ERR_ALREADY_REGISTERED"));
                                        SetETError(accountNumber);
                                    }
                                    else
                                    {
                                        SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                            "REG_ERR_CALL_TO_REGISTER"));
                                        SetETError(accountNumber);
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(
                                        DataDictionary.GetLabelValue(item.returnCode)))
                            {
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                    DataDictionary.GetLabelValue(item.returnCode)));
                                SetETError(accountNumber);
                            }
                            else
                            {
                                SetErrorView(item.returnMessage.ToString());
                                SetETError(firstName);
                                SetETError(lastName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows only the first entry of the error collection, because of the break at the end of
        /// the loop body. A known label code is translated and any other string is shown as is.
        /// Certain codes then also mark the account field or both name fields.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var errorDetails = UserRegistrationViewModel.errorResponse;
                if (errorDetails.Count >= 1)
                {
                    foreach (var item in errorDetails)
                    {
                        if ((!string.IsNullOrEmpty(
                                DataDictionary.GetLabelValue(item))))
                        {
                            SetErrorView(DataDictionary.GetShortSiteCoreDescription(
                                DataDictionary.GetLabelValue(item)));
                        }
                        else
                        {
                            SetErrorView(item);
                        }

                        // These codes point at the account number, so that field gets the error
                        // styling.
                        if (item.Equals("ERR-BUSINESS-VALIDATION-1001") ||
                            item.Equals("AccountBankruptcy") ||
                            item.Equals("AccountPwdProtected"))
                        {
                            SetETError(accountNumber);
                        }

                        // This code points at the name pair, so both name fields are marked.
                        if (item.Equals("15083"))
                        {
                            SetETError(firstName);
                            SetETError(lastName);
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shared error path: it dismisses the progress dialog, shows the banner with the message,
        /// and turns the status bar red. A null or empty message falls back to the
        /// internal-system-error string resource.
        /// </summary>
        private void SetErrorView(string errorMessage)
        {
            count++;
            if (progressBarIndicator != null)
            {
                progressBarIndicator.Dismiss();
            }


            // On the first call, count is 1 and the banner keeps its current state. From the
            // second call on, it is forced to Gone so the block below always rewrites the text.
            if (count > 1)
            {
                errorViewLayout.Visibility = ViewStates.Gone;
                
            }


            // Text and colour are set only when the banner was hidden, so on the first call a
            // banner that is already visible keeps its old message.
            if (errorViewLayout.Visibility == ViewStates.Gone)
            {
                errorViewLayout.Visibility = ViewStates.Visible;
                WindowManager.SetStatusBarColor(activity, Color.Red);
                if (string.IsNullOrEmpty(errorMessage))
                {
                    textViewErrorMessage.Text = Resources.GetString(
                        Resource.String.Register_INTERNAL_SYSTEM_ERROR);
                }
                else
                {
                    textViewErrorMessage.Text = errorMessage;
                }
            }

            if (errorViewLayout.Visibility == ViewStates.Visible)
            {
                // Tapping the cross hides the banner and restores the blue status bar.
                errorCross.Click += (a, b) =>
                {
                    errorViewLayout.Visibility = ViewStates.Gone;
                    WindowManager.SetStatusBarColor(activity, new Color(ContextCompat.GetColor(Activity, Resource.Color.garmenix_primary_blue)));
                };
            }
        }

        private void ShowProgressBar()
        {
            // Replaces any earlier dialog reference with a new one; the old reference is not
            // dismissed here.
            progressBarIndicator = null;
            progressBarIndicator = new Dialog(Activity, Resource.Style.ThemeOverlay_MaterialComponents_Dialog);
            progressBarIndicator.SetContentView(Resource.Layout.activity_back_loader);
            // Not cancelable, so back presses and outside taps do not close it while the request
            // runs.
            progressBarIndicator.SetCancelable(false);
            controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.control_progress);
            progressBarIndicator.Show();
        }

        public void OnBackPressed()
        {
            // Unlike the close button, this also resets the status bar to the primary dark colour
            // before popping.
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            FragmentManager.PopBackStack();
        }
    }
}
