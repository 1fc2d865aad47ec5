// Stand-in for the utility's servers: request/answer plumbing (Newtonsoft JSON, bearer sessions, errors).
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Garmenix.UtilityApi
{
    /// <summary>A refused request: answered with its status and {"message": ...}.</summary>
    public class ApiError : Exception
    {
        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }

    /// <summary>JSON in and out with the core DTO property names, and the signed-in user behind a bearer token.</summary>
    internal static class Api
    {
        private static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Include };

        internal static SeedData Data => UtilityApiServer.Data;

        internal static async Task<T> Body<T>(HttpContext context)
        {
            using var reader = new StreamReader(context.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            if (string.IsNullOrWhiteSpace(text))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(text, Settings);
        }

        internal static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value, Settings), "application/json", Encoding.UTF8);
        }

        internal static async Task WriteError(HttpContext context, int status, string message)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(new { message }));
        }

        /// <summary>A refusal; a label key is sent as the label's text, which the app shows as it comes.</summary>
        internal static ApiError Fail(string message, int status = 400) => new ApiError(status, Data.Labels.GetValueOrDefault(message, message));

        /// <summary>A new session token for the user.</summary>
        internal static string Issue(SeedUser user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            lock (Tokens)
            {
                Tokens[token] = user.Username;
            }
            return token;
        }

        /// <summary>The signed-in user of the request, or null without a valid token.</summary>
        internal static SeedUser CurrentUser(HttpContext context)
        {
            var token = TokenOf(context);
            string name = null;
            if (token != null)
            {
                lock (Tokens)
                {
                    Tokens.TryGetValue(token, out name);
                }
            }
            return name == null ? null : FindUser(name);
        }

        /// <summary>The signed-in user; answers 401 "Unauthorized" without one.</summary>
        internal static SeedUser User(HttpContext context)
        {
            return CurrentUser(context) ?? throw Fail("Unauthorized: login_expired", 401);
        }

        internal static SeedUser FindUser(string username)
        {
            lock (Data)
            {
                return Data.Users.FirstOrDefault(u => string.Equals(u.Username, username?.Trim(), StringComparison.OrdinalIgnoreCase));
            }
        }

        internal static SeedUser FindUserByEmail(string email)
        {
            lock (Data)
            {
                return Data.Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));
            }
        }

        internal static SeedAccount FindAccount(string accountId)
        {
            lock (Data)
            {
                return Data.Accounts.FirstOrDefault(a => a.AccountId == accountId?.Trim());
            }
        }

        /// <summary>An account the user may see: the one asked for, else the user's first.</summary>
        internal static SeedAccount AccountOf(SeedUser user, string accountId)
        {
            var id = string.IsNullOrEmpty(accountId) ? user.Accounts.FirstOrDefault() : accountId;
            if (!user.Accounts.Contains(id))
            {
                throw Fail("Account not found for this user", 404);
            }
            return FindAccount(id);
        }

        internal static SeedPremise PremiseOf(SeedAccount account, string said)
        {
            return account.Premises.FirstOrDefault(p => p.Said == said || p.PremiseId == said) ?? account.Premises.First();
        }

        internal static SeedPerson FindPerson(string personId)
        {
            lock (Data)
            {
                return Data.Persons.FirstOrDefault(p => p.PersonId == personId);
            }
        }

        private static string TokenOf(HttpContext context)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
        }

        private static int sequence = 1000;

        /// <summary>A new id with the prefix, unique for the run.</summary>
        internal static string NextId(string prefix)
        {
            return prefix + DateTime.Now.ToString("yyMMdd") + Interlocked.Increment(ref sequence);
        }

        internal static string Money(decimal value) => value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

        internal static string Day(DateTime value) => value.ToString("yyyy-MM-dd");

        /// <summary>ABA routing-number checksum: 9 digits, 3-7-1 weights, sum divisible by 10.</summary>
        internal static bool IsValidRouting(string routing)
        {
            if (routing == null || routing.Length != 9 || !routing.All(char.IsDigit))
            {
                return false;
            }
            int[] weights = { 3, 7, 1, 3, 7, 1, 3, 7, 1 };
            var sum = 0;
            for (var i = 0; i < 9; i++)
            {
                sum += (routing[i] - '0') * weights[i];
            }
            return sum % 10 == 0 && sum > 0;
        }
    }
}
