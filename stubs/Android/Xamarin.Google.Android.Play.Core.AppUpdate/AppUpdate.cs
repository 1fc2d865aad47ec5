// Stand-in for Play Core in-app updates: the store never has a newer version of the app.
using global::Android.Content;
using Xamarin.Google.Android.Play.Core.InAppUpdate;

namespace Xamarin.Google.Android.Play.Core.AppUpdate
{
    public interface IAppUpdateManager
    {
    }
}
