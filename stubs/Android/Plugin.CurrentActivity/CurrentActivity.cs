// Stand-in for Plugin.CurrentActivity: the activity the app last reported (falls back to the one on top).
using Garmenix.Stubs;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        global::Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            global::Android.App.Activity activity;

            public global::Android.App.Activity Activity
            {
                get => activity != null && !activity.IsFinishing ? activity : Device.CurrentActivity ?? activity;
                set => activity = value;
            }
        }
    }
}
