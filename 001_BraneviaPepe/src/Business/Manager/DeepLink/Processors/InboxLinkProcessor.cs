/*
 * Ignores every part of the link and always returns a new OpenInboxCommand.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class InboxLinkProcessor : IDeepLinkProcessor
    {
        public InboxLinkProcessor()
        {
        }

        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            return new OpenInboxCommand();
        }
    }
}
