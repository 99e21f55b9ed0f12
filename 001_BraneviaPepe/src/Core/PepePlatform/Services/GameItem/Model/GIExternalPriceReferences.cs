/*
 * Maps each external store type to a SKU label and a USD amount, taken from a transport
 * price-references config. ToReferenceDictionary converts the keys through
 * EExternalStoreTypeUtils.From and wraps each value in SkuLabelAndUsdAmount. TryGetPriceProductId
 * is the lookup used by callers, and Copy replaces the dictionary contents in place.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Pepe.Client.Services.Transport.Data.Game.Config.Price;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.External;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// This is a plain holder pairing a store SKU label with its USD amount, copied out of the
    /// transport value.
    /// </summary>
    public class SkuLabelAndUsdAmount
    {
        public string SkuLabel;
        public int UsdAmount;

        public SkuLabelAndUsdAmount(string skuLabel, int usdAmount)
        {
            SkuLabel = skuLabel;
            UsdAmount = usdAmount;
        }
    }

    public class GIExternalPriceReferences : GIConfig
    {
        public GIExternalPriceReferences(TExternalPriceReferences references)
            : base(references.Id, references.Name)
        {
            ExternalPriceReferenceDict = ToReferenceDictionary(references.ExternalPriceReferencesMap);
        }

        public override GameItemType Type
        {
            get { return GameItemType.ExternalPriceReferences; }
        }

        public Dictionary<EExternalStoreType, SkuLabelAndUsdAmount> ExternalPriceReferenceDict { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GIExternalPriceReferences item = newItem as GIExternalPriceReferences;
            if (item != null)
            {
                // The existing dictionary is cleared and refilled rather than swapped. Anyone
                // holding ExternalPriceReferenceDict therefore sees the new entries, and the value
                // objects are shared with the source.
                ExternalPriceReferenceDict.Clear();
                foreach (KeyValuePair<EExternalStoreType, SkuLabelAndUsdAmount> kvp in item.ExternalPriceReferenceDict)
                {
                    ExternalPriceReferenceDict.Add(kvp.Key, kvp.Value);
                }
            }
        }

        public bool TryGetPriceProductId(EExternalStoreType storeType, out SkuLabelAndUsdAmount productId)
        {
            // It returns false and sets productId to null when the store type has no entry.
            return ExternalPriceReferenceDict.TryGetValue(storeType, out productId);
        }

        private static Dictionary<EExternalStoreType, SkuLabelAndUsdAmount> ToReferenceDictionary(
            Dictionary<TEExternalStoreType, TSkuLabelAndUsdAmount> dictionary)
        {
            Dictionary<EExternalStoreType, SkuLabelAndUsdAmount> result =
                new Dictionary<EExternalStoreType, SkuLabelAndUsdAmount>();
            
            // Add throws if two transport keys convert to the same EExternalStoreType, and a null
            // map throws when foreach starts.
            foreach (KeyValuePair<TEExternalStoreType, TSkuLabelAndUsdAmount> skuKvp in dictionary)
            {
                result.Add(EExternalStoreTypeUtils.From(skuKvp.Key), ToSkuLabelAndUsdAmount(skuKvp.Value));
            }

            return result;
        }

        private static SkuLabelAndUsdAmount ToSkuLabelAndUsdAmount(TSkuLabelAndUsdAmount skuAndUsd)
        {
            return new SkuLabelAndUsdAmount(skuAndUsd.SkuLabel, skuAndUsd.UsdAmount);
        }
    }
}
