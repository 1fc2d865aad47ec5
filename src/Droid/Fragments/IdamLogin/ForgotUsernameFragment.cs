/*
 * Lets the user request their username by email: validates the entered address, sends it through
 * ForgetUsernameViewModel and, on a response, replaces this screen with a confirmation fragment.
 * OnViewCreated fills the labels and wires the buttons. Submit checks connectivity, then whether
 * the field is empty, then whether the address is valid. Only then does the service call run: it
 * shows a loader, fills the shared request object, attaches the result and error handlers and
 * executes the command. Results and errors arrive as change events on the view model's two
 * observable collections rather than as return values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;

using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ForgetUsername;

using Garmenix.Com.ViewModels;

using Google.Android.Material.TextField;

using Microsoft.Maui.Networking;


namespace Garmenix.Com.Droid.Fragments.IdamLogin;

public class ForgotUsernameFragment : BaseFragment, IOnBackPressed
{
    private GBLineClearableInputEditText userEmail;
    private TextInputLayout email;
    private LinearLayout errorViewLayout;
    private Button submitBtn;
    private TextView tvErrorMessage;
    private TextView emailText;
    public ImageView navigateBack;

    private RelativeLayout rootViewVerifyEmailID;

    /// <summary>
    /// One request object serves every submit from this fragment; each call overwrites its EmailID
    /// before the command runs.
    /// </summary>
    private ForgetUsernameRequestVo forgetUsernameRequestVo = new ForgetUsernameRequestVo();

    /// <summary>
    /// Becomes the confirmation fragment's Arguments and carries the entered address under the
    /// "USER_EMAILID" key.
    /// </summary>
    public Bundle usernameConfirmation = new Bundle();
    public static ForgotUsernameFragment NewInstance()
    {
        return new ForgotUsernameFragment { Arguments = new Bundle() };
    }

    public ForgetUsernameViewModel ForgetUsernameViewModel { get; set; }
 
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.fragment_forgotusername, container, false);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var titleTv = view.FindViewById<TextView>(Resource.Id.tv_fragment_title);
        titleTv.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_FRGUSRNM");

        navigateBack = view.FindViewById<ImageView>(Resource.Id.imageview_navigateBack);
        navigateBack.Click += NavigateBackCurrentFrag_Click;

        // A fresh view model is created each time the view is built, so the handlers attached in
        // ServiceResponse belong to this instance only.
        ForgetUsernameViewModel = new ForgetUsernameViewModel();

        rootViewVerifyEmailID = view.FindViewById<RelativeLayout>(Resource.Id.mainview);
        errorViewLayout = view.FindViewById<LinearLayout>(Resource.Id.errorViewLayouts);
        tvErrorMessage = view.FindViewById<TextView>(Resource.Id.txtErrorView);

        userEmail = (GBLineClearableInputEditText)view.FindViewById(Resource.Id.et_mail);
        email = view.FindViewById<TextInputLayout>(Resource.Id.userNameLayout);

        emailText = view.FindViewById<TextView>(Resource.Id.tv_enterEMail);
        

        submitBtn = (Button)view.FindViewById(Resource.Id.btn_continue);

        // The instruction joins two dictionary labels with ". ", which gives "<verify label>.
        // <enter email label>".
        emailText.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_VERIFYID") + ". " +
               DataDictionary.GetShortSiteCoreDescription("FUN_LBL_ENTREMAIL");

        email.Hint = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_EMAILID");
        submitBtn.Text = DataDictionary.GetShortSiteCoreDescription("FUN_LBL_SUBMIT");

        submitBtn.Click += ButtonSubmit_Click;
    }

    public override void OnPause()
    {
        base.OnPause();
        // Clears any error banner when the fragment pauses, so a message from an earlier attempt
        // is gone when the user comes back.
        HideErrorView();
    }

    private void OnEnterUserMail(object sender, TextChangedEventArgs e)
    {
        if (TextUtils.IsEmpty(userEmail.Text))
        {
            submitBtn.Enabled = false;
        }
        else
        {
            submitBtn.Enabled = true;
        }
    }

    /// <summary>
    /// Checks run in a fixed order and each failure stops the submit. For example, "abc" passes the
    /// empty check but fails validation and gets FUN_ERR_EMAIL02.
    /// </summary>
    void ButtonSubmit_Click(object sender, EventArgs e)
    {
        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
        {
            // An empty field shows FUN_ERR_EMAIL01 and marks the field, without calling the
            // validators.
            if (userEmail.Text.ToString().Length <= 0)
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FUN_ERR_EMAIL01"), rootViewVerifyEmailID);
                SetETError(userEmail);
                return;
            }


            // Both validators must accept the text before the request is sent.
            if (Validator.IsValidString(userEmail.Text.ToString()) && Validator.isValidEmail(userEmail.Text.ToString()))
            {

                ServiceToGetVerificationEmailId(emailID: userEmail.Text.ToString());

            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("FUN_ERR_EMAIL02"), rootViewVerifyEmailID);
                SetETError(userEmail);
                return;
            }

        }
        else
        {
            // With no internet only the banner is shown, and the field is not marked as an error.
            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), rootViewVerifyEmailID);
        }

    }


    private void ServiceToGetVerificationEmailId(string emailID)
    {
        // The loader goes up first and is dismissed in the result handler once a response item
        // arrives.
        ShowLoading(Activity);
        forgetUsernameRequestVo.EmailID = emailID;

        // The result and error handlers are attached here, before the command is executed; each is
        // removed first, so only one of each stays attached.
        ServiceResponse();

        ForgetUsernameViewModel.SendUsernameToEmailIDCommand.Execute(forgetUsernameRequestVo);
    }

    private void ServiceResponse()
    {
        // Each block catches and logs its own exception, so a failure while wiring the result
        // handler still lets the error handler be wired.
        try
        {
            ForgetUsernameViewModel.forgetUsernameResponse.CollectionChanged -= ForgetUsernameCollectionChanged;
            ForgetUsernameViewModel.forgetUsernameResponse.CollectionChanged += ForgetUsernameCollectionChanged;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        try
        {
            ForgetUsernameViewModel.errorResponse.CollectionChanged -= ErrorOccurredCollectionChanged;
            ForgetUsernameViewModel.errorResponse.CollectionChanged += ErrorOccurredCollectionChanged;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// Runs for any change to the response collection. The navigation runs once for each item
    /// present, and none runs when the collection is empty.
    /// </summary>
    void ForgetUsernameCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs args)
    {
        if (ForgetUsernameViewModel != null)
        {
            ObservableCollection<ForgetUsernameResponseVo> FogotUsernameResponse;
            FogotUsernameResponse = ForgetUsernameViewModel.forgetUsernameResponse;

            if (FogotUsernameResponse != null)
            {
                foreach (ForgetUsernameResponseVo vo in FogotUsernameResponse)
                {
                    DismissDialog();
                    FragmentManager.BeginTransaction();
                    ForgetUsernameConfirmationFragment forgotConfirm = new ForgetUsernameConfirmationFragment();

                    // The email is read from the input field when the response arrives, not from
                    // the request object.
                    usernameConfirmation.PutString("USER_EMAILID", userEmail.Text.ToString());

                    forgotConfirm.Arguments = usernameConfirmation;
                    ReplaceFrag(forgotConfirm);

                }
            }
        }
    }

    /// <summary>
    /// Shows only the first message because the loop returns after one pass. A change that leaves
    /// the collection empty shows nothing.
    /// </summary>
    void ErrorOccurredCollectionChanged(object sender,
        NotifyCollectionChangedEventArgs args)
    {
        if (ForgetUsernameViewModel != null)
        {
            ObservableCollection<string> errorMsg = ForgetUsernameViewModel.errorResponse;
            if (errorMsg.Count >= 1)
            {
                foreach (string msg in errorMsg)
                {
                    ShowErrorView(msg, rootViewVerifyEmailID);
                    return;
                }
            }
        }
    }

    private void NavigateBackCurrentFrag_Click(object sender, EventArgs e)
    {
        HideSoftKeypad();
        FragmentManager.PopBackStack();

    }

    /// <summary>
    /// System back does the same as the arrow button and also resets the status bar colour.
    /// </summary>
    public void OnBackPressed()
    {

        SetStatusBarColorPrimaryDark();
        HideSoftKeypad();
        FragmentManager.PopBackStack();
    }


}
