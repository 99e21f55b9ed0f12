/*
 * Opens COLLECTION when the link has no path; otherwise opens COLLECTION_STATS with a
 * SetCollectionCharCommand built from the first path segment, and later segments are ignored.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class CollectionLinkProcessor : IDeepLinkProcessor
    {
        public CollectionLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            if (url.Path.Count == 0) {
                return new SetUiStatesCommand("COLLECTION");
            }
            
            IDeepLinkCommand setCharacterCommand = new SetCollectionCharCommand(url.Path[0]);
            return new SetUiStatesCommand("COLLECTION_STATS", setCharacterCommand);
        }
    }
}
