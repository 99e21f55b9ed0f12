/*
 * Carries the crate bought in a store purchase so it can be opened afterwards.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
    public class CratePurchaseResult
    {
        public PlayerItemCrate Crate;
    }
}
