/*
 * Reasons an entity can be locked; None is zero, so a default ELockReason reads None.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements
{
	public enum ELockReason
	{
		None,
		BelowLeague,
		BelowLevel,
		LockedByDay,
		MissingCharacter,
		MissingPrevious,
		CampaignDisabled,
		AboveLevel,
	}
}
