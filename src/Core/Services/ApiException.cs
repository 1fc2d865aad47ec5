namespace Garmenix.Com.Services
{
    /// <summary>A failed API call: a non-2xx answer (StatusCode set) or a transport failure (StatusCode 0, message the ERR_NOINTERNET label).</summary>
    public class ApiException : Exception
    {
        public ApiException(string message, int statusCode = 0, Exception inner = null) : base(message, inner)
        {
            StatusCode = statusCode;
        }

        /// <summary>HTTP status code of the answer; 0 when no answer arrived.</summary>
        public int StatusCode { get; }
    }
}
