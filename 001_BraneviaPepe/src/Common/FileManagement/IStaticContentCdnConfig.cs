/*
 * Exposes a CDN base path and a content version for static content.
 */
using System;
using Pepe.Client.Services.Transport.GameContentVersion;
namespace Branevia.Pepe.Common.FileManagement
{
    public interface IStaticContentCdnConfig
    {
        string CdnBasePath { get; }
        string Version { get; }
    }
}
