/*
 * Goal states with implicit values 0 to 3; Unavailable is the default.
 */
namespace Branevia.Pepe.Core.PepePlatform
{
	public enum EGoalState
	{
		Unavailable,
		Available,
		Claimable,
		Claimed
	}
}
