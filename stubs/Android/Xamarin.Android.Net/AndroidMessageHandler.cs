// Stand-in for Xamarin.Android.Net.AndroidMessageHandler: .NET's own HTTP handler.
namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}
