// Stand-in for org.json.JSONObject; the app only imports its namespace.
namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
    }
}
