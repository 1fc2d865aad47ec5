// Stand-in for the Play in-app review API: the store hands out a review flow and shows nothing when it is launched;
// each launch is recorded in Device.OpenedUrls.
using Android.Gms.Tasks;
using Garmenix.Stubs;

namespace Xamarin.Google.Android.Play.Core.Review
{
    public sealed class ReviewInfo : Java.Lang.Object
    {
    }

    public interface IReviewManager
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(global::Android.App.Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(global::Android.Content.Context context) => new ReviewManager();

        sealed class ReviewManager : IReviewManager
        {
            public Task RequestReviewFlow() => new Task(new ReviewInfo());

            public Task LaunchReviewFlow(global::Android.App.Activity activity, ReviewInfo reviewInfo)
            {
                lock (Device.OpenedUrls) Device.OpenedUrls.Add("in-app review flow on " + activity.GetType().Name);
                return new Task(null);
            }
        }
    }
}
