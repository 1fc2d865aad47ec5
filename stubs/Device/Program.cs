// The device host's console: the start. Reads one command a line and prints the screen after each.
using Garmenix.Device;

int apiLevel = 33;
var api = Array.IndexOf(args, "--api");
if (api >= 0 && api + 1 < args.Length)
{
    apiLevel = int.Parse(args[api + 1]);
}
var host = new DeviceHost(apiLevel);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        Console.WriteLine(host.Execute(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}
Environment.Exit(0);
