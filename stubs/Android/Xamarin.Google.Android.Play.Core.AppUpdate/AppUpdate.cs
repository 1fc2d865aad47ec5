// Stand-in for Play Core in-app updates: the store never has a newer version of the app.
using global::Android.Content;
using Xamarin.Google.Android.Play.Core.InAppUpdate;

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    public class AppUpdateInfo : Java.Lang.Object
    {
        internal AppUpdateInfo() { }
        public int UpdateAvailability() => Xamarin.Google.Android.Play.Core.InAppUpdate.UpdateAvailability.UpdateNotAvailable;
    }

    public interface IAppUpdateManager
    {
        AppUpdateInfo AppUpdateInfo { get; }
    }

    public static class AppUpdateManagerFactory
    {
        public static IAppUpdateManager Create(Context context) => new NoUpdateManager();

        sealed class NoUpdateManager : IAppUpdateManager
        {
            public AppUpdateInfo AppUpdateInfo { get; } = new AppUpdateInfo();
        }
    }
}
