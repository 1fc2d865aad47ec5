using System.Reflection;
using Garmenix.Com.Helpers;
using Garmenix.Com.Helpers.Configuration;
using Garmenix.Com.Models.StreetLightOutage;
using Newtonsoft.Json.Linq;

namespace Garmenix.Com
{
    /// <summary>App-wide start-up and shared state.</summary>
    public static class App
    {
        /// <summary>The last street-light report sent, used to pre-fill the next report's contact form.</summary>
        public static StreetLightOutageRequest streetLightOutageData { get; set; }

        /// <summary>
        /// Applies the configuration file over <see cref="AppSettings"/>: each top-level property sets the
        /// AppSettings property of the same name.
        /// </summary>
        public static void Initialize()
        {
            foreach (var property in ConfigurationManager.Read().Properties())
            {
                var target = typeof(AppSettings).GetProperty(property.Name, BindingFlags.Public | BindingFlags.Static);
                if (target == null || !target.CanWrite || target.PropertyType != typeof(string))
                {
                    continue;
                }
                var value = property.Value.Type == JTokenType.Null ? null : property.Value.ToString();
                target.SetValue(null, value);
            }
        }
    }
}
