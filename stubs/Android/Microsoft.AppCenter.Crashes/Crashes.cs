// Stand-in for Microsoft.AppCenter.Crashes: answers as on a fresh install (no earlier crash); tracked errors are recorded, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garmenix.Stubs;

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation { DontSend, Send, AlwaysSend }

    public class ErrorReport
    {
        public string Id { get; set; }
        public DateTimeOffset AppErrorTime { get; set; }
        public string StackTrace { get; set; }
    }

    public static class Crashes
    {
        public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }
        public static UserConfirmation? LastConfirmation { get; private set; }

        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(false);
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);
        public static Task<ErrorReport> GetLastSessionCrashReportAsync() => Task.FromResult<ErrorReport>(null);

        /// <summary>Remembers the answer; with no pending report there is nothing to send.</summary>
        public static void NotifyUserConfirmation(UserConfirmation confirmation) => LastConfirmation = confirmation;

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var props = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            lock (Device.Events) Device.Events.Add("error: " + exception?.GetType().Name + ": " + exception?.Message + props);
        }
    }
}
