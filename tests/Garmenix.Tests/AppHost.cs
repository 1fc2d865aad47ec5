using System.Diagnostics;
using Garmenix.Device;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Garmenix.Tests;

/// <summary>
/// The one device host (and UtilityApi stand-in) of a test run, with storage of its own.
/// </summary>
public static class AppHost
{
    static readonly Lazy<DeviceHost> host = new(() => new DeviceHost(33, Path.Combine(Path.GetTempPath(), "garmenix-tests-" + Guid.NewGuid().ToString("N"))));

    /// <summary>
    /// The app started again from the launcher, online.
    /// </summary>
    public static DeviceHost Restarted()
    {
        host.Value.Execute("online");
        host.Value.Execute("restart");
        return host.Value;
    }

    /// <summary>
    /// From a fresh start: signs in with the landing screen's form and skips the quick-login
    /// choice; returns the dashboard's screen.
    /// </summary>
    public static string SignedIn(out DeviceHost app, string username = "jsmith", string password = "Sunny#2024")
    {
        app = Restarted();
        SignIn(app, username, password);
        return app.Execute("dialog Skip");
    }

    /// <summary>
    /// Fills the landing screen's sign-in form and sends it; returns the screen that follows.
    /// </summary>
    public static string SignIn(DeviceHost app, string username, string password)
    {
        app.Execute("tap btnLogin");
        app.Execute($"type etxt_username {username}");
        app.Execute($"type etxt_password {password}");
        return app.Execute("tap btn_login");
    }

    /// <summary>
    /// Runs a command and counts the requests that reach the UtilityApi stand-in meanwhile;
    /// returns the screen that follows.
    /// </summary>
    public static string Execute(DeviceHost app, string command, out int requests)
    {
        var started = 0;
        using var listener = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "Microsoft.AspNetCore",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStarted = _ => Interlocked.Increment(ref started),
        };
        ActivitySource.AddActivityListener(listener);
        var screen = app.Execute(command);
        requests = started;
        return screen;
    }
}
