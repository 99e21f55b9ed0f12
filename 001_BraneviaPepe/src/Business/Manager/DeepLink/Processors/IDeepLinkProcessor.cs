/*
 * Takes the DeepLinkUrl that IDeepLinkParser produces and returns the IDeepLinkCommand to run for
 * it.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{   
    public interface IDeepLinkProcessor
    {
        IDeepLinkCommand ProcessLink( DeepLinkUrl url );
    }
}
