// Stand-in for the app store's in-app review prompt: the request is recorded and nothing is shown.
namespace Garmenix.Com.Helpers
{
    public class StoreReviewManager
    {
        public static int RequestCount { get; private set; }

        public static StoreReviewManager Init() => new StoreReviewManager();

        public Task RequestReview()
        {
            RequestCount++;
            return Task.CompletedTask;
        }
    }
}
