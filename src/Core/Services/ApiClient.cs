/*
 * Sends JSON requests to the mobile API through one shared HttpClient and turns the answers into
 * typed objects or an ApiException. Each public call builds its request with NewRequest, which
 * resolves the route against AppSettings.ApiBaseUrl and adds the Session bearer token when one is
 * set. Transport failures and timeouts become an ApiException with status 0 and the ERR_NOINTERNET
 * label. Non-2xx answers go through Failure, and text answers become T through Parse.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Garmenix.Com.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Garmenix.Com.Services
{
    /// <summary>Calls the mobile API at <see cref="AppSettings.ApiBaseUrl"/> with JSON bodies.</summary>
    public static class ApiClient
    {
        /// <summary>Over Android's default HTTP handler.</summary>
        private static readonly HttpClient Http = new HttpClient(new Xamarin.Android.Net.AndroidMessageHandler());

        /// <summary>
        /// Serializes body with Newtonsoft defaults, so property names go out as declared; a null
        /// body is sent as the text null.
        /// </summary>
        public static async Task<T> PostAsync<T>(string route, object body)
        {
            var request = NewRequest(HttpMethod.Post, route);
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var text = await SendAsync(request);
            // A blank answer yields default(T), for example null for a class, so callers must
            // handle null.
            return Parse<T>(text);
        }

        public static async Task<T> GetAsync<T>(string route)
        {
            var text = await SendAsync(NewRequest(HttpMethod.Get, route));
            return Parse<T>(text);
        }

        /// <summary>
        /// Does its own send because SendAsync reads the body as text and this method must return
        /// raw bytes.
        /// </summary>
        public static async Task<byte[]> GetBytesAsync(string route)
        {
            var request = NewRequest(HttpMethod.Get, route);
            HttpResponseMessage response;
            try
            {
                response = await Http.SendAsync(request);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                throw new ApiException(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), 0, ex);
            }
            // The response is disposed only after its body is read, on both the error path and the
            // success path.
            using (response)
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw Failure(response, await response.Content.ReadAsStringAsync());
                }
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        /// <summary>The absolute URL for a route: the route itself when absolute, else the base URL joined to it.</summary>
        private static string UrlFor(string route)
        {
            // Only absolute http or https routes pass through unchanged; a relative route like
            // api/status gets the base URL prepended.
            if (Uri.TryCreate(route, UriKind.Absolute, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
            {
                return route;
            }
            var baseUrl = AppSettings.ApiBaseUrl ?? "";
            // Trims slashes on both sides of the join so exactly one separates them: base "X/"
            // with route "/api/status" gives "X/api/status". A null base or route counts as empty.
            return baseUrl.TrimEnd('/') + "/" + (route ?? "").TrimStart('/');
        }

        private static HttpRequestMessage NewRequest(HttpMethod method, string route)
        {
            var request = new HttpRequestMessage(method, UrlFor(route));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The token is read on every request, so a token stored after startup applies to the
            // next call; with no token the header is left off.
            if (!string.IsNullOrEmpty(Session.AccessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Session.AccessToken);
            }
            return request;
        }

        private static async Task<string> SendAsync(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Http.SendAsync(request))
                {
                    // The body is read before the status check so the error text can reach
                    // Failure.
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw Failure(response, text);
                    }
                    return text;
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // TaskCanceledException covers HttpClient timeouts as well as cancellation. The
                // ApiException thrown by Failure does not match this filter and passes through
                // unchanged.
                throw new ApiException(DataDictionary.GetShortSiteCoreDescription("ERR_NOINTERNET"), 0, ex);
            }
        }

        private static T Parse<T>(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return default;
            }
            // For T string the raw text is returned unparsed, so a JSON string answer keeps its
            // quotes.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException ex)
            {
                // Parse errors also carry status 0, the same as transport failures, so StatusCode
                // alone cannot tell the two apart.
                throw new ApiException(ex.Message, 0, ex);
            }
        }

        /// <summary>The failure of a non-2xx answer: the fixed 500/503 text, else the server's message or the reason phrase.</summary>
        private static ApiException Failure(HttpResponseMessage response, string body)
        {
            // For 500 and 503 the server's body is ignored and the fixed error text is used.
            if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                return new ApiException(Constants.ErrorCodes.errorFor500And503, (int)response.StatusCode);
            }
            string message = null;
            try
            {
                // Only a top-level JSON object is inspected; an array or a bare value leaves
                // message null.
                if (!string.IsNullOrWhiteSpace(body) && JToken.Parse(body) is JObject json)
                {
                    // Takes "message" first and falls back to "error"; either must be a JSON
                    // string, so a number or an object is skipped. For example,
                    // {"message":"login_expired"} yields login_expired.
                    message = (json["message"] as JValue)?.Value as string ?? (json["error"] as JValue)?.Value as string;
                }
            }
            catch (JsonException)
            {
            }
            // Malformed JSON was swallowed above, so this fallback still applies: the reason
            // phrase, else the numeric code, for example "404".
            if (string.IsNullOrEmpty(message))
            {
                message = string.IsNullOrEmpty(response.ReasonPhrase) ? ((int)response.StatusCode).ToString() : response.ReasonPhrase;
            }
            return new ApiException(message, (int)response.StatusCode);
        }
    }
}
