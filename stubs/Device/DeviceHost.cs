// The device host: does Android's part in starting the app and carries out typed commands.
using System.Reflection;
using System.Runtime.Loader;
using Garmenix.UtilityApi;

namespace Garmenix.Device;

/// <summary>
/// Starts the UtilityApi stand-in, lays out the app's files with the device's settings over its
/// assets, creates the application and starts the launcher; then runs one command a line.
/// Each launch is a new app process: the app's assemblies (and the platform stand-in) load into a
/// new load context, so no static survives a restart; only the storage folder does.
/// </summary>
public class DeviceHost
{
    readonly string storageDir;
    readonly string appDir;
    int apiLevel;
    bool online = true;
    AppProcess process;
    Type device;

    public DeviceHost(int apiLevel = 33, string storageDir = null)
    {
        this.storageDir = storageDir ?? Path.Combine(AppContext.BaseDirectory, "device-storage");
        this.apiLevel = apiLevel;
        var baseUrl = UtilityApiServer.Start();
        appDir = Path.Combine(this.storageDir, "app");
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "App"), appDir);
        var settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "assets", "appsettings.json"));
        File.WriteAllText(Path.Combine(appDir, "Assets", "appsettings.json"), settings.Replace("http://127.0.0.1:0/", baseUrl));
        Launch();
    }

    /// <summary>Starts a new app process: loads the app, boots the device stand-in, creates the application and starts the launcher.</summary>
    void Launch()
    {
        process = new AppProcess();
        var droid = process.LoadFromAssemblyName(new AssemblyName("Garmenix.Droid"));
        device = process.LoadFromAssemblyName(new AssemblyName("Garmenix.Stubs.Android")).GetType("Garmenix.Stubs.Device", true);
        Call("Boot", appDir, droid.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", true), storageDir, apiLevel);
        device.GetProperty("Online").SetValue(null, online);
        var application = droid.GetType("Garmenix.Com.Droid.MainApplication", true);
        Call("Run", (Action)(() =>
        {
            Call("StartApplication", application);
            Call("StartLauncher");
        }));
    }

    /// <summary>Ends the app process: its main thread stops and its load context is let go.</summary>
    void End()
    {
        Call("Shutdown");
        device = null;
        process.Unload();
        process = null;
    }

    object Call(string method, params object[] args) =>
        device.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);

    /// <summary>
    /// Runs one command and returns what the screen shows afterwards.
    /// </summary>
    public string Execute(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        switch (parts[0])
        {
            case "screen":
            case "wait":
                Call("WaitIdle");
                break;
            case "tap":
                Call("Tap", parts[1], parts.Length > 2 ? int.Parse(parts[2]) : null);
                break;
            case "type":
                Call("Type", parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "check":
                Call("Check", parts[1]);
                break;
            case "select":
                Call("Select", parts[1], int.Parse(parts[2]));
                break;
            case "dialog":
                Call("DialogButton", line.Trim().Substring("dialog".Length).Trim());
                break;
            case "link":
                Call("Link", parts[1], parts[2]);
                break;
            case "back":
                Call("Back");
                break;
            case "finger":
                Call("Finger", parts[1] == "ok");
                break;
            case "offline":
            case "online":
                online = parts[0] == "online";
                device.GetProperty("Online").SetValue(null, online);
                break;
            case "restart":
                End();
                Launch();
                break;
            default:
                return $"unknown command: {parts[0]}";
        }
        return (string)Call("Screen");
    }

    static void CopyFolder(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }

    /// <summary>
    /// The app process: loads the app's assemblies and the libraries they use from the output
    /// folder, each launch anew; the framework comes from the default context.
    /// </summary>
    sealed class AppProcess : AssemblyLoadContext
    {
        static readonly string[] HostAssemblies = { "Garmenix.Device", "Garmenix.UtilityApi" };

        public AppProcess() : base("app", isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && !HostAssemblies.Contains(name.Name) ? LoadFromAssemblyPath(path) : null;
        }
    }
}
