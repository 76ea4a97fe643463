// Stand-in for Enterprise Library's configuration (no registry serves it).
namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    /// <summary>
    /// Where validation settings come from; the stand-in reads them from attributes alone.
    /// </summary>
    public interface IConfigurationSource
    {
    }

    public static class ConfigurationSourceFactory
    {
        public static IConfigurationSource Create()
        {
            return new AttributeConfigurationSource();
        }

        private class AttributeConfigurationSource : IConfigurationSource
        {
        }
    }
}
