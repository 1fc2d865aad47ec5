// Stand-in for Microsoft.AppCenter: starting the SDK and setting the user id are recorded; nothing is sent.
using System;
using System.Linq;
using Garmenix.Stubs;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }
        public static string UserId { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            lock (Device.Events) Device.Events.Add("appcenter: start " + string.Join(", ", services.Select(s => s.Name)) + " (nothing is sent)");
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
            lock (Device.Events) Device.Events.Add("appcenter: user " + userId);
        }
    }
}
