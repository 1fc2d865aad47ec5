/*
 * Android process entry point. At startup it pins the culture to en-US, fills the shared
 * AppSettings values, reads one manifest flag, initializes configuration and the app, and starts
 * App Center crash and analytics reporting. It also acts as its own activity-lifecycle listener.
 * That listener keeps the cross-platform current-activity reference pointed at the latest created,
 * started or resumed activity, and counts started activities to report whether the app is in the
 * foreground.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Garmenix.Com.Droid.Util;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Garmenix.Com.Droid.Configuration;
using Garmenix.Com.Helpers.Configuration;
using HelpersConstants = Garmenix.Com.Helpers.Constants;
using System;
using System.Globalization;

namespace Garmenix.Com.Droid
{
    // Registered as the process Application and as the lifecycle listener for every activity it
    // hosts.
    [Application]
#pragma warning disable CS8765 // Nullability of type of parameter 'handle' of 'MainApplication.MainApplication(nint, JniHandleOwnership)' doesn't match overridden member 'Application.Application(IntPtr, JniHandleOwnership)' (possibly because of nullability attributes).
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
#pragma warning restore CS8765 // Nullability of type of parameter 'handle' of 'MainApplication.MainApplication(nint, JniHandleOwnership)' doesn't match overridden member 'Application.Application(IntPtr, JniHandleOwnership)' (possibly because of nullability attributes).
    {
        Util.Validator ObjValidator = new Util.Validator();
        /// <summary>
        /// The (IntPtr, JniHandleOwnership) constructor lets the runtime wrap the Java-side
        /// Application object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
        }

        public override void StartActivity(Intent intent)
        {
            // On API 24 and above, every intent started through the application context loses
            // GrantReadUriPermission before it is passed on. Below 24 the flag is left untouched.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 24)//nougat
            {
                intent.RemoveFlags(ActivityFlags.GrantReadUriPermission);
            }

            base.StartActivity(intent);
        }
        public override void OnCreate()
        {
            // Registering the callbacks here, before any activity exists, means the first
            // activity's OnActivityCreated and OnActivityStarted are already seen by the counter.
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);
            // Fixing en-US for new threads and the current thread makes number and date formatting
            // and parsing independent of the device locale.
            var culture = new CultureInfo("en-US");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;

            // Must run before AppCenter.Start below, which reads SecretKeyAndroid assigned inside
            // it.
            InitializeAppSettings();
            // A missing or unreadable manifest entry yields an empty string, which is stored as
            // "no".
            HelpersConstants.Config.APIMStatusCheckRequired   = string.IsNullOrEmpty(ObjValidator.fetchDataFromManifest("APIMStatusCheckRequired")) ? "no" : ObjValidator.fetchDataFromManifest("APIMStatusCheckRequired");
            // The factory is given a lambda returning this Application, so configuration streams
            // are opened with the application context.
            ConfigurationManager.Initialize(new AndroidConfigurationStreamProviderFactory(() => this));
            App.Initialize();
            AppCenter.Start(global::Garmenix.Com.Helpers.AppSettings.SecretKeyAndroid, typeof(Analytics), typeof(Crashes));
            // AlwaysSend lets crash reports go out without asking the user each time.
            Crashes.NotifyUserConfirmation(UserConfirmation.AlwaysSend);
            // Not awaited: OnCreate returns while the crash checks are still pending.
            AppCenterConfigAsync(); 
        }

        /// <summary>
        /// Sets the shared AppSettings values in a fixed order. The two URL settings built further
        /// down read SitecoreBaseURL, so they have to stay after its assignment.
        /// </summary>
        private void InitializeAppSettings()
        {            
            global::Garmenix.Com.Helpers.AppSettings.Environment = "prod";
            global::Garmenix.Com.Helpers.AppSettings.ApiBaseUrl = "https://mobi.utility.example/";
            global::Garmenix.Com.Helpers.AppSettings.SitecoreBaseURL = "https://www.utility.example/";
            global::Garmenix.Com.Helpers.AppSettings.SubscriptionKey = "YOUR_SUBSCRIPTION_KEY";
            global::Garmenix.Com.Helpers.AppSettings.IdamBaseUrl = "https://login.utility.example";
            global::Garmenix.Com.Helpers.AppSettings.TenantUrl = "utilitytenant.onmicrosoft.example";
            global::Garmenix.Com.Helpers.AppSettings.ClientID = "YOUR_CLIENT_ID";
            global::Garmenix.Com.Helpers.AppSettings.RedirectUrl = "com.example.consumerapp://login";

            global::Garmenix.Com.Helpers.AppSettings.SecretKeyAndroid = "YOUR_APPCENTER_ANDROID_SECRET";
            global::Garmenix.Com.Helpers.AppSettings.SecretKeyiOS = "YOUR_APPCENTER_IOS_SECRET";

            global::Garmenix.Com.Helpers.AppSettings.ApiStatusCheckUrl = "https://status-primary.example/";
            global::Garmenix.Com.Helpers.AppSettings.StatusCheckDRUrl = "https://status-dr.example/";
            global::Garmenix.Com.Helpers.AppSettings.StatusCheckApiCode = "YOUR_STATUS_CHECK_API_CODE";
            global::Garmenix.Com.Helpers.AppSettings.XFunctionKey = "YOUR_FUNCTION_KEY";
            global::Garmenix.Com.Helpers.AppSettings.XDRFunctionKey = "YOUR_DR_FUNCTION_KEY";
            global::Garmenix.Com.Helpers.AppSettings.DRStatusCheckApiCode = "YOUR_DR_STATUS_CHECK_API_CODE";
            global::Garmenix.Com.Helpers.AppSettings.CSSUser = "MOBAPP";
            // Both derived URLs are the site base plus a path, the second with its spaces written
            // as %20.
            global::Garmenix.Com.Helpers.AppSettings.GarmenixArticleUrl = $"{(global::Garmenix.Com.Helpers.AppSettings.SitecoreBaseURL)}articlelist";
            global::Garmenix.Com.Helpers.AppSettings.WaysToSaveEnergyUrl = $"{(global::Garmenix.Com.Helpers.AppSettings.SitecoreBaseURL)}ways%20to%20save%20energy";
            // Environment was assigned "prod" a few lines above, so the first branch is the one
            // taken.
            if (global::Garmenix.Com.Helpers.AppSettings.Environment == "prod" || global::Garmenix.Com.Helpers.AppSettings.Environment == "preprod")
            {
                global::Garmenix.Com.Helpers.AppSettings.PublicKey = "-----BEGIN PUBLIC KEY-----\r\nMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAvUtwor1o2KAQcxZT5veI\r\nW2iyvdIRXC1oUNNDMHmSdCAlGxFsuyIVlGGNG6FqhQcCd6sYmyL6GwZPSNbrkvYO\r\nEYePhDrarf2O7PauJDbbCosAEZLqJGv2RqBCcbRNDxfbxP3Fl8tHf2CILivDpYO1\r\naiFYYYADGEFoKd6wOwBSeTKr+L5DFnQXkAdu/6qRiq1Olq2VJPaWmZpw1UmfkKQ0\r\n7pZCGHPOXA8+vPFX0OlJy0V3Pe0fXI8yvMZxCUCnq1zl6M+ZfMJQPTh+KUbojD6d\r\nEeAyiZMbR9bPwe66yEFYHe9P1nNxXBEZwWOdeUMtXppG5CWOu2YTgvpTLfrKdsbT\r\nNwIDAQAB\r\n-----END PUBLIC KEY-----";
            }
            else
            {
                global::Garmenix.Com.Helpers.AppSettings.PublicKey = "-----BEGIN PUBLIC KEY----- MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAz0k8KiQTjkN7LiksiFyF YjfBZwKW2nTTBjyNkj9vm2tI+WOd0Q4iJGaVQRxQrc1uUd41qAJcttwiJUrsw54w GJFcVvisK5Sl9ONym3b1u9aoah+NcGpzIVoXdXyhu3HyPYp/YDB2uLojJhIR+2mO CFJE3qVeeY+AR7/IhieIwrO/XrV3ctprfCMFWGUy2Tk2/6Z9/PaEWB4U2wy0dOiq RaATPKzV8FqrwoNlijZi0mVXEjO9FfZV0zuPUqte6QQR9wPPSQfm1CH1Mr5R3GUS 9Nqzrfe/kjhu1NEhgpdNCwwhmvMLkjLITBSnfDqmsCQuKP2Us0Jra6oMRoECq/9g vQIDAQAB -----END PUBLIC KEY-----";
            }
            
        }

        /// <summary>
        /// Incremented in OnActivityStarted and decremented in OnActivityStopped. For example, A
        /// started (1), B started (2), A stopped (1) still counts as foreground.
        /// </summary>
        private int numRunningActivities = 0;
        public bool IsAppOnForeground()
        {
            return numRunningActivities > 0;
        }

        private async void AppCenterConfigAsync()
        {                   
            // Both checks must pass: a crash in the previous session and crash reporting currently
            // enabled.
            var didAppCrash = await Crashes.HasCrashedInLastSessionAsync();
            var isEnableCrash = await Crashes.IsEnabledAsync();
            if (didAppCrash && isEnableCrash)
            {
                // The fetched report is not kept. The callback set next accepts every error report
                // for processing.
                await Crashes.GetLastSessionCrashReportAsync();
                Crashes.ShouldProcessErrorReport = (ErrorReport report) =>
                {
                    return true;
                };
            }   
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Detaches the lifecycle listener registered in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity? activity, Bundle? savedInstanceState)
        {
            // The created, started and resumed callbacks all overwrite the shared current
            // activity, so it follows whichever of these events fired last.
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity? activity)
        {
         
        }

        public void OnActivityPaused(Activity? activity)
        {
           
        }

        public void OnActivityResumed(Activity? activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity? activity, Bundle? outState)
        {
           
        }

        public void OnActivityStarted(Activity? activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
            numRunningActivities++;
        }

        public void OnActivityStopped(Activity? activity)
        {
            // Stopped is the only callback that lowers the counter. The paused and destroyed
            // callbacks leave it unchanged.
            numRunningActivities--;
        }
    }
}
