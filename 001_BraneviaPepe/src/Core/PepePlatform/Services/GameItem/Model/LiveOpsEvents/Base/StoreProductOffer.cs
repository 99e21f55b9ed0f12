/*
 * Holds the purchase limit and the replaced product tag of one store offer, read from transport
 * properties.
 */
using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base
{
    public class StoreProductOffer
    {
        public readonly int MaxPurchases;
        public readonly string ReplacedProductTag;
        
        public StoreProductOffer(TStoreOfferProperties tStoreOfferProperties) 
        {
            // Non-positive limits become -1: a limit of 0 gives -1, and 3 gives 3.
            this.MaxPurchases = (int)(tStoreOfferProperties.MaxPurchases >0 ? tStoreOfferProperties.MaxPurchases : -1);
            this.ReplacedProductTag = tStoreOfferProperties.ReplacedElementTag;
        }
    }
}
