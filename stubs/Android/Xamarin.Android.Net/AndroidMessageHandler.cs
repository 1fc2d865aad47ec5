// Stand-in for Xamarin.Android.Net.AndroidMessageHandler (Android's default HTTP handler): .NET's own HTTP handler
// that tells the device while a request is in flight, so the device waits for it as it does for the main thread,
// and fails requests while the device is offline, as a phone with no network does.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Garmenix.Stubs;

namespace Xamarin.Android.Net
{
    public class AndroidMessageHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!Device.Online)
            {
                throw new HttpRequestException($"Unable to resolve host \"{request.RequestUri.Host}\": No address associated with hostname");
            }
            Device.RequestStarted();
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                Device.RequestEnded();
            }
        }
    }
}
