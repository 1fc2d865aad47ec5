namespace Garmenix.Com.Helpers.Configuration
{
    /// <summary>Opens the app's configuration file (the asset appsettings.json).</summary>
    public interface IConfigurationStreamProvider
    {
        /// <summary>A new readable stream over the file; the caller disposes it.</summary>
        Stream GetStream();
    }
}
