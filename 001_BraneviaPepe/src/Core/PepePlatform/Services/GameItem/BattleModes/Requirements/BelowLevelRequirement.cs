/*
 * Lock requirement for players below a level range, taking its threshold from the range's MinLevel
 * and showing that level in its localized lock text.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Common.Localization;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Game.Item.Battle.Campaign.V2;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
    public class BelowLevelRequirement : LevelBasedRequirement
    {
        public BelowLevelRequirement(GIBaseCampaignItem parent, TLevelRange obj) : base(parent, obj.MinLevel)
        {
        }

        public override ELockReason GetLockType()
        {
            return ELockReason.BelowLevel;
        }

        public override bool HasChanged(UnlockStatus status, object data)
        {
            PlayerItemExperience p = data as PlayerItemExperience;
            // True only at the exact threshold level, for example 5 when Level is 5, which is the
            // level at which the player first meets the minimum.
            return p != null && p.Level == Level;
        }

        public override string GetLockDescription()
        {
            var loc = ServiceFactory.Instance.Resolve<LocalizationService>();
            // Localizes locked_belowlevel and fills its {0} placeholder with Level; a placeholder
            // with a higher index makes string.Format throw FormatException.
            return string.Format(loc.Localize(base.GetLockDescription()), Level);
        }
    }
}
