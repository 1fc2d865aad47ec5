/*
 * ConfigurationManager.Read calls Create on each read to get a stream provider.
 */
namespace Garmenix.Com.Helpers.Configuration
{
    public interface IConfigurationStreamProviderFactory
    {
        IConfigurationStreamProvider Create();
    }
}
