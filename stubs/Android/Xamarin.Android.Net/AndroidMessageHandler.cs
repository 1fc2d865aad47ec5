// Stand-in for Xamarin.Android.Net.AndroidMessageHandler (Android's default HTTP handler): .NET's own HTTP handler
// that tells the device while a request is in flight (until its answer is read), so the device waits for it as it does
// for the main thread, and fails requests while the device is offline, as a phone with no network does. An answer to a
// request made on the main thread reaches it through the main thread's queue, never within the call that made it.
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
                var response = await base.SendAsync(request, cancellationToken);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
            finally
            {
                Device.RequestEnded();
            }
        }
    }
}
