/*
 * Fallback that logs the link's host as a warning and returns null, so the link yields no command
 * to invoke.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class DefaultDeepLinkProcessor : IDeepLinkProcessor
    {
        public DefaultDeepLinkProcessor()
        {
            //Do nothing
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            Debug.LogWarning($"Deep-Link Processor not found: {url.Host}");
            return null;
        }
    }
}
