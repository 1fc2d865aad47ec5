// Stand-in for Microsoft.AppCenter.Analytics: each event is recorded in Device.Events; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using Garmenix.Stubs;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var props = properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            lock (Device.Events) Device.Events.Add("event: " + name + props);
        }
    }
}
