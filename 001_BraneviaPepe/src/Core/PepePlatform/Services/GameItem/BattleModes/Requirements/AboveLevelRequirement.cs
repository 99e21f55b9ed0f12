/*
 * Lock requirement for players above a level range, taking its threshold from the range's
 * MaxLevel.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
    public class AboveLevelRequirement : LevelBasedRequirement
    {
        public AboveLevelRequirement(GIBaseCampaignItem parent, TLevelRange obj) : base(parent, obj.MaxLevel)
        {
        }

        public override ELockReason GetLockType()
        {
            return ELockReason.AboveLevel;
        }

        /// <summary>
        /// Reports a change only when data is a PlayerItemExperience whose level is exactly one
        /// past Level; for example, 11 for Level 10. Any other type or level gives false.
        /// </summary>
        public override bool HasChanged(UnlockStatus status, object data)
        {
            PlayerItemExperience p = data as PlayerItemExperience;
            return p != null && p.Level == Level + 1;
        }
    }
}
