using Newtonsoft.Json.Linq;

namespace Garmenix.Com.Helpers.Configuration
{
    /// <summary>Reads the app's configuration file through the platform's stream provider.</summary>
    public static class ConfigurationManager
    {
        private static IConfigurationStreamProviderFactory factory;

        public static void Initialize(IConfigurationStreamProviderFactory configurationStreamProviderFactory)
        {
            factory = configurationStreamProviderFactory;
        }

        /// <summary>The configuration as a JSON object; empty when not initialized or the file is empty.</summary>
        public static JObject Read()
        {
            if (factory == null)
            {
                return new JObject();
            }
            using (var stream = factory.Create().GetStream())
            {
                if (stream == null)
                {
                    return new JObject();
                }
                using (var reader = new StreamReader(stream))
                {
                    var text = reader.ReadToEnd();
                    return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                }
            }
        }
    }
}
