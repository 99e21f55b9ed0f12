/*
 * Turns a merchandising type string into the matching Merchandising subclass and hands the same
 * transport element to that subclass's constructor. Matching is exact and case-sensitive against
 * the five private constants. Any other string, for example "homeIcon", logs an error and returns
 * null, so callers must check the result.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base
{
    public static class MerchandisingConsts
    {
        private const string _interstitial = "Interstitial";
        private const string _homeIcon = "HomeIcon";
        private const string _storeBadge = "StoreBadge";
        private const string _storeRibbon = "StoreRibbon";
        private const string _gachaBanner = "GachaBanner";
        public static Merchandising ToMerchandising(string merchandising, global::Pepe.Client.Services.Transport.Data.Game.Item.Liveops.Event.Merchandising.TMerchandisingElement tMerchandisingElement)
        {
            switch (merchandising)
            {
                case _interstitial:
                    return new Interstitial(tMerchandisingElement);
                case _homeIcon:
                    return new HomeIcon(tMerchandisingElement);
                case _storeBadge:
                    return new StoreBadge(tMerchandisingElement);
                case _storeRibbon:
                    return new StoreRibbon(tMerchandisingElement);
                case _gachaBanner:
                    return new GachaBanner(tMerchandisingElement);
            }
            // Reached only when no case matched, which includes a null type string, since a string
            // switch sends null past every case.
            Debug.LogError("MerchandisingType not found: " + merchandising);
            return null;
        }
    }
}
