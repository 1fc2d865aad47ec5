// Stand-in for the utility's servers (mobile API, sign-in, payment processor, CMS labels): starts them on loopback.
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Garmenix.UtilityApi
{
    /// <summary>The utility's servers in one loopback web app; data from seed.json, kept in memory for the run.</summary>
    public static class UtilityApiServer
    {
        private static readonly object Gate = new object();
        private static readonly List<string> LogLines = new List<string>();
        private static WebApplication app;
        private static string baseUrl;
        private static RSA rsa;

        /// <summary>Messages a real server would send (verification codes, emails), oldest first.</summary>
        public static IReadOnlyList<string> Log
        {
            get { lock (LogLines) { return LogLines.ToList(); } }
        }

        internal static SeedData Data { get; private set; }

        /// <summary>Starts the servers on http://127.0.0.1:{port} (0 picks a free port) and returns the base URL; a second call returns the running one.</summary>
        public static string Start(int port = 0)
        {
            lock (Gate)
            {
                if (app != null)
                {
                    return baseUrl;
                }
                Data = SeedData.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
                Keys();
                var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
                builder.Logging.ClearProviders();
                builder.Services.AddSingleton<IHostLifetime, EmbeddedLifetime>();
                builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
                var web = builder.Build();
                web.Use(async (context, next) =>
                {
                    try
                    {
                        await next();
                    }
                    catch (ApiError error)
                    {
                        await Api.WriteError(context, error.Status, error.Message);
                    }
                    catch (JsonException error)
                    {
                        await Api.WriteError(context, 400, "Malformed request: " + error.Message);
                    }
                });
                ApiRoutes.Map(web);
                web.StartAsync().GetAwaiter().GetResult();
                var address = web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
                baseUrl = address.TrimEnd('/') + "/";
                app = web;
                Write($"Utility servers listening on {baseUrl}");
                return baseUrl;
            }
        }

        /// <summary>Appends a message to the server log and prints it.</summary>
        internal static void Write(string message)
        {
            var line = $"[UtilityApi {DateTime.Now:HH:mm:ss}] {message}";
            lock (LogLines)
            {
                LogLines.Add(line);
            }
            Console.WriteLine(line);
        }

        /// <summary>Decrypts an RSA (PKCS#1 v1.5) base64 password; null when it does not decrypt.</summary>
        internal static string DecryptPassword(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }
            try
            {
                lock (Gate)
                {
                    return Encoding.UTF8.GetString(Keys().Decrypt(Convert.FromBase64String(base64), RSAEncryptionPadding.Pkcs1));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return null;
            }
        }

        /// <summary>The key pair: keys/private.pem next to the assembly.</summary>
        private static RSA Keys()
        {
            if (rsa == null)
            {
                rsa = RSA.Create();
                rsa.ImportFromPem(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "keys", "private.pem")));
            }
            return rsa;
        }
    }

    /// <summary>Leaves Ctrl+C and SIGTERM to the host process: the servers live inside it and end with it.</summary>
    internal class EmbeddedLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
