// Stand-in for Microsoft.AppCenter.Crashes: answers as on a fresh install (no earlier crash); nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garmenix.Stubs;

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation { AlwaysSend = 2 }

    public class ErrorReport
    {
    }

    public static class Crashes
    {
        public static Func<ErrorReport, bool> ShouldProcessErrorReport { get; set; }

        public static Task<bool> HasCrashedInLastSessionAsync() => Task.FromResult(false);
        public static Task<bool> IsEnabledAsync() => Task.FromResult(true);
        public static Task<ErrorReport> GetLastSessionCrashReportAsync() => Task.FromResult<ErrorReport>(null);

        /// <summary>With no pending report there is nothing to send.</summary>
        public static void NotifyUserConfirmation(UserConfirmation confirmation) { }
    }
}
