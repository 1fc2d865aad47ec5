// Stand-in for MAUI Essentials' Connectivity: online unless the device says offline (Device.Online).
using Garmenix.Stubs;

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { None = 1, Internet = 4 }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Device.Online ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
