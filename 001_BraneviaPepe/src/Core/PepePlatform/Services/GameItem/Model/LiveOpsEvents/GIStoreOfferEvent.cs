/*
 * Store offer event that maps product tags to offer limits and records which tags each offer
 * replaces. The constructor walks the record's tag-to-properties map once, filling the tag list,
 * the offer dictionary and a reverse map from replaced tag to offering tag. Lookups then answer
 * whether a tag is offered or replaced, by which tag, and how many purchases it allows.
 * IsValidData is a static check on the record.
 */
using System.Collections.Generic;

using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Base;

using Pepe.Client.Services.Transport.Data.Game.Config.Liveops.Event;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents
{
    public class GIStoreOfferEvent : GILiveOpsEvent
    {
        public readonly Dictionary<string, StoreProductOffer> StoreProductOffers;
        public readonly List<string> StoreProductOfferIdList;
        
        private readonly Dictionary<string, string> _replacementTags;
        
        public GIStoreOfferEvent(TStoreOffersLiveOpsEvent obj) : base(obj.Merchandising, obj.Priority, obj.Duration, obj.Id, obj.Name)
        {
            // With a null map the constructor returns early and all three collections stay null;
            // IsValidData returns false for such a record.
            if (obj.TagStoreOfferPropertiesMap == null)
            {
                return;
            }

            _replacementTags = new Dictionary<string, string>();
            StoreProductOfferIdList = new List<string>();
            StoreProductOffers = new Dictionary<string, StoreProductOffer>();
            foreach (KeyValuePair<string, TStoreOfferProperties> kvp in obj.TagStoreOfferPropertiesMap)
            {
                StoreProductOfferIdList.Add(kvp.Key);

                StoreProductOffer productData = new StoreProductOffer(kvp.Value);

                StoreProductOffers.Add(kvp.Key, productData);

                if (!string.IsNullOrEmpty(productData.ReplacedProductTag))
                {
                    // Keyed by the replaced tag, so two offers replacing the same tag make Add
                    // throw.
                    _replacementTags.Add(productData.ReplacedProductTag, kvp.Key);
                }
            }
        }

        public static bool IsValidData(TStoreOffersLiveOpsEvent obj)
        {
            // True only for a non-null record with a non-empty map whose keys are all non-empty
            // and whose values are all non-null.
            return obj != null && !Branevia.Pepe.Common.Util.Collections.CollectionExtensions.IsNullOrEmpty(obj.TagStoreOfferPropertiesMap) && IsValidPropertiesMap(obj.TagStoreOfferPropertiesMap);
        }

        private static bool IsValidPropertiesMap(Dictionary<string, TStoreOfferProperties> properties)
        {
            bool isValid = true;
            
            foreach (var offerProperty in properties)
            {
                if (string.IsNullOrEmpty(offerProperty.Key) || offerProperty.Value == null)
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

        public bool HasProductTag(string productTag)
        {
            return StoreProductOffers.ContainsKey(productTag);
        }
        
        public bool ReplacesProductTag(string productTag)
        {
            return _replacementTags.ContainsKey(productTag);
        }

        public string GetReplacementProductTagForProductTag(string originalProductTag)
        {
            string replacementTag;
            // replacementTag stays null when no offer replaces the tag.
            _replacementTags.TryGetValue(originalProductTag, out replacementTag);
            
            return replacementTag;
        }

        public int GetMaxPurchasesForProductTag(string productTag)
        {
            // A missing tag gives -1, the same value StoreProductOffer uses when there is no
            // positive limit.
            return StoreProductOffers.TryGetValue(productTag, out StoreProductOffer offer) ? offer.MaxPurchases : -1;
        }
        
    }
}
