/*
 * Immutable CDN base path and content version, fixed at construction.
 */
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Common.FileManagement
{
    public struct DefaultStaticContentCdnConfig : IStaticContentCdnConfig
    {
        public string CdnBasePath { get; }

        public string Version { get; }

        public DefaultStaticContentCdnConfig(string cdnBasePath, string version)
        {
            CdnBasePath = cdnBasePath;
            Version = version;
        }
    }
}
