// Stand-in for Android's activity manager: the activity stack and the intents that leave the app.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Garmenix.Stubs
{
    static class Host
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Top => stack.Count > 0 ? stack[^1] : null;

        public static void StartActivity(Context from, Intent intent, Android.OS.Bundle options)
        {
            if (intent.ComponentType != null)
            {
                Device.Post(() => Launch(intent));
                return;
            }
            var target = intent.Data?.ToString();
            if (string.IsNullOrEmpty(target))
                target = intent.Action + (intent.Categories.Count > 0 ? " " + string.Join(",", intent.Categories) : "");
            lock (Device.OpenedUrls) Device.OpenedUrls.Add(target);
        }

        static void Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, true);
            activity.Attach(intent);
            // Both flags destroy every activity on the stack here. On Android, ClearTop closes
            // only the activities above an existing instance of the target, and ClearTask takes
            // effect only together with NewTask.
            if (intent.Flags.HasFlag(ActivityFlags.ClearTask) || intent.Flags.HasFlag(ActivityFlags.ClearTop))
                foreach (var old in stack.ToList()) { old.PerformStopIfNeeded(); old.PerformDestroy(); stack.Remove(old); }
            var previous = Top;
            previous?.PerformPause();
            stack.Add(activity);
            activity.PerformCreate();
            if (activity.IsFinishing) { Remove(activity); return; }
            activity.PerformStart();
            activity.PerformResume();
            previous?.PerformStopIfNeeded();
        }

        /// <summary>The activities under the given one, lowest first.</summary>
        public static List<Activity> Below(Activity activity) => stack.TakeWhile(a => a != activity).ToList();

        /// <summary>Destroys a finished activity; the one below it comes back.</summary>
        public static void Finish(Activity activity)
        {
            Device.Post(() => Remove(activity));
        }

        static void Remove(Activity activity)
        {
            if (!stack.Contains(activity)) return;
            var wasTop = Top == activity;
            if (wasTop) activity.PerformPause();
            activity.PerformStopIfNeeded();
            activity.PerformDestroy();
            stack.Remove(activity);
            if (wasTop && Top != null)
            {
                Top.PerformStart();
                Top.PerformResume();
            }
        }
    }
}
