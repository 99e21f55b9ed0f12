
/*
 * Turns a URI string into a DeepLinkUrl struct.
 */
namespace Branevia.Pepe.Business.Manager.DeepLink.Parser
{
    public interface IDeepLinkParser
    {
        DeepLinkUrl ParseUri(string uri);
    }
}
