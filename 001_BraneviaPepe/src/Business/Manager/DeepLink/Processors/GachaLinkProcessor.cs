/*
 * Opens the GACHA state and, when the link has a "tag" query value, passes a SetGachaCommand with
 * that tag lower-cased; without a tag the second argument is null.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class GachaLinkProcessor : IDeepLinkProcessor
    {
        public GachaLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            IDeepLinkCommand setTagCommand = null;
            
            //Gets the GachaTag from URI
            if (url.Query.TryGetValue("tag", out var tag))
            {
                setTagCommand = new SetGachaCommand(tag.ToLower());
            }
            
            return new SetUiStatesCommand("GACHA", setTagCommand);
        }
    }
}
