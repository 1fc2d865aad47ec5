using System.IO;
using Android.Content;
using Garmenix.Com.Helpers.Configuration;

namespace Garmenix.Com.Droid.Configuration
{
    /// <summary>
    /// Reads the app settings from the appsettings.json asset of the context the delegate returns.
    /// </summary>
    public class AndroidConfigurationStreamProvider : IConfigurationStreamProvider
    {
        private readonly System.Func<Context> _contextProvider;

        public AndroidConfigurationStreamProvider(System.Func<Context> contextProvider)
        {
            _contextProvider = contextProvider;
        }

        public Stream GetStream() => _contextProvider().Assets.Open("appsettings.json");
    }
}
