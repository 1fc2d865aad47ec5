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
}
