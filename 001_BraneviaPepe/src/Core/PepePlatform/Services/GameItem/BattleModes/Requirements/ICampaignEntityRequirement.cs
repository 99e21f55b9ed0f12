/*
 * A campaign requirement reports its lock reason and a description, and says whether an
 * UnlockStatus plus extra data counts as changed.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
	public interface ICampaignEntityRequirement
	{
		ELockReason GetLockType();
        bool HasChanged(UnlockStatus currentStatus, object data);
        string GetLockDescription();
	}
}
