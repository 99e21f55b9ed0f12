/*
 * Base for campaign unlock requirements, which keeps the owning campaign item and builds a default
 * lock description key from the lock type.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
    public abstract class BaseRequirement : ICampaignEntityRequirement
    {
        protected GIBaseCampaignItem _parent;

        protected BaseRequirement(GIBaseCampaignItem obj)
        {
            _parent = obj;
        }

        public abstract ELockReason GetLockType();
        public abstract bool HasChanged(UnlockStatus status, object data);

        public virtual string GetLockDescription()
        {
            // For lock type BelowLevel this yields locked_belowlevel.
            return $"locked_{GetLockType().ToString().ToLower()}";
        }
    }
}
