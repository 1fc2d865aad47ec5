// Stand-in for Microsoft.AppCenter: starting the SDK and setting the user id send nothing.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }

        public static void SetUserId(string userId) { }
    }
}
