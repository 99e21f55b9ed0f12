/*
 * Mission event origins valued 0 to 10, one for each listing, read, start, claim, speed-up or info
 * operation; ListActions is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform.Events
{
	public enum EMissionEventOrigin
	{
		ListActions			= 0,
		ListCharacterActions= 1,
		ListPlayerActions	= 2,
		ListCharacterPlayerActions= 3,
		StartAction			= 4,
		ReadAction			= 5,
		ReadPlayerAction	= 6,
		ClaimRewards		= 7,
		SpeedUp				= 8,
		GetCharInfo			= 9,
		ListDrawnActions	= 10
	}
}
