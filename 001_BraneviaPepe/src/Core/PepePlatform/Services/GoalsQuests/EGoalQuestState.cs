/*
 * Goal or quest states; Unavailable is zero, so unset values read Unavailable.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests
{
	public enum EGoalQuestState
	{
		Unavailable,
		Claimed,
		Available,
		Claiming,
		Claimable
	}
}
