/*
 * Message struct naming, by EPlayerItemType, the feature that was unlocked.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public struct FeatureUnlockedMessage
    {
        public EPlayerItemType Feature;
    }
}
