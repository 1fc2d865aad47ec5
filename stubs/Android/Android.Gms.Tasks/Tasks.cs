// Stand-in for Google Play services' Task (Android.Gms.Tasks) and its await extension (Android.Gms.Extensions):
// a task that is already done, with its result.
namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) { Result = result; }

        internal Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : Java.Lang.Object =>
            System.Threading.Tasks.Task.FromResult((TResult)task.Result);
    }
}
