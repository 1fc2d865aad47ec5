// The device host: does Android's part in starting the app and carries out typed commands.
using Garmenix.Com.Droid;
using Garmenix.Stubs;
using Garmenix.UtilityApi;

namespace Garmenix.Device;

/// <summary>
/// Starts the UtilityApi stand-in, lays out the app's files with the device's settings over its
/// assets, creates the application and starts the launcher; then runs one command a line.
/// </summary>
public class DeviceHost
{
    readonly string storageDir;

    public DeviceHost(int apiLevel = 33, string storageDir = null)
    {
        this.storageDir = storageDir ?? Path.Combine(AppContext.BaseDirectory, "device-storage");
        var baseUrl = UtilityApiServer.Start();
        var appDir = Path.Combine(this.storageDir, "app");
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "App"), appDir);
        var settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "assets", "appsettings.json"));
        File.WriteAllText(Path.Combine(appDir, "Assets", "appsettings.json"), settings.Replace("http://127.0.0.1:0/", baseUrl));
        Stubs.Device.Boot(appDir, typeof(_Microsoft.Android.Resource.Designer.ResourceConstant), this.storageDir, apiLevel);
        Launch();
    }

    void Launch()
    {
        Stubs.Device.Run(() =>
        {
            Stubs.Device.StartApplication(typeof(MainApplication));
            Stubs.Device.StartLauncher();
        });
    }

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
                Stubs.Device.WaitIdle();
                break;
            case "tap":
                Stubs.Device.Tap(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : null);
                break;
            case "type":
                Stubs.Device.Type(parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "check":
                Stubs.Device.Check(parts[1]);
                break;
            case "select":
                Stubs.Device.Select(parts[1], int.Parse(parts[2]));
                break;
            case "dialog":
                Stubs.Device.DialogButton(line.Trim().Substring("dialog".Length).Trim());
                break;
            case "back":
                Stubs.Device.Back();
                break;
            case "finger":
                Stubs.Device.Finger(parts[1] == "ok");
                break;
            case "offline":
                Stubs.Device.Online = false;
                break;
            case "online":
                Stubs.Device.Online = true;
                break;
            case "restart":
                Stubs.Device.Reset();
                Launch();
                break;
            default:
                return $"unknown command: {parts[0]}";
        }
        return Stubs.Device.Screen();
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
}
