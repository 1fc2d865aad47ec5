/*
 * Runs the post-biometric login step that BiometricAutoLoginAuthActivity starts after a successful
 * prompt. It creates a login view model, subscribes to four of its observable collections, shows a
 * progress indicator and runs the view model's load command on a background task. Each handler
 * moves to the UI thread, dismisses the progress indicator once its collection holds entries, and
 * then either shows an alert or continues. When user details arrive and the session is active, it
 * starts a data dictionary load, opens the home page and starts the auto log-off session. The
 * dictionary result is written to a JSON file and the dictionary version token is stored.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Garmenix.Com.Droid.Activities.Home;
using Garmenix.Com.Droid.Helpers;
using Garmenix.Com.Droid.Util;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models;
using Garmenix.Com.ViewModels;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;

namespace Garmenix.Com.Droid.Activities.BiometricAuthentication
{
    [Activity(Label = "BiometricTempLoadingActivity")]
    public class BiometricTempLoadingActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Static, so each OnCreate replaces the instance that every handler reads; the handlers
        /// look up collections through this field, not through the event sender.
        /// </summary>
        static IdamLoginViewModel loginVm;
        /// <summary>
        /// Set only when user details arrive with an active session;
        /// DataDictionaryResponses_CollectionChanged reads both of its collections through this
        /// field.
        /// </summary>
        static DataDictionaryViewModel dictionaryVm;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            loginVm = new IdamLoginViewModel();
            // All four handlers are attached before the load starts on the background task, so a
            // change raised by the command cannot come before its handler exists.
            loginVm.RetrieveTokenErrorResponse.CollectionChanged += RetrieveTokenErrorResponse_CollectionChanged;
            loginVm.ServerStatusErrorResponse.CollectionChanged += ServerStatusErrorResponse_CollectionChanged;
            loginVm.UserDetailsResponse.CollectionChanged += UserDetailsResponse_CollectionChanged;
            loginVm.UserDetailsErrorResponse.CollectionChanged += UserDetailsErrorResponse_CollectionChanged;
            // Each handler dismisses this indicator only when its own collection is non-empty.
            ProgressBarUtil.getInstance().showProgress(this);

            // Task.Run keeps the command off the UI thread; the collection events may then come
            // from a background thread, which is why every handler wraps its work in
            // RunOnUiThread.
            Task.Run(() =>
            {
                LoadTokenAndUserDetails();

            });

        }

        /*get access token and user details*/
        private void LoadTokenAndUserDetails()
        {
            // The view model passes itself as the command parameter.
            loginVm.LoadIdamCommand.Execute(loginVm);
        }
        private void RetrieveTokenErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                // A change that leaves the collection empty, such as a clear, shows nothing and
                // keeps the progress indicator on screen.
                if (loginVm.RetrieveTokenErrorResponse != null && loginVm.RetrieveTokenErrorResponse.Count > 0)

                {
                    ProgressBarUtil.getInstance().dismissProgress();
                    /*here not handling forcelogout kind of error messages since this is dummy class and alert will come and redirect to splash again
                    in catch block*/
                    if (loginVm.RetrieveTokenErrorResponse[0] == "Unauthorized. Access token is missing or invalid." || loginVm.RetrieveTokenErrorResponse[0] == "login_expired") //Assumption: 401 is Unauthorized
                    {
                        // For an unauthorized or expired login, the stored login option, the
                        // GARMENIX entry and the biometric flag are removed before the alert is
                        // shown.
                        Microsoft.Maui.Storage.SecureStorage.Remove("LOGIN_OPTION_SECURE_KEY");
                        Microsoft.Maui.Storage.SecureStorage.Remove("GARMENIX");
                        Microsoft.Maui.Storage.SecureStorage.Remove("is_bimoteric_done");
                        CommonViewControls.ShowAlert(this,DataDictionary.GetShortSiteCoreDescription("LGN_EXPRD_ERR_ANDROID"));
                        return;
                    }

                    // The first error entry is compared with the shared constant, and that same
                    // constant is the text the alert shows.
                    if (loginVm.RetrieveTokenErrorResponse[0] == Constants.ErrorCodes.errorFor500And503)
                    {
                        CommonViewControls.ShowAlert(this, Constants.ErrorCodes.errorFor500And503);
                        return;
                    }
                    if (loginVm.RetrieveTokenErrorResponse[0] == "No internet connection\n Please check your connection to use GARMENIX app")
                    {
                        CommonViewControls.ShowAlert(this, "No internet connection\n Please check your connection to use GARMENIX app");
                        return;
                    }

                    // Any first entry not matched above falls through to this generic alert.
                    CommonViewControls.ShowAlert(this, "Unexpected Error, Please login later");
                }
            });

        }

        private void ServerStatusErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (loginVm.ServerStatusErrorResponse != null && loginVm.ServerStatusErrorResponse.Count > 0)
                {
                    ProgressBarUtil.getInstance().dismissProgress();    //when api is for Retrieval of access token/user-details fails(IDAM) and support flag from sitecore is not 'true'
                    CommonViewControls.ShowAlert(this, "Server status check failed!");
                }
            });

        }

        private void UserDetailsResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                // An empty or null response returns without dismissing the progress indicator.
                if (loginVm.UserDetailsResponse == null || loginVm.UserDetailsResponse.Count == 0)
                    return;

                ProgressBarUtil.getInstance().dismissProgress();

                // If the session is not active, the indicator is dismissed but nothing navigates,
                // so the user stays on this screen.
                if (Session.IsSessionActive)
                {

                    dictionaryVm = new DataDictionaryViewModel();
                    dictionaryVm.DataDictionaryResponses.CollectionChanged += DataDictionaryResponses_CollectionChanged;
                    // The command runs with a null parameter, and the home page is started at once
                    // without waiting; dictionary results arrive later through
                    // DataDictionaryResponses_CollectionChanged.
                    dictionaryVm.DataDictionaryCommand.Execute(null);
                    StartActivity(new Intent(this, typeof(HomePageDummyActivity)));

                    AutoLogOffHelper logOffHelper = new AutoLogOffHelper();
                    // Auto log-off tracking starts only after the home activity has been
                    // requested.
                    logOffHelper.SessionInitiate();
                }
            });
        }

        private void UserDetailsErrorResponse_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                if (loginVm.UserDetailsErrorResponse != null && loginVm.UserDetailsErrorResponse.Count > 0)
                {
                    ProgressBarUtil.getInstance().dismissProgress();
                    // Only the "AccessTokenMissing" code gets its own message; every other first
                    // entry shows the generic user-details failure.
                    if (loginVm.UserDetailsErrorResponse[0] == "AccessTokenMissing")
                    {
                        CommonViewControls.ShowAlert(this, "Access token is missing");
                        return;
                    }
                    else
                        CommonViewControls.ShowAlert(this, "Failed to load user details, please login later.");
                }
            });
        }

        /// <summary>
        /// Reads the success and error collections from dictionaryVm whichever one raised the
        /// event, so the same checks run on every change to DataDictionaryResponses.
        /// </summary>
        private async void DataDictionaryResponses_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<List<LabelData>> response = dictionaryVm.DataDictionaryResponses;
            ObservableCollection<string> errResponse = dictionaryVm.errorResponse;

            //on failure
            if (errResponse.Count >= 1)
            {
                // The return inside the loop means only the first error is logged and the method
                // exits, so no response data is written while any error entry exists.
                foreach (var error in errResponse)
                {
                    Console.WriteLine(error);
                    return;
                }
            }

            // on success
            if (response != null && response.Count >= 1)
            {
                foreach (var data in response)
                {
                    try
                    {
                        // Every list writes to the same path, so with two lists the file ends up
                        // holding the second list's JSON.
                        string filePath = Path.Combine(Utils.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "DataDictionaryResponse.json");
                        if (data != null)
                        {
                            string json = JsonConvert.SerializeObject(data);
                            Utils.writeJson(filePath, json);
                            var content = Utils.readJson(filePath); //just reading the json content written
                            // Awaited inside the loop, so lists are written and the version token
                            // stored one after another, in collection order.
                            await Session.SetSitecoreVersionTokenValue(DataDictionary.GetShortSiteCoreDescription("CtDictionaryVersion"));
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failure on one list is logged, and the loop goes on with the next
                        // list.
                        Console.WriteLine(ex);
                    }

                }
            }

        }


    }
}
