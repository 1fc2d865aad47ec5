/*
 * Creates configuration stream providers for Android, giving each new provider the same
 * context-supplying delegate that this factory was given.
 */
using Android.Content;
using Garmenix.Com.Helpers.Configuration;

namespace Garmenix.Com.Droid.Configuration
{
    public class AndroidConfigurationStreamProviderFactory : IConfigurationStreamProviderFactory
    {
        private readonly System.Func<Context> _contextProvider;

        public AndroidConfigurationStreamProviderFactory(System.Func<Context> contextProvider)
        {
            _contextProvider = contextProvider;
        }

        /// <summary>
        /// Builds a new provider on each call and passes the delegate along without invoking it.
        /// </summary>
        public IConfigurationStreamProvider Create() => new AndroidConfigurationStreamProvider(_contextProvider);
    }
}
