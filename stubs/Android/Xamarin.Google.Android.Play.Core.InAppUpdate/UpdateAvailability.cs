// Stand-in for Play Core's update availability values.
namespace Xamarin.Google.Android.Play.Core.InAppUpdate
{
    public static class UpdateAvailability
    {
        public const int Unknown = 0;
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
        public const int DeveloperTriggeredUpdateInProgress = 3;
    }
}
