/*
 * Drives the account-verification step of user registration: it shows the account holder or
 * holders, takes the last digits of an identity number and sends them for authentication.
 * OnViewCreated parses the JSON handed in through the "data" argument, fills the single or
 * joint-holder layout and wires every click, text and focus handler. A tap on next builds an
 * AuthenticateResCustomerForRegistrationRequest from the chosen holder and runs SSNCommand on
 * UserRegistrationViewModel. ServiceResponse then subscribes to the view model's ssnResponse and
 * errorResponse collections. Those callbacks either open RegistrationEmailVerificationFragment or
 * show the red error banner through SetErrorView.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.Widget;
using Garmenix.Com.Models.UserRegistration;
using Newtonsoft.Json;
using Garmenix.Com.Droid.Util;
using Android.Text;
using Android.Content.PM;
using Android.Preferences;
using Garmenix.Com.Helpers;
using Android.TextServices;
using AndroidX.AppCompat.Widget;
using Debug = System.Diagnostics.Debug;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.ViewModels;
using Microsoft.Maui.Networking;
using AndroidX.CardView.Widget;
using Google.Android.Material.TextField;
using Android.Text.Style;
using Garmenix.Com.Droid.Helpers.ToolTip;
using Java.Lang;
using Garmenix.Com.Droid;
using Garmenix.Com.Droid.Activities;

namespace Garmenix.Com.Droid.Fragments
{
    public class RegistrationVerifyAccountFragment : BaseFragment, IOnBackPressed
    {
        /// <summary>
        /// Name of the holder being verified, split into first and last name when next is tapped;
        /// set by the layout branch and by the holder image taps.
        /// </summary>
        private string fullName;
        CoordinatorLayout rootView;
        ImageView image1, image2;
        /// <summary>
        /// Person id sent with the request, always looked up from accHolderDictionary or taken from
        /// the single holder so it matches fullName.
        /// </summary>
        private string finalPersonId;
        Activity activity;
        RelativeLayout errorViewLayout;
        TextView textViewErrorMessage;
        Dialog progressBarIndicator;
        ProgressBar controlProgressIndicator;
        ToolTipLayout mToolTipLayout;
        ImageView toolTip;
        ImageView errorCross;
        ImageView clearButton;
        Button nextPage;
        TextInputEditText ssn;
        private string ssnLableForJointAccount;
        private string secondPersonWebId;
        private string firstPersonWebId;
        /// <summary>
        /// Number of SetErrorView calls so far; from the second call on, the banner is reset before
        /// it is shown again.
        /// </summary>
        private int count = 0;
        /// <summary>
        /// One request wrapper reused for every tap on next; only its inner request is replaced
        /// each time.
        /// </summary>
        SSNRequest ssnRequest = new SSNRequest();
        string _firstPersonName = string.Empty;
        string _secondPersonName = string.Empty;

        public static RegistrationVerifyAccountFragment NewInstance() => new RegistrationVerifyAccountFragment { Arguments = new Bundle() };
        public UserRegistrationViewModel UserRegistrationViewModel { get; set; }

        /// <summary>
        /// Inflates through a clone of the inflater wrapped in AppTheme, so the layout takes that
        /// theme whatever theme the host activity has.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var ctw = new global::Android.Views.ContextThemeWrapper(Activity, Resource.Style.AppTheme);
            var cloned_inflater = inflater.CloneInContext(ctw);
            return cloned_inflater.Inflate(Resource.Layout.fragment_registration_verifyaccount, container, false);
        }

        /// <summary>
        /// Everything here depends on the "data" argument holding a JSON
        /// ResCustAuthenticationService wrapped in one extra character at each end. Local views and
        /// accHolderDictionary are captured by the click lambdas below, so they live as long as the
        /// handlers do.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            rootView = view.FindViewById<CoordinatorLayout>(Resource.Id.rootview);
            RelativeLayout backbuttonID = view.FindViewById<RelativeLayout>(Resource.Id.relativeFAQ);
            TextView faqTitle = view.FindViewById<TextView>(Resource.Id.txtfaqmessage);
            string verifyYourAccountLabel = DataDictionary.GetShortSiteCoreDescription("REG_LBL_VERIFYACC");
            faqTitle.Text = verifyYourAccountLabel;
            ImageView backbutton = view.FindViewById<ImageView>(Resource.Id.back);
            backbutton.SetImageResource(Resource.Drawable.back_arrow);
            backbutton.Click += CloseCurrentFragmentClick;

            UserRegistrationViewModel = new UserRegistrationViewModel();

            errorViewLayout = view.FindViewById<RelativeLayout>(Resource.Id.errorViewLayout);
            textViewErrorMessage = view.FindViewById<TextView>(Resource.Id.textViewErrorMessage);
            errorCross = view.FindViewById<ImageView>(Resource.Id.errorCross);
            clearButton = view.FindViewById<ImageView>(Resource.Id.clearButton);

            activity = Activity;
            WindowManager.SetStatusBarColor(activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.pageBackgroundColor)));

            global::Android.Graphics.Typeface typeFace = Typeface.DefaultBold;

            TextInputLayout ssnLabel = (TextInputLayout)view.FindViewById(Resource.Id.ssnLabel);

            ssn = (TextInputEditText)view.FindViewById(Resource.Id.ssn);
            toolTip = view.FindViewById<ImageView>(Resource.Id.toolTip);

            nextPage = (Button)view.FindViewById(Resource.Id.nextPage);
            nextPage.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_NXT");

            // Next stays disabled until OnTextChanged sees text in the ssn field.
            nextPage.Enabled = false;

            // First of two TextChanged handlers on the same field; this one only toggles the next
            // button, the lambda further down handles the clear button and the border.
            ssn.TextChanged += OnTextChanged;

            TextInputLayout accountNumberLabel = (TextInputLayout)view.FindViewById(Resource.Id.accountNumberLabel);
            accountNumberLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_REGACCNO");
            EditText accountNumber = (EditText)view.FindViewById(Resource.Id.accountNumber);

            EditText firstPersonNameLabel = (EditText)view.FindViewById(Resource.Id.firstPersonNameLabel);
            LinearLayout signleAccountLayout = view.FindViewById<LinearLayout>(Resource.Id.SignleAccountLayout);
            TextInputLayout accholderNameLabel = (TextInputLayout)view.FindViewById(Resource.Id.accholderNameLabel);
            accholderNameLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_ACCHOLDER");
            image1 = (ImageView)view.FindViewById(Resource.Id.image1);
            image2 = (ImageView)view.FindViewById(Resource.Id.image2);

            TextView firstPersonName = (TextView)view.FindViewById(Resource.Id.firstPersonName);
            TextView secondPersonName = (TextView)view.FindViewById(Resource.Id.secondPersonName);
            string selectAccholderLabel = DataDictionary.GetShortSiteCoreDescription("REG_LBL_SELECTACCHOLDER");
            TextView selectAccholderTV = (TextView)view.FindViewById(Resource.Id.selectAccholder);
            selectAccholderTV.Text = selectAccholderLabel;

            LinearLayout jointAccountLayout = view.FindViewById<LinearLayout>(Resource.Id.jointAccountLayout);
            // Maps each displayed holder name to its person id; the image taps and the
            // preselection below read from it by name.
            Dictionary<string, string> accHolderDictionary = new Dictionary<string, string>();

            // Drops the last character and then the first, so a 12-character argument becomes the
            // 10 characters between them. An argument of fewer than two characters makes Remove or
            // Substring throw.
            string data = Arguments.GetString("data");
            data = data.Remove(data.Length - 1);
            data = data.Substring(1);

            // Saves the trimmed JSON under "jsonData" in the default shared preferences; Apply
            // writes to disk in the background.
            var prefEditor = PreferenceManager.GetDefaultSharedPreferences(Activity).Edit();
            prefEditor.PutString("jsonData", data);
            prefEditor.Apply();
            var personData = JsonConvert.DeserializeObject<ResCustAuthenticationService>(data);
            if (Validator.IsValidString(personData.oldAccountToNewAccountIDValue))
            {
                accountNumber.Text = personData.oldAccountToNewAccountIDValue;
                accountNumber.Typeface = typeFace;
            }
            // An empty joint-holder list means a single holder: only the single layout is shown
            // and its name and id are used directly.
            if (personData.jointAccountHolders.personDetailsList.Count == 0)
            {
                ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + personData.idTypeDescr;
                signleAccountLayout.Visibility = ViewStates.Visible;
                firstPersonNameLabel.Text = Validator.swapString(personData.personName);
                firstPersonNameLabel.Typeface = typeFace;
                finalPersonId = personData.personId;
                // fullName takes the label text before Utils.AccountHolderName rewrites the label
                // further down, so the request uses this earlier form.
                fullName = firstPersonNameLabel.Text.ToString();
            }
            else
            {
                ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + personData.idTypeDescr;
                jointAccountLayout.Visibility = ViewStates.Visible;

                _firstPersonName = Validator.swapString(personData.personName);
                firstPersonName.Text = _firstPersonName;

                // Dictionary.Add throws if two holders end up with the same swapped name.
                accHolderDictionary.Add(_firstPersonName, personData.personId);

                firstPersonWebId = personData.webUserId;

                // Each pass overwrites the second-name label, the id-type text and
                // secondPersonWebId, so with several joint holders the last one fills those; every
                // holder still goes into the dictionary.
                foreach (var personDetailsList in personData.jointAccountHolders.personDetailsList)
                {
                    _secondPersonName = Validator.swapString(personDetailsList.personName);
                    secondPersonName.Text = _secondPersonName;

                    accHolderDictionary.Add(_secondPersonName, personDetailsList.personId);

                    ssnLableForJointAccount = personDetailsList.idTypeDescr;

                    secondPersonWebId = personDetailsList.webUserID;
                }

                // A holder with a web user id is taken to be registered already. If only the first
                // is, the second is preselected and both images are disabled, so the choice cannot
                // change.
                if (Validator.IsValidString(firstPersonWebId) && !Validator.IsValidString(secondPersonWebId))
                {
                    image1.Enabled = false;
                    image2.Enabled = false;
                    image1.SetImageResource(Resource.Drawable.group);
                    image2.SetImageResource(Resource.Drawable.ellipse_blue);
                    fullName = _secondPersonName;
                    finalPersonId = accHolderDictionary[fullName];

                    ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + ssnLableForJointAccount;
                }
                else if (Validator.IsValidString(secondPersonWebId) && !Validator.IsValidString(firstPersonWebId))
                {
                    image2.Enabled = false;
                    image1.Enabled = false;
                    image2.SetImageResource(Resource.Drawable.group);
                    image1.SetImageResource(Resource.Drawable.ellipse_blue);
                    fullName = _firstPersonName;
                    finalPersonId = accHolderDictionary[fullName];

                    ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + personData.idTypeDescr;
                }
                else if (!Validator.IsValidString(firstPersonWebId) && !Validator.IsValidString(secondPersonWebId))
                {
                    image1.SetImageResource(Resource.Drawable.ellipse_blue);
                    image2.SetImageResource(Resource.Drawable.groupone);
                    fullName = _firstPersonName;
                    finalPersonId = accHolderDictionary[fullName];

                    ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + personData.idTypeDescr;
                }
            }

            var toolTipMessage = DataDictionary.GetShortSiteCoreDescription("REG_ERR_IDTYPE");
            SpannableString spannableString = new SpannableString(toolTipMessage);
            spannableString.SetSpan(new StyleSpan(TypefaceStyle.Bold), 0, toolTipMessage.Length, 0);

            mToolTipLayout = (ToolTipLayout)view.FindViewById(Resource.Id.mToolTipFrameLayout);

            // Toggles the tooltip on each tap, using toolTipShowing on the layout as the only
            // record of whether it is open.
            toolTip.Click += (sender, e) =>
            {
                if (!mToolTipLayout.toolTipShowing)
                {
                    mToolTipLayout.toolTipShowing = true;
                    float density = Resources.DisplayMetrics.Density;
                    // Padding is 12 dp in pixels plus 10; at density 2 that is 24 + 10 = 34 px on
                    // every side.
                    var line = (int)(12 * density);
                    line = line + 10;
                    // The bubble is two thirds of the screen width, for example 1080 - 360 = 720
                    // px; the height of -2 is wrap content.
                    var width = Resources.DisplayMetrics.WidthPixels - (Resources.DisplayMetrics.WidthPixels / 3);
                    View contentView = LayoutInflater.From(Context).Inflate(Resource.Layout.tooltipbglayout, rootView, false);
                    TextView text = contentView.FindViewById<TextView>(Resource.Id.text1);
                    text.Text = toolTipMessage;
                    text.MovementMethod = new global::Android.Text.Method.ScrollingMovementMethod();
                    contentView.SetPadding(line, line, line, line);
                    contentView.Background = Activity.GetDrawable(Resource.Drawable.text_view_border_blue);
                    contentView.LayoutParameters = new global::Android.App.ActionBar.LayoutParams((int)width, -2);
                    ToolTip toolTip = new ToolTip.Builder(Activity)
                        .Anchor(this.toolTip)
                        .Color(Color.White)
                        .Gravity(GravityFlags.Left)
                        .PointerSize(25)
                        .ContentView(contentView)
                        .DismissOnTouch(true)
                        .Build();

                    mToolTipLayout.AddTooltip(toolTip, false);
                }
                else
                {
                    mToolTipLayout.toolTipShowing = false;
                    mToolTipLayout.Dismiss(false);
                }
            };



            // Selects the first holder: swaps the two images, points fullName and finalPersonId at
            // that holder and labels the field with the main id type.
            image1.Click += (object s, EventArgs e) =>
            {
                image1.SetImageResource(Resource.Drawable.ellipse_blue);
                image2.SetImageResource(Resource.Drawable.groupone);

                fullName = _firstPersonName;
                finalPersonId = accHolderDictionary[fullName];
                ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + personData.idTypeDescr;
            };

            // Selects the second holder, labelled with the id type of the last joint holder read
            // in the loop.
            image2.Click += (object s, EventArgs e) =>
            {
                image2.SetImageResource(Resource.Drawable.ellipse_blue);
                image1.SetImageResource(Resource.Drawable.groupone);

                fullName = _secondPersonName;
                finalPersonId = accHolderDictionary[fullName];

                ssnLabel.Hint = DataDictionary.GetShortSiteCoreDescription("REG_LBL_LSTFOURDIGIT") + " " + ssnLableForJointAccount;
            };

            nextPage.Click += ((dd, ww) =>
            {
                // Without internet access nothing is sent and the no-internet banner is shown.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (Validator.IsValidString(ssn.Text.ToString()) && Validator.IsValidString(fullName))
                    {
                        string firstName = null;
                        string lastName = null;
                        // Splitting on single spaces means a double space adds an empty word and
                        // changes the count.
                        var myWords = fullName.Split(' ');
                        Console.WriteLine("Length of name is {0}", myWords.Length);
                        // Two words give first and second; three give first and third; four give
                        // first and fourth. Any other count leaves both names null, and the
                        // request is still sent. Example: "A B C" gives FirstName "A" and LastName
                        // "C".
                        switch (myWords.Length)
                        {
                            case 2:
                                firstName = myWords[0];
                                lastName = myWords[1];
                                break;
                            case 3:
                                firstName = myWords[0];
                                lastName = myWords[2];
                                break;
                            case 4:
                                firstName = myWords[0];
                                lastName = myWords[3];
                                break;
                            default:
                                break;
                        }
                        // The same account number text fills both CANumber and AccountId.
                        AuthenticateResCustomerForRegistrationRequest authenticateResCustReq = new AuthenticateResCustomerForRegistrationRequest
                        {
                            CANumber = accountNumber.Text.ToString(),
                           AccountId = accountNumber.Text.ToString(),
                            FirstName = firstName,
                            LastName = lastName,
                            PersonId = finalPersonId,
                            LastDigitsOfId = ssn.Text.ToString()
                        };

                        // The progress dialog cannot be cancelled; it only closes from
                        // SetErrorView or from the success path in SSNResponseCollectionChanged.
                        ShowProgressBar();
                        ssnRequest.AuthenticateResCustomerForRegistrationRequest = authenticateResCustReq;
                        UserRegistrationViewModel.SSNCommand.Execute(ssnRequest);
                        // Subscribes to the result collections after the command is started;
                        // ServiceResponse removes the handlers first, so repeated taps keep one
                        // subscription on each collection.
                        ServiceResponse();

                    }
                    else
                    {
                        SetErrorView(Resources.GetString(Resource.String.regauthvallet));
                    }
                }
                else
                {
                    SetErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"));
                }
            });

            // These rewrites run after fullName has been set, so they change only what is shown,
            // not the name that is split for the request.
            firstPersonName.Text = Utils.AccountHolderName(firstPersonName.Text.ToString());
            secondPersonName.Text = Utils.AccountHolderName(secondPersonName.Text.ToString());
            firstPersonNameLabel.Text = Utils.AccountHolderName(firstPersonNameLabel.Text.ToString());



            // Clearing the field also fires both TextChanged handlers, which disable next and hide
            // the clear button again.
            clearButton.Click += ((sender, e) =>
            {
                ssn.Text = "";
                clearButton.Visibility = ViewStates.Invisible;
            });

            // The clear button shows whenever there is text. The border turns red only when the
            // field has lost focus while empty.
            ssn.TextChanged += (sender, e) =>
            {
                if (ssn.Text.Length > 0)
                {
                    clearButton.Visibility = ViewStates.Visible;
                    clearButton.Enabled = true;
                }
                else
                {
                    clearButton.Visibility = ViewStates.Invisible;
                    clearButton.Enabled = false;
                }

                if (ssn.HasFocus)
                    ssn.SetBackgroundResource(Resource.Drawable.textview_border);
                else
                {
                    if (ssn.Text.Length > 0)
                        ssn.SetBackgroundResource(Resource.Drawable.textview_border);
                    else
                        ssn.SetBackgroundResource(Resource.Drawable.textview_border_red);
                }

            };

            // Unlike the text handler, the clear button here needs both focus and text, so leaving
            // the field hides it even if text remains.
            ssn.FocusChange += (sender, e) =>
            {
                if (e.HasFocus && ssn.Text.Length > 0)
                {
                    clearButton.Visibility = ViewStates.Visible;
                    clearButton.Enabled = true;
                }
                else
                {
                    clearButton.Visibility = ViewStates.Invisible;
                    clearButton.Enabled = false;
                }

                if (e.HasFocus)
                    ssn.SetBackgroundResource(Resource.Drawable.textview_border);
                else
                {
                    if (ssn.Text.Length > 0)
                        ssn.SetBackgroundResource(Resource.Drawable.textview_border);
                    else
                        ssn.SetBackgroundResource(Resource.Drawable.textview_border_red);
                }
            };
        }

        /// <summary>
        /// Flag 1 is inclusive, so the back stack is popped down to and including this fragment's
        /// entry, named after the class.
        /// </summary>
        private void CloseCurrentFragmentClick(object sender, EventArgs e)
        {
            HideSoftKeypad();
            FragmentManager.PopBackStackImmediate((typeof(RegistrationVerifyAccountFragment)).Name, 1);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(ssn.Text))
                nextPage.Enabled = false;
            else
                nextPage.Enabled = true;
        }

        /// <summary>
        /// Detaching before attaching keeps a single copy of each handler, however many times next
        /// is tapped. Any exception while subscribing is only written to the console.
        /// </summary>
        private void ServiceResponse()
        {
            try
            {
                UserRegistrationViewModel.ssnResponse.CollectionChanged -= this.SSNResponseCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged -= this.ErrorOccurredCollectionChanged;
                UserRegistrationViewModel.ssnResponse.CollectionChanged += this.SSNResponseCollectionChanged;
                UserRegistrationViewModel.errorResponse.CollectionChanged += this.ErrorOccurredCollectionChanged;
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Walks every response in the collection. A response with account details closes the
        /// progress dialog, adds the email verification fragment and hides the banner. A response
        /// without details shows an error instead.
        /// </summary>
        private void SSNResponseCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var ssnResponses = UserRegistrationViewModel.ssnResponse;
                if (ssnResponses != null && ssnResponses.Count > 0)
                {
                    foreach (var ssnResponse in ssnResponses)
                    {
                        if (ssnResponse.acountDetailsList.Count > 0)
                        {
                            if (progressBarIndicator != null)
                                progressBarIndicator.Dismiss();

                            RegistrationEmailVerificationFragment registrationEmailVerification = RegistrationEmailVerificationFragment.NewInstance();
                            AddFrag(registrationEmailVerification, typeof(RegistrationEmailVerificationFragment).Name);
                            errorViewLayout.Visibility = ViewStates.Gone;
                            WindowManager.SetStatusBarColor(activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.pageBackgroundColor)));
                        }
                        else
                        {
                            // A return code that maps to a label is shown as that label's
                            // site-core text; otherwise the raw returnMessage is shown. Either way
                            // the ssn field is passed to SetETError.
                            if (!string.IsNullOrEmpty(DataDictionary.GetLabelValue(ssnResponse.returnCode)))
                            {
                                SetErrorView(DataDictionary.GetShortSiteCoreDescription(DataDictionary.GetLabelValue(ssnResponse.returnCode)));
                                SetETError(ssn);
                            }
                            else
                            { 
                                SetErrorView(ssnResponse.returnMessage.ToString()); 
                                SetETError(ssn); 
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Shows only the first entry of errorResponse, because the loop breaks after one pass. An
        /// entry that maps to a label is translated; otherwise its own text is shown.
        /// </summary>
        private void ErrorOccurredCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (UserRegistrationViewModel != null)
            {
                var errors = UserRegistrationViewModel.errorResponse;
                if (errors.Count >= 1)
                {
                    foreach (var error in errors)
                    {
                        if (!string.IsNullOrEmpty(DataDictionary.GetLabelValue(error)))
                            SetErrorView(DataDictionary.GetShortSiteCoreDescription(DataDictionary.GetLabelValue(error)));
                        else
                            SetErrorView(error);

                        SetETError(ssn);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Shows the red banner and turns the status bar red. Any progress dialog is dismissed
        /// first, so an error always ends the waiting state.
        /// </summary>
        private void SetErrorView(string errorMessage)
        {
            count = count + 1;

            if (progressBarIndicator != null)
                progressBarIndicator.Dismiss();

            // From the second call on, the banner is forced to Gone so the block below shows it
            // again with the new text. On the first call the text is set only if the banner was
            // already Gone.
            if (count > 1)
                errorViewLayout.Visibility = ViewStates.Gone;

            if (errorViewLayout.Visibility == ViewStates.Gone)
            {
                errorViewLayout.Visibility = ViewStates.Visible;
                WindowManager.SetStatusBarColor(activity, global::Android.Graphics.Color.Red);
                textViewErrorMessage.Text = errorMessage;
                // An empty or null message falls back to the regexception string resource.
                if (string.IsNullOrEmpty(errorMessage))
                    textViewErrorMessage.Text = Resources.GetString(Resource.String.regexception);
            }

            if (errorViewLayout.Visibility == ViewStates.Visible)
            {
                // Tapping the cross hides the banner and restores the page background colour on
                // the status bar.
                errorCross.Click += ((a, b) =>
                {
                    errorViewLayout.Visibility = ViewStates.Gone;
                    WindowManager.SetStatusBarColor(activity, new Color(AndroidX.Core.Content.ContextCompat.GetColor(Activity, Resource.Color.pageBackgroundColor)));
                });
            }
        }

        /// <summary>
        /// Replaces any earlier dialog reference with a new wait dialog, and keeps its progress bar
        /// in controlProgressIndicator.
        /// </summary>
        private void ShowProgressBar()
        {

            progressBarIndicator = null;
            progressBarIndicator = new Dialog(Activity, Resource.Style.WaitDialog);
            progressBarIndicator.SetContentView(Resource.Layout.progressindicator);
            progressBarIndicator.SetCancelable(false);
            controlProgressIndicator = progressBarIndicator.FindViewById<ProgressBar>(Resource.Id.prgrs_control_progress_loader);
            progressBarIndicator.Show();
        }

        /// <summary>
        /// Pops the same back-stack entry as the back arrow, but first sets the status bar to the
        /// primary dark colour.
        /// </summary>
        public void OnBackPressed()
        {
            SetStatusBarColorPrimaryDark();
            HideSoftKeypad();
            FragmentManager.PopBackStackImmediate((typeof(RegistrationVerifyAccountFragment)).Name, 1);
        }
    }

}
