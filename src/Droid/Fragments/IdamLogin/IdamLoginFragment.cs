/*
 * Shows the signed-out landing screen: it fills the labels from the data dictionary and wires
 * buttons to settings, registration, two web pages and login. Login either goes straight to
 * AccountLoginFragment or, when the config value is "yes", first runs a server status check. The
 * check's outcome arrives through ServerStatusViewModel collection events, which are subscribed in
 * OnCreate. A "USERLOGIN" argument makes the view trigger the login click itself and forward the
 * pay and usage flags. When a session is active, a session-expired handler shows a logout alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garmenix.Com.Droid.Fragments.Settings;
using Garmenix.Com.Droid.Fragments.Webview;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ServerStatus;
using Garmenix.Com.ViewModels.ServerStatus;

using Microsoft.AppCenter.Analytics;

namespace Garmenix.Com.Droid.Fragments.IdamLogin;

public class IdamLoginFragment : BaseFragment
{
    /// <summary>
    /// Captured in OnViewCreated and used later by the session-expired dialog.
    /// </summary>
    private Context context;
    /// <summary>
    /// Shared by both status handlers; each new alert replaces the previous reference.
    /// </summary>
    private AlertDialog.Builder dialog;
    private AlertDialog alert;

    public static IdamLoginFragment NewInstance()
    {
        return new IdamLoginFragment { Arguments = new Bundle() };
    }

    private Button loginButtonClick, register, btnWytoSvenergy, btnGarmenixArtcle, buttonSettings;

    private TextView introductionLine1, introductionLine2;

    private RelativeLayout MAIN_VIEWGROUP;

    public ServerStatusViewModel ServerStatus { get; set; }

    /// <summary>
    /// Read from Arguments in OnCreate and cleared after the auto-login. A later OnViewCreated on
    /// the same instance therefore does not log in again.
    /// </summary>
    private string isUserLogin;
    /// <summary>
    /// These two flags are set only on the auto-redirect path; otherwise they stay false when
    /// LoginFlow forwards them.
    /// </summary>
    private bool isPayNotLoggedInFlow;
    private bool isUsageNotLoggedInFlow;
    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // NewInstance always supplies a Bundle, so Arguments is non-null here; the value is null
        // when no "user_login" entry was given.
        isUserLogin = Arguments.GetString("user_login");
        ServerStatus = new ServerStatusViewModel();
        // Subscribing in OnCreate rather than OnViewCreated means recreating the view does not add
        // duplicate handlers.
        ServerStatus.StatusResponse.CollectionChanged += StatusResponse_CollectionChanged;
        ServerStatus.ErrorResponse.CollectionChanged += StatusError_CollectionChanged;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        return inflater.Inflate(Resource.Layout.layout_idam_login, container, false);
    }
    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        loginButtonClick = view.FindViewById<Button>(Resource.Id.btnLogin);

        buttonSettings = view.FindViewById<Button>(Resource.Id.va_login_button_settings);

        introductionLine1 = view.FindViewById<TextView>(Resource.Id.txtIdamLine1);

        introductionLine2 = view.FindViewById<TextView>(Resource.Id.txtIdamLine2);

        MAIN_VIEWGROUP = view.FindViewById<RelativeLayout>(Resource.Id.idam_login_main_mview);
        btnWytoSvenergy = view.FindViewById<Button>(Resource.Id.wysToSave);
        btnGarmenixArtcle = view.FindViewById<Button>(Resource.Id.garmeNixArticles);
        register = view.FindViewById<Button>(Resource.Id.register);



        context = Context;
       
        LoadSitecoreLabels();

        // Only the exact string "USERLOGIN" triggers the auto-redirect. The handler is called
        // directly, so the online check and status check still apply.
        if (isUserLogin == "USERLOGIN")
        {
            Analytics.TrackEvent("Home",
            new Dictionary<string, string> { { "Login", "Auto-Redirection" } });
            isUserLogin = "";
            isPayNotLoggedInFlow = Arguments.GetBoolean("PayNotLoggedIn", false);
            isUsageNotLoggedInFlow = Arguments.GetBoolean("UsageNotLoggedIn", false);
            ButtonLogin_Click(new Object(), new EventArgs());
        }



        loginButtonClick.Click += ButtonLogin_Click;

        buttonSettings.Click += (a, b) =>
        {
            AddFrag(SettingsFragment.NewInstance(), typeof(SettingsFragment).Name);
        };

       
        register.Click += (a, b) =>
        {
            Analytics.TrackEvent("Home",
                new Dictionary<string, string> { { "Register", "Click" } });
            if (IsOnline(Activity))
            {
                AddFrag(RegistrationAuthenticateUserFragment.NewInstance(), typeof(IdamLoginFragment).Name);
            }
            else
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_VIEWGROUP);
            }
        };

        btnWytoSvenergy.Click += (a, b) =>
        {
            if (!IsOnline(Activity))
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_VIEWGROUP);
                return;
            }
            LoadWebUrl fragNews = LoadWebUrl.NewInstance();
            // The two web buttons differ only in ShowPage: 1 here and 0 for the articles button.
            fragNews.ShowPage = 1;
            AddFrag(fragNews, typeof(LoadWebUrl).Name);
        };

        btnGarmenixArtcle.Click += (a, b) =>
        {
            if (!IsOnline(Activity))
            {
                ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_VIEWGROUP);
                return;
            }
            LoadWebUrl fragNews = LoadWebUrl.NewInstance();
            fragNews.ShowPage = 0;
            AddFrag(fragNews, typeof(LoadWebUrl).Name);
        };

        // Subscribes only if a session is already active when the view is built.
        if (Session.IsSessionActive)
        {
            SessionManagement.Instance.OnSessionExpired += HandleSessionExpired;
        }
    }

    /// <summary>
    /// Only the first status item is read. An empty collection, for example after a clear, is
    /// ignored and the loader stays up.
    /// </summary>
    private void StatusResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (ServerStatus.StatusResponse.Count != 0)
        {
            //hide loader
            DismissDialog();
            ServerStatusResponse? res = ServerStatus.StatusResponse[0];
            if (null != res && res.Enabled)
            {
                // Casts the host to SplashActivity. When IsTransactionSafe is false, an enabled
                // server leads to no navigation, with the loader already dismissed.
                if (((SplashActivity)Activity).IsTransactionSafe)
                    LoginFlow();
            }
            else //Server offline message handling
            {
                // A null or disabled status shows a non-cancellable alert with the 500/503
                // message.
                dialog = new AlertDialog.Builder(Activity);
                alert = dialog.Create();
                alert.SetTitle("Alert");
                alert.SetMessage(Constants.ErrorCodes.errorFor500And503);
                alert.SetCanceledOnTouchOutside(false);
                alert.SetButton("Ok", (c, ev) => { alert.Dismiss(); });
                alert.Show();
            }
        }
    }

    private void StatusError_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // The error text equal to the 500/503 constant is shown as is; any other error gets the
        // generic text.
        string message = string.Empty;
        if (ServerStatus == null)
        {
            DismissDialog();
            return;
        }
        if (ServerStatus.ErrorResponse != null && ServerStatus.ErrorResponse.Count != 0)
        {
            DismissDialog();
            if (ServerStatus.ErrorResponse[0] == Constants.ErrorCodes.errorFor500And503)
            {
                message = Constants.ErrorCodes.errorFor500And503;
            }
            else
            {
                message = "Unexpected Error, Please login later";
            }

            // These early returns happen after the loader is dismissed, so the user just sees the
            // loader disappear.
            if (Activity == null)
            {
                return;
            }
            dialog = new AlertDialog.Builder(Activity);
            if (dialog == null)
            {
                return;
            }
            alert = dialog.Create();
            if (alert == null)
            {
                return;
            }
            alert.SetTitle("Alert");
            alert.SetMessage(message);
            alert.SetCanceledOnTouchOutside(false);
            alert.SetButton("Ok", (c, ev) => { alert.Dismiss(); });
            alert.Show();
        }
    }

    /// <summary>
    /// The online check comes first and gates everything, including analytics.
    /// Session.IsManualLogin is set before branching.
    /// </summary>
    private void ButtonLogin_Click(object sender, EventArgs e)
    {
        if (!IsOnline(Activity))
        {
            ShowErrorView(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), MAIN_VIEWGROUP);
            return;
        }
        Analytics.TrackEvent("Home",
        new Dictionary<string, string> { { "Login", "Click" } });
        Session.IsManualLogin = true;
        // Case-sensitive: only "yes" enables the status check, and its result continues in
        // StatusResponse_CollectionChanged or StatusError_CollectionChanged.
        if (Constants.Config.APIMStatusCheckRequired.Equals("yes"))
        {
            Analytics.TrackEvent("Home",
            new Dictionary<string, string> { { "StatusCheck", "Enabled" } });
            ShowLoading(Activity);
            ServerStatus.GetServerStatusCommand.Execute(ServerStatus);
        }
        else
        {
            Analytics.TrackEvent("Home",
            new Dictionary<string, string> { { "StatusCheck", "Disabled" } });
            LoginFlow();
        }
    }

    /// <summary>
    /// Uses the context captured in OnViewCreated. The "ok" button has an empty handler, so
    /// pressing it only closes the dialog.
    /// </summary>
    void HandleSessionExpired(object sender, EventArgs e)
    {

        var alert = new AlertDialog.Builder(context);
        alert.SetTitle("Unexpected Error, Please login later");
        alert.SetMessage(
            "You were logged out to protect your information. \n\n Please log back in to access your account.");
        alert.SetPositiveButton("ok", (senderAlert, args) =>
        {

        });
        alert.Create().Show();
    }


    private void LoadSitecoreLabels()
    {
        introductionLine1.Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_GETMOST");
        introductionLine2.Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_SIGNINCR");
        btnWytoSvenergy.Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_WAYSTOSAV");
        btnGarmenixArtcle.Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_APSARTICLE");
        buttonSettings.Text = DataDictionary.GetShortSiteCoreDescription("PHP_LBL_SETTINGS");
        loginButtonClick.Text = DataDictionary.GetShortSiteCoreDescription("LGN_LBL_LOGIN");
        register.Text = DataDictionary.GetShortSiteCoreDescription("REG_LBL_REG");
    }

    /// <summary>
    /// The pay and usage flags travel to AccountLoginFragment through a new Bundle. Any exception
    /// during navigation is swallowed, leaving this screen showing without a message.
    /// </summary>
    private void LoginFlow()
    {     
        Analytics.TrackEvent("Home",
        new Dictionary<string, string> { { "Login", "Navigating" } });
        try
        {

            Bundle bundle = new Bundle();
            bundle.PutBoolean("PayNotLoggedIn", isPayNotLoggedInFlow);
            bundle.PutBoolean("UsageNotLoggedIn", isUsageNotLoggedInFlow);

            AccountLoginFragment frag = AccountLoginFragment.NewInstance();
            frag.Arguments = bundle;
            ReplaceFrag(frag, "");
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Extends the session only while it is active; otherwise it does nothing.
    /// </summary>
    public virtual void OnUserInteraction()
    {
        if (Session.IsSessionActive)
        {
            SessionManagement.Instance.ExtendSession();
        }
    }

    public virtual void OnBackPressed()
    {

    }

    

}
