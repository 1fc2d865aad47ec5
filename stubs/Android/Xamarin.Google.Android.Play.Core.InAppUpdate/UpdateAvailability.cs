// Stand-in for Play Core's update availability values.
namespace Xamarin.Google.Android.Play.Core.InAppUpdate
{
    public static class UpdateAvailability
    {
    }
}
