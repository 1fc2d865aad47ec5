using Android.Gms.Extensions;
using Plugin.CurrentActivity;
using Xamarin.Google.Android.Play.Core.Review;

namespace Garmenix.Com.Helpers
{
    /// <summary>The app store's in-app review prompt, through the Play in-app review API.</summary>
    public class StoreReviewManager
    {
        public static StoreReviewManager Init() => new StoreReviewManager();

        /// <summary>Asks the store for a review flow and launches it on the current activity.</summary>
        public async Task RequestReview()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var manager = ReviewManagerFactory.Create(activity);
            var reviewInfo = await manager.RequestReviewFlow().AsAsync<ReviewInfo>();
            manager.LaunchReviewFlow(activity, reviewInfo);
        }
    }
}
